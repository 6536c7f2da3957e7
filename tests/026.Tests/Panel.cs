using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Tests.Part026
{
    /// <summary>
    /// A serial LCD panel on a pseudo-terminal: the program opens /dev/ttyUSBlcdN, the test answers
    /// each frame (flag, 0xA9, 16-bit length, body) on the master side.
    /// </summary>
    sealed class Panel : IDisposable
    {
        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int symlink(string target, string link);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] t);
        [DllImport("libc")] static extern void cfmakeraw(byte[] t);
        [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] t);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buf, IntPtr n);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buf, IntPtr n);

        static int count;
        public static readonly List<Panel> Live = new List<Panel>();
        public readonly string Port = "/dev/ttyUSBlcd" + Interlocked.Increment(ref count);
        public string DeviceId = @"USB\VID_1A86&PID_7523\5&1";
        public readonly List<byte[]> Frames = new List<byte[]>();
        readonly int master, slave;

        public Panel(Func<byte[], byte[]> answer)
        {
            master = posix_openpt(0x102);
            grantpt(master);
            unlockpt(master);
            var pts = Marshal.PtrToStringAnsi(ptsname(master));
            slave = open(pts, 0x102); // held, so the master never sees a hang-up between opens
            var t = new byte[256];
            tcgetattr(slave, t);
            cfmakeraw(t);
            tcsetattr(slave, 0, t);
            File.Delete(Port);
            symlink(pts, Port);
            lock (Live) Live.Add(this);
            new Thread(() =>
            {
                byte[] head;
                while ((head = Read(5)) != null)
                {
                    var frame = head.Concat(Read(head[3] << 8 | head[4]) ?? new byte[0]).ToArray();
                    lock (Frames) Frames.Add(frame);
                    var reply = answer(frame);
                    if (reply != null) write(master, reply, (IntPtr)reply.Length);
                }
            }) { IsBackground = true }.Start();
        }

        byte[] Read(int n)
        {
            var buf = new byte[n];
            for (int got = 0; got < n;)
            {
                var part = new byte[n - got];
                int r = (int)read(master, part, (IntPtr)part.Length);
                if (r <= 0) return null;
                Array.Copy(part, 0, buf, got, r);
                got += r;
            }
            return buf;
        }

        public byte[] Wait(int command)
        {
            for (int i = 0; i < 200; i++, Thread.Sleep(10))
                lock (Frames)
                {
                    var f = Frames.FirstOrDefault(x => Lcd.Cmd(x) == command);
                    if (f != null) return f;
                }
            return null;
        }

        public void Dispose()
        {
            lock (Live) Live.Remove(this);
            File.Delete(Port);
            close(slave);
            close(master);
        }
    }
}
