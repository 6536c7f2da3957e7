// Stand-in for the vendor BIOS-WMI driver wrapper (InsydeDriver) that GalvaLia calls. There is no
// firmware here: every request is recorded in Sent; reads answer from Values (GetWMI), Packages
// (GetWMIPackage) and Replies (package requests, by the request's first byte), zeros when unset;
// app data and app settings are kept in memory.
using System;
using System.Collections.Generic;

namespace GalvaLia
{
    public static class InsydeDriver
    {
        public enum CMD
        {
            CMD_READ_WMI = 1
        }

        public class Packet
        {
            public string Call;
            public int Command;
            public uint[] Args;
            public byte[] Data;
        }

        public static readonly List<Packet> Sent = new List<Packet>();
        public static readonly Dictionary<int, int> Values = new Dictionary<int, int>();
        public static readonly Dictionary<int, byte[]> Packages = new Dictionary<int, byte[]>();
        public static readonly Dictionary<int, byte[]> Replies = new Dictionary<int, byte[]>();
        static readonly Dictionary<int, byte[]> appData = new Dictionary<int, byte[]>();
        static readonly byte[] appSettings = new byte[1024];

        static void Record(string call, int command, byte[] data, params uint[] args)
        {
            Sent.Add(new Packet { Call = call, Command = command, Args = args, Data = data == null ? null : (byte[])data.Clone() });
        }

        static void Answer(Dictionary<int, byte[]> table, int key, byte[] response)
        {
            Array.Clear(response, 0, response.Length);
            if (table.TryGetValue(key, out byte[] reply))
                Array.Copy(reply, response, Math.Min(reply.Length, response.Length));
        }

        public static int GetWMI(int number)
        {
            Values.TryGetValue(number, out int value);
            return value;
        }

        public static void SetWMI(int number, uint arg) => Record("SetWMI", number, null, arg);

        public static void SetWMI(int number, uint arg, uint value) => Record("SetWMI", number, null, arg, value);

        public static byte[] GetWMIPackage(int number)
        {
            byte[] data = new byte[256];
            Answer(Packages, number, data);
            return data;
        }

        public static int RW_WMIPackage(int cmd, byte[] request, ref byte[] response)
        {
            Record("RW_WMIPackage", cmd, request);
            Answer(Replies, request[0], response);
            return 0;
        }

        public static void SetWMIPackageEx(int cmd, byte[] request, ref byte[] response)
        {
            Record("SetWMIPackageEx", cmd, request);
            Answer(Replies, request[0], response);
        }

        public static byte[] GetAPPData(int cmd, int rcmd, int size)
        {
            byte[] data = new byte[size];
            Answer(appData, cmd << 8 | rcmd, data);
            return data;
        }

        public static void SetAPPData(int cmd, int rcmd, int size, byte[] data)
        {
            Record("SetAPPData", cmd, data, (uint)rcmd, (uint)size);
            byte[] stored = new byte[size];
            Array.Copy(data, stored, size);
            appData[cmd << 8 | rcmd] = stored;
        }

        public static byte[] ReadAppSettings(int offset, int length)
        {
            byte[] data = new byte[length];
            Array.Copy(appSettings, offset, data, 0, length);
            return data;
        }

        public static void WriteAppSettings(int offset, int length, byte[] data)
        {
            Record("WriteAppSettings", offset, data, (uint)length);
            Array.Copy(data, 0, appSettings, offset, length);
        }

        public static void SetH2RAM(int address, int mask, int value) => Record("SetH2RAM", address, null, (uint)mask, (uint)value);

        public static string GetECVersion() => string.Empty;
    }
}
