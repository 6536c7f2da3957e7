/*
 * Controls a Wi-Fi power-on card on a serial port by sending text AT commands and parsing the text
 * replies. Open must run first: it creates and opens the port, logs startup output for two
 * seconds, then reads the module MAC. Every command then goes through SentAndReceived, which
 * writes a line, sleeps a fixed time and stores whatever arrived in the static readString. Callers
 * split that reply on CRLF and require the first line to echo the command and the last line to be
 * OK. Commands, replies and status messages collect in a static log that GetLog drains.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
namespace evreNia.Contracts.PowerOnCard
{
    /// <summary>
    /// One access point from a scan reply; string_to_WIFI_Info fills these fields from the comma
    /// separated values in this order.
    /// </summary>
    public class WIFI_Info
    {
        public WIFI_ecn ecn;
        public string ssid;
        public int rssi;
        public string mac;
        public int channel;
        public int freq_offset;
        public int freqcal_val;
        public WIFI_pairwise_cipher pairwise_cipher;
        public WIFI_pairwise_cipher group_cipher;
        public int bgn;
        public int wps;
    }
    /// <summary>
    /// Groups the same values that PowerOnCard_Set takes as separate arguments.
    /// </summary>
    public class PowerOnCard_SetInfo
    {
        public string url;
        public string heartbeat_pack;
        public string heartbeat_check_data;
        public string power_on_Pack;
        public int Time;
    }
    public class nordeTiaDevice_PowerOnCard
    {
        /// <summary>
        /// Rebuilt by ScanWiFi: cleared at its start, then filled with each parsed access point.
        /// </summary>
        public List<WIFI_Info> WIFIList = new List<WIFI_Info>();
        /// <summary>
        /// Set by GetWifiState: the second comma separated field of the state line for states 1 to
        /// 3, null for states 0 and 4, and left unchanged for any other state.
        /// </summary>
        public string WIFILinked;

        // 串口配置常量
        private const int BAUD_RATE = 115200;
        private const int DATA_BITS = 8;
        private const Parity PARITY = Parity.None;
        private const StopBits STOP_BITS = StopBits.One;
        /// <summary>
        /// These three are static, so every instance shares the last command, the last reply and
        /// one log buffer.
        /// </summary>
        private static string sentString = "";
        private static string readString = "";
        private static string log = "";
        private static readonly object logLock = new object();
        private SerialPort SerialPort;
        public string PortName { set; get; }
        public string VID { set; get; }
        public string PID { set; get; }
        public string DeviceId { set; get; }
        public string DeviceATVersion { set; get; }
        public string DeviceSDKVersion { set; get; }
        public string DeviceFWCompileTime { set; get; }
        public string DeviceBinVersion { set; get; }
        public string DevicePocVersion { set; get; }
        public string DeviceMAC { set; get; }
        private static void SetLog(string str)
        {
            lock (logLock)
            {
                log += str + "\r\n"; //记录日志
            }
        }

        /// <summary>
        /// Returns everything logged so far and empties the buffer, so each call sees only the
        /// entries added since the previous call.
        /// </summary>
        public string GetLog()
        {
            lock (logLock)
            {
                string strTempLog = log;
                log = "";
                return strTempLog; //获取在记录
            }
        }

        /// <summary>
        /// 串口数据接收处理
        /// </summary>
        private static void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Attached only while Open waits for the module to start; it overwrites readString
            // with each chunk that arrives and logs it.
            SerialPort sp = (SerialPort)sender;
            lock (logLock)
            {
                readString = sp.ReadExisting();
                SetLog(readString);
            }
        }

        /// <summary>
        /// 打开设备串口
        /// </summary>
        public bool Open()
        {
            try
            {
                // 初始化串口
                SerialPort = new SerialPort(PortName, BAUD_RATE, PARITY, DATA_BITS, STOP_BITS);
                // The handler is attached before the port opens so that output the module prints
                // at power-up lands in the log.
                SerialPort.DataReceived += SerialPort_DataReceived;

                // 打开串口
                SerialPort.Open();
                SetLog("端口 " + PortName + " 已打开。");
                // The two second wait lets start-up output arrive through the handler before any
                // command is sent.
                Thread.Sleep(2000);
                // Detached before the first command, because the handler would otherwise take
                // bytes with ReadExisting that SentAndReceived expects to read itself.
                SerialPort.DataReceived -= SerialPort_DataReceived;
                // The MAC query is the first command exchange; its result does not affect the
                // return value.
                GetDeviceMAC();
            }
            catch (Exception ex)
            {
                SetLog("打开失败: " + ex.Message);
            }
            return SerialPort != null && SerialPort.IsOpen;
        }

        /// <summary>
        /// 关闭设备串口
        /// </summary>
        public bool Close()
        {
            // 关闭串口

            try
            {
                SerialPort.Close();
            }
            catch (Exception ex)
            {

                SetLog("关闭失败: " + ex.Message);
            }
            // Returns the port state after closing, so false means the port is now closed.
            return SerialPort != null && SerialPort.IsOpen;
        }
        public bool ScanWiFi()
        {
            // The list is cleared before any step, so a failed scan leaves it empty.
            WIFIList.Clear();
            if (!InitWiFi())
            {
                SetLog("开机卡 WIFI 模块初始化失败。");
                return false;
            }
            // Station mode and a disconnect come before the scan request, and any failing step
            // stops the scan.
            if (!SetWiFi_Station())
            {
                SetLog("开机卡 WIFI 模块设置为终端模式失败。");
                return false;
            }
            if (!UnlinkWifi())
            {
                SetLog("开机卡 WIFI 模块断开 WIFI 失败。");
                return false;
            }
            // The scan reply gets a two second wait instead of the 100 ms used for short queries.
            if (!SentAndReceived("AT+CWLAP", 2000))
            {
                SetLog("获取设备 MAC 地址失败");
                return false;
            }
            string[] separator = { "\r\n" };
            string[] strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (strings[0] != sentString)
                {
                    SetLog("AT 指令校验失败");
                    return false;
                }
                if (strings[strings.Length - 1] != "OK")
                {
                    SetLog("返回值校验失败");
                    return false;
                }
                // Only lines between the echo and the final OK are parsed; lines without the
                // +CWLAP:( prefix yield null and are skipped.
                for (int i = 1; i < (strings.Length - 1); i++)
                {
                    WIFI_Info wifi = string_to_WIFI_Info(strings[i]);
                    if (wifi != null)
                    {
                        WIFIList.Add(wifi);
                    }
                }

            }
            catch (Exception)
            {
                WIFIList.Clear();
                SetLog("返回值解析失败");
                return false;
            }

            // Reached only when the echo and OK checks pass and every access point line parsed.
            return true;
        }
        public bool GetWifiState()
        {

            if (!SentAndReceived("AT+CWSTATE?", 100))
            {
                SetLog("获取设备 MAC 地址失败");
                return false;
            }
            string[] separator = { "\r\n" };
            string[] strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (strings.Length == 0)
            {

                SetLog("设备未响应");
                return false;
            }
            try
            {
                if (strings[0] != sentString)
                {
                    SetLog("AT 指令校验失败");
                    return false;
                }
                if (strings[strings.Length - 1] != "OK")
                {
                    SetLog("返回值校验失败");
                    return false;
                }
                // The separator array is reused to split the state line on commas, e.g.
                // +CWSTATE:2,X gives +CWSTATE:2 and X, and X becomes WIFILinked.
                separator[0] = ",";
                strings = strings[1].Split(separator, StringSplitOptions.RemoveEmptyEntries);
                // The log messages give each code its meaning: 0 not linked, 1 linked without
                // IPv4, 2 linked with IPv4, 3 connecting or reconnecting, 4 disconnected.
                if (strings[0] == "+CWSTATE:0")
                {
                    SetLog("开机卡当前未连接上任何 WIFI");
                    WIFILinked = null;
                }
                else if (strings[0] == "+CWSTATE:1")
                {
                    SetLog("已经连接上 WIFI，但尚未获取到 IPv4 地址: " + strings[1]);
                    WIFILinked = strings[1];
                }
                else if (strings[0] == "+CWSTATE:2")
                {
                    SetLog("已经连接上 WIFI，并已经获取到 IPv4 地址: " + strings[1]);
                    WIFILinked = strings[1];
                }
                else if (strings[0] == "+CWSTATE:3")
                {
                    SetLog("正在进行 Wi-Fi 连接或 Wi-Fi 重连: " + strings[1]);
                    WIFILinked = strings[1];
                }

                else if (strings[0] == "+CWSTATE:4")
                {
                    SetLog("开机卡已断开与 WIFI 的连接");
                    WIFILinked = null;
                }

            }
            catch (Exception)
            {

            }

            // Returns true even when the state line could not be parsed; only a failed send or a
            // failed echo or OK check gives false.
            return true;
        }
        public bool UnlinkWifi()
        {
            if (!SentAndReceived("AT+CWQAP", 100))
            {
                return false;
            }
            string[] separator = { "\r\n" };
            string[] strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (strings[0] != sentString)
                {
                    return false;
                }
                if (strings[strings.Length - 1] != "OK")
                {
                    return false;
                }
            }
            catch (Exception)
            {

                // An empty reply makes the indexing throw, and the exception is passed to the
                // caller, including ScanWiFi, whose call sits outside its try block.
                throw;
            }
            // Success also requires the follow-up state query to report no linked network.
            GetWifiState();
            if (WIFILinked != null)
            {
                return false;
            }
            return true;
        }
        public bool LinkWifi(WIFI_Info wifi, string pwd)
        {
            // The current link is dropped first; its result is ignored, so the join is attempted
            // either way.
            UnlinkWifi();
            var strSend = "";
            strSend = "AT+CWJAP=";
            // SSID and password are escaped for the quoted AT parameters, and the MAC is inserted
            // as scanned.
            strSend += "\"" + EscapeAtParameter(wifi.ssid) + "\",";
            string escapedPwd = EscapeAtParameter(pwd);
            strSend += "\"" + escapedPwd + "\",";
            strSend += "\"" + wifi.mac + "\",";
            strSend += "0,";
            strSend += "1,";
            strSend += "3,";
            strSend += "0,";
            strSend += "5,";
            strSend += "0";
            // Joining waits six seconds. The escaped password is passed as the secret so it is
            // masked wherever it appears in the logged command and reply.
            if (!SentAndReceived(strSend, 6000, escapedPwd))
            {
                SetLog("连接 WIFI 失败");
                return false;
            }
            string[] separator = { "\r\n" };
            string[] strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (strings[0] != sentString)
                {
                    SetLog("AT 指令校验失败");
                    return false;
                }
                if (strings[strings.Length - 1] != "OK")
                {
                    SetLog("返回值校验失败");
                    return false;
                }
                SetLog("连接 WIFI 成功");
            }
            catch (Exception)
            {
                SetLog("连接 WIFI 失败");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Values are inserted in quotes as given and Time as a decimal number; true means only
        /// that the command was written, since the reply is logged but not checked.
        /// </summary>
        public bool PowerOnCard_Set(string url, string heartbeat_pack, string heartbeat_check_data, string power_on_Pack, int Time)
        {
            var strSend = "";
            strSend = "AT+HTTPCLIENT_PS=";
            strSend += "3,";
            strSend += "1,";
            strSend += "\"" + url + "\",";
            strSend += ",";
            strSend += ",";
            strSend += "1,";
            strSend += "\"" + heartbeat_pack + "\",";
            strSend += "\"" + heartbeat_check_data + "\",";
            strSend += "\"" + power_on_Pack + "\",";
            strSend += Time.ToString();
            strSend = strSend == null ? "" : strSend;
            if (!SentAndReceived(strSend, 200))
            {
                SetLog("发送开机卡 心跳包参数失败");
                return false;
            }
            SetLog("发送开机卡 心跳包参数成功，该功能为测试功能，未添加返回报文验证。");
            return true;
        }
        public bool PowerOnCard_Stop()
        {

            if (!SentAndReceived("AT+HTTPCLIENT_PS_S", 100))
            {
                SetLog("发送开机卡 停止心跳包命令失败");
                return false;
            }
            SetLog("发送开机卡 停止心跳包命令成功，该功能为测试功能，未添加返回报文验证。");
            return true;
        }
        /// <summary>
        /// Shared send path for every command; it returns false only when the port is closed, so
        /// callers must judge the reply themselves.
        /// </summary>
        private bool SentAndReceived(string sent, int time, string secret = null)
        {
            if (!SerialPort.IsOpen)
            {
                SetLog("设备未成功打开，无法发送数据。");
                return false;
            }
            // Bytes already waiting are drained into the log first, so the reply read below holds
            // only what arrives after this command.
            SetLog(SerialPort.ReadExisting());

            SerialPort.Encoding = Encoding.ASCII;
            SerialPort.Write(sent + "\r\n");
            // The command is stored without CRLF, matching the echo line that callers compare
            // against after splitting the reply.
            sentString = sent;
            SetLog("Sent: " + HideSecret(sent, secret));
            // No end marker is awaited: whatever has arrived after time milliseconds is the reply,
            // and any later bytes are drained into the log by the next call.
            Thread.Sleep(time);
            readString = SerialPort.ReadExisting();
            SetLog("Read: " + HideSecret(readString, secret));
            return true;
        }
        /// <summary>
        /// Replaces every occurrence of the secret with six asterisks; null or empty text or secret
        /// returns the text unchanged.
        /// </summary>
        private static string HideSecret(string text, string secret)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(secret))
            {
                return text;
            }
            return text.Replace(secret, "******");
        }
        /// <summary>
        /// Backslashes are doubled first so the ones added for quotes and commas are not doubled
        /// again, e.g. a"b,c\ becomes a\"b\,c\\. Null or empty input is returned as is.
        /// </summary>
        private static string EscapeAtParameter(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace(",", "\\,");
        }
        private void TestMode()
        {
            if (!SerialPort.IsOpen)
            {
                SetLog("设备未成功打开，无法进入调试模式，请按 Enter 键退出。");
                Console.ReadLine();
                return;
            }
            else
            {
                SerialPort.DataReceived += SerialPort_DataReceived;
            }
            while (true)
            {
                sentString = Console.ReadLine();
                SerialPort.Encoding = Encoding.ASCII;
                SerialPort.Write(sentString + "\r\n");
                SetLog("Sent: " + sentString);
            }
        }

        public bool CheckFWVersion()
        {
            if (!SentAndReceived("AT+GMR", 100))
            {
                return false;
            }
            string[] separator = { "\r\n" };
            string[] strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            // Unlike the other parsers, the echo and OK checks sit outside the try block, so an
            // empty reply throws to the caller.
            if (strings[0] != sentString)
            {
                SetLog("AT 指令校验失败");
                return false;
            }
            if (strings[strings.Length - 1] != "OK")
            {
                SetLog("返回值校验失败");
                return false;
            }
            try
            {
                // The five reply lines after the echo are stored before any comparison, so the
                // properties hold what the module reported even when a check fails.
                DeviceATVersion = strings[1];
                DeviceSDKVersion = strings[2];
                DeviceFWCompileTime = strings[3];
                DeviceBinVersion = strings[4];
                DevicePocVersion = strings[5];
                // Each value must match its expected text exactly, spacing included; the first
                // mismatch returns false and skips the remaining checks.
                if (DeviceATVersion != "AT version:3.5.0.0-dev(b3277e0 - ESP32C3 - Jun  6 2025 10:42:42)")
                {
                    SetLog("AT 核心库版本校验失败");
                    return false;
                }
                if (DeviceSDKVersion != "SDK version:v5.5.1-643-g8ad0d3d8f2f-dirty")
                {
                    SetLog("AT 平台 SDK 版本校验失败");
                    return false;
                }
                if (DeviceFWCompileTime != "Compile time(62b05c07):Jun 19 2025 19:36:37")
                {
                    SetLog("AT 固件生成时间校验失败");
                    return false;
                }
                if (DeviceBinVersion != "Bin version:v4.1.0.0-dev(MINI-1)")
                {
                    SetLog("AT 固件版本信息校验失败");
                    return false;
                }
                if (DevicePocVersion != "Poc version 1.0.3")
                {
                    SetLog("AT 固件开机卡版本信息校验失败");
                    return false;
                }
                SetLog("AT 信息校验成功");
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }
        public bool InitWiFi()
        {
            // The current init state is queried first so that an already initialized module is not
            // initialized again.
            if (!SentAndReceived("AT+CWINIT?", 100))
            {
                SetLog("开机卡 WIFI 模块初始化状态查询失败");
                return false;
            }

            string[] separator = { "\r\n" };
            string[] strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (strings[0] != sentString)
                {
                    SetLog("AT 指令校验失败");
                    return false;
                }
                if (strings[strings.Length - 1] != "OK")
                {
                    SetLog("返回值校验失败");
                    return false;
                }
                // Any other second line, or a reply too short to index, falls through to the init
                // command below.
                if (strings[1] == "+CWINIT:1")
                {
                    SetLog("开机卡目前 WIFI 状态已初始化完成，无需再次初始化。");
                    return true;
                }
            }
            catch (Exception)
            {

            }

            int level = 1;
            string str = "AT+CWINIT=" + level.ToString();
            if (!SentAndReceived(str, 100))
            {
                SetLog("开机卡 WIFI 模块初始化指令发送失败");
                return false;
            }
            strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (strings[0] != sentString)
                {
                    SetLog("AT 指令校验失败");
                    return false;
                }
                if (strings[strings.Length - 1] != "OK")
                {
                    SetLog("返回值校验失败");
                    return false;
                }
                SetLog("开机卡 WIFI 模块初始化成功");
            }
            catch (Exception)
            {
                SetLog("开机卡 WIFI 模块初始化失败");
                return false;
            }
            return true;
        }
        public bool SetWiFi_Station()
        {
            int mode = 1;
            int mask = 1;
            string str = "AT+CWMODE=" + mode.ToString() + "," + mask.ToString();
            if (!SentAndReceived(str, 100))
            {
                SetLog("设置 WIFI 模式失败");
                return false;
            }
            string[] separator = { "\r\n" };
            string[] strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (strings[0] != sentString)
                {
                    SetLog("AT 指令校验失败");
                    return false;
                }
                if (strings[strings.Length - 1] != "OK")
                {
                    SetLog("返回值校验失败");
                    return false;
                }
                SetLog("开机卡 WIFI 模块设置为终端模式成功");
            }
            catch (Exception)
            {
                SetLog("设置 WIFI 模式失败");
                return false;
            }
            return true;
        }
        private WIFI_Info string_to_WIFI_Info(string wifiString)
        {
            WIFI_Info w = new WIFI_Info();
            string head = "+CWLAP:(";
            // Lines without the scan prefix return null, which ScanWiFi skips.
            if (!wifiString.Contains(head)) { return null; }
            wifiString = wifiString.Replace(head, "");
            head = ")";
            // Every ) and every double quote is removed, not only the outer ones, before the comma
            // split; the colons inside the MAC do not affect that split.
            wifiString = wifiString.Replace(head, "");
            head = "\"";
            wifiString = wifiString.Replace(head, "");
            string[] separator = { "," };
            // Fields are read by position, eleven in all, and Enum.Parse accepts the numeric
            // codes, e.g. a line starting 3,net,-60,aa:bb:cc:dd:ee:ff,6 gives ecn (WIFI_ecn)3,
            // ssid net, rssi -60 and channel 6.
            string[] strings = wifiString.Split(separator, StringSplitOptions.None);
            try
            {
                w.ecn = (WIFI_ecn)Enum.Parse(typeof(WIFI_ecn), strings[0]);
                w.ssid = strings[1];
                w.rssi = Convert.ToInt32(strings[2]);
                w.mac = strings[3];
                w.channel = Convert.ToInt32(strings[4]);
                w.freq_offset = Convert.ToInt32(strings[5]);
                w.freqcal_val = Convert.ToInt32(strings[6]);
                w.pairwise_cipher = (WIFI_pairwise_cipher)Enum.Parse(typeof(WIFI_pairwise_cipher), strings[7]);
                w.group_cipher = (WIFI_pairwise_cipher)Enum.Parse(typeof(WIFI_pairwise_cipher), strings[8]);
                w.bgn = Convert.ToInt32(strings[9]);
                w.wps = Convert.ToInt32(strings[10]);
            }
            catch (Exception)
            {
                // Too few fields or non-numeric text throw, and the exception reaches ScanWiFi,
                // where it ends the parsing loop.
                throw;
            }
            return w;
        }
        public bool GetDeviceMAC()
        {
            if (!SentAndReceived("AT+CIPSTAMAC?", 100))
            {
                SetLog("获取设备 MAC 地址失败");
                return false;
            }
            string[] separator = { "\r\n" };
            string[] strings = readString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (strings[0] != sentString)
                {
                    SetLog("AT 指令校验失败");
                    return false;
                }
                if (strings[strings.Length - 1] != "OK")
                {
                    SetLog("返回值校验失败");
                    return false;
                }

                // The MAC is taken as the first six colon separated hex pairs anywhere in the
                // second reply line, so quotes or a prefix around it are ignored.
                var macPattern = new Regex(@"([0-9a-fA-F]{2}:){5}[0-9a-fA-F]{2}");
                var macMatch = macPattern.Match(strings[1]);
                if (macMatch.Success)
                {
                    DeviceMAC = macMatch.Value;
                    SetLog("本机 MAC 地址为: " + DeviceMAC);
                }
                else
                {
                    // When nothing matches, DeviceMAC keeps its previous value and the method
                    // still returns true.
                    SetLog("MAC 地址解析错误");
                }
            }
            catch (Exception)
            {

                throw;
            }
            return true;
        }
    }
}
