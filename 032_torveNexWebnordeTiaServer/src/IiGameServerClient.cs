/*
 * Declares the calls a client can make against the game-center HTTP API, one member per remote
 * endpoint, each returning a Task that completes with the server's reply. Insert, InsertDaily and
 * RASPublicKey use the RESTfulResult envelope (Succeeded, StatusCode, Errors). Most other members
 * use ResponseInfo (Success, Code, Message), and a few hand back only the bare payload or raw page
 * text. SetToken is the only synchronous member: it sets the login credential that every later
 * call on the same client object sends, so it has to run before calls the server expects to be
 * authenticated.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Threading.Tasks;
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
    public interface IiGameServerClient
    {
        /// <summary>
        /// Sends the computer record encrypted rather than as plain JSON; the implementation
        /// fetches and caches the server's RSA key first when none is held, and the returned Data
        /// is the server's reply decrypted with the same per-call AES key.
        /// </summary>
        Task<RESTfulResult<ComputerDto>> Insert(ComputerDto computerDto);

        /// <summary>
        /// Uses the same encrypted path as Insert; on success Data is the decrypted string the
        /// server returns, otherwise Data is null and only the status fields are filled.
        /// </summary>
        Task<RESTfulResult<string>> InsertDaily(string computerId);

        /// <summary>
        /// Plain unencrypted GET for the server's RSA public key as text; Insert and InsertDaily
        /// call it themselves when no key is cached yet, so callers rarely need it directly.
        /// </summary>
        Task<RESTfulResult<string>> RASPublicKey();

        Task<ResponseInfo<AchievementCodeDto>> AchievementCodeSearch(AchievementCodeSearchDto achievementCodeSearchDto);

        Task<ResponseInfo<string>> AddFeedback(FeedbackDto feedbackDto);

        Task<ResponseInfo<string>> AddGpuHashRate(GpuHashRateDto gpuHashRateDto);

        Task<ResponseInfo<string>> AddStatistics(StatisticsDto statisticsDto);

        /// <summary>
        /// The four strings travel as JSON body fields with exactly these names, so renaming a
        /// parameter changes what the server receives.
        /// </summary>
        Task<ResponseInfo<string>> AddUserAchievementExchange(string userId, string classNo, string favoriteTaskId, string snCode);

        Task<ResponseInfo<UserDto>> AddUserGameExp(string appName, string phone, string deviceId);

        Task<ResponseInfo<string>> BindUserComputer(string userId, string macAddress);

        Task<ResponseInfo<RechargeOrderOut>> CreateRechargeOrder(RechargeOrderInput rechargeOrderInput);

        Task<ResponseInfo<PayOut>> DoPay(PayInput payInput);

        Task<ResponseInfo<DrawV2Out>> DrawV2(DrawV2Input drawV2Input);

        Task<ResponseInfo<UserDto>> EditUserInfoAsync(UserDto userDto);

        Task<ResponseInfo<UserDto>> EmailLogin(EmailUserLoginDto emailUserLoginDto);

        Task<ResponseInfo<string>> EmailResetPassword(EmailUserLoginDto emailUserLoginDto);

        Task<ResponseInfo<string>> FunctionVote(string userId, string functionVoteId);

        Task<ResponseInfo<string>> GetAllDailyTask(string userId);

        /// <summary>
        /// Returns only the payload array, not the envelope, so a failed request comes back as null
        /// with its error message dropped; GetCitysAsync and GetProvincesAsync behave the same way.
        /// </summary>
        Task<AreaDto[]> GetAreasAsync(string provinceCode, string cityCode);

        Task<ResponseInfo<List<BIOSFileInfoDto>>> GetBiosList(string mboardName);

        Task<ResponseInfo<List<GameDto>>> GetCheckGameList();

        Task<CityDto[]> GetCitysAsync(string provinceCode);

        Task<ResponseInfo<List<PostReplyContentDto>>> GetCommentList(string postId, string replyId, string userId);

        Task<ResponseInfo<string>> GetDailyTaskAward(string userId, string dailyTaskId);

        Task<ResponseInfo<List<DailyTaskOut>>> GetDailyTaskList(string userId);

        Task<ResponseInfo<List<DownloadExtendDto>>> GetDownloadExtend(string versionClass, string extendType);

        /// <summary>
        /// The type defaults to 0, and the request also carries the versionClass given when the
        /// client was built, which is null if it was built without one.
        /// </summary>
        Task<ResponseInfo<DownloadDto>> GetDownloadUrl(int type = 0);

        Task<ResponseInfo<DrawNumberDto>> GetDrawNumber(string userId);

        Task<ResponseInfo<List<DrawThemeConfig>>> GetDrawThemeConfig(int drawThemeType);

        Task<ResponseInfo<List<DriveDtoV2>>> GetDriveList(string gCardIndex, int notebookType, string lang);

        Task<ResponseInfo<List<DriverInfoDto>>> GetDriverList(string productName, int categoryId);

        /// <summary>
        /// Returns the bare list, null on a failed request; GetUserFavoriteAchievement calls the
        /// same endpoint with a phone filter added.
        /// </summary>
        Task<List<UserFavoriteAchievementDto>> GetFavoriteAchievementList();

        Task<ResponseInfo<List<ForumRuleDto>>> GetForumRuleList();

        Task<ResponseInfo<List<FunctionVoteDto>>> GetFunctionVoteList(string userId);

        /// <summary>
        /// Fetches any absolute address through a separate one-off client, so neither the API base
        /// address nor the login token applies; the raw body text is returned without any status
        /// check.
        /// </summary>
        Task<string> GetHTML(string url);

        /// <summary>
        /// Page and size go out as query parameters, and the PagedData wrapper carries the returned
        /// page.
        /// </summary>
        Task<ResponseInfo<PagedData<LcdMaterialEntity>>> GetLcdMaterial(string classify, int page, int size);

        Task<ResponseInfo<List<LotteryExplainOut>>> GetLotteryExplain();

        Task<ResponseInfo<ModuleAuthDto>> GetModuleAuth(string userId, string moduleId);

        Task<ResponseInfo<List<ModuleDto>>> GetModuleList();

        Task<ResponseInfo<List<QuickQaDto>>> GetNoticeVPet();

        Task<ResponseInfo<PostReplyDto>> GetPostReplyList(string postId, int page, int size, string userId);

        Task<ResponseInfo<PagedData<PostingDto>>> GetPostingList(string moduleId, int page, int size);

        Task<ResponseInfo<PagedData<PostingDto>>> GetUserPostingList(string userId, int page, int size);

        Task<ProvinceDto[]> GetProvincesAsync();

        Task<ResponseInfo<List<GameDto>>> GetRecGames();

        Task<ResponseInfo<List<ServiceNotDto>>> GetServiceNot();

        Task<ResponseInfo<List<TopicDto>>> GetTopicList();

        Task<ResponseInfo<List<UserAvatarLibraryDto>>> GetUserAvatarLibrary(string userId);

        Task<ResponseInfo<UserDailyTaskLotteryOut>> GetUserDailyTaskLottery(string userId);

        Task<ResponseInfo<UserDeskPetDto>> GetUserDeskPet(string userId);

        Task<ResponseInfo<List<UserDeviceCollectDto>>> GetUserDeviceCollect_V2(string userId, int deviceType);

        Task<List<UserFavoriteAchievementDto>> GetUserFavoriteAchievement(string phone);

        Task<ResponseInfo<UserDto>> GetUserInfo();

        Task<ResponseInfo<PagedData<UserLikeRemindDto>>> GetUserLikeList(string userId, int page, int size);

        Task<ResponseInfo<PagedData<PostReplyContentDto>>> GetUserPostReplyList(string userId, int page, int size);

        Task<ResponseInfo<List<UserLikeRemindDto>>> GetUserRecLikeList(string userId);

        Task<ResponseInfo<PagedData<UserLikeRemindDto>>> GetUserRecPostLikeList(string userId, int page, int size);

        Task<ResponseInfo<PagedData<UserLikeRemindDto>>> GetUserRecReplyLikeList(string userId, int page, int size);

        Task<ResponseInfo<List<UserWallpaperDto>>> GetUserWallpaperList(string userId);

        /// <summary>
        /// The url argument is sent as a query parameter alongside the constructed versionClass; it
        /// does not choose the server being called.
        /// </summary>
        Task<ResponseInfo<VersionDto>> GetVersion(string url);

        Task<ResponseInfo<string>> Like(string userId, string postId, string replyId);

        Task<ResponseInfo<string>> LogOut(string userId);

        Task<ResponseInfo<string>> PayStatus(PayInput payInput);

        Task<ResponseInfo<string>> PostReply(PostReplyInputDto postReplyInputDto);

        Task<ResponseInfo<string>> Posting(PostInputDto postInputDto);

        Task<ResponseInfo<string>> PowerCardBind(PowerCardBindInput powerCardBindInput);

        /// <summary>
        /// The file argument is a local path whose contents are uploaded as the multipart field
        /// named file.
        /// </summary>
        Task<ResponseInfo<string>> PutFile(string file, int fileType);

        Task<ResponseInfo<string>> RefreshLoginTime(string userId);

        /// <summary>
        /// On success with a non-empty token, the implementation immediately switches the client to
        /// the new token; otherwise the old token stays in use.
        /// </summary>
        Task<ResponseInfo<string>> RefreshToken();

        Task<ResponseInfo<string>> SendEmailVerifyCode(string email);

        Task<ResponseInfo<string>> SendSmsAsync(string phone);

        /// <summary>
        /// A null or empty token removes authentication from every later call; any other value is
        /// sent as a bearer token.
        /// </summary>
        void SetToken(string token);

        Task<ResponseInfo<UserDeviceCollectDto>> SnBarcodeSearch(SnBarcodeSearchDto snBarcodeSearchDto);

        Task<ResponseInfo<string>> UnLike(string userId, string postId, string replyId);

        Task<ResponseInfo<string>> UpdateUserAvatar(string userId, string headImgUrl);

        /// <summary>
        /// Uploads the file at the given local path together with the userId form field.
        /// </summary>
        Task<ResponseInfo<string>> UploadAvatar(string file, string userId);

        /// <summary>
        /// The folder travels as a form field next to the uploaded file.
        /// </summary>
        Task<ResponseInfo<string>> UploadImg(string folder, string file);

        Task<ResponseInfo<string>> UploadingGameLogs(UserGameDto userGameDto);

        Task<ResponseInfo<UserAuthLoginOut>> UserAuthLogin(string userId);

        Task<ResponseInfo<string>> UserDailyTask(string userId, int type);

        Task<ResponseInfo<List<JackpotDto>>> UserDailyTaskLottery(string userId, int lotteryNum, int source);

        Task<ResponseInfo<string>> UserDeletePostReply(string userId, string postId);

        Task<ResponseInfo<UserDto>> UserLoginPhoneAsync(string phone, string code);

        Task<ResponseInfo<UserRemindDto>> UserRemind(string userId);

        Task<ResponseInfo<List<UserRemindListDto>>> UserRemindList(string userId);

        Task<ResponseInfo<string>> UserSetDefaultAvatarFrame(string userId, string avatarFrame);

        Task<ResponseInfo<UserDto>> UserUnlockAchievement(string userId, string favoriteTaskId, string snCode);

        Task<ResponseInfo<string>> UserUnlockAvatarFrame(string userId, string name);

        /// <summary>
        /// Takes no arguments because it reports the mac, appVersion and versionClass supplied when
        /// the client was constructed.
        /// </summary>
        Task<ResponseInfo<string>> VersionStatistics();

        Task<ResponseInfo<UserDto>> WxBindPhone(string userId, string phone);

        Task<ResponseInfo<UserDto>> WxLogin(WxLoginDto wxLoginDto);
    }
}
