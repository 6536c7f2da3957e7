/*
 * Keeps a fixed table of keyboard entries keyed by VID and PID, and detects which keyboard is
 * attached by passing each pair in table order to USB.WhoUsbDevice. The first pair that returns
 * any device wins and is remembered in the static SelectedKeyboardMappingItem. DeviceName comes
 * from Language resources, which are read when the table is built. UpdateKeyboardMappingToLanguage
 * therefore rebuilds the table and finds the remembered pair again to get names in the current
 * language. GetKeyboardMappingInfo must succeed before UpdateKeyboardMappingToLanguage can return
 * true, and all of this state is static and shared.
 */
using torveNex.Hardware.ComputerInfo.Wmic;
using System.Collections.Generic;
using System.Linq;

namespace torveNex.App.Common.Device
{
    //设备实际名字和设备VID/PID映射关系
    public class KeyboardMappingItem
    {
        //设备名称
        public string DeviceName { get; set; }
        //实际产品名称
        public string ProductName { get; set; }
        //VID PID
        public ushort VID { get; set; }
        public ushort PID { get; set; }
    }

    public class KeyboardMappings
    {
        //explain：这里把VID和PID的映射关系保存到了C#代码中
        //explain：后续如果某个设备支持视觉灯效 新增设备需要VID和PID的映射关系 请在该集合中增加
        public static List<KeyboardMappingItem> AllKeyboardMappings = new List<KeyboardMappingItem>();


        /// <summary>
        /// Stays null until GetKeyboardMappingInfo finds a connected keyboard. It points at an item
        /// from a list that is later cleared and rebuilt, so later lookups match it by VID and PID,
        /// not by reference.
        /// </summary>
        public static KeyboardMappingItem SelectedKeyboardMappingItem = null;

        /// <summary>
        /// Rebuilds the list from scratch on every call, so each DeviceName is read again from
        /// Language and picks up the current language.
        /// </summary>
        public static void LoadAllKeyboardMappings()
        {
            // Clearing first keeps repeated loads from adding duplicate entries.
            AllKeyboardMappings.Clear();
            // Order matters, because detection stops at the first pair found; several entries
            // share the same DeviceName or ProductName but have different IDs.
            var items = new KeyboardMappingItem[]
         {
                new KeyboardMappingItem  { DeviceName=Language.SystemInfoView_BS0053,ProductName="PrismKeyboard",VID=0x258a,PID=0x002a },//VID;PID 镭云亮光
                new KeyboardMappingItem  { DeviceName=Language.SystemInfoView_BS0053,ProductName="PrismKeyboard",VID=0x2ea8,PID=0x2122 },//【VID;PID】 镭云炫光
                new KeyboardMappingItem  { DeviceName=Language.SystemInfoView_BS0054,ProductName="Prism KB8Pro",VID=0x362d,PID=0x1315 },//VID;PID 机械键盘 KB8 PRO
                new KeyboardMappingItem  { DeviceName=Language.SystemInfoView_BS0069,ProductName="Prism QY X98",VID=0x05ac,PID=0x024f },// X98 QY
                new KeyboardMappingItem  { DeviceName=Language.SystemInfoView_BS0070,ProductName="PRISM XC87 CQ",VID=0x362d,PID=0x1709 },//XC87 Pro 
                new KeyboardMappingItem  { DeviceName=Language.SystemInfoView_BS0070,ProductName="PRISM XC87 HQ",VID=0x362d,PID=0x1715 },//XC87 Pro 
                new KeyboardMappingItem  { DeviceName=Language.SystemInfoView_BS0069,ProductName="PRISM QingYuX98Ultra",VID=0x3151,PID=0x5030 },//青玉 X98 ULTRA_V1.0外接键盘V1.0(Wereless)
                new KeyboardMappingItem  { DeviceName=Language.SystemInfoView_BS0071,ProductName="MAG 60",VID=0x362d,PID=0x171f }//MAG60
         };

            AllKeyboardMappings.AddRange(items);

        }

        //获取键盘设备的友好名字和实际产品名称
        public static bool GetKeyboardMappingInfo(out string DeviceName, out string ProductName)
        {
            // Reloads the table on every call, so the names returned follow the current language.
            LoadAllKeyboardMappings();
            // Both outputs stay empty strings when no keyboard in the table is connected.
            DeviceName = ProductName = "";
            bool isFound = false;
            foreach (var item in AllKeyboardMappings)
            {
                if (!isFound)
                {
                    ushort VID = item.VID;
                    ushort PID = item.PID;
                    var devices = USB.WhoUsbDevice(VID, PID);
                    // A null or empty result means no device has this VID and PID, and the loop
                    // moves on to the next entry.
                    if (devices != null && devices.Length > 0)
                    {
                        isFound = true;
                        DeviceName = item.DeviceName;
                        ProductName = item.ProductName;
                        // Remembered so that a later language switch can look up the same pair
                        // again without probing USB.
                        SelectedKeyboardMappingItem = item;
                        return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// 初始化的时候获取完键盘的VID和PID，切换语言的时候需要更新产品名称返回
        /// </summary>
        /// <param name="DeviceName"></param>
        /// <param name="ProductName"></param>
        /// <returns></returns>
        public static bool UpdateKeyboardMappingToLanguage(out string DeviceName, out string ProductName)
        {
            DeviceName = ProductName = "";
            // Returns false, with empty outputs, if detection has not run yet or found no
            // keyboard.
            if (SelectedKeyboardMappingItem == null)
            {
                return false;
            }
            LoadAllKeyboardMappings();
            //选择匹配VID和PID的项
            var item = AllKeyboardMappings.FirstOrDefault(x => x.VID == SelectedKeyboardMappingItem.VID && x.PID == SelectedKeyboardMappingItem.PID);
            DeviceName = ProductName = "";
            if (item != null)
            {
                DeviceName = item.DeviceName;
                ProductName = item.ProductName;
                return true;
            }
            return false;
        }

    }

}
