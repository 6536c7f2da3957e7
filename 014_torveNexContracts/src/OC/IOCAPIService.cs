using System.Collections.Generic;

namespace torveNex.Contracts.OC
{
    public enum FanMode
    {
        Auto,
        Manual,
        UserDefine,
        AUTO = Auto,
        CustomMode = UserDefine,
        DEFAULT = Auto,
        MANUAL = Manual,
        CURVE = UserDefine,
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
