using System.Collections.Generic;

namespace iGCExtendsModels.VPet
{
    public enum ReplyAction
    {
        Chat,
        AdventureInfo,
        DisplayEmoji,
        ColseVPet,
        VPetNotice,
        COLSE
    }

    /// <summary>
    /// 桌宠消息：Content 为按 Action 序列化的 JSON
    /// </summary>
    public class Response
    {
        public ReplyAction Action { get; set; }
        public string Content { get; set; }
    }

    public class Message
    {
        public string Content { get; set; }
    }

    public class DisplayGraph
    {
        public DisplayGraph(int Type, string Name)
        {
            this.Type = Type;
            this.Name = Name;
        }
        public int Type { get; set; }
        public string Name { get; set; }
    }

    public enum AdventureType
    {
        ConfirmationByPassOption,
        ConfirmationAdventureOption,
        GetHurdles,
        ChallengeSelectionOption,
        SendContentToOutgoingOption,
        ChallengeSuccessfulPageContent,
        ChallengeFailedPageContent
    }

    public class AdventureInfo
    {
        public AdventureType AdventureType { get; set; }
        public object Content { get; set; }
    }

    public class Hurdles
    {
        public string HurdleName { get; set; }
        public string Background { get; set; }
        public string GameRule { get; set; }
        public string HeadImgFile { get; set; }
    }

    public class OptionsInfo
    {
        public string Content { get; set; }
        public List<string> Options { get; set; }
    }
}
