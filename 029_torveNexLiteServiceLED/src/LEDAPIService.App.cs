/*
 * The LED calls the full app (027) makes of the service beyond the lite set: the control box,
 * keyboard and USB LED families, the RGB order test, per-channel colour calibration and the board's
 * Windows 11 lighting mode.
 */
using evreNia.Contracts;
using evreNia.Contracts.LED;
using evreNia.Contracts.LED.nordeTiaLEDDevices;
using torveNex.Contracts.LED;
using System.Collections.Generic;
using System.Linq;

namespace torveNex.Lite.Service.LED
{
    public partial class LEDAPIService : ILEDAppAPIService
    {
        private nordeTiaBaseDevice nordeTiaControlBox = (nordeTiaBaseDevice)LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.ControlBox);
        private nordeTiaBaseDevice nordeTiaKeyBoard = (nordeTiaBaseDevice)LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.KeyBoard);
        private nordeTiaBaseDevice nordeTiaUSBLED = (nordeTiaBaseDevice)LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.USBLED);

        private void InitAppDevices()
        {
            logger.Info("控制盒、键盘、USB灯带设备初始化");
            nordeTiaControlBox.Init();
            nordeTiaKeyBoard.Init();
            nordeTiaUSBLED.Init();
        }

        // 027 的新版页面按通道读取显卡、主板、内存设备（旧版的同名调用返回 nordeTia*_Device）
        nordeTiaLEDDevice[] ILEDAppAPIService.GetiGameGCardSpaceCalc() => nordeTiaGCard.GetDeviceList();
        nordeTiaLEDDevice[] ILEDAppAPIService.GetiGameMBoardSpaceCalc() => nordeTiaMBoard.GetDeviceList();
        nordeTiaLEDDevice[] ILEDAppAPIService.GetiGameDRAMSpaceCalc() => nordeTiaDRAM.GetDeviceList();
        public nordeTiaLEDDevice[] GetiGameControlBoxSpaceCalc() => nordeTiaControlBox.GetDeviceList();
        public nordeTiaLEDDevice[] GetiGameKeyBoardSpaceCalc() => nordeTiaKeyBoard.GetDeviceList();
        public nordeTiaLEDDevice[] GetiGameUSBLEDSpaceCalc() => nordeTiaUSBLED.GetDeviceList();

        private nordeTiaBaseDevice[] Families => new nordeTiaBaseDevice[] { nordeTiaGCard, nordeTiaMBoard, nordeTiaDRAM, nordeTiaControlBox, nordeTiaKeyBoard, nordeTiaUSBLED };

        private static readonly evreNia_DeviceType[] FamilyTypes = { evreNia_DeviceType.GraphicsCard, evreNia_DeviceType.MotherBoard, evreNia_DeviceType.DRAM, evreNia_DeviceType.ControlBox, evreNia_DeviceType.Keyboard, evreNia_DeviceType.USB };

        /// <summary>
        /// 获取指定类型设备各通道的颜色校准值
        /// </summary>
        public List<DeviceChannelInfo> GetLEDDeviceChannel(evreNia_DeviceType deviceType)
        {
            var family = Families[System.Array.IndexOf(FamilyTypes, deviceType)];
            return family.GetDeviceList()?.Select(d => new DeviceChannelInfo
            {
                Id = d.DeviceID,
                DeviceName = d.Name,
                ChannelInfos = d.Channel.Select(c => new RGBChannelInfo { Index = c.ChannelIndex, R = c.Calibration.R, G = c.Calibration.G, B = c.Calibration.B }).ToList()
            }).ToList();
        }

        /// <summary>
        /// 设置设备通道的颜色校准值并重新应用灯效
        /// </summary>
        public void SetLEDDeviceChannel(string id, int channelIndex, float r, float g, float b)
        {
            logger.Info($"设置设备{id}通道{channelIndex}颜色校准：R{r} G{g} B{b}");
            foreach (var family in Families)
            {
                var devices = family.GetDeviceList() ?? new nordeTiaLEDDevice[0];
                for (int i = 0; i < devices.Length; i++)
                {
                    if (devices[i].DeviceID == id)
                    {
                        family.SetChannelCalibration(i, channelIndex, r, g, b);
                    }
                }
            }
        }

        /// <summary>
        /// 灯序测试：只点亮设备的指定通道，显示测试颜色
        /// </summary>
        public void SetOrderTest(string deviceId, int channelIndex, nordeTiaEasyCalc_LEDParameter lightingParam)
        {
            logger.Info($"灯序测试,ID:{deviceId} 通道:{channelIndex}");
            lightingParam.FPS = LEDFPS;
            foreach (var family in new[] { nordeTiaMBoard, nordeTiaControlBox, nordeTiaUSBLED })
            {
                foreach (var device in (family.GetDeviceList() ?? new nordeTiaLEDDevice[0]).Where(d => d.DeviceID == deviceId))
                {
                    for (int c = 0; c < device.Channel.Length; c++)
                    {
                        family.SetChannelEnable(device, c, c == channelIndex);
                    }
                    family.Set_DeviceCalc(device, lightingParam);
                }
            }
        }

        /// <summary>
        /// 键盘是否有可由灯效计算器驱动的灯（有灯光通道）
        /// </summary>
        public bool Get_KeyBoardLEDState(string id) => Find(nordeTiaKeyBoard, id)?.ChannelCount > 0;

        /// <summary>
        /// 键盘型号标志（nordeTiaKeyBoard_DeviceFlag），未找到为 0
        /// </summary>
        public int Get_KeyBoardFlag(string id) => Find(nordeTiaKeyBoard, id)?.DeviceFlag ?? 0;

        /// <summary>
        /// 键盘当前硬件模式（nordeTiaKeyBoard_get_current_mode_Command）
        /// </summary>
        public int Get_KeyBoardComMode(string id)
        {
            var device = Find(nordeTiaKeyBoard, id);
            return device == null ? 0 : (int)((nordeTiaKeyBoard)nordeTiaKeyBoard).Get_ComMode(device.Value);
        }

        public void Set_KeyBoardVIA(string id)
        {
            logger.Info("设置键盘VIA模式：" + id);
            var device = Find(nordeTiaKeyBoard, id);
            if (device != null)
            {
                ((nordeTiaKeyBoard)nordeTiaKeyBoard).Set_VIA(device.Value);
            }
        }

        /// <summary>
        /// 控制盒是否处于外接同步
        /// </summary>
        public bool nordeTiaControlBox_IsOpenExternal(string id)
        {
            var device = Find(nordeTiaControlBox, id);
            return device != null && ((nordeTiaControlBox)nordeTiaControlBox).nordeTiaControlBox_IsExternal(nordeTiaControlBox.GetDevice_Buffer()[device.Value.DeviceIndex]);
        }

        /// <summary>
        /// 控制盒切换为外接同步
        /// </summary>
        public void nordeTiaControlBox_Set_CMD(string id)
        {
            logger.Info("控制盒外接同步：" + id);
            var device = Find(nordeTiaControlBox, id);
            if (device != null)
            {
                ((nordeTiaControlBox)nordeTiaControlBox).nordeTiaControlBox_Set_CMD(nordeTiaControlBox.GetDevice_Buffer()[device.Value.DeviceIndex]);
            }
        }

        private static nordeTiaLEDDevice? Find(nordeTiaBaseDevice family, string id)
        {
            foreach (var device in family.GetDeviceList() ?? new nordeTiaLEDDevice[0])
            {
                if (device.DeviceID == id)
                {
                    return device;
                }
            }
            return null;
        }

        public bool GetMBoardWin11Support() => nordeTiaMBoard.GetDeviceList()?.Any(d => d.Win11Support) == true;

        public bool GetMBoardWin11Mode() => nordeTiaMBoard.GetDeviceList()?.Any(d => d.LEDCalcMode == nordeTiaLEDCalcMode.Win11Mode) == true;

        /// <summary>
        /// 开启时交给系统（Win11）控制主板灯光，关闭时恢复保存的灯效
        /// </summary>
        public void SetMBoardWin11Mode(bool win11Mode)
        {
            logger.Info("设置主板Win11灯光模式：" + win11Mode);
            if (!win11Mode)
            {
                InitConfig();
                return;
            }
            foreach (var device in nordeTiaMBoard.GetDeviceList().Where(d => d.Win11Support))
            {
                nordeTiaMBoard.Set_Win11Mode(device);
            }
        }

        private nordeTiaTransfer transfer;

        /// <summary>
        /// 壁纸灯光同步：打开时把灯效数据交给壁纸程序
        /// </summary>
        public void Set_Mode(bool isOpen)
        {
            logger.Info("壁纸灯光同步：" + isOpen);
            if (transfer == null)
            {
                transfer = new nordeTiaTransfer();
                transfer.Init();
            }
            transfer.Set_Mode(isOpen ? 1 : 0);
        }
    }
}
