using Newtonsoft.Json;
using RestSharp;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using torveNex.Utils.Crypto;

namespace torveNex.Web.nordeTiaServer
{
    public class nordeTiaServerClient : WebBase, IiGameServerClient
    {
        private string PublicKey { get; set; }

        private string baseUrl = "https://gamecenter.example/api/";

        public nordeTiaServerClient(WebConfig webConfig)
            :base(webConfig)
        {
            baseUrl = webConfig.BaseUrl;
        }

        public async Task<RESTfulResult<ComputerDto>> Insert(ComputerDto computerDto)
        {

            if(string.IsNullOrEmpty(PublicKey))
            {
                var rsaRes = await RASPublicKey();

                if(rsaRes.Succeeded)
                {
                    PublicKey = rsaRes.Data;
                }
                else
                {
                    return new RESTfulResult<ComputerDto>()
                    {
                        Succeeded = false
                    };
                }
            }

            var strData = JsonConvert.SerializeObject(computerDto);

            AesCrypto.GenerateKeyIV(out var strKey, out var strIV);
            var strKey_IV_Encrypt = RSACrypto.RSAEncrypt(strKey, PublicKey, Encoding.UTF8);

            var strData_Encrypt = AesCrypto.Encrypt(strData, strKey, strIV);

            var body = new
            {
                strEncryptKey = strKey_IV_Encrypt,
                strEncryptKV = strIV,
                strEncryptData = strData_Encrypt
            };

            var request = new RestRequest("computer@1")
                .AddJsonBody(body);

            var response = await restClient.ExecutePostAsync<RESTfulResult<string>>(request);

            if (response.IsSuccessful)
            {

                RESTfulResult<ComputerDto> result = new RESTfulResult<ComputerDto>();

                if (response.Data != null)
                {
                    if (response.Data.Succeeded && response.Data.Data != null)
                    {
                        ComputerDto computer = JsonConvert.DeserializeObject<ComputerDto>(AesCrypto.Decrypt(response.Data.Data, strKey, strIV));

                        result.Data = computer;
                    }

                    result.Errors = response.Data.Errors;
                    result.Extras = response.Data.Extras;
                    result.StatusCode = response.Data.StatusCode;
                    result.Succeeded = response.Data.Succeeded;
                    result.Timestamp = response.Data.Timestamp;
                }

                return result;
            }
            else
            {
                return response.ToRESTfulResult<ComputerDto>();
            }
        }

        public async Task<RESTfulResult<string>> RASPublicKey()
        {
            var request = new RestRequest("cryptography@1/rsa-public-key");
            var response = await restClient.ExecuteGetAsync<RESTfulResult<string>>(request);

            if (response.IsSuccessful)
            {
                return response.Data;
            }
            else
            {
                return response.ToRESTfulResult<string>();
            }
        }

        public async Task<RESTfulResult<string>> InsertDaily(string computerId)
        {
            if (string.IsNullOrEmpty(PublicKey))
            {
                var rsaRes = await RASPublicKey();

                if (rsaRes.Succeeded)
                {
                    PublicKey = rsaRes.Data;
                }
                else
                {
                    return new RESTfulResult<string>() { Succeeded = false };
                }
            }

            var strData = JsonConvert.SerializeObject(computerId);

            AesCrypto.GenerateKeyIV(out var strKey, out var strIV);
            var strKey_IV_Encrypt = RSACrypto.RSAEncrypt(strKey, PublicKey, Encoding.UTF8);

            var strData_Encrypt = AesCrypto.Encrypt(strData, strKey, strIV);

            var body = new
            {
                strEncryptKey = strKey_IV_Encrypt,
                strEncryptKV = strIV,
                strEncryptData = strData_Encrypt
            };

            var request = new RestRequest("Daily@1")
                .AddJsonBody(body);

            var response = await restClient.ExecutePostAsync<RESTfulResult<string>>(request);

            if (response.IsSuccessful)
            {
                RESTfulResult<string> result = new RESTfulResult<string>();

                if (response.Data != null)
                {
                    if (response.Data.Succeeded && response.Data.Data != null)
                    {
                        var daily_id = JsonConvert.DeserializeObject<string>(AesCrypto.Decrypt(response.Data.Data, strKey, strIV));

                        result.Data = daily_id;
                    }

                    result.Errors = response.Data.Errors;
                    result.Extras = response.Data.Extras;
                    result.StatusCode = response.Data.StatusCode;
                    result.Succeeded = response.Data.Succeeded;
                    result.Timestamp = response.Data.Timestamp;
                }

                return result;
            }
            else
            {
                return response.ToRESTfulResult<string>();
            }
        }
    }


    public class RESTfulResult<T>
    {
        public int? StatusCode { get; set; }

        public T Data { get; set; }

        public bool Succeeded { get; set; }

        public object Errors { get; set; }

        public object Extras { get; set; }

        public long Timestamp { get; set; }
    }

    public static class IRestResponseExtensions
    {
        public static RESTfulResult<T> ToRESTfulResult<T>(this IRestResponse response)
        {
            return new RESTfulResult<T>()
            {
                Succeeded = false,
                StatusCode = (int)response.StatusCode,
                Timestamp = DateTime.Now.Ticks,
                Errors = response.ErrorMessage,
                Extras = response.ErrorException
            };
        }
    }
}
