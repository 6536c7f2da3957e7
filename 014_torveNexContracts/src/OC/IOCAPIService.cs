/*
 * Fan control contract for two fans: each gets a curve of points and a mode, set together or one
 * at a time, plus start and stop calls.
 */
using System.Collections.Generic;

namespace torveNex.Contracts.OC
{
    /// <summary>
    /// Only values 0, 1 and 2 exist, so FanMode.CURVE == FanMode.Custom is true and a switch cannot
    /// list both as cases.
    /// </summary>
    public enum FanMode
    {
        Auto,
        Manual,
        UserDefine,
        // 031 在 AUTO 下、034 在 CustomMode 下执行用户曲线：即 UserDefine；Auto 交还显卡自己控制
        AUTO = UserDefine,
        CustomMode = UserDefine,
        // 超频页（027 B 代）的模式：CURVE 为用户曲线，DEFAULT 交还显卡
        CURVE = UserDefine,
        MANUAL = Manual,
        DEFAULT = Auto,
        // 027 HardwareControl1 版：自定义曲线
        Custom = UserDefine
    }
    public interface IOCAPIService
    {
        void SetFanCurve(List<Point> curve1,List<Point> curve2);
        void SetFan1Curve(List<Point> curve);
        void SetFan2Curve(List<Point> curve);
        void SetFanMode(FanMode fan1Mode, FanMode fan2Mode);
        void SetFan1Mode(FanMode fanMode);
        void SetFan2Mode(FanMode fanMode);
        void Start();
        void Stop();
    }
}
