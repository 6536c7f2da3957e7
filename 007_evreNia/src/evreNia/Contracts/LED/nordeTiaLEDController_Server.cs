/*
 * Listens on the loopback UDP port 12109 on a background thread and applies each datagram as an
 * EasyCalc effect. The first two bytes of a datagram give a hold time in milliseconds. For a
 * non-zero time the earlier effect, read before the new one is applied, is restored after the
 * wait. Set starts the thread on its first true call and aborts it on false.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace evreNia.Contracts.LED
{
    public static class nordeTiaLEDController_Server
    {
        /// <summary>
        /// Starts the UDP listener once, or aborts it; always returns true. Calling with false
        /// leaves Worker set, so a later true will not start a new thread.
        /// </summary>
        public static bool Set(bool Flag)
        {
            if (Flag)
            {
                if (Worker == null)
                {
                    // A background thread does not keep the process alive when the foreground
                    // threads end.
                    Worker = new Thread(Server);
                    Worker.IsBackground = true;
                    Worker.Start();
                }
            }
            else
            {
                if (Worker != null)
                {
                    Worker.Abort();
                }
            }
            return true;
        }

        static Thread Worker;

        static void Server()
        {
            string IP = "127.0.0.1";
            int PORT = 12109;
            UdpClient Munal = new UdpClient(new IPEndPoint(System.Net.IPAddress.Parse(IP), PORT));

            // Receive overwrites this with the sender's address; IPAddress.Any is only the
            // starting value.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, PORT);
            try
            {

            while (true)
            {
                // Reads only when data is queued, and otherwise loops straight back to check
                // again.
                if (Munal.Available > 0)
                {
                    Byte[] receiveBytes = Munal.Receive(ref endPoint);

                    // Datagrams shorter than two bytes are dropped, because the hold time needs
                    // both bytes.
                    if (receiveBytes == null || receiveBytes.Length < 2)
                    {
                        continue;
                    }

                    //拿Recv值
                    nordeTiaEasyCalc_LEDParameter LEDParameter;
                    // A datagram the parameter constructor rejects with either of these exceptions
                    // is skipped, and the loop keeps running.
                    try
                    {
                        LEDParameter = new nordeTiaEasyCalc_LEDParameter(receiveBytes);
                    }
                    catch (IndexOutOfRangeException)
                    {
                        continue;
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }

                    //备份原始值
                    nordeTiaEasyCalc_LEDParameter OLD = nordeTiaEasyCalcAPI.nordeTiaEasyCalc_Get_Effects();

                    int time = 0;
                    // Big-endian 16-bit milliseconds: bytes 0x01, 0xF4 give 256 + 244 = 500, and
                    // the maximum is 65535.
                    time += receiveBytes[0] << 8;
                    time += receiveBytes[1];

                    nordeTiaEasyCalcAPI.nordeTiaEasyCalc_Calc_Effects(LEDParameter);

                    // A time of zero keeps the new effect in place; otherwise this thread sleeps
                    // for the whole hold and reads no datagrams until it has restored the old
                    // effect.
                    if (time != 0)
                    {
                        Thread.Sleep(time);
                        nordeTiaEasyCalcAPI.nordeTiaEasyCalc_Calc_Effects(OLD);
                    }
                }
            }
            }
            finally
            {
                // Runs when the loop leaves by an exception, including the abort from Set(false),
                // so the port is released.
                Munal.Close();
            }

        }


    }
}
