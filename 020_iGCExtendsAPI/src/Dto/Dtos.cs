using System.Collections.Generic;

namespace iGCExtendsAPI.Dto
{
    public class UserDto
    {
        public string UserId { get; set; }
        public string HeadImgFile { get; set; }
    }

    /// <summary>
    /// 关卡；UserHurdleStatus 为 true 表示已通关
    /// </summary>
    public class HurdleDto
    {
        public string Id { get; set; }
        public int HurdleNo { get; set; }
        public string HurdleName { get; set; }
        public string Background { get; set; }
        public string GameRule { get; set; }
        public bool IsHint { get; set; }
        public bool UserHurdleStatus { get; set; }
    }

    /// <summary>
    /// 关卡通关奖励
    /// </summary>
    public class HurdleValueDto
    {
        public int HurdleNo { get; set; }
        public int ElectricalValue { get; set; }
        public int GoodwillValue { get; set; }
    }

    public class CozeChatDto
    {
        public string ChatContent { get; set; }
        public string HurdleId { get; set; }
        public string SessionId { get; set; }
        public string UserId { get; set; }
        public List<CozeChatMessageDto> ChatHistory { get; set; }
    }

    public class CozeChatMessageDto
    {
        public string Content { get; set; }
        public string Role { get; set; }
        public string ContentType { get; set; }
        public string Type { get; set; }
    }

    public class QiXiaoXiChatInputDto
    {
        public string SessionId { get; set; }
        public string Content { get; set; }
        public string UserId { get; set; }
    }

    public class ChatOutDto
    {
        public string Content { get; set; }
    }

    public class UserDeskPetInputDto
    {
        public int UserElectricalValue { get; set; }
        public string UserId { get; set; }
        public int GoodFeelingValue { get; set; }
        public string HurdleId { get; set; }
        public int UserTime { get; set; }
    }
}
