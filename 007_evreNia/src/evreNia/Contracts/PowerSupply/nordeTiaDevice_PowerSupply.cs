/*
 * Drives one power supply over a serial port at 115200 8N1. Connect hooks OnDataReceived, which
 * appends incoming bytes to _rxBuffer and runs ParseRxBuffer to cut out frames, validate them and
 * raise typed events. Commands are packed by PowerSupplyProtocol and written through WritePacket,
 * which does nothing while disconnected. _lockObj guards the port lifecycle and the receive
 * buffer. Parser, Connect and Disconnect events are all raised inside that lock, so a handler that
 * blocks also stalls receiving. TryHandshakeAsync uses these events to confirm that the device
 * answers after Connect.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// nordeTia 电源设备控制库核心类 (负责串口通信及协议解析)
    /// </summary>
    public class nordeTiaDevice_PowerSupply : IDisposable
    {
        /// <summary>
        /// Replaced on each Connect and set to null by Disconnect; IsConnected and PortName read it
        /// without taking the lock.
        /// </summary>
        private SerialPort _serialPort;
        /// <summary>
        /// Bytes received but not yet consumed as a complete frame; touched only while _lockObj is
        /// held.
        /// </summary>
        private readonly List<byte> _rxBuffer = new List<byte>();
        private readonly object _lockObj = new object();
        /// <summary>
        /// Only Dispose checks this flag.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// These data events are raised from the serial port's receive callback, on its thread,
        /// while _lockObj is held.
        /// </summary>
        public event EventHandler<PowerSupplySensorDataEventArgs> SensorDataReceived;
        public event EventHandler<PowerSupplyDeviceInfoEventArgs> DeviceInfoReceived;
        public event EventHandler<PowerSupplySerialNumberEventArgs> DeviceSnReceived;
        /// <summary>
        /// Raised by Connect with the port name, and by every Disconnect with "", even when no port
        /// was open.
        /// </summary>
        public event EventHandler<PowerSupplyConnectionChangedEventArgs> ConnectionStatusChanged;
        public event EventHandler<PowerSupplyErrorEventArgs> ErrorOccurred;

        public bool IsConnected => _serialPort != null && _serialPort.IsOpen;
        /// <summary>
        /// Empty while disconnected, since Disconnect sets _serialPort to null.
        /// </summary>
        public string PortName => _serialPort?.PortName ?? string.Empty;

        /// <summary>
        /// 最近一次收到并解析成功的设备属性帧（cmd=0x03）。
        /// 在 <see cref="ConnectionStatusChanged"/> 事件 handler 中读取它可以拿到当前已连接设备的属性。
        /// 设备断开时还保留这个值，直到下一次收到属性帧；如果关心断开后的新鲜度，应该在
        /// <c>PortName</c> 为 <c>""</c> 的事件回调中自行清空引用。
        /// </summary>
        public PowerSupplyDeviceInfo LastDeviceInfo { get; private set; }

        /// <summary>
        /// 最近一次收到并解析成功的设备序列号帧（cmd=0x05）。同 <see cref="LastDeviceInfo"/> 用法。
        /// </summary>
        public string LastSerialNumber { get; private set; }

        /// <summary>
        /// 连接到指定的串口
        /// <para>
        /// 此调用只负责物理连接层：打开串口、挂上数据接收回调、清空接收缓冲。
        /// 不发送任何协议层帧（握手/查询），不会因此在设备应答过之前等待。
        /// </para>
        /// </summary>
        /// <param name="portName">串口名称 (例如 "COM3")</param>
        public bool Connect(string portName)
        {
            lock (_lockObj)
            {
                // Reconnecting tears down the old port first, so subscribers see "" and then the
                // new name. Disconnect takes the same lock again, which the monitor allows on the
                // same thread.
                if (IsConnected)
                {
                    Disconnect();
                }

                try
                {
                    // The 2 s write timeout makes a stalled Write throw, and WritePacket turns
                    // that into an ErrorOccurred event.
                    _serialPort = new SerialPort
                    {
                        PortName = portName,
                        BaudRate = 115200,
                        DataBits = 8,
                        StopBits = StopBits.One,
                        Parity = Parity.None,
                        ReadTimeout = 2000,
                        WriteTimeout = 2000
                    };

                    // Subscribing before Open means no arrival notification from the new port is
                    // missed.
                    _serialPort.DataReceived += OnDataReceived;
                    _serialPort.Open();

                    // Bytes that OnDataReceived reads from the new port wait on _lockObj until
                    // Connect returns, so they are appended after this clear rather than wiped by
                    // it; only leftovers from an earlier connection are discarded.
                    _rxBuffer.Clear();

                    // Fires once the port is open; no protocol frame has been exchanged yet.
                    ConnectionStatusChanged?.Invoke(this, new PowerSupplyConnectionChangedEventArgs(portName));

                    return true;
                }
                catch (Exception ex)
                {
                    // The error is reported first; then Disconnect disposes the half-built port
                    // and raises ConnectionStatusChanged with "".
                    RaiseError($"连接到 {portName} 失败: {ex.Message}", ex);
                    Disconnect();
                    return false;
                }
            }
        }

        /// <summary>
        /// 断开与当前串口的连接
        /// </summary>
        public void Disconnect()
        {
            lock (_lockObj)
            {
                if (_serialPort != null)
                {
                    try
                    {
                        // Unhooking before Close stops new DataReceived callbacks for this port; a
                        // callback already running either sees the port closed or null, or throws
                        // and reports through ErrorOccurred.
                        _serialPort.DataReceived -= OnDataReceived;
                        if (_serialPort.IsOpen)
                        {
                            _serialPort.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        RaiseError($"关闭串口时发生异常: {ex.Message}", ex);
                    }
                    finally
                    {
                        // The finally block disposes and clears the field even when Close throws.
                        _serialPort.Dispose();
                        _serialPort = null;
                    }
                }

                // Raised on every call, so a failed Connect and Dispose both notify "".
                ConnectionStatusChanged?.Invoke(this, new PowerSupplyConnectionChangedEventArgs(""));
            }
        }

        /// <summary>
        /// 尝试用握手指令确认设备是否真的在响应，并顺便补拿一次属性 / 序列号。
        /// </summary>
        /// <param name="timeoutMs">等待第一个传感器帧的上限</param>
        /// <param name="cancellationToken">调用方可以传入 <c>CancellationTokenSource.Token</c> 让外部取消</param>
        public async Task<bool> TryHandshakeAsync(int timeoutMs = 1500, CancellationToken cancellationToken = default)
        {
            // Returns false without sending anything when no port is open.
            if (!IsConnected)
            {
                return false;
            }

            // TrySetResult runs inside ParseRxBuffer on the receive thread while _lockObj is held;
            // asynchronous continuations keep the awaiting code from resuming inline there.
            var sensorTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var infoTcs = new TaskCompletionSource<PowerSupplyDeviceInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
            var snTcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

            // Any sensor frame counts as the answer; the 0x04 handshake reply raises no event, so
            // it cannot complete this.
            EventHandler<PowerSupplySensorDataEventArgs> sensorHandler = (s, e) => sensorTcs.TrySetResult(true);
            EventHandler<PowerSupplyDeviceInfoEventArgs> infoHandler = (s, e) =>
            {
                if (e?.Info != null && !infoTcs.Task.IsCompleted)
                {
                    infoTcs.TrySetResult(e.Info);
                }
            };
            EventHandler<PowerSupplySerialNumberEventArgs> snHandler = (s, e) =>
            {
                if (!string.IsNullOrEmpty(e?.SerialNumber) && !snTcs.Task.IsCompleted)
                {
                    snTcs.TrySetResult(e.SerialNumber);
                }
            };

            // Handlers are attached before the first send so an early reply is not missed, and
            // they are removed in the finally block so repeated calls don't pile them up.
            SensorDataReceived += sensorHandler;
            DeviceInfoReceived += infoHandler;
            DeviceSnReceived += snHandler;

            try
            {
                // 重传握手包：最多发 3 次，每次间隔 300ms，给设备足够的初始化时间。
                for (int attempt = 0; attempt < 3 && !sensorTcs.Task.IsCompleted; attempt++)
                {
                    // Each pass sends and then waits 300 ms even if a frame arrives sooner. The
                    // loop stops once sensorTcs completes, so there are at most three sends and
                    // 900 ms here. Cancellation during these waits returns false.
                    if (cancellationToken.IsCancellationRequested) return false;
                    SendHandshake();
                    try { await Task.Delay(300, cancellationToken).ConfigureAwait(false); }
                    catch (TaskCanceledException) { return false; }
                }

                // An extra wait after the sends, which returns at once if a sensor frame already
                // came; with the defaults, a silent device fails after about 900 + 1500 = 2400 ms.
                var timeoutTask = Task.Delay(timeoutMs, cancellationToken);
                var first = await Task.WhenAny(sensorTcs.Task, timeoutTask).ConfigureAwait(false);
                // Cancellation here also returns false, since the cancelled delay completes first.
                if (first != sensorTcs.Task) return false;

                // 可选地补一次属性 / 序列号观察（带短超时，不阻塞主路径）
                if (!infoTcs.Task.IsCompleted)
                {
                    // The 0x03 query is sent only if no device-info frame arrived during the
                    // handshake. Its reply does not affect the return value and reaches callers
                    // through LastDeviceInfo and DeviceInfoReceived.
                    QueryDeviceInfo();
                    // WhenAny does not throw when the delay is cancelled, so cancellation after a
                    // sensor frame only shortens these waits and the method still returns true.
                    await Task.WhenAny(infoTcs.Task, Task.Delay(2000, cancellationToken)).ConfigureAwait(false);
                }
                if (!snTcs.Task.IsCompleted)
                {
                    // No serial-number request is sent; this only gives a 0x05 frame up to 500 ms
                    // to arrive.
                    await Task.WhenAny(snTcs.Task, Task.Delay(500, cancellationToken)).ConfigureAwait(false);
                }
                return true;
            }
            finally
            {
                SensorDataReceived -= sensorHandler;
                DeviceInfoReceived -= infoHandler;
                DeviceSnReceived -= snHandler;
            }
        }

        /// <summary>
        /// 发送握手指令读取基础实时数据
        /// </summary>
        public void SendHandshake()
        {
            // Only writes the frame; any reply comes back through the events raised by
            // ParseRxBuffer.
            WritePacket(PowerSupplyProtocol.PackHandshake(), "发送握手指令失败");
        }

        /// <summary>
        /// 发送查询设备属性指令来读取完整的型号/MCU版本信息与电气/认证参数（包含输入/输出动态电流属性）
        /// </summary>
        public void QueryDeviceInfo()
        {
            WritePacket(PowerSupplyProtocol.PackQueryDeviceInfo(), "发送设备信息查询失败");
        }

        /// <summary>
        /// 下发风扇模式指令
        /// </summary>
        /// <param name="mode">风扇模式 (0=自动, 8=睡眠, 255=待机, 2=常速, 3=中速, 4=强劲, 19=自定义)</param>
        public void SetFanMode(EnumPowerSupplyFanMode mode)
        {
            // The enum value is the wire byte, e.g. Custom (19) goes out as 0x13 at offset 5 of
            // the frame.
            WritePacket(PowerSupplyProtocol.PackSetFanMode((byte)mode), "下发风扇模式指令失败");
        }

        /// <summary>
        /// 下发自定义风扇策略曲线 (cmd=0x1B)
        /// </summary>
        public void SetCustomFanCurve(byte[] tempSpeedMap)
        {
            try
            {
                // PackCustomFanCurve's ArgumentException for a wrong-length map is caught below
                // and reported through ErrorOccurred, so e.g. a 20-element array sends nothing.
                WritePacket(PowerSupplyProtocol.PackCustomFanCurve(tempSpeedMap), "下发自定义风扇曲线失败");
            }
            catch (Exception ex)
            {
                RaiseError(ex.Message, ex);
            }
        }

        #region Private Helpers

        /// <summary>
        /// 通用帧写入助手：检查连接状态、空帧并串联异常处理，消除重复的 try/catch 包裹
        /// </summary>
        /// <param name="packet">构建好的协议传输字节帧（null 或未连接时静默跳过）</param>
        /// <param name="errorPrefix">失败时拼到 <see cref="ErrorOccurred"/> 消息前面的业务描述</param>
        private void WritePacket(byte[] packet, string errorPrefix)
        {
            // Writes are not serialized by _lockObj; an exception from Write, such as a timeout or
            // a port closed meanwhile, is reported through ErrorOccurred instead of thrown.
            if (!IsConnected || packet == null)
            {
                return;
            }
            try
            {
                _serialPort.Write(packet, 0, packet.Length);
            }
            catch (Exception ex)
            {
                RaiseError($"{errorPrefix}: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 统一触发 <see cref="ErrorOccurred"/> 的小助手，避免同一 <c>PowerSupplyErrorEventArgs</c>
        /// 构造代码在各 catch 里反复出现。
        /// </summary>
        private void RaiseError(string message, Exception ex = null)
        {
            // Subscribers run synchronously on the caller's thread, which may be the receive
            // thread holding _lockObj.
            ErrorOccurred?.Invoke(this, new PowerSupplyErrorEventArgs(message, ex));
        }

        #endregion

        #region Buffer Bytes Parsing Processing

        /// <summary>
        /// 串口数据到达回调
        /// </summary>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // This check runs without the lock; if the port is closed between here and Read, the
            // exception is caught below and reported.
            if (_serialPort == null || !_serialPort.IsOpen) return;

            try
            {
                // Reads only what is buffered at this moment; Read may return fewer bytes, so only
                // the count actually read is appended.
                int bytesToRead = _serialPort.BytesToRead;
                byte[] buffer = new byte[bytesToRead];
                int read = _serialPort.Read(buffer, 0, bytesToRead);

                // The port read happens outside the lock, while appending and parsing happen
                // inside it, so they cannot interleave with Connect's buffer clear.
                lock (_lockObj)
                {
                    for (int i = 0; i < read; i++)
                    {
                        _rxBuffer.Add(buffer[i]);
                    }

                    ParseRxBuffer();
                }
            }
            catch (Exception ex)
            {
                RaiseError($"串口读取数据时发生异常: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 协议帧滑动窗口解析
        /// </summary>
        private void ParseRxBuffer()
        {
            // Loops until no complete frame is left, so several frames from one read are all
            // dispatched and a partial frame stays for the next callback.
            while (true)
            {
                // 1. 寻找帧头 (55 7E)
                while (_rxBuffer.Count >= 3 && (_rxBuffer[0] != 0x55 || _rxBuffer[1] != 0x7E))
                {
                    // Drops bytes one at a time until 55 7E leads, e.g. AA 55 7E 02 04 … loses
                    // only AA. Scanning stops with fewer than three bytes left, so a split header
                    // such as a trailing 55 or 55 7E is kept.
                    _rxBuffer.RemoveAt(0);
                }

                // 需要至少容纳帧头与帧长字段
                if (_rxBuffer.Count < 3) break;

                // The length byte is 0..255, so after the check below totalFrameLen ranges from 6
                // to 259.
                int frameLen = _rxBuffer[2];
                int totalFrameLen = frameLen + 4;

                // frameLen < 2 仍未设想的场景 (后继 cmd + CRC 至少需要 2 字节用于 6 字节总长)
                if (frameLen < 2)
                {
                    RaiseError($"帧长字段非法（frameLen={frameLen}），已丢弃帧头重新同步。");
                    // Only the leading 0x55 is dropped, so the header search resumes at the very
                    // next byte.
                    _rxBuffer.RemoveAt(0);
                    continue;
                }

                // 2. 若剩余字节不足一个完整帧，等待下一次读取
                if (_rxBuffer.Count < totalFrameLen) break;

                // 3. 提取该包
                byte[] packet = new byte[totalFrameLen];
                // The copy is taken before removal; the RemoveRange at the end of the loop
                // consumes these bytes.
                _rxBuffer.CopyTo(0, packet, 0, totalFrameLen);

                byte cmd = packet[3];

                // 4. 协议帧校验
                if (PowerSupplyProtocol.ValidateFrame(packet, totalFrameLen))
                {
                    // 5. 处理不同类型的返回包
                    if (cmd == 0x02) // 传感器数据
                    {
                        // A valid 0x02 frame shorter than 32 bytes parses to null and raises no
                        // event.
                        var sensorData = PowerSupplyProtocol.ParseSensorData(packet, totalFrameLen);
                        if (sensorData != null)
                        {
                            SensorDataReceived?.Invoke(this, new PowerSupplySensorDataEventArgs(sensorData));
                        }
                    }
                    else if (cmd == 0x03) // 设备属性
                    {
                        var devInfo = PowerSupplyProtocol.ParseDeviceInfo(packet, totalFrameLen);
                        if (devInfo != null)
                        {
                            // Set before the event fires, so handlers already read the new value
                            // through LastDeviceInfo.
                            LastDeviceInfo = devInfo;
                            DeviceInfoReceived?.Invoke(this, new PowerSupplyDeviceInfoEventArgs(devInfo));
                        }
                    }
                    else if (cmd == 0x04) // 握手应答
                    {
                        // 握手应答不单独触发事件。
                    }
                    else if (cmd == 0x05) // 序列号
                    {
                        var sn = PowerSupplyProtocol.ParseDeviceSN(packet, totalFrameLen);
                        if (!string.IsNullOrEmpty(sn))
                        {
                            LastSerialNumber = sn;
                            DeviceSnReceived?.Invoke(this, new PowerSupplySerialNumberEventArgs(sn));
                        }
                    }
                    else
                    {
                        // Unknown commands are still consumed by the RemoveRange below, so they
                        // never block later frames.
                        RaiseError($"收到未知 cmd=0x{cmd:X2}，帧长={totalFrameLen}，已忽略。");
                    }
                }
                else
                {
                    RaiseError($"帧校验失败（总长={totalFrameLen}，cmd=0x{cmd:X2}），已丢弃。");
                }

                // 6. 不论校验成功或失败，均剔除掉当前处理过的数据包区间
                _rxBuffer.RemoveRange(0, totalFrameLen);
            }
        }

        #endregion

        /// <summary>
        /// 释放串口资源。
        /// </summary>
        public void Dispose()
        {
            // Later calls return at once; the first call disconnects, raising
            // ConnectionStatusChanged with "", and then marks the object disposed.
            if (_disposed)
                return;

            Disconnect();

            _disposed = true;
        }
    }
}
