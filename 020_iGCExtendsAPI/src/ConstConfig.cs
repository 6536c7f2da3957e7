using iGCExtendsAPI.Dto;
using System.Collections.Generic;

namespace iGCExtendsAPI
{
    /// <summary>
    /// 桌宠冒险的全局状态
    /// </summary>
    public static class ConstConfig
    {
        public static UserDto UserDto;
        public static List<HurdleDto> Hurdles;
        public static List<HurdleValueDto> HurdleValues;
        public static HurdleDto SelectedHurdle;
        public static string SessionId;
        public static List<CozeChatMessageDto> HistoryMessage = new List<CozeChatMessageDto>();
    }
}
