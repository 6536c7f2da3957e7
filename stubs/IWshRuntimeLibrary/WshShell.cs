// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary): CreateShortcut opens a .lnk file and reads
// its target path from the Shell Link binary format (LinkInfo: local base path + common path suffix).
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink) => new WshShortcut(PathLink);
    }

    internal class WshShortcut : IWshShortcut
    {
        public WshShortcut(string path)
        {
            TargetPath = File.Exists(path) ? ReadTarget(File.ReadAllBytes(path)) : string.Empty;
        }

        public string TargetPath { get; }

        private static string ReadTarget(byte[] data)
        {
            int flags = BitConverter.ToInt32(data, 0x14), offset = 0x4C;
            if ((flags & 1) != 0) // HasLinkTargetIDList: skip it
                offset += 2 + BitConverter.ToUInt16(data, offset);
            if ((flags & 2) == 0 || (BitConverter.ToInt32(data, offset + 8) & 1) == 0) // no LinkInfo, or no local path in it
                return string.Empty;
            return Text(data, offset + BitConverter.ToInt32(data, offset + 16)) + Text(data, offset + BitConverter.ToInt32(data, offset + 24));
        }

        private static string Text(byte[] data, int start) => Encoding.Default.GetString(data, start, Array.IndexOf(data, (byte)0, start) - start);
    }
}
