/*
 * Sends the shared deviceLoadInfo as UTF-8 JSON to a fixed multicast endpoint about once a second
 * from one background thread. Start launches the thread, stopping any live one first, and Stop
 * ends it; both Stop and the thread close the shared socket. Errors go to the console and are
 * never thrown, and after any failure outside a send the thread builds a new socket.
 */
using torveNex.Contracts.Hardware;
using System;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using Newtonsoft.Json;

namespace torveNex.Service.Util
{
    public class UDPHelper
    {
        private static Thread th_SendDeviceInfoToUDP;
        private static UdpClient sender;

        /// <summary>
        /// Written by the hardware monitor's subscriptions and read by the sender thread; if it is
        /// set to null, the sender waits instead of sending.
        /// </summary>
        public static DeviceLoadInfo deviceLoadInfo { get; set; } = new DeviceLoadInfo();

        /// <summary>
        /// 停止标志（volatile 保证多线程可见性）
        /// </summary>
        private static volatile bool _isStopping = false;

        public static void Start()
        {
            // A live sender is stopped before a new thread is created.
            if (th_SendDeviceInfoToUDP != null && th_SendDeviceInfoToUDP.IsAlive)
            {
                Stop();
            }
            // Cleared after the restart check, since the Stop call above sets it.
            _isStopping = false;

            th_SendDeviceInfoToUDP = new Thread(SendDeviceInfoToUDP);
            th_SendDeviceInfoToUDP.IsBackground = true; // 设置为后台线程
            th_SendDeviceInfoToUDP.Start();
        }

        public static void Stop()
        {
            // Set before the socket is closed, so the thread sees the flag when the close makes
            // its send fail.
            _isStopping = true;

            // 先关闭 socket 让阻塞的发送调用抛出异常
            if (sender != null)
            {
                sender.Close();
                sender = null;
            }

            if (th_SendDeviceInfoToUDP != null && th_SendDeviceInfoToUDP.IsAlive)
            {
                // 给线程2秒时间优雅退出
                if (!th_SendDeviceInfoToUDP.Join(2000))
                {
                    // 超时后强制中止
                    th_SendDeviceInfoToUDP.Abort();
                }
                // Cleared in either case, so the next Start creates a new thread.
                th_SendDeviceInfoToUDP = null;
            }
        }

        private static void SendDeviceInfoToUDP()
        {
            while (!_isStopping)
            {
                try
                {
                    // A new socket is made on each pass of the outer loop, so a failure during
                    // setup is retried after the one-second wait at the bottom.
                    sender = new UdpClient();
                    // Joins the multicast group with a TTL of 1, so packets stay on the local
                    // subnet. TORVENEX_MULTICAST_IF, if set, names the local address whose
                    // interface alone sends and joins (127.0.0.1 keeps it on this machine).
                    var multicastIf = Environment.GetEnvironmentVariable("TORVENEX_MULTICAST_IF");
                    if (multicastIf != null)
                    {
                        sender.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Parse(multicastIf).GetAddressBytes());
                        sender.JoinMulticastGroup(IPAddress.Parse("224.0.0.101"), IPAddress.Parse(multicastIf));
                    }
                    else
                    {
                        sender.JoinMulticastGroup(IPAddress.Parse("224.0.0.101"), 1);
                    }

                    // The inner loop keeps the same socket; a failed send waits 100 ms and tries
                    // again instead of rebuilding the socket.
                    while (!_isStopping)
                    {
                        try
                        {
                            if (deviceLoadInfo == null || deviceLoadInfo == null)
                            {
                                Thread.Sleep(1000);
                                continue;
                            }

                            byte[] broadcastBuffer = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(deviceLoadInfo));
                            // Sent once a second to the group and port joined above.
                            sender.Send(broadcastBuffer, broadcastBuffer.Length, new IPEndPoint(IPAddress.Parse("224.0.0.101"), 17703));
                            Thread.Sleep(1000);
                        }
                        catch (SocketException socketEx)
                        {
                            Console.WriteLine("网络发送错误: " + socketEx.Message);
                            Thread.Sleep(100);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("发生未知错误: " + ex.Message);
                            Thread.Sleep(100);
                        }
                    }
                }
                catch (SocketException socketEx)
                {
                    // 仅在非正常停止时记录错误
                    if (!_isStopping)
                        Console.WriteLine("网络发送错误: " + socketEx.Message);
                }
                catch (ThreadAbortException)
                {
                    // Cancels the abort raised by Stop, so the finally block runs and the outer
                    // loop then exits on _isStopping.
                    Thread.ResetAbort();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("发生未知错误: " + ex.Message);
                }
                finally
                {
                    // Closes the socket at the end of every pass, whether setup, a stop or an
                    // error ended it.
                    if (sender != null)
                    {
                        sender.Close();
                        sender = null;
                    }
                }
                Thread.Sleep(1000);
            }
        }
    }
}
