using evreNia.Notebook.Contracts.Bluetooth;
using evreNia.Notebook.Contracts.WaterCooling;
using System;
using System.Threading.Tasks;

namespace evreNia.Notebook.Contracts.Bluetooth.WaterCooling
{
    /// <summary>
    /// Commands map to EnumWaterCoolingCmd codes; each method returns a task that resolves to
    /// whether the send succeeded.
    /// </summary>
    public interface IWaterCoolingProtocol
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="device"></param>
        void Initialize(IBluetoothDevice device);

        /// <summary>
        /// 最大单个数据包长度
        /// </summary>
        int MaxPayloadMtu { get; set; }
        #region cmd逻辑
        /// <summary>
        /// 设置EQ
        /// </summary>
        /// <param name="eqSettings"></param>
        /// <returns></returns>
        Task<bool> SetEqAsync(EqSettings eqSettings);

        /// <summary>
        /// 设置定时关机
        /// </summary>
        /// <param name="minutes"></param>
        /// <returns></returns>
        Task<bool> SetScheduledShutdownAsync(Byte minutes);

        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        /// <returns></returns>
        Task<bool> FactoryResetAsync();

        /// <summary>
        /// 设置风扇
        /// </summary>
        /// <param name="target"></param>
        /// <param name="duty"></param>
        /// <returns></returns>
        Task<bool> SetFanDutyAsync(EnumFanCommand target, Byte duty);

        /// <summary>
        /// 设置泵 
        /// </summary>
        /// <param name="pumpSwitch"></param>
        /// <param name="duty"></param>
        /// <returns></returns>
        Task<bool> SetPumpDutyAsync(EnumPumpCommand pumpSwitch,Byte duty);

        /// <summary>
        /// 清除配对信息
        /// </summary>
        /// <returns></returns>
        Task<bool> ClearPairingRecordAsync();

        /// <summary>
        /// 接收设备状态Notify
        /// </summary>
        event EventHandler<WaterCoolingNotifyEventArgs>? OnDeviceReported;

        /// <summary>
        /// 主动请求状态信息， 与SetFanDutyAsync对应  
        /// </summary>
        /// <param name="infoType"></param>
        /// <returns></returns>
        Task<object?> GetDeviceStatusAsync(EnumNotifyType infoType);
        #endregion
        #region OTA逻辑
        /// <summary>
        /// The name expects a 12-byte request payload; the result is null when no info reply
        /// arrives.
        /// </summary>
        Task<Byte[]?> RequestOtaGetInfoAsync(Byte[] requestPayload12);


        /// <summary>
        /// Starts the update session, and must be sent before any firmware chunk.
        /// </summary>
        Task<Boolean> SendOtaStartAsync(byte[] payload);


        /// <summary>
        /// Each chunk is sent separately; the caller must size chunks to fit MaxPayloadMtu.
        /// </summary>
        Task<Boolean> SendOtaSendDataAsync(byte[] firmwareChunk);


        /// <summary>
        /// Raised when the device reports an OTA state, so progress and failures arrive
        /// asynchronously.
        /// </summary>
        event EventHandler<OtaStateNotifiedEventArgs>? OtaStateNotified;
        #endregion
    }
}
