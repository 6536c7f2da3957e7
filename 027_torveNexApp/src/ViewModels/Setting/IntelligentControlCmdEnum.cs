/*
 * Voice or shortcut commands numbered 1 to 8, so a default 0 matches no member. Each carries a
 * Description attribute whose text matches its name, readable through System.ComponentModel.
 */
using System.ComponentModel;

namespace torveNex.App.ViewModels.Setting
{
    public enum IntelligentControlCmdEnum
    {
        [Description("关机")]
        关机 = 1,
        [Description("关闭灯光")]
        关闭灯光 = 2,
        [Description("工作模式")]
        工作模式 = 3,
        [Description("影音模式")]
        影音模式 = 4,
        [Description("待机模式")]
        待机模式 = 5,
        [Description("网易云音乐")]
        网易云音乐 = 6,
        [Description("Steam")]
        Steam = 7,
        [Description("任务管理器")]
        任务管理器 = 8
    }
}
