using System.IO;
using System.Runtime.InteropServices;

namespace Tests
{
    /// <summary>
    /// The test projects that start the service (its pipe names are fixed) take this lock first,
    /// so `dotnet test` running them side by side does not mix their pipes. It is the system's file
    /// lock and is held until the process ends, when the last pipe of its service is gone.
    /// </summary>
    public static class ServiceLock
    {
        [DllImport("libc", SetLastError = true)]
        static extern int open(string path, int flags, int mode);
        [DllImport("libc")]
        static extern int flock(int fd, int operation);

        static int fd = -1;

        public static void Take()
        {
            lock (typeof(ServiceLock))
            {
                if (fd < 0)
                {
                    fd = open(Path.Combine(Path.GetTempPath(), "torveNex.service.lock"), 0x42 /* O_RDWR | O_CREAT */, 0x1B6);
                    flock(fd, 2 /* LOCK_EX, waits */);
                }
            }
        }
    }
}
