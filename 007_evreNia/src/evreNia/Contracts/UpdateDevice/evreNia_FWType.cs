/*
 * Which firmware part an update targets; Unknow is the default 0.
 */
namespace evreNia.Contracts.UpdateDevice
{
    public enum evreNia_FWType
    {
        Unknow,

        LED,//游戏灯效部分
        LCD,//LCD屏幕部分
    }
}
