/*
 * Implements the BLE link layer and protocol for the water cooler. Outgoing messages are split
 * into frames, and incoming notifications are reassembled into packets. Every frame has a 5-byte
 * header: sequence/flags, cmd, cmdType, packSum and data length. The factory creates a
 * WaterCoolingProtocol, and Initialize attaches a WaterCoolingPacketHandler to the device's
 * DataReceived. Completed packets either finish a pending request (cmdType 0x02) or raise report
 * events (cmdType 0x03). Requests register a TaskCompletionSource keyed by command before writing
 * fragments with cmdType 0x01, then wait for the reply or a timeout. Payload fields in reports and
 * queries are TLV records decoded by BleTlvHelper and typed by ParseTlvValue.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Linq;
using evreNia.Notebook.Contracts.Bluetooth;
using evreNia.Notebook.Contracts.Bluetooth.WaterCooling;
using evreNia.Notebook.Contracts.WaterCooling;

namespace evreNia.Bluetooth.WaterCooling
{
    /// <summary>
    /// TLV 实体结构
    /// </summary>
    internal class TlvEntity
    {
        public byte Type { get; set; }
        /// <summary>
        /// Set by Decrypt from the wire; Encrypt ignores it and writes the length of Value instead.
        /// </summary>
        public byte Length { get; set; }
        public byte[] Value { get; set; }
    }

    /// <summary>
    /// TLV (Type-Length-Value) 解析与封包助手
    /// </summary>
    internal static class BleTlvHelper
    {
        /// <summary>
        /// Parses rather than deciphers. It walks consecutive type, length, value records: for
        /// example, 01 02 AA BB 03 00 yields type 1 with value AA BB and type 3 with an empty
        /// value. A single trailing byte is ignored.
        /// </summary>
        public static List<TlvEntity> Decrypt(byte[] payload)
        {
            List<TlvEntity> list = new List<TlvEntity>();
            if (payload == null || payload.Length < 2) return list;

            int offset = 0;
            while (offset + 2 <= payload.Length)
            {
                byte type = payload[offset];
                byte length = payload[offset + 1];

                // A record whose declared length runs past the end stops parsing; the entries read
                // before it are still returned.
                if (offset + 2 + length > payload.Length)
                {
                    break;
                }

                byte[] value = new byte[length];
                if (length > 0)
                {
                    Array.Copy(payload, offset + 2, value, 0, length);
                }

                list.Add(new TlvEntity { Type = type, Length = length, Value = value });
                offset += 2 + length;
            }
            return list;
        }

        /// <summary>
        /// Writes each entity as type, length, value in order. A null Value becomes a zero-length
        /// record, and a null collection gives an empty array.
        /// </summary>
        public static byte[] Encrypt(IEnumerable<TlvEntity> entities)
        {
            List<byte> buffer = new List<byte>();
            if (entities != null)
            {
                foreach (var e in entities)
                {
                    buffer.Add(e.Type);
                    byte length = (byte)(e.Value?.Length ?? 0);
                    buffer.Add(length);
                    if (length > 0)
                    {
                        buffer.AddRange(e.Value);
                    }
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// With an empty value this gives the two bytes [type, 0x00], which GetDeviceStatusAsync
        /// sends as a query.
        /// </summary>
        public static byte[] BuildSingleTlv(byte type, byte[] value)
        {
            return Encrypt(new[] { new TlvEntity { Type = type, Value = value } });
        }
    }

    /// <summary>
    /// 风扇信道状态模型
    /// </summary>
    public class FanStatusModel
    {
        public EnumFanCommand Mode1 { get; set; }
        public EnumFanCommand Mode2 { get; set; }
        public ushort Rpm1 { get; set; }
        public ushort Rpm2 { get; set; }
    }

    /// <summary>
    /// 水泵状态模型
    /// </summary>
    public class PumpStatusModel
    {
        public EnumPumpCommand PumpMode { get; set; }
        /// <summary>
        /// Integer part plus hundredths, decoded in ParseTlvValue.
        /// </summary>
        public float FlowSpeed { get; set; }
        public bool IsNormal { get; set; }
    }

    /// <summary>
    /// 全量传感器状态模型
    /// </summary>
    public class AllSensorStatusModel
    {
        public FanStatusModel Fan { get; set; }
        public PumpStatusModel Pump { get; set; }
        public TempStatusModel Temp { get; set; }
    }

    /// <summary>
    /// 温度状态模型
    /// </summary>
    public class TempStatusModel
    {
        /// <summary>
        /// Integer part plus hundredths. When both source bytes are 0xFF the matching IsAnomaly
        /// flag is set, and the temperature still computes to 257.55.
        /// </summary>
        public float Temp1 { get; set; }
        public float Temp2 { get; set; }
        public bool IsAnomaly1 { get; set; }
        public bool IsAnomaly2 { get; set; }
    }

    /// <summary>
    /// EQ 全量模式预设返回模型
    /// </summary>
    public class EqAllParamsResponse
    {
        public byte BandCount { get; set; }
        /// <summary>
        /// Initialized so callers can add presets without a null check.
        /// </summary>
        public List<EqSettings> ModePresets { get; set; } = new List<EqSettings>();
    }

    /// <summary>
    /// One reassembled message. SeqNum is the low nibble and IsEncrypted is bit 7 of header byte 0,
    /// and Payload joins the data of all its frames.
    /// </summary>
    public class WaterCoolingBlePacket
    {
        public byte SeqNum { get; set; }
        public bool IsEncrypted { get; set; }
        public byte Cmd { get; set; }
        public byte CmdType { get; set; }
        public byte[] Payload { get; set; }
    }

    public static class WaterCoolingBleProducts
    {
        /// <summary>
        /// 注册该插件包含的所有协议类
        /// </summary>
        public static void Register(BleProductRegistry registry)
        {
            // 自动扫描包含该产品工具类型的当前程序集进行注册
            registry.RegisterFromAssembly(typeof(WaterCoolingProductMatcher).Assembly);
        }
    }

    public static class WaterCoolingGattProfile
    {
        /// <summary>
        /// Each UUID is a 16-bit short ID expanded with the standard Bluetooth base UUID.
        /// </summary>
        public static readonly BleGattProfile Default = new BleGattProfile
        {
            ServiceUuid               = Guid.Parse("0000FDB3-0000-1000-8000-00805F9B34FB"),
            WriteWithResponseUuid     = Guid.Parse("0000FF16-0000-1000-8000-00805F9B34FB"),
            WriteWithoutResponseUuid  = Guid.Parse("0000FF17-0000-1000-8000-00805F9B34FB"),
            NotifyUuid                = Guid.Parse("0000FF18-0000-1000-8000-00805F9B34FB"),
        };
    }

    /// <summary>
    /// Keeps per-connection state: the outgoing sequence counter, raw bytes not yet forming a full
    /// frame, and the message being reassembled. Frames from one link should therefore go through
    /// one instance.
    /// </summary>
    public class WaterCoolingPacketHandler : IBlePacketHandler<WaterCoolingBlePacket>
    {
        /// <summary>
        /// Bytes can stay here across calls until a whole frame (5 + length bytes) has arrived.
        /// </summary>
        private readonly List<byte> _receiveBuffer = new List<byte>();
        private byte _currentSeqNum;

        /// <summary>
        /// Reassembly state: the first frame's header fields, the frame count it announced, the
        /// frames counted so far and their joined data.
        /// </summary>
        private WaterCoolingBlePacket _pendingPacket;
        private int _expectedFrames;
        private int _receivedFrames;
        private readonly List<byte> _pendingPayload = new List<byte>();

        /// <summary>
        /// 外部调用，计算分包
        /// </summary>
        public IEnumerable<byte[]> FragmentData(byte cmd, byte cmdType, byte[] payload, int maxPacketLength)
        {
            // maxPacketLength includes the 5-byte header, so at least one data byte per frame must
            // remain.
            if (maxPacketLength <= 5)
            {
                throw new ArgumentException("MTU size must be > 5 bytes to hold the header.");
            }

            payload = payload ?? new byte[0];
            int maxDataPerFrame = maxPacketLength - 5;
            // Example: 40 payload bytes with maxPacketLength 20 give 15 bytes per frame, so 3
            // frames carrying 15, 15 and 10 bytes, with packSum 0x20, 0x21 and 0x22.
            int totalFrames = (int)Math.Ceiling((double)payload.Length / maxDataPerFrame);
            // An empty payload still produces one header-only frame with length 0.
            if (totalFrames == 0) totalFrames = 1;
            // Frame count and index each have 4 bits in packSum. At maxPacketLength 20 this caps a
            // message at 16 × 15 = 240 bytes.
            if (totalFrames > 16)
            {
                throw new Exception("Payload is too large. Max allowed frames by format is 16.");
            }

            // Frames are built into a list at call time, so the sequence number advances when
            // FragmentData is called, not when the frames are written.
            List<byte[]> fragments = new List<byte[]>();
            int payloadOffset = 0;

            for (int i = 0; i < totalFrames; i++)
            {
                int currentDataLen = Math.Min(maxDataPerFrame, payload.Length - payloadOffset);

                byte packIndex = (byte)(i & 0x0F);
                byte packSum = (byte)(((totalFrames - 1) & 0x0F) << 4 | packIndex);
                byte reportLength = (byte)currentDataLen;

                byte[] frameBuf = new byte[5 + currentDataLen];
                // Only the low nibble is written, so bit 7 (read as the encrypted flag on receive)
                // is never set on outgoing frames.
                frameBuf[0] = (byte)(_currentSeqNum & 0x0F);
                frameBuf[1] = cmd;
                frameBuf[2] = cmdType;
                frameBuf[3] = packSum;
                frameBuf[4] = reportLength;

                if (currentDataLen > 0)
                {
                    Array.Copy(payload, payloadOffset, frameBuf, 5, currentDataLen);
                }

                fragments.Add(frameBuf);
                payloadOffset += currentDataLen;
            }
            // All frames of one message carry the same sequence number, as reassembly requires;
            // it goes up once per message and wraps from 15 to 0.
            _currentSeqNum = (byte)((_currentSeqNum + 1) % 16);

            return fragments;
        }

        /// <summary>
        /// Appends the fragment and extracts whole frames from the buffer. It returns as soon as
        /// one message completes; bytes after it stay buffered until the next call. Returns null
        /// while a message is still incomplete.
        /// </summary>
        public WaterCoolingBlePacket AssembleData(byte[] fragment)
        {
            if (fragment == null || fragment.Length == 0) return null;

            _receiveBuffer.AddRange(fragment);

            while (_receiveBuffer.Count >= 5)
            {
                byte headerByte = _receiveBuffer[0];
                byte seqNum = (byte)(headerByte & 0x0F);
                bool isEncrypted = (headerByte & 0x80) != 0;
                byte cmd = _receiveBuffer[1];
                byte cmdType = _receiveBuffer[2];
                byte packSum = _receiveBuffer[3];
                int packIndex = packSum & 0x0F;
                int totalPackets = ((packSum >> 4) & 0x0F) + 1;
                byte reportLength = _receiveBuffer[4];

                // Partial frame: keep the bytes and wait for the next notification.
                if (_receiveBuffer.Count < 5 + reportLength)
                {
                    break;
                }

                byte[] payloadData = new byte[reportLength];
                if (reportLength > 0)
                {
                    _receiveBuffer.CopyTo(5, payloadData, 0, reportLength);
                }

                _receiveBuffer.RemoveRange(0, 5 + reportLength);

                // Index 0 starts a new message and drops any unfinished one.
                if (packIndex == 0)
                {
                    _pendingPacket = new WaterCoolingBlePacket
                    {
                        SeqNum = seqNum,
                        IsEncrypted = isEncrypted,
                        Cmd = cmd,
                        CmdType = cmdType
                    };
                    _expectedFrames = totalPackets;
                    _receivedFrames = 0;
                    _pendingPayload.Clear();
                }
                else
                {
                    // A continuation frame must match the pending message's sequence number and
                    // cmd; otherwise the pending message and this frame are discarded. Frames are
                    // counted, not checked by index, so data is joined in arrival order.
                    if (_pendingPacket == null || _pendingPacket.SeqNum != seqNum || _pendingPacket.Cmd != cmd)
                    {
                        ResetAssemblyState();
                        continue;
                    }
                }

                _pendingPayload.AddRange(payloadData);
                _receivedFrames++;

                // The total comes from the first frame: packSum 0x20 announces 3 frames, so the
                // third counted frame completes the packet.
                if (_receivedFrames == _expectedFrames)
                {
                    _pendingPacket.Payload = _pendingPayload.ToArray();
                    var completed = _pendingPacket;
                    ResetAssemblyState();
                    return completed;
                }
            }

            return null;
        }

        /// <summary>
        /// Drops both the raw byte buffer and any partly assembled message.
        /// </summary>
        public void ResetBuffer()
        {
            _receiveBuffer.Clear();
            ResetAssemblyState();
        }

        private void ResetAssemblyState()
        {
            _pendingPacket = null;
            _expectedFrames = 0;
            _receivedFrames = 0;
            _pendingPayload.Clear();
        }
    }

    /// <summary>
    /// XF26 GPU水冷 产品匹配器：识别广播属于 WaterCooling.XingFeng26
    /// </summary>
    public sealed class WaterCoolingProductMatcher : IBleProductMatcher
    {
        private readonly WaterCoolingAdvParser _parser = new WaterCoolingAdvParser();
        public string ProductId => "WaterCooling.XingFeng26";
        public ushort? ScanCompanyIdFilter => 0x0642;

        public IAdvertismentParser AdvertisementParser => _parser;

        public bool TryMatch(BleAdvertisementData adv, string localName)
        {
            // Any advertisement accepted by WaterCoolingAdvParser.CanParse parses to this Bid, so
            // it matches; localName is not used.
            if (adv is WaterCoolingAdvData wc)
                return wc.Bid == 0xCCCCCCu;
            return false;
        }

        public BleGattProfile GetGattProfile() => WaterCoolingGattProfile.Default;
    }

    /// <summary>
    /// XF26 GPU水冷 协议层
    /// </summary>
    public class WaterCoolingProtocol : IWaterCoolingProtocol
    {
        /// <summary>
        /// One pending request per command. A second request for the same cmd overwrites the entry,
        /// so the reply completes the newer one and the earlier caller can only end by timeout.
        /// </summary>
        private readonly ConcurrentDictionary<EnumWaterCoolingCmd, TaskCompletionSource<byte[]>> _pendingRequests =
            new ConcurrentDictionary<EnumWaterCoolingCmd, TaskCompletionSource<byte[]>>();

        private IBluetoothDevice _device;

        /// <summary>
        /// 单帧最大长度（含 5 字节包头），用于分包计算。
        /// 默认 20。
        /// </summary>
        public int MaxPayloadMtu { get; set; } = 20;

        // 分包重组处理器
        public IBlePacketHandler<WaterCoolingBlePacket> PacketHandler { get; set; }

        // 设备主动上报事件
        public event EventHandler<WaterCoolingNotifyEventArgs> OnDeviceReported;

        /// <summary>OTA 状态主动通知（cmd 0xA3）。</summary>
        public event EventHandler<OtaStateNotifiedEventArgs> OtaStateNotified;

        /// <summary>
        /// Must run before any request; until then SendRequestAsync returns null. It installs a
        /// fresh packet handler, replacing any assigned earlier.
        /// </summary>
        public void Initialize(IBluetoothDevice device)
        {
            _device = device;
            PacketHandler = new WaterCoolingPacketHandler();
            _device.DataReceived += Device_DataReceived;
        }

        /// <summary>
        /// Each notification goes through the handler, and only fully reassembled packets reach
        /// ParseIncomingPacket.
        /// </summary>
        private void Device_DataReceived(object sender, byte[] e)
        {
            if (PacketHandler != null)
            {
                var assembledPacket = PacketHandler.AssembleData(e);
                if (assembledPacket != null)
                {
                    ParseIncomingPacket(assembledPacket);
                }
            }
        }

        /// <summary>
        /// cmdType 0x02 is a reply matched to a pending request by cmd, and a reply with no pending
        /// request is dropped. cmdType 0x03 is device-initiated, and other cmdTypes are ignored.
        /// </summary>
        private void ParseIncomingPacket(WaterCoolingBlePacket packet)
        {
            var cmd = (EnumWaterCoolingCmd)packet.Cmd;

            if (packet.CmdType == 0x02)
            {
                // 精准匹配应答包，直接释放 Task 并返回 payload 原文
                if (_pendingRequests.TryRemove(cmd, out var tcs))
                {
                    tcs.TrySetResult(packet.Payload);
                    return;
                }
            }
            else if (packet.CmdType == 0x03)
            {
                // An OTA state notification is recognized only with exactly one payload byte.
                if (cmd == EnumWaterCoolingCmd.OtaStateNotify && packet.Payload != null && packet.Payload.Length == 1)
                {
                    OtaStateNotified?.Invoke(this, new OtaStateNotifiedEventArgs(packet.Payload[0]));
                    return;
                }

                if (cmd == EnumWaterCoolingCmd.DeviceReport && packet.Payload != null)
                {
                    // One report can hold several TLV records; each raises its own event with both
                    // the typed and the raw value.
                    var tlvEntries = BleTlvHelper.Decrypt(packet.Payload);
                    foreach (var entry in tlvEntries)
                    {
                        var infoType = (EnumNotifyType)entry.Type;
                        object parsedObj = ParseTlvValue(infoType, entry.Value);

                        OnDeviceReported?.Invoke(this, new WaterCoolingNotifyEventArgs
                        {
                            InfoType = infoType,
                            ParsedData = parsedObj,
                            RawData = entry.Value
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 结构化解析 TLV 实际数值
        /// </summary>
        internal object ParseTlvValue(EnumNotifyType infoType, byte[] rawValue)
        {
            // Returns null for an empty value. Unknown types, and values too short for their type,
            // fall through and return the raw bytes.
            if (rawValue == null || rawValue.Length == 0) return null;

            switch (infoType)
            {
                case EnumNotifyType.FanStatus: // 0x01
                    if (rawValue.Length >= 6)
                    {
                        // RPMs are little-endian: 02 E8 03 gives mode 2 at 1000 rpm.
                        return new FanStatusModel
                        {
                            Mode1 = (EnumFanCommand)rawValue[0],
                            Rpm1  = (ushort)(rawValue[1] | (rawValue[2] << 8)),
                            Mode2 = (EnumFanCommand)rawValue[3],
                            Rpm2  = (ushort)(rawValue[4] | (rawValue[5] << 8))
                        };
                    }
                    break;

                case EnumNotifyType.PumpStatus: // 0x02
                    if (rawValue.Length >= 4)
                    {
                        // FlowSpeed bytes 03 19 give 3 + 25/100 = 3.25.
                        return new PumpStatusModel
                        {
                            PumpMode = (EnumPumpCommand)rawValue[0],
                            FlowSpeed = rawValue[1] + (rawValue[2] / 100f),
                            IsNormal = rawValue[3] == 0x01
                        };
                    }
                    break;

                case EnumNotifyType.TempStatus: // 0x03
                    if (rawValue.Length >= 4)
                    {
                        float t1 = rawValue[0] + (rawValue[1] / 100f);
                        float t2 = rawValue[2] + (rawValue[3] / 100f);
                        return new TempStatusModel
                        {
                            Temp1 = t1,
                            Temp2 = t2,
                            IsAnomaly1 = rawValue[0] == 0xFF && rawValue[1] == 0xFF,
                            IsAnomaly2 = rawValue[2] == 0xFF && rawValue[3] == 0xFF
                        };
                    }
                    break;

                case EnumNotifyType.AllSensorData: // 0x30
                    // Fan fields occupy bytes 0–5, pump fields 6–9 and temperatures 10–13, each
                    // with the same encoding as its single-type record.
                    if (rawValue.Length >= 14)
                    {
                        return new AllSensorStatusModel
                        {
                            Fan = new FanStatusModel
                            {
                                Mode1 = (EnumFanCommand)rawValue[0],
                                Rpm1  = (ushort)(rawValue[1] | (rawValue[2] << 8)),
                                Mode2 = (EnumFanCommand)rawValue[3],
                                Rpm2  = (ushort)(rawValue[4] | (rawValue[5] << 8))
                            },
                            Pump = new PumpStatusModel
                            {
                                PumpMode = (EnumPumpCommand)rawValue[6],
                                FlowSpeed = rawValue[7] + (rawValue[8] / 100f),
                                IsNormal = rawValue[9] == 0x01
                            },
                            Temp = new TempStatusModel
                            {
                                Temp1 = rawValue[10] + (rawValue[11] / 100f),
                                Temp2 = rawValue[12] + (rawValue[13] / 100f),
                                IsAnomaly1 = rawValue[10] == 0xFF && rawValue[11] == 0xFF,
                                IsAnomaly2 = rawValue[12] == 0xFF && rawValue[13] == 0xFF
                            }
                        };
                    }
                    break;

                case EnumNotifyType.EqCurrentQuery: // 0x04
                    if (rawValue.Length >= 2)
                    {
                        // Layout is [gain count, mode, gains…]. Gains are cut to the bytes
                        // actually present: 03 01 0A 0B gives mode 1 with gains 0A 0B.
                        int len = rawValue[0];
                        byte[] gains = new byte[Math.Min(len, rawValue.Length - 2)];
                        Array.Copy(rawValue, 2, gains, 0, gains.Length);
                        return new EqSettings
                        {
                            Mode = (EnumEQModeCommand)rawValue[1],
                            Gains = gains
                        };
                    }
                    break;

                case EnumNotifyType.EqParamsQuery: // 0x11
                    if (rawValue.Length >= 1)
                    {
                        // Layout is [band count, then repeated (mode, one gain per band)]. The
                        // loop reads at most band-count presets and stops at the first incomplete
                        // one: 02 00 01 02 01 03 04 gives two presets.
                        var response = new EqAllParamsResponse { BandCount = rawValue[0] };
                        int offset = 1;
                        for (int i = 0; i < response.BandCount; i++)
                        {
                            if (offset + 1 + response.BandCount > rawValue.Length) break;
                            byte mode = rawValue[offset];
                            byte[] gains = new byte[response.BandCount];
                            Array.Copy(rawValue, offset + 1, gains, 0, response.BandCount);
                            response.ModePresets.Add(new EqSettings
                            {
                                Mode = (EnumEQModeCommand)mode,
                                Gains = gains
                            });
                            offset += 1 + response.BandCount;
                        }
                        return response;
                    }
                    break;

                case EnumNotifyType.OtaVersion: // 0xFF
                    // Returns the first byte boxed as a byte.
                    return rawValue[0];

                case EnumNotifyType.BuildBuildDate: // 0x10
                    // BitConverter reads the four bytes in the platform's byte order, and the
                    // result is boxed as a uint.
                    if (rawValue.Length >= 4) return BitConverter.ToUInt32(rawValue, 0);
                    break;
                case EnumNotifyType.Timestamp: // 0x08
                    if (rawValue.Length >= 4) return BitConverter.ToUInt32(rawValue, 0);
                    break;
            }

            return rawValue;
        }
        /// <summary>
        /// 发送请求并在指定时间内等待响应
        /// </summary>
        public Task<byte[]> SendRequestAsync(EnumWaterCoolingCmd cmd, byte[] payload, bool writeWithResponse)
        {
            return SendRequestAsync(cmd, payload, writeWithResponse, timeoutMs: 3000);
        }

        /// <summary>
        /// Returns the reply payload, or null when there is no device, a fragment write fails or
        /// the timeout expires. If PacketHandler is null nothing is sent, but the call still waits
        /// out the timeout.
        /// </summary>
        public async Task<byte[]> SendRequestAsync(EnumWaterCoolingCmd cmd, byte[] payload, bool writeWithResponse, int timeoutMs)
        {
            if (_device == null) return null;

            var tcs = new TaskCompletionSource<byte[]>();
            // Registered before writing so a reply that arrives during the writes is not missed.
            _pendingRequests[cmd] = tcs;

            if (PacketHandler != null)
            {
                var fragments = PacketHandler.FragmentData((byte)cmd, 0x01, payload ?? Array.Empty<byte>(), MaxPayloadMtu);
                bool allSent = true;
                foreach (var fragment in fragments)
                {
                    // Every fragment is written even after a failure; the failure is acted on only
                    // once all have been tried. The 20 ms pause also follows the last fragment.
                    allSent &= await _device.SendDataAsync(fragment, writeWithResponse, false);
                    await Task.Delay(20); // 分片写入之间间隔 20ms
                }

                // Removes only this request's own entry, leaving a newer request for the same cmd
                // registered.
                if (!allSent)
                {
                    ((ICollection<KeyValuePair<EnumWaterCoolingCmd, TaskCompletionSource<byte[]>>>)_pendingRequests)
                        .Remove(new KeyValuePair<EnumWaterCoolingCmd, TaskCompletionSource<byte[]>>(cmd, tcs));
                    tcs.TrySetResult(null);
                    return null;
                }
            }

            var delayTask = Task.Delay(timeoutMs);
            var completedTask = await Task.WhenAny(tcs.Task, delayTask);

            // On timeout this request's own entry is removed so a late reply is dropped; a newer
            // request with the same cmd keeps its entry.
            if (completedTask == delayTask)
            {
                ((ICollection<KeyValuePair<EnumWaterCoolingCmd, TaskCompletionSource<byte[]>>>)_pendingRequests)
                    .Remove(new KeyValuePair<EnumWaterCoolingCmd, TaskCompletionSource<byte[]>>(cmd, tcs));
                return null;
            }

            return await tcs.Task;
        }

        /// <summary>
        /// The payload must be exactly 12 bytes. The reply gets a 10 s timeout instead of the
        /// default 3 s.
        /// </summary>
        public Task<byte[]> RequestOtaGetInfoAsync(byte[] requestPayload12)
        {
            if (requestPayload12 == null || requestPayload12.Length != 12)
            {
                throw new ArgumentException("OTA_GET_INFO 请求负载必须为 12 字节。", nameof(requestPayload12));
            }

            return SendRequestAsync(EnumWaterCoolingCmd.OtaGetInfo, requestPayload12, true, timeoutMs: 10000);
        }

        /// <summary>
        /// OTA_START（0xA1）：固件字节流起点写入；任一帧写失败即中止
        /// </summary>
        public async Task<bool> SendOtaStartAsync(byte[] payload)
        {
            return await SendOtaWriteOnlyAsync(EnumWaterCoolingCmd.OtaStart, payload ?? Array.Empty<byte>()).ConfigureAwait(false);
        }

        /// <summary>
        /// OTA_SEND_DATA（0xA2）：仅写入固件分片；任一帧写失败即中止
        /// </summary>
        public async Task<bool> SendOtaSendDataAsync(byte[] firmwareChunk)
        {
            return await SendOtaWriteOnlyAsync(EnumWaterCoolingCmd.OtaSendData, firmwareChunk ?? Array.Empty<byte>()).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes without response and awaits no reply, stopping at the first failed frame. It
        /// shares the handler's sequence counter with requests, and a chunk needing more than 16
        /// frames makes FragmentData throw.
        /// </summary>
        private async Task<bool> SendOtaWriteOnlyAsync(EnumWaterCoolingCmd cmd, byte[] payload)
        {
            if (_device == null || PacketHandler == null)
            {
                return false;
            }

            IEnumerable<byte[]> fragments = PacketHandler.FragmentData((byte)cmd, 0x01, payload, MaxPayloadMtu);
            foreach (byte[] fragment in fragments)
            {
                bool ok = await _device.SendDataAsync(fragment, false, false).ConfigureAwait(false);
                if (!ok)
                {
                    return false;
                }
                await Task.Delay(20).ConfigureAwait(false);
            }

            return true;
        }

        public async Task<bool> SetEqAsync(EqSettings eqSettings)
        {
            if (eqSettings == null || eqSettings.Gains == null) return false;
            byte len = (byte)eqSettings.Gains.Length;
            // Same [count, mode, gains] layout that ParseTlvValue reads for EqCurrentQuery.
            var payload = new List<byte>
            {
                len,
                (byte)eqSettings.Mode
            };
            payload.AddRange(eqSettings.Gains);

            // 使用带回复写入，确保修改信令下发成功
            byte[] res = await SendRequestAsync(EnumWaterCoolingCmd.EqSet, payload.ToArray(), true);
            // A first reply byte of 0x00 means success; a timeout or an empty reply counts as
            // failure.
            return res != null && res.Length > 0 && res[0] == 0x00;
        }

        public async Task<bool> SetFanDutyAsync(EnumFanCommand target, byte duty)
        {
            // Like SetEqAsync, success requires a reply whose first byte is 0x00.
            byte[] res = await SendRequestAsync(EnumWaterCoolingCmd.FanSetDuty, new byte[] { (byte)target, duty }, true);
            return res != null && res.Length > 0 && res[0] == 0x00;
        }

        public async Task<bool> SetPumpDutyAsync(EnumPumpCommand pumpSwitch, byte duty)
        {
            byte[] res = await SendRequestAsync(EnumWaterCoolingCmd.PumpSetDuty, new byte[] { (byte)pumpSwitch, duty }, true);
            return res != null && res.Length > 0 && res[0] == 0x00;
        }

        public async Task<bool> SetScheduledShutdownAsync(byte minutes)
        {
            byte[] res = await SendRequestAsync(EnumWaterCoolingCmd.TimerSwitchSet, new byte[] { minutes }, true);
            return res != null && res.Length > 0 && res[0] == 0x00;
        }

        public async Task<bool> FactoryResetAsync()
        {
            byte[] res = await SendRequestAsync(EnumWaterCoolingCmd.FactoryReset, Array.Empty<byte>(), true);
            return res != null && res.Length > 0 && res[0] == 0x00;
        }

        /// <summary>
        /// Sends the two-byte TLV [type, 0] and decodes the reply as TLVs. The first entry with the
        /// same type is passed to ParseTlvValue. Returns null on timeout or when no such entry
        /// exists; the result's type depends on infoType.
        /// </summary>
        public async Task<object> GetDeviceStatusAsync(EnumNotifyType infoType)
        {
            // 将类型封装为 BLE TLV 下发
            byte[] queryPayload = BleTlvHelper.BuildSingleTlv((byte)infoType, new byte[] { });

            // GET 属性查询需要写 Write Request 获取设备应答
            byte[] resPayload = await SendRequestAsync(EnumWaterCoolingCmd.DeviceInfoQuery, queryPayload, true);
            if (resPayload != null)
            {
                var entries = BleTlvHelper.Decrypt(resPayload);
                var entry = entries.FirstOrDefault(t => t.Type == (byte)infoType);
                if (entry != null)
                {
                    return ParseTlvValue(infoType, entry.Value);
                }
            }

            return null;
        }

        public async Task<bool> ClearPairingRecordAsync()
        {
            byte[] res = await SendRequestAsync(EnumWaterCoolingCmd.ClearPairingRecord, Array.Empty<byte>(), true);
            return res != null && res.Length > 0 && res[0] == 0x00;
        }
    }

    /// <summary>
    /// Uses the same ProductId string as WaterCoolingProductMatcher and returns an already
    /// initialized protocol.
    /// </summary>
    public sealed class WaterCoolingProtocolFactory : IBleProtocolFactory
    {
        public string ProductId => "WaterCooling.XingFeng26";

        public object CreateProtocol(IBluetoothDevice device)
        {
            var protocol = new WaterCoolingProtocol();
            protocol.Initialize(device);
            return protocol;
        }
    }
}
