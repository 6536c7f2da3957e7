using System;
using System.Threading.Tasks;
using static System.Collections.Specialized.BitVector32;

namespace evreNia.Notebook.Contracts.Bluetooth
{
    /// <summary>
    /// Disabled is separate from Off and is tied to the location-services landing page flow.
    /// </summary>
    public enum EnumBTState
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown,
        /// <summary>
        /// 已打开
        /// </summary>
        On,
        /// <summary>
        /// 已关闭
        /// </summary>
        Off,

        //着陆页：启用位置服务-退出
        Disabled,
        None = Unknown,
        Ready = On,
    }

    /// <summary>
    /// A link moves from Disconnected through Connecting to Connected, and ConnectionStateChanged
    /// reports each step.
    /// </summary>
    public enum EnumBTConnectState
    {
        Disconnected,
        Connecting,
        Connected,
        disconnected = Disconnected,
    }

    /// <summary>
    /// BLE各种制冷产品的GATT/服务UUID/Notify规则
    /// </summary>
    public interface IBleProductMatcher
    {
        /// <summary>
        /// 无线设备的产品ID，与Manager一样
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// 在扫描时，如果要过滤掉 CompanyId，请在这里描述
        /// 如下：
        /// - 如果某产品使用 companyId=0x0071，就写 0x0071；
        /// - 如果该产品在两种协议下需要分别匹配 0x0071 / 0x162C，就写成 (0x0071, 0x162C)。你可以在 BleScanner 内做自定义处理。
        /// - 若不需过滤，直接返回 null
        /// </summary>
        ushort? ScanCompanyIdFilter{ get; }

        /// <summary>
        /// 收到广播报文: 根据各自 vendor 协议进行解析，生成一个 BleAdvertisementData ，方便后续UI或业务使用
        /// </summary>
        IAdvertismentParser AdvertisementParser{ get; }

        /// <summary>
        /// 判断此广播/设备是否匹配当前 Product 的规则
        /// （例如 manufacturer data中，检测 companyId + payload是否符合预期等）
        /// </summary>
        bool TryMatch(BleAdvertisementData adv, string localName);


        /// <summary>
        /// Gives the service and characteristic UUIDs to pass to IBluetoothDevice.ConnectAsync.
        /// </summary>
        BleGattProfile GetGattProfile();
    }

    /// <summary>
    /// 解析 厂商数据的 接口
    /// </summary>
    public interface IAdvertismentParser
    { 
        /// <summary>
        /// Lets the scanner choose a parser before calling Parse, so Parse only sees payloads it
        /// accepted.
        /// </summary>
        bool CanParse(ushort companyId, byte[] payload);

        /// <summary>
        /// 由厂商协议进行解析, 生成到 BleAdvertisementData.Fields
        /// </summary>
        /// <param name="companyId">发现的 厂商ID </param>
        /// <param name="payload">转换成Byte[]的 广播数据</param>
        BleAdvertisementData Parse(ushort companyId, byte[] payload);
    }


    /// <summary>
    /// 蓝牙连接接口
    /// </summary>
    public interface IBluetoothDevice
    {
        /// <summary>
        /// When autoChunk is true, data is split by the profile FragmentSize, for example 40 bytes
        /// at 16 gives 16, 16 and 8.
        /// </summary>
        Task<Boolean> SendDataAsync(Byte[] data, Boolean withResponse,Boolean autoChunk = false);
        /// <summary>
        /// Takes the whole profile so the UUIDs and fragment size travel together.
        /// </summary>
        Task<bool> ConnectAsync(BleGattProfile profile);

        /// <summary>
        /// Still present for older callers; new code should pass a BleGattProfile.
        /// </summary>
        [Obsolete("请改用 ConnectAsync(BleGattProfile)")]
        Task<Boolean> ConnectAsync(Guid serviceUuid, Guid txWithRspUuid, Guid txNoRspUuid, Guid rxUuid);


        /// <summary>
        /// Takes a classic Bluetooth MAC address, separate from the BLE link used for commands.
        /// </summary>
        Task<Boolean> ConnectAudioAsync(String classicMac);
        void Disconnect();
        /// <summary>
        /// Async counterpart of Disconnect, for callers that need to await the teardown.
        /// </summary>
        Task DisconnectAsync();

        String Name { get; }
        String MacAddress { get; }
        /// <summary>
        /// Settable so it can be updated after negotiation with the device.
        /// </summary>
        UInt32 MTU{ get; set; }    
        BleAdvertisementData AdvertisementInfo{ get;}
        event EventHandler<Byte[]>? DataReceived;
        event EventHandler<EnumBTConnectState>? ConnectionStateChanged;

    }

    /// <summary>
    /// 蓝牙扫描接口
    /// </summary>
    public interface IBleScanner
    {
        /// <summary>
        /// The argument is an IBluetoothDevice that has not been connected yet; the caller must
        /// still call ConnectAsync.
        /// </summary>
        event EventHandler<IBluetoothDevice> DeviceDiscovered;
        event EventHandler? ScanStopped;

        Boolean IsScanning { get; }


        /// <summary>
        /// Parsers should be registered before scanning so advertisements can be parsed as they are
        /// found.
        /// </summary>
        void RegisterParser(IAdvertismentParser parser);

        /// <param name="companyIdFilter">在扫到InitReport协议的蓝牙设备时，使用什么过滤器这里传参什么。目前是 company_id_filter 0x0071</param>
        /// <param name="complexFilter"></param>
        /// <returns></returns>
        Task StartScanAsync(ushort? companyIdFilter = null, Func<BleAdvertisementData, Boolean>? complexFilter = null);
        /// <summary>
        /// ScanStopped is raised when the scan stops.
        /// </summary>
        void StopScan();
    }

    /// <summary>
    /// 制冷笔记本 Vendor 协议工厂
    /// 用途：在扫描 FE2C manufacturer data 过滤出 .PCFactory.LightingControl.APD_3.0 一族的协议
    /// </summary>
    public interface IBleProtocolFactory
    {
        /// <summary>
        /// 与 IBleProductMatcher / BleProductRegistry 对齐的 ProductId
        /// </summary>
        string ProductId { get; }


        /// <summary>
        /// Returns object, so the caller casts it to the protocol type its ProductId implies, such
        /// as IWaterCoolingProtocol.
        /// </summary>
        object CreateProtocol(IBluetoothDevice device);
    }
}
