using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using evreNia.LCD.CSharp.LCD4.Core;
using torveNex.Contracts.Hardware;
using Xunit;

namespace Tests.Part026
{
    public class Lcd
    {
        [DllImport("libevreNia.NVAPI.so")]
        static extern int evreNia_Stub_I2C(byte addr, byte[] reply, int len, byte[] sent, int cap);

        static Lcd()
        {
            // Mono's SerialPort throws on setting ReceivedBytesThreshold, which only tunes the
            // DataReceived event (unused here); the setter is made a no-op as on Windows' reads.
            new HarmonyLib.Harmony("Tests.Part026").Patch(typeof(System.IO.Ports.SerialPort).GetProperty("ReceivedBytesThreshold").SetMethod,
                new HarmonyLib.HarmonyMethod(typeof(Lcd).GetMethod(nameof(Skip), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)));
            // Mono has no WMI: the ports' PnP IDs come from the pseudo-terminal panels.
            LCDCoreBase.PortDeviceIds = port => { lock (Panel.Live) return Panel.Live.Where(p => p.Port == port).Select(p => p.DeviceId).ToList(); };
        }

        static bool Skip() => false;

        public static int Cmd(byte[] f) => f[5] << 8 | f[6];

        static bool SumOk(byte[] f) => (f[f.Length - 2] << 8 | f[f.Length - 1]) == (f.Take(f.Length - 2).Sum(b => b) & 0xFFFF);

        static byte[] Frame(int flag, int cmd, params byte[] body)
        {
            var f = new byte[] { (byte)(flag >> 8), (byte)flag, 0xA9, (byte)((body.Length + 4) >> 8), (byte)(body.Length + 4), (byte)(cmd >> 8), (byte)cmd }
                .Concat(body).Concat(new byte[2]).ToArray();
            int sum = f.Take(f.Length - 2).Sum(b => b);
            f[f.Length - 2] = (byte)(sum >> 8);
            f[f.Length - 1] = (byte)sum;
            return f;
        }

        static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        /// <summary>The frames the card's I2C address was sent; reply sets what its device answers (null: none).</summary>
        static List<byte[]> I2C(byte addr, byte[] reply)
        {
            var sent = new byte[65536];
            int n = evreNia_Stub_I2C(addr, reply, reply?.Length ?? -1, sent, sent.Length);
            var frames = new List<byte[]>();
            for (int i = 0; i < n; i += frames.Last().Length)
                frames.Add(sent.Skip(i).Take((sent[i + 3] << 8 | sent[i + 4]) + 5).ToArray());
            return frames;
        }

        [Fact]
        public void Usb_serial_lcd_is_found_by_its_name_reply()
        {
            using (var panel = new Panel(f => Cmd(f) == 0xED12 ? LCDCoreBase.LCDNameByte_LCDMBoard1 : null))
            {
                var lcd = Assert.Single(LCDCoreBase.ExistLCD_GeneralCOM());
                Assert.Equal(panel.Port, lcd.ComPortName);
                Assert.Equal(LCD_IC_VERSION.LCDMboard1, lcd.LCDVersion);

                // A Bluetooth serial port is not asked.
                panel.DeviceId = @"BTHENUM\{00001101-0000-1000-8000-00805F9B34FB}";
                Assert.Empty(LCDCoreBase.ExistLCD_GeneralCOM());
                Assert.Single(panel.Frames);
            }
        }

        [Fact]
        public async Task Image_goes_to_mboard_panel_in_checked_frames()
        {
            var file = Path.GetTempFileName();
            var data = new byte[20000];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(file, data);
            using (var panel = new Panel(f =>
                Cmd(f) == 0xEA15 ? Frame(0x5A9F, 0xEA15, BE(1 << 20).Concat(BE(0)).ToArray()) :
                Cmd(f) == 0xE31C ? Frame(0x5A9F, 0xE31C, 0, 0, 1) :
                Cmd(f) == 0xE41B ? Frame(0x5A9F, 0xE31C, f[7], f[8], 1) : null))
            {
                var lcd = new LCDMboard1(panel.Port, s => { });
                await lcd.UploadImage("pic.pak", file);
                lcd.Close();
                Assert.Equal(0, lcd.UploadResult);
                Assert.Equal(100, lcd.UploadPercent);
                Assert.All(panel.Frames, f => Assert.True(SumOk(f)));
                var header = panel.Frames.Single(f => Cmd(f) == 0xE31C);
                Assert.Equal(BE(data.Length), header.Skip(8).Take(4));
                Assert.Equal(data.Sum(b => b) & 0xFFFF, header[12] << 8 | header[13]);
                Assert.Equal("pic.pak\0", Encoding.ASCII.GetString(header, 15, 8));
                var packets = panel.Frames.Where(f => Cmd(f) == 0xE41B).ToList();
                Assert.Equal(new[] { 0, 1 }, packets.Select(f => f[7] << 8 | f[8]));
                Assert.Equal(data, packets.SelectMany(f => f.Skip(9).Take(f.Length - 11)));
            }
            File.Delete(file);
        }

        [Fact]
        public void Mboard_panel_id_is_read_from_its_settings_reply()
        {
            var body = Enumerable.Repeat((byte)10, 287).ToArray();
            body[6] = 3; // frame byte 13
            using (var panel = new Panel(f => Cmd(f) == 0xE01F ? Frame(0x5A9F, 0xE01F, body) : null))
            {
                var lcd = new LCDMboard1(panel.Port);
                int id = lcd.GetID();
                lcd.Close();
                Assert.Equal(3, id);
            }
        }

        [Fact]
        public void Hardware_values_are_pushed_to_mboard_panel()
        {
            using (var panel = new Panel(f => null))
            {
                var lcd = new LCDMboard1(panel.Port);
                lcd.SetHardwareInfo(new HardwareInfo
                {
                    CPULoadInfo = new CPULoadInfo { Name = "AMD Ryzen 7 7800X3D", CoreTemp = 65 },
                    GPULoadInfo = new List<GPULoadInfo> { new GPULoadInfo { Name = "NVIDIA GeForce RTX 4070", Load = 42 } },
                });
                lcd.SetItemList(new List<LCDMboard1QueueItem> { new LCDMboard1QueueItem { Type = LCDMboard1ContentType.TwoBigData, Data1 = LCDMboard1DataType.CPUTemperature, Data2 = LCDMboard1DataType.GPULoad } });
                var f = panel.Wait(0x44BB);
                lcd.Close();
                Assert.True(SumOk(f));
                // Chinese, big digits; CPU temperature 65 then GPU load 42 (value and bar each).
                Assert.Equal(new byte[] { 3, 9, 0, 65, 65, 0, 0, 42, 42 }, f.Skip(7).Take(9));
                Assert.Equal("R7 7800X3D\0RTX 4070\0", Encoding.ASCII.GetString(f, 16, f.Length - 18));
            }
        }

        [Fact]
        public void Lcd4_on_the_card_takes_settings_and_display_mode()
        {
            I2C(0x67, null);
            Assert.Null(LCD.GetGCardLCD4sToIIC(new IntPtr(1)));

            I2C(0x67, new byte[0]);
            var lcd4 = LCD.GetGCardLCD4sToIIC(new IntPtr(1));
            Assert.False(lcd4.IsCom());
            var sent = I2C(0x67, new byte[0]);
            // Found by a setting frame, then given the ID card index + 1.
            Assert.Equal(new[] { 0xE11E, 0xEC13 }, sent.Select(Cmd));
            Assert.Equal(1, sent[1][7]);

            lcd4.Brightness = 7;
            lcd4.SetCPUName("R7");
            lcd4.SetDisplayModes(new[] { new LCD4DisplayMode { LCDModelType = LCDModelType.Time } });
            lcd4.Close();
            sent = I2C(0x67, null);
            Assert.Equal(new[] { 0xE11E, 0xDD22 }, sent.Select(Cmd));
            Assert.All(sent, f => Assert.True(SumOk(f)));
            Assert.Equal(new byte[] { 7, 50, 0, 0, 0, 0, 0, 0 }, sent[0].Skip(7).Take(8));
            Assert.Equal(BE(DateTime.Now.Year).Skip(2), sent[1].Skip(7).Take(2));
            Assert.EndsWith("R7\0GPU\0", Encoding.ASCII.GetString(sent[1], 0, sent[1].Length - 2));

            // The panel is gone, so no request is written: the queries come back empty.
            Assert.Equal(0, lcd4.GetLCDSize());
            Assert.Null(lcd4.GetSetting().StartIMG);
        }

        [Fact]
        public async Task Lcd4_on_usb_is_found_and_refuses_uploads_it_cannot_take()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[200]);
            int id = 1, free = (1 << 20) + 100;
            using (var panel = new Panel(f =>
                Cmd(f) == 0xE01F ? Frame(0xAF65, 0xE01F, 10, 50, 1, 33, 0, 1, (byte)id, 0) :
                Cmd(f) == 0xEA15 ? Frame(0xAF65, 0xEA15, BE(free).Concat(BE(8 << 20)).ToArray()) : null))
            {
                // A panel a card has claimed (ID set) is not listed among the USB ones.
                Assert.Empty(LCD.GetGCardLCD4sToCom(IntPtr.Zero));
                id = 0;
                var lcd4 = Assert.Single(LCD.GetGCardLCD4sToCom(IntPtr.Zero));
                Assert.True(lcd4.IsCom());

                // Too big for the free space less the 1 MiB kept back.
                await lcd4.UploadImage("a.pak", file);
                Assert.Equal((int)LCD4AUploadMsg.NotEnoughtMemory, lcd4.UploadResult);

                // Room enough, but the panel does not answer the file header.
                free = 4 << 20;
                await lcd4.UploadImage("a.pak", file);
                Assert.Equal((int)LCD4AUploadMsg.APIError, lcd4.UploadResult);
                lcd4.Close();
            }
            File.Delete(file);
        }
    }
}
