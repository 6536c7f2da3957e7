using iGCExtendsAPI.Dto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;

namespace iGCExtendsAPI
{
    /// <summary>
    /// Synchronous client of the vendor web API for the pet; each call gives null when the request
    /// fails.
    /// </summary>
    public class iGCHttpClient
    {
        public static string baseUrl = "https://gamecenter.example/api/";

        private static ResponseInfo<T> Get<T>(string route)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return JsonConvert.DeserializeObject<ResponseInfo<T>>(client.DownloadString(baseUrl + route));
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        private static ResponseInfo<T> Post<T>(string route, object body)
        {
            return JsonConvert.DeserializeObject<ResponseInfo<T>>(HttpHelper.Post(baseUrl + route, JsonConvert.SerializeObject(body), null));
        }

        /// <summary>
        /// Takes the user signed in on torveNex, if the web API has one.
        /// </summary>
        public void Login()
        {
            var response = Get<Dto.UserDto>("user@1/info");
            if (response != null && response.Code == 0 && response.Success)
            {
                ConstConfig.UserDto = response.Data;
            }
        }

        public ResponseInfo<List<CozeChatMessageDto>> CozeChat(CozeChatDto Dto)
        {
            return Post<List<CozeChatMessageDto>>("Ai/CozeChat", Dto);
        }

        public ResponseInfo<List<HurdleDto>> GetHurdleList(string userId)
        {
            return Get<List<HurdleDto>>("vpet@1/hurdles?userId=" + Uri.EscapeDataString(userId ?? ""));
        }

        public ResponseInfo<List<HurdleValueDto>> GetHurdleValueList()
        {
            return Get<List<HurdleValueDto>>("vpet@1/hurdle-values");
        }

        public ResponseInfo<UserDeskPetDto> GetUserDeskPet(string userId)
        {
            return Get<UserDeskPetDto>("vpet@1/desk-pet?userId=" + Uri.EscapeDataString(userId ?? ""));
        }

        public ResponseInfo<string> SaveUserDeskPet(UserDeskPetInputDto Dto)
        {
            return Post<string>("vpet@1/save-desk-pet", Dto);
        }
    }
}
