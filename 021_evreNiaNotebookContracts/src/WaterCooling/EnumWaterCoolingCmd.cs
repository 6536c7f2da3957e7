namespace evreNia.Notebook.Contracts.WaterCooling
{
    /// <summary>
    /// 水冷设备与APP的命令集
    /// </summary>
    public enum EnumWaterCoolingCmd : byte
    {
        /// <summary>
        /// 调整EQ模式 温度阈值 外设灯效 Tube已废弃
        /// | byte0 | byte1 | byte2 | byte3-byte6 | byte7 | byte8 | byte9 | byte10 | byte11 | byte12 |
        /// | ----- | --------- | ------- | ----------- | ----- | ------------ | -------------- | -------------- | ---------- | ------ |
        /// | 命令码 | 模式id | Reserve | Reserve | Radia Light | 温度阈值1 | 温度阈值2 | 温度阈值3 | 温度阈值4 | Tube Light |
        /// | 0x20 | | | | 0x93:随循环<br/>0x94:不随循环 | | | | | 0xA4:随循环<br/>0xA5:不随循环 |
        /// </summary>
        SetEq = 0X20,
        /// <summary>
        /// 设置定时关机
        /// </summary>
        SetScheduledShutdown = 0X23,
        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        FactoryReset = 0X24,
        /// <summary>
        /// 设置风扇设置 0x25
        /// </summary>
        SetFanControl = 0X25,
        /// <summary>
        /// 设置水泵设置 0x26
        /// </summary>
        SetPumpControl = 0X26,
        /// <summary>
        /// 刷新状态
        /// </summary>
        GetStatus = 0X27,
        /// <summary>
        /// bit[0:3]刷新风扇状态 bit[4:7]刷新水泵状态
        /// 0x01 FAN 图标
        /// 0x02 Water Pump 图标
        /// 0x03 温度
        /// 0x04 色卡数据
        /// 0x08 固件版本
        /// 0x30 全部传感器状态包括 GPU 温度，CPU 温度和 CPU 占用
        /// 0xFF 仅限蓝牙MTU
        /// </summary>
        NotifyStatus = 0X28,
        /// <summary>
        /// 清楚配对信息 0x2A
        /// </summary>
        ClearPairing = 0X2A,
        /// <summary>
        /// APP主动下发当前CPU资源占用 内部设备开启tube灯效时需根据 CPU利用率 控制tube灯效
        /// //byte3[0:7] CPU利用率
        /// </summary>
        SyncHardwareTemp = 0x2B,
        /// <summary>
        /// 获取OTA信息
        /// </summary>
        OtaGetInfo = 0xA0,
        /// <summary>
        /// OTA开始
        /// </summary>
        OtaStart = 0xA1,
        /// <summary>
        /// OTA发送数据
        /// </summary>
        OtaSendData = 0xA2,
        /// <summary>
        /// OTA状态
        /// </summary>
        OtaState = 0xA3,
        EqSet = SetEq,
        TimerSwitchSet = SetScheduledShutdown,
        FanSetDuty = SetFanControl,
        PumpSetDuty = SetPumpControl,
        DeviceInfoQuery = GetStatus,
        DeviceReport = NotifyStatus,
        ClearPairingRecord = ClearPairing,
        OtaStateNotify = OtaState
    }
    /// <summary>
    /// NotifyStatus 的 Payload由 byte(Type) 拼接 payload
    /// </summary>
    public enum EnumNotifyType : byte
    {
        /// <summary>
        /// Each value is the type byte that prefixes a NotifyStatus payload, so it must match the
        /// device side exactly.
        /// </summary>
        FanStatus = 0x01,
        PumpStatus= 0x02,
        TemperatureStatus=  0x03,
        /// <summary>
        /// Written in decimal, but 04 is the same as 0x04, the colour-card data type.
        /// </summary>
        EqCurrent = 04,
        FirmwareVersion = 0x08,
        BluetoothName = 0x09,
        /// <summary>
        /// 0x10 is the hex value sixteen, not decimal ten, so it must not be confused with a bit
        /// position.
        /// </summary>
        FirmwareCrc = 0x10,
        EqAllParams = 0x11,
        /// <summary>
        /// 0x30 covers GPU temperature, CPU temperature and CPU usage reported together in one
        /// payload.
        /// </summary>
        AllSensorStatus = 0x30,
        /// <summary>
        /// Used only for reporting the Bluetooth MTU, not as a sensor status.
        /// </summary>
        BusinessMtu = 0xFF,
        TempStatus = TemperatureStatus,
        EqCurrentQuery = EqCurrent,
        EqParamsQuery = EqAllParams,
        AllSensorData = AllSensorStatus,
        // 010's protocol reads 0x08 as a timestamp, 0x10 as the build date / firmware checksum, 0xFF as the OTA version
        Timestamp = 0x08,
        BuildBuildDate = 0x10,
        FirmwareChecksum = 0x10,
        OtaVersion = 0xFF,
        DevInfo = BusinessMtu,
        AllStatus = AllSensorStatus,
        WaterTemp = TemperatureStatus,
        FanSpeed = FanStatus,
        PumpSpeed = PumpStatus,
    }


    /// <summary>
    /// 风扇模式
    /// </summary>
    public enum EnumFanMode
    {
        /// <summary>
        /// Zero is the only non-bit value, so a mask of zero reads as no supported fan mode.
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 静音
        /// </summary>
        Quite = 1,
        /// <summary>
        /// 平衡
        /// </summary>
        Balance = 1 << 1,
        /// <summary>
        /// 最大
        /// </summary>
        Max = 1 << 2,
        /// <summary>
        /// 自定义
        /// </summary>
        Custom = 1 << 3,
        BalanceMode = Balance,
        CustomMode = Custom,
        AUTO = Custom,
        FullSpeed = Max,
        Large = 1 << 4,
        Ultra = 1 << 5,
        SolidState = 1 << 6,
    }

    /// <summary>
    /// EQ 模式
    /// </summary>
    public enum EnumEQModeCommand : byte
    {
        /// <summary>
        /// These ids are sent as the mode id byte after the SetEq command code, so they must match
        /// the device firmware.
        /// </summary>
        Default = 0,
        Pop = 1,
        Rock = 2,
        Jazz = 3,
        Classical = 4,
        Country = 5,
        /// <summary>
        /// 用户自定义
        /// </summary>
        Custom = 0x20
    }

    /// <summary>
    /// 风扇 操作
    /// </summary>
    public enum EnumFanCommand : byte
    {
        /// <summary>
        /// 强制停止
        /// </summary>
        Off,
        /// <summary>
        /// 强制转动
        /// </summary>
        On,
        /// <summary>
        /// 自动
        /// </summary>
        Auto,
        AUTO = Auto,
        Normal = On,
        FullSpeed = On,
        Abnormal = Off,
    }


    /// <summary>
    /// 水泵 操作
    /// </summary>
    public enum EnumPumpCommand : byte
    {
        /// <summary>
        /// 强制停止
        /// </summary>
        Off,
        /// <summary>
        /// 强制转动
        /// </summary>
        On,
        /// <summary>
        /// 自动
        /// </summary>
        Auto,
        Soft = Auto,
        FullSpeed = On,
    }
}
