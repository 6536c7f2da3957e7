namespace evreNia.Notebook.Contracts.Bluetooth
{
    /// <summary>
    /// 通用蓝牙广播数据
    /// 当 MatchPolicy.NeedPayloadDecode=false 时使用，无需专属子类
    /// </summary>
    public sealed class GenericBleAdvertisementData : BleAdvertisementData
    {
    }
}
