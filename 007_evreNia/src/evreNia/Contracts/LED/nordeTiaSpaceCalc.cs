/*
 * Holds the spatial lighting pieces. The first is a static wrapper that hands effect parameters to
 * nordeTiaSpaceCalcAPI and reads a colour matrix back into a shared static field. The second is a
 * single-instance UDP listener that fills its own colour matrix from datagrams. StartServer
 * creates the listener's worker thread, which binds port 12120 and decodes each datagram that is
 * long enough into Buffer; SetStop pauses decoding, and CloseService aborts the thread and
 * releases the socket. The remaining types are plain data shapes for points, rectangles and
 * coordinate ranges.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace evreNia.Contracts.LED
{
    /// <summary>
    /// 光谱类
    /// </summary>
    public class nordeTiaSpaceCalc
    {
        /// <summary>
        /// 灯光矩阵数据
        /// </summary>
        public static nordeTiaSpaceCalc_RGBData RGBData = new nordeTiaSpaceCalc_RGBData(1);
        /// <summary>
        /// 初始化函数
        /// </summary>
        public static void Init()
        {
            nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Init();
        }
        /// <summary>
        /// 设置RGB矩阵
        /// </summary>
        /// <param name="Param"></param>
        public static void Set_Effects(nordeTiaSpaceCalc_LEDParameter Param)
        {
            nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Calc_Effects(Param);
        }
        /// <summary>
        /// 获取灯光矩阵列表
        /// </summary>
        public static void Get_RGBList_APP()
        {
            // Passing the static field by ref lets the native side replace its contents; every
            // reader of RGBData sees the new matrix afterwards.
            nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Get_RGBList_APP(ref RGBData);
        }
    }
    /// <summary>
    /// 监听端口
    /// </summary>
    public class nordeTiaLEDSpaceCalc_Server
    {

        /// <summary>
        /// The single instance handed out by GetiGameLEDSpaceCalc_Server. Together with the private
        /// constructor, this keeps ordinary callers on one listener and one port.
        /// </summary>
        private static nordeTiaLEDSpaceCalc_Server nordeTiaLEDSpaceCalcServer;
        private Thread Worker;
        /// <summary>
        /// 端口数据共享
        /// </summary>
        public nordeTiaSpaceCalc_RGBData Buffer;
        /// <summary>
        /// Read by the worker loop only between datagrams. Because Receive blocks, setting it takes
        /// effect after the datagram currently awaited has arrived and been decoded.
        /// </summary>
        private bool IsStop = false;
        public static nordeTiaLEDSpaceCalc_Server GetiGameLEDSpaceCalc_Server()
        {
            // Created on the first call; every later call returns the same object.
            if (nordeTiaLEDSpaceCalcServer == null)
            {
                nordeTiaLEDSpaceCalcServer = new nordeTiaLEDSpaceCalc_Server();
            }
            return nordeTiaLEDSpaceCalcServer;
        }
        private nordeTiaLEDSpaceCalc_Server()
        {
            Buffer = new nordeTiaSpaceCalc_RGBData(0);
        }
        /// <summary>
        /// 开启监听
        /// </summary>
        /// <returns></returns>
        public bool StartServer()
        {
            // A thread starts only on the first call, or on the first call after CloseService has
            // cleared Worker. Resetting Index gives that thread a fresh allowance of three runs,
            // and the method always returns true.
            if (Worker == null)
            {
                Index=0;
                Worker=new Thread(Server);
                Worker.Start();
            }
            return true;
        }

        /// <summary>
        /// 暂停或开启监听
        /// </summary>
        /// <param name="IsStop"></param>
        public void SetStop(bool IsStop)
        {
            this.IsStop = IsStop;
        }
        UdpClient udpClient;
        int X_Length = 0;
        int Y_Length = 0;
        int Index = 0;
        private void Server()
        {

            try
            {
                // Each run, including each retry from the catch block, adds one to Index. The
                // first run sets it to 1, the retries to 2 and 3, and a failure while Index is 3
                // ends the worker.
                Index++;
                const string ip = "127.0.0.1"; //IP地址
                const int port = 12120; //端口号
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ip), port);//监听的端口
                udpClient = new UdpClient();
                // Binds on all interfaces at port 12120, not only on the loopback endpoint built
                // just above.
                udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, port));
                while (true)
                {
                    if (IsStop)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    if (udpClient == null)
                    {


                        Thread.Sleep(1);
                        continue;
                    }

                    IPEndPoint iPEndPoint = null;
                    // Blocks until a datagram arrives; the sender's endpoint is filled in but not
                    // used afterwards.
                    byte[] RGB_Data = udpClient.Receive(ref iPEndPoint);
                    // A frame needs an 8-byte header plus 100 rows of 100 RGB triples, which is 8
                    // + 100*300 = 30008 bytes. Shorter datagrams are dropped, and Buffer keeps the
                    // previous frame.
                    if (RGB_Data == null || RGB_Data.Length < 100 * 300 + 8)
                    {
                        continue;
                    }
                    // Only byte 0 and byte 4 are read, so each length is a single byte in the
                    // range 0 to 255.
                    Buffer.X_length = RGB_Data[0];
                    Buffer.Y_length = RGB_Data[4];
                    int x = 0;
                    for (int Y = 0; Y < 100; Y++)
                    {
                        for (int X = 0; X < 100; X++)
                        {
                            // Each row is 300 bytes and starts after the 8-byte header. For Y=1,
                            // X=2 the offset is 300 + 6 + 8 = 314, so R, G and B come from bytes
                            // 314, 315 and 316. The full 100 by 100 grid is always copied,
                            // whatever the header lengths say.
                            x = Y * 300 + X * 3 + 8;
                            Buffer.axis_X[Y].axis_Y[X].R = RGB_Data[x];
                            Buffer.axis_X[Y].axis_Y[X].G = RGB_Data[x + 1];
                            Buffer.axis_X[Y].axis_Y[X].B = RGB_Data[x + 2];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only an address-in-use error, while Index is below 3, leads to a retry: the
                // socket is closed and cleared, the thread waits one second and calls Server
                // again. Any other exception ends the worker; if Worker still refers to this thread,
                // the socket is released and Worker cleared, so a later StartServer starts a new one.
                if((ex.Message.Contains("只允许使用一次") || (ex as SocketException)?.SocketErrorCode == SocketError.AddressAlreadyInUse)&&Index<3)
                {
                    if (udpClient != null)
                    {
                        udpClient.Close();
                        udpClient.Dispose();
                        udpClient = null;
                    }
                    Thread.Sleep(1000);
                    Server();
                }
                else if (Worker == Thread.CurrentThread)
                {
                    if (udpClient != null)
                    {
                        udpClient.Close();
                        udpClient.Dispose();
                        udpClient = null;
                    }
                    Worker = null;
                }
            }
        }
        /// <summary>
        /// 结束监听
        /// </summary>
        public void CloseService()
        {
            if (Worker != null)
            {
                // The worker is aborted first and the socket closed after. Both fields are
                // cleared, so a later StartServer creates a fresh thread and a fresh binding.
                Worker.Abort();
                Worker = null;
            }
            if (udpClient != null)
            {
                udpClient.Close();
                udpClient.Dispose();
                udpClient = null;
            }
        }
    }
    /// <summary>
    /// 矩形类
    /// </summary>
    public class MinRect
    {
        /// <summary>
        /// 矩形宽
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 矩形高
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 矩形X轴
        /// </summary>
        public int X { get; set; }
        /// <summary>
        /// 矩阵Y轴
        /// </summary>
        public int Y { get; set; }
    }
    /// <summary>
    /// 点集合结构体
    /// </summary>
    public struct nordeTiaSpaceCalc_PointList
    {
        /// <summary>
        /// 点队列Size
        /// </summary>
        public int Length;
        /// <summary>
        /// 点列表
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 100)]

        public nordeTiaSpaceCalc_Point[] Points;

        /// <summary>
        /// 初始化点结构体
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public nordeTiaSpaceCalc_PointList(int x, int y)
        {
            // Length is fixed at 100 to match the marshalled SizeConst, and every point starts at
            // the same (x, y).
            Length = 100;
            Points = new nordeTiaSpaceCalc_Point[Length];
            for (int i = 0; i < Length; i++)
            {
                Points[i].X = x;
                Points[i].Y = y;
            }
        }
    }
    /// <summary>
    /// LED坐标系数据结构体
    /// </summary>
    public class CoordinateData
    {
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 坐标系开始X轴
        /// </summary>
        public double StartRow { get; set; }
        /// <summary>
        /// 坐标系开始Y轴
        /// </summary>
        public double StartCol { get; set; }
        /// <summary>
        /// 灯效数量
        /// </summary>
        public int LEDCount { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public CoordinateData()
        {

        }
    }
}
