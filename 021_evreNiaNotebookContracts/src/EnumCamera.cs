using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 摄像头
    /// </summary>
    [Flags]
    public enum EnumCamera
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 开启
        /// </summary>
        On = 1,
        /// <summary>
        /// 关闭
        /// </summary>
        Off = 2,
        ENABLE = On,
        DISABLE = Off,
        NONE = UnSupported,
        ON = On,
        OFF = Off,
        CameraOn = On,
        CameraOff = Off,
        NoCamera = UnSupported
    }
    /// <summary>
    /// Camera 控制
    /// </summary>
    public interface ICameraControl
    {
        /// <summary>
        /// 设置 Camera
        /// </summary>
        /// <param name="flag"></param>
        void SetCamera(EnumCamera flag);
        /// <summary>
        /// 获取 Camera 信息
        /// </summary>
        /// <returns></returns>
        EnumCamera GetCamera();
    }

}
