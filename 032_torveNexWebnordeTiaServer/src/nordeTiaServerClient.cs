/*
 * Implements the game-center API client on top of a shared RestSharp client. Almost every call
 * funnels through Get, Post or Upload into Send, which turns HTTP failures into a ResponseInfo
 * with Code -1 instead of throwing. Insert and InsertDaily take a separate encrypted route: on
 * first use they fetch the server's RSA public key and cache it. For each request they create a
 * fresh AES key and IV, send the RSA-encrypted key, the IV and the AES-encrypted JSON, then
 * decrypt the reply's Data with that same key pair. The login token is stored as the client's
 * authenticator, so SetToken and RefreshToken affect every request made afterwards.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using torveNex.Utils.Crypto;
using torveNex.Web.nordeTiaServer.Dtos;
using torveNex.Web.nordeTiaServer.Dtos.BBS;
using torveNex.Web.nordeTiaServer.Entity;
using torveNex.Web.nordeTiaServer.GanePP;
using torveNex.Web.nordeTiaServer.Other;
using torveNex.Web.nordeTiaServer.User;
using torveNex.Web.nordeTiaServer.VIP;
using torveNex.Web.Utils;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// The restClient used throughout is not declared in this class; it is inherited, so its base
    /// address and defaults come from the WebBase side.
    /// </summary>
    public class nordeTiaServerClient : WebBase, IiGameServerClient
    {
        /// <summary>
        /// Caches the server's RSA key after the first successful fetch; it is reused by every
        /// later Insert and InsertDaily call on this instance and is never refreshed.
        /// </summary>
        private string PublicKey { get; set; }

        private string baseUrl = "https://gamecenter.example/api/";

        public nordeTiaServerClient(WebConfig webConfig)
            :base(webConfig)
        {
            baseUrl = webConfig.BaseUrl;
        }

        /// <summary>
        /// This field and the two below are set only by the four-argument constructor and stay null
        /// otherwise; GetDownloadUrl, GetVersion and VersionStatistics send them as request values.
        /// </summary>
        private string mac;
        private string appVersion;
        private string versionClass;

        /// <summary>
        /// Chains to the one-argument constructor first, so the base setup is done before these
        /// values are stored.
        /// </summary>
        public nordeTiaServerClient(WebConfig webConfig, string mac, string appVersion, string versionClass)
            : this(webConfig)
        {
            this.mac = mac;
            this.appVersion = appVersion;
            this.versionClass = versionClass;
        }

        public async Task<RESTfulResult<ComputerDto>> Insert(ComputerDto computerDto)
        {

            // Fetches the key lazily; if that fetch fails, the method returns at once and never
            // sends the data unencrypted.
            if(string.IsNullOrEmpty(PublicKey))
            {
                var rsaRes = await RASPublicKey();

                if(rsaRes.Succeeded)
                {
                    PublicKey = rsaRes.Data;
                }
                else
                {
                    // This early failure carries no StatusCode, Errors or Timestamp, unlike the
                    // transport failures built by ToRESTfulResult.
                    return new RESTfulResult<ComputerDto>()
                    {
                        Succeeded = false
                    };
                }
            }

            var strData = JsonConvert.SerializeObject(computerDto);

            // A new key and IV are made for every call and kept in locals, because the reply is
            // decrypted with this same pair.
            AesCrypto.GenerateKeyIV(out var strKey, out var strIV);
            // Only the AES key is RSA-encrypted; the IV is sent as is in strEncryptKV.
            var strKey_IV_Encrypt = RSACrypto.RSAEncrypt(strKey, PublicKey, Encoding.UTF8);

            var strData_Encrypt = AesCrypto.Encrypt(strData, strKey, strIV);

            // These three property names form the wire format the server reads, so they must not
            // be renamed.
            var body = new
            {
                strEncryptKey = strKey_IV_Encrypt,
                strEncryptKV = strIV,
                strEncryptData = strData_Encrypt
            };

            var request = new RestRequest("computer@1")
                .AddJsonBody(body);

            // The reply is read as RESTfulResult of string because its Data holds ciphertext,
            // which is decrypted into a ComputerDto below.
            var response = await restClient.ExecutePostAsync<RESTfulResult<string>>(request);

            if (response.IsSuccessful)
            {

                RESTfulResult<ComputerDto> result = new RESTfulResult<ComputerDto>();

                // If the body did not deserialize, the fresh result goes back with its defaults:
                // Succeeded false and Data null.
                if (response.Data != null)
                {
                    // Decrypts only when the server reports success and sends data; otherwise Data
                    // stays null, but the server's status and errors are still copied.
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
                // Covers non-2xx responses and transport errors, with the HTTP status and the
                // RestSharp error details attached.
                return response.ToRESTfulResult<ComputerDto>();
            }
        }

        public async Task<RESTfulResult<string>> RASPublicKey()
        {
            var request = new RestRequest("cryptography@1/rsa-public-key");
            var response = await restClient.ExecuteGetAsync<RESTfulResult<string>>(request);

            if (response.IsSuccessful)
            {
                // Returns the server's envelope unchanged; its Data is the key text that
                // RSAEncrypt later consumes.
                return response.Data;
            }
            else
            {
                return response.ToRESTfulResult<string>();
            }
        }

        /// <summary>
        /// Follows the same key fetch, encrypt, post and decrypt sequence as Insert, but against
        /// Daily@1 with a string payload.
        /// </summary>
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

            // Serializing a string produces a quoted JSON string, for example abc becomes "abc"
            // with the quotes, and the decrypted reply is parsed back the same way.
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

        /// <summary>
        /// From here on, each wrapper maps one method to one endpoint: Post sends its argument as
        /// the JSON body, and Get sends the properties of an anonymous object as query parameters.
        /// </summary>
        public Task<ResponseInfo<AchievementCodeDto>> AchievementCodeSearch(AchievementCodeSearchDto achievementCodeSearchDto) => Post<AchievementCodeDto>("achievement@1/code-search", achievementCodeSearchDto);

        public Task<ResponseInfo<string>> AddFeedback(FeedbackDto feedbackDto) => Post<string>("feedback@1", feedbackDto);

        public Task<ResponseInfo<string>> AddGpuHashRate(GpuHashRateDto gpuHashRateDto) => Post<string>("gpu-hash-rate@1", gpuHashRateDto);

        public Task<ResponseInfo<string>> AddStatistics(StatisticsDto statisticsDto) => Post<string>("statistics@1", statisticsDto);

        /// <summary>
        /// The anonymous object's property names become the JSON field names, for example a body
        /// with userId, classNo, favoriteTaskId and snCode.
        /// </summary>
        public Task<ResponseInfo<string>> AddUserAchievementExchange(string userId, string classNo, string favoriteTaskId, string snCode) => Post<string>("achievement@1/exchange", new { userId, classNo, favoriteTaskId, snCode });

        public Task<ResponseInfo<UserDto>> AddUserGameExp(string appName, string phone, string deviceId) => Post<UserDto>("user@1/game-exp", new { appName, phone, deviceId });

        public Task<ResponseInfo<string>> BindUserComputer(string userId, string macAddress) => Post<string>("user@1/computer", new BindUserComputerDto { userId = userId, macAddress = macAddress });

        public Task<ResponseInfo<RechargeOrderOut>> CreateRechargeOrder(RechargeOrderInput rechargeOrderInput) => Post<RechargeOrderOut>("order@1", rechargeOrderInput);

        public Task<ResponseInfo<PayOut>> DoPay(PayInput payInput) => Post<PayOut>("pay@1", payInput);

        public Task<ResponseInfo<DrawV2Out>> DrawV2(DrawV2Input drawV2Input) => Post<DrawV2Out>("draw@2", drawV2Input);

        public Task<ResponseInfo<UserDto>> EditUserInfoAsync(UserDto userDto) => Post<UserDto>("user@1/edit", userDto);

        public Task<ResponseInfo<UserDto>> EmailLogin(EmailUserLoginDto emailUserLoginDto) => Post<UserDto>("user@1/email-login", emailUserLoginDto);

        public Task<ResponseInfo<string>> EmailResetPassword(EmailUserLoginDto emailUserLoginDto) => Post<string>("user@1/email-reset-password", emailUserLoginDto);

        public Task<ResponseInfo<string>> FunctionVote(string userId, string functionVoteId) => Post<string>("function-vote@1/vote", new { userId, functionVoteId });

        public Task<ResponseInfo<string>> GetAllDailyTask(string userId) => Get<string>("daily-task@1/all", new { userId });

        /// <summary>
        /// Unwraps to Data, so a failed request yields null and its Message is lost.
        /// </summary>
        public async Task<AreaDto[]> GetAreasAsync(string provinceCode, string cityCode) => (await Get<AreaDto[]>("region@1/areas", new { provinceCode, cityCode })).Data;

        public Task<ResponseInfo<List<BIOSFileInfoDto>>> GetBiosList(string mboardName) => Get<List<BIOSFileInfoDto>>("bios@1", new { mboardName });

        public Task<ResponseInfo<List<GameDto>>> GetCheckGameList() => Get<List<GameDto>>("game@1/check");

        public async Task<CityDto[]> GetCitysAsync(string provinceCode) => (await Get<CityDto[]>("region@1/cities", new { provinceCode })).Data;

        public Task<ResponseInfo<List<PostReplyContentDto>>> GetCommentList(string postId, string replyId, string userId) => Get<List<PostReplyContentDto>>("bbs@1/comments", new { postId, replyId, userId });

        public Task<ResponseInfo<string>> GetDailyTaskAward(string userId, string dailyTaskId) => Post<string>("daily-task@1/award", new GetDailyTaskAwardInput { UserId = userId, DailyTaskId = dailyTaskId });

        public Task<ResponseInfo<List<DailyTaskOut>>> GetDailyTaskList(string userId) => Get<List<DailyTaskOut>>("daily-task@1", new { userId });

        public Task<ResponseInfo<List<DownloadExtendDto>>> GetDownloadExtend(string versionClass, string extendType) => Get<List<DownloadExtendDto>>("download-extend@1", new { versionClass, extendType });

        /// <summary>
        /// The versionClass comes from the constructor field, not from a parameter.
        /// </summary>
        public Task<ResponseInfo<DownloadDto>> GetDownloadUrl(int type = 0) => Get<DownloadDto>("version@1/download", new { versionClass, type });

        public Task<ResponseInfo<DrawNumberDto>> GetDrawNumber(string userId) => Get<DrawNumberDto>("draw@2/number", new { userId });

        public Task<ResponseInfo<List<DrawThemeConfig>>> GetDrawThemeConfig(int drawThemeType) => Get<List<DrawThemeConfig>>("draw@2/theme", new { drawThemeType });

        public Task<ResponseInfo<List<DriveDtoV2>>> GetDriveList(string gCardIndex, int notebookType, string lang) => Get<List<DriveDtoV2>>("drive@2", new { gCardIndex, notebookType, lang });

        public Task<ResponseInfo<List<DriverInfoDto>>> GetDriverList(string productName, int categoryId) => Get<List<DriverInfoDto>>("driver@1", new { productName, categoryId });

        /// <summary>
        /// Same endpoint as GetUserFavoriteAchievement, but without the phone filter.
        /// </summary>
        public async Task<List<UserFavoriteAchievementDto>> GetFavoriteAchievementList() => (await Get<List<UserFavoriteAchievementDto>>("achievement@1/favorite")).Data;

        public Task<ResponseInfo<List<ForumRuleDto>>> GetForumRuleList() => Get<List<ForumRuleDto>>("bbs@1/rules");

        public Task<ResponseInfo<List<FunctionVoteDto>>> GetFunctionVoteList(string userId) => Get<List<FunctionVoteDto>>("function-vote@1", new { userId });

        /// <summary>
        /// 获取任意网页内容（驱动官网页面）
        /// </summary>
        public async Task<string> GetHTML(string url) => (await new RestClient(url).ExecuteGetAsync(new RestRequest())).Content;

        public Task<ResponseInfo<PagedData<LcdMaterialEntity>>> GetLcdMaterial(string classify, int page, int size) => Get<PagedData<LcdMaterialEntity>>("lcd-material@1", new { classify, page, size });

        public Task<ResponseInfo<List<LotteryExplainOut>>> GetLotteryExplain() => Get<List<LotteryExplainOut>>("lottery@1/explain");

        public Task<ResponseInfo<ModuleAuthDto>> GetModuleAuth(string userId, string moduleId) => Get<ModuleAuthDto>("bbs@1/module-auth", new { userId, moduleId });

        public Task<ResponseInfo<List<ModuleDto>>> GetModuleList() => Get<List<ModuleDto>>("bbs@1/modules");

        public Task<ResponseInfo<List<QuickQaDto>>> GetNoticeVPet() => Get<List<QuickQaDto>>("vpet@1/notice");

        public Task<ResponseInfo<PostReplyDto>> GetPostReplyList(string postId, int page, int size, string userId) => Get<PostReplyDto>("bbs@1/replies", new { postId, page, size, userId });

        public Task<ResponseInfo<PagedData<PostingDto>>> GetPostingList(string moduleId, int page, int size) => Get<PagedData<PostingDto>>("bbs@1/postings", new { moduleId, page, size });

        public Task<ResponseInfo<PagedData<PostingDto>>> GetUserPostingList(string userId, int page, int size) => Get<PagedData<PostingDto>>("bbs@1/user-postings", new { userId, page, size });

        public async Task<ProvinceDto[]> GetProvincesAsync() => (await Get<ProvinceDto[]>("region@1/provinces")).Data;

        public Task<ResponseInfo<List<GameDto>>> GetRecGames() => Get<List<GameDto>>("game@1/rec");

        public Task<ResponseInfo<List<ServiceNotDto>>> GetServiceNot() => Get<List<ServiceNotDto>>("vip@1/service-not");

        public Task<ResponseInfo<List<TopicDto>>> GetTopicList() => Get<List<TopicDto>>("bbs@1/topics");

        public Task<ResponseInfo<List<UserAvatarLibraryDto>>> GetUserAvatarLibrary(string userId) => Get<List<UserAvatarLibraryDto>>("avatar@1/library", new { userId });

        public Task<ResponseInfo<UserDailyTaskLotteryOut>> GetUserDailyTaskLottery(string userId) => Get<UserDailyTaskLotteryOut>("daily-task@1/lottery", new { userId });

        public Task<ResponseInfo<UserDeskPetDto>> GetUserDeskPet(string userId) => Get<UserDeskPetDto>("vpet@1/desk-pet", new { userId });

        public Task<ResponseInfo<List<UserDeviceCollectDto>>> GetUserDeviceCollect_V2(string userId, int deviceType) => Get<List<UserDeviceCollectDto>>("device-collect@2", new { userId, deviceType });

        public async Task<List<UserFavoriteAchievementDto>> GetUserFavoriteAchievement(string phone) => (await Get<List<UserFavoriteAchievementDto>>("achievement@1/favorite", new { phone })).Data;

        public Task<ResponseInfo<UserDto>> GetUserInfo() => Get<UserDto>("user@1/info");

        public Task<ResponseInfo<PagedData<UserLikeRemindDto>>> GetUserLikeList(string userId, int page, int size) => Get<PagedData<UserLikeRemindDto>>("bbs@1/user-likes", new { userId, page, size });

        public Task<ResponseInfo<PagedData<PostReplyContentDto>>> GetUserPostReplyList(string userId, int page, int size) => Get<PagedData<PostReplyContentDto>>("bbs@1/user-replies", new { userId, page, size });

        public Task<ResponseInfo<List<UserLikeRemindDto>>> GetUserRecLikeList(string userId) => Get<List<UserLikeRemindDto>>("bbs@1/user-rec-likes", new { userId });

        public Task<ResponseInfo<PagedData<UserLikeRemindDto>>> GetUserRecPostLikeList(string userId, int page, int size) => Get<PagedData<UserLikeRemindDto>>("bbs@1/user-rec-post-likes", new { userId, page, size });

        public Task<ResponseInfo<PagedData<UserLikeRemindDto>>> GetUserRecReplyLikeList(string userId, int page, int size) => Get<PagedData<UserLikeRemindDto>>("bbs@1/user-rec-reply-likes", new { userId, page, size });

        public Task<ResponseInfo<List<UserWallpaperDto>>> GetUserWallpaperList(string userId) => Get<List<UserWallpaperDto>>("wallpaper@1/user", new { userId });

        /// <summary>
        /// Besides the url argument, the query also carries the stored versionClass.
        /// </summary>
        public Task<ResponseInfo<VersionDto>> GetVersion(string url) => Get<VersionDto>("version@1", new { versionClass, url });

        public Task<ResponseInfo<string>> Like(string userId, string postId, string replyId) => Post<string>("bbs@1/like", new { userId, postId, replyId });

        public Task<ResponseInfo<string>> LogOut(string userId) => Post<string>("user@1/logout", new { userId });

        public Task<ResponseInfo<string>> PayStatus(PayInput payInput) => Post<string>("pay@1/status", payInput);

        public Task<ResponseInfo<string>> PostReply(PostReplyInputDto postReplyInputDto) => Post<string>("bbs@1/reply", postReplyInputDto);

        public Task<ResponseInfo<string>> Posting(PostInputDto postInputDto) => Post<string>("bbs@1/posting", postInputDto);

        public Task<ResponseInfo<string>> PowerCardBind(PowerCardBindInput powerCardBindInput) => Post<string>("power-card@1/bind", powerCardBindInput);

        /// <summary>
        /// 上传论坛附件，返回文件地址；fileType 1：图片，2：视频
        /// </summary>
        public Task<ResponseInfo<string>> PutFile(string file, int fileType) => Upload("bbs@1/file", file, new { fileType });

        public Task<ResponseInfo<string>> RefreshLoginTime(string userId) => Post<string>("user@1/login-time", new { userId });

        /// <summary>
        /// 刷新令牌，成功后改用新令牌
        /// </summary>
        public async Task<ResponseInfo<string>> RefreshToken()
        {
            // Posts an empty JSON object; the request is authorized by whichever token is
            // currently set.
            var result = await Post<string>("user@1/refresh-token", new { });
            // Both checks matter: a failed call or an empty Data leaves the current token in place
            // instead of clearing it.
            if (result.Success && !string.IsNullOrEmpty(result.Data))
            {
                SetToken(result.Data);
            }
            return result;
        }

        public Task<ResponseInfo<string>> SendEmailVerifyCode(string email) => Post<string>("user@1/email-code", new { email });

        public Task<ResponseInfo<string>> SendSmsAsync(string phone) => Post<string>("user@1/sms", new { phone });

        /// <summary>
        /// 设置登录令牌，之后的请求都带上它；空串即退出登录
        /// </summary>
        public void SetToken(string token)
        {
            // JwtAuthenticator adds an Authorization Bearer header to each request on this shared
            // client; setting null stops sending any credential.
            restClient.Authenticator = string.IsNullOrEmpty(token) ? null : new JwtAuthenticator(token);
        }

        public Task<ResponseInfo<UserDeviceCollectDto>> SnBarcodeSearch(SnBarcodeSearchDto snBarcodeSearchDto) => Post<UserDeviceCollectDto>("device-collect@1/sn-search", snBarcodeSearchDto);

        public Task<ResponseInfo<string>> UnLike(string userId, string postId, string replyId) => Post<string>("bbs@1/unlike", new { userId, postId, replyId });

        public Task<ResponseInfo<string>> UpdateUserAvatar(string userId, string headImgUrl) => Post<string>("user@1/avatar", new { userId, headImgUrl });

        public Task<ResponseInfo<string>> UploadAvatar(string file, string userId) => Upload("user@1/avatar-file", file, new { userId });

        public Task<ResponseInfo<string>> UploadImg(string folder, string file) => Upload("file@1/img", file, new { folder });

        public Task<ResponseInfo<string>> UploadingGameLogs(UserGameDto userGameDto) => Post<string>("game-log@1", userGameDto);

        public Task<ResponseInfo<UserAuthLoginOut>> UserAuthLogin(string userId) => Post<UserAuthLoginOut>("user@1/auth-login", new { userId });

        /// <summary>
        /// Uses a typed input class rather than an anonymous object, so the JSON field names follow
        /// that class's property names.
        /// </summary>
        public Task<ResponseInfo<string>> UserDailyTask(string userId, int type) => Post<string>("daily-task@1/user", new UserDailyTaskInput { UserId = userId, Type = type });

        public Task<ResponseInfo<List<JackpotDto>>> UserDailyTaskLottery(string userId, int lotteryNum, int source) => Post<List<JackpotDto>>("daily-task@1/lottery", new UserDailyTaskLotteryInput { UserId = userId, LotteryNum = lotteryNum, Source = source });

        public Task<ResponseInfo<string>> UserDeletePostReply(string userId, string postId) => Post<string>("bbs@1/delete-reply", new { userId, postId });

        public Task<ResponseInfo<UserDto>> UserLoginPhoneAsync(string phone, string code) => Post<UserDto>("user@1/phone-login", new { phone, code });

        public Task<ResponseInfo<UserRemindDto>> UserRemind(string userId) => Get<UserRemindDto>("bbs@1/remind", new { userId });

        public Task<ResponseInfo<List<UserRemindListDto>>> UserRemindList(string userId) => Get<List<UserRemindListDto>>("bbs@1/remind-list", new { userId });

        public Task<ResponseInfo<string>> UserSetDefaultAvatarFrame(string userId, string avatarFrame) => Post<string>("user@1/avatar-frame", new { userId, avatarFrame });

        public Task<ResponseInfo<UserDto>> UserUnlockAchievement(string userId, string favoriteTaskId, string snCode) => Post<UserDto>("achievement@1/unlock", new { userId, favoriteTaskId, snCode });

        public Task<ResponseInfo<string>> UserUnlockAvatarFrame(string userId, string name) => Post<string>("user@1/unlock-avatar-frame", new { userId, name });

        /// <summary>
        /// Values are taken from the constructor fields, so they are null when the one-argument
        /// constructor was used.
        /// </summary>
        public Task<ResponseInfo<string>> VersionStatistics() => Post<string>("version@1/statistics", new { mac, appVersion, versionClass });

        public Task<ResponseInfo<UserDto>> WxBindPhone(string userId, string phone) => Post<UserDto>("user@1/wx-bind-phone", new { userId, phone });

        public Task<ResponseInfo<UserDto>> WxLogin(WxLoginDto wxLoginDto) => Post<UserDto>("user@1/wx-login", wxLoginDto);

        /// <summary>
        /// The query object is optional; leaving it null sends a bare GET to the resource.
        /// </summary>
        private Task<ResponseInfo<T>> Get<T>(string resource, object query = null)
        {
            var request = new RestRequest(resource);
            if (query != null)
            {
                // AddObject turns each public property into a parameter, and on a GET these go
                // into the query string, for example userId = u1 on daily-task@1 becomes
                // daily-task@1?userId=u1.
                request.AddObject(query);
            }
            return Send<T>(request);
        }

        private Task<ResponseInfo<T>> Post<T>(string resource, object body)
        {
            // The body is serialized as JSON; the empty object passed by RefreshToken becomes {}.
            return Send<T>(new RestRequest(resource, Method.POST).AddJsonBody(body));
        }

        private Task<ResponseInfo<string>> Upload(string resource, string file, object form)
        {
            // The file string is a path read from disk and sent as the multipart part named file,
            // while the form object's properties become extra form fields.
            var request = new RestRequest(resource, Method.POST).AddFile("file", file);
            request.AddObject(form);
            return Send<string>(request);
        }

        /// <summary>
        /// Shared by every ResponseInfo call: it never throws for HTTP errors and folds them into a
        /// ResponseInfo instead.
        /// </summary>
        private async Task<ResponseInfo<T>> Send<T>(IRestRequest request)
        {
            var response = await restClient.ExecuteAsync(request);

            if (response.IsSuccessful)
            {
                // A 2xx body is parsed straight into ResponseInfo; any failure the server reports
                // shows up in that object's own Success and Code.
                return JsonConvert.DeserializeObject<ResponseInfo<T>>(response.Content);
            }
            else
            {
                // Code -1 is what this client sets for failed requests; Message uses the transport
                // error text when there is one, otherwise the HTTP status text, such as Not Found
                // for a 404.
                return new ResponseInfo<T>() { Code = -1, Success = false, Message = response.ErrorMessage ?? response.StatusDescription };
            }
        }
    }


    /// <summary>
    /// The envelope used by the encrypted calls and RASPublicKey; it is filled either from the
    /// server's JSON or by ToRESTfulResult.
    /// </summary>
    public class RESTfulResult<T>
    {
        /// <summary>
        /// Nullable, so a missing status, as in Insert's early key-fetch failure, can be told apart
        /// from a real code.
        /// </summary>
        public int? StatusCode { get; set; }

        public T Data { get; set; }

        public bool Succeeded { get; set; }

        public object Errors { get; set; }

        public object Extras { get; set; }

        /// <summary>
        /// Either copied from the server or, for locally built failures, set to DateTime.Now.Ticks,
        /// which counts 100-nanosecond intervals of local time.
        /// </summary>
        public long Timestamp { get; set; }
    }

    public static class IRestResponseExtensions
    {
        /// <summary>
        /// Builds a failed result from an unsuccessful response; StatusCode is the HTTP status as
        /// an int, and the error message and exception are kept in Errors and Extras.
        /// </summary>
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
