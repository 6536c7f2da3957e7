using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;

public static partial class GarneliaDchuNative
{
    [DllImport("GarneliaDCHU.dll", EntryPoint = "GetDCHU_Data_Integer")]
    public static extern int GetDchuDataInteger(int address, ref int data);

    [DllImport("GarneliaDCHU.dll", EntryPoint = "SetDCHU_Data")]
    public static extern int SetDchuData(int address, byte[] data, int data_length);

    [DllImport("GarneliaDCHU.dll", EntryPoint = "SetDCHU_DataEx")]
    public static extern int SetDchuDataEx(int address, byte[] data, int data_length, ref byte result);

    [DllImport("GarneliaDCHU.dll", EntryPoint = "GetDCHU_Data_Buffer")]
    public static extern int GetDchuDataBuffer(int address, ref byte data);

    [DllImport("GarneliaDCHU.dll", EntryPoint = "ReadAppSettings")]
    public static extern int ReadAppSettings(int index, int id, int skin, ref byte led_buffer);

    [DllImport("GarneliaDCHU.dll", EntryPoint = "WriteAppSettings")]
    public static extern int WriteAppSettings(int index, int id, int skin, ref byte led_buffer);

    private static readonly object SyncRoot = new object();

    private sealed class ReadRequest
    {
        public GarneliaDchuNative.DchuData Data;

        public int Length;

        public Byte[] Buffer;
    }

    private sealed class WriteRequest
    {
        public int Offset;

        public int Count;

        public Byte[] Bytes;

        public GarneliaDchuNative.ReadRequest Request;
    }
}
internal static partial class SetupApi
{
    [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true)]
    private static extern bool EnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, out SetupApi.DeviceInfoData deviceInfoData);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", SetLastError = true)]
    private static extern bool DestroyDeviceInfoList(IntPtr deviceInfoSet);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiSetClassInstallParams", SetLastError = true)]
    private static extern bool SetClassInstallParams(IntPtr deviceInfoSet, [In] ref SetupApi.DeviceInfoData deviceInfoData, [In] ref SetupApi.ClassInstallParams classInstallParams, uint classInstallParamsSize);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsW", SetLastError = true)]
    private static extern IntPtr GetClassDevs([In] ref Guid classGuid, [MarshalAs(UnmanagedType.LPWStr)] string enumerator, IntPtr parent, uint flags);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiChangeState", SetLastError = true)]
    private static extern bool ChangeState(IntPtr deviceInfoSet, [In] ref SetupApi.DeviceInfoData deviceInfoData);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiRemoveDevice", SetLastError = true)]
    private static extern bool RemoveDevice(IntPtr deviceInfoSet, [In] ref SetupApi.DeviceInfoData deviceInfoData);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceRegistryPropertyW", SetLastError = true)]
    private static extern bool GetDeviceRegistryProperty(IntPtr deviceInfoSet, [In] ref SetupApi.DeviceInfoData deviceInfoData, uint property, out uint propertyRegDataType, IntPtr propertyBuffer, uint propertyBufferSize, [In] [Out] ref uint requiredSize);

    [DllImport("setupapi.dll", EntryPoint = "CM_Get_DevNode_Status", SetLastError = true)]
    private static extern int GetDevNodeStatus(ref int status, ref int problemNumber, uint devInst, int flags);

    [DllImport("setupapi.dll", EntryPoint = "CM_Get_Parent", SetLastError = true)]
    private static extern int GetParent(out uint parentDevInst, uint devInst, int flags);

    [DllImport("setupapi.dll", EntryPoint = "CM_Get_Device_ID_Size", SetLastError = true)]
    private static extern int GetDeviceIdSize(out int size, uint devInst, int flags);

    [DllImport("setupapi.dll", EntryPoint = "CM_Get_Device_ID", SetLastError = true)]
    private static extern int GetDeviceId(uint devInst, char[] buffer, int bufferLength, int flags);

    [DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern int SendMessage(int hWnd, int msg, int wParam, ref SetupApi.MessageData lParam);

    [DllImport("user32.dll", EntryPoint = "FindWindow")]
    private static extern int FindWindow(string className, string windowName);

    [DllImport("kernel32", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
    public static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnedValue, int size, string filePath);

    [DllImport("DataAddress.dll", EntryPoint = "DataAddress")]
    private static extern uint GetDataAddress(IntPtr data);

    [DllImport("cfgmgr32.dll", EntryPoint = "CM_Locate_DevNode")]
    public static extern uint LocateDevNode(ref uint devInst, string deviceId, uint flags);

    [DllImport("cfgmgr32.dll", EntryPoint = "CM_Reenumerate_DevNode", SetLastError = true)]
    public static extern uint ReenumerateDevNode(uint devInst, uint flags);

    [DllImport("CfgMgr32.dll", EntryPoint = "CM_Disable_DevNode", SetLastError = true)]
    public static extern int DisableDevNode(uint devInst, uint flags);

    [DllImport("CfgMgr32.dll", EntryPoint = "CM_Enable_DevNode", SetLastError = true)]
    public static extern int EnableDevNode(uint devInst, uint flags);

    [DllImport("Setupapi", EntryPoint = "SetupDiOpenDevRegKey", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern IntPtr OpenDevRegKey(IntPtr deviceInfoSet, ref SetupApi.DeviceInfoData deviceInfoData, uint scope, uint hwProfile, uint keyType, uint samDesired);

    [DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int RegQueryValueEx(IntPtr hKey, string valueName, int reserved, out uint type, byte[] data, ref uint dataSize);

    [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
    private static extern int RegCloseKey(IntPtr hKey);

    [DllImport("setupapi.dll", EntryPoint = "SetupUninstallOEMInf", SetLastError = true)]
    private static extern bool UninstallOemInf(string infFileName, SetupApi.OemInstallOptions flags, IntPtr reserved);

    [StructLayout(LayoutKind.Sequential)]
    private struct DeviceInfoData
    {
        public uint Size;

        public Guid ClassGuid;

        public uint DevInst;

        public IntPtr Reserved;
    }

    public struct MessageData
    {
        public int Key;

        public int Value;

        public uint Flags;
    }

    private struct ClassInstallParams
    {
        public SetupApi.InstallHeader Header;

        public uint Flags;

        public uint Reserved;

        public uint Options;
    }

    private struct InstallHeader
    {
        public uint Size;

        public uint InstallFunction;
    }

    public static string EmptyText = string.Empty;

    private static Guid ClassGuid01 = new Guid(StringLookup.Get(-2001738881));

    private static Guid ClassGuid02 = new Guid(StringLookup.Get(-2001738838));

    private static Guid ClassGuid03 = new Guid(StringLookup.Get(-2001738879));

    private static Guid ClassGuid04 = new Guid(StringLookup.Get(-2001738756));

    private static Guid ClassGuid05 = new Guid(StringLookup.Get(-2001739221));

    private static Guid ClassGuid06 = new Guid(StringLookup.Get(-2001739258));

    private static Guid ClassGuid07 = new Guid(StringLookup.Get(-2001739139));

    private static Guid ClassGuid08 = new Guid(StringLookup.Get(-2001739096));

    private static Guid ClassGuid09 = new Guid(StringLookup.Get(-2001739129));

    private static Guid ClassGuid10 = new Guid(StringLookup.Get(-2001739022));

    private static Guid ClassGuid11 = new Guid(StringLookup.Get(-2001739479));

    private static Guid ClassGuid12 = new Guid(StringLookup.Get(-2001739516));

    private static Guid ClassGuid13 = new Guid(StringLookup.Get(-2001739405));

    private static Guid ClassGuid14 = new Guid(StringLookup.Get(-2001739346));

    private static Guid ClassGuid15 = new Guid(StringLookup.Get(-2001739387));

    private static Guid ClassGuid16 = new Guid(StringLookup.Get(-2001739280));

    private static Guid ClassGuid17 = new Guid(StringLookup.Get(-2001739729));

    private static Guid ClassGuid18 = new Guid(StringLookup.Get(-2001739750));

    private static Guid ClassGuid19 = new Guid(StringLookup.Get(-2001739663));

    private static Guid ClassGuid20 = new Guid(StringLookup.Get(-2001739604));

    private static Guid ClassGuid21 = new Guid(StringLookup.Get(-2001739621));

    private static Guid ClassGuid22 = new Guid(StringLookup.Get(-2001739530));

    private static Guid ClassGuid23 = new Guid(StringLookup.Get(-2001737939));

    private static Guid ClassGuid24 = new Guid(StringLookup.Get(-2001737960));

    private static Guid ClassGuid25 = new Guid(StringLookup.Get(-2001737865));

    private static Guid ClassGuid26 = new Guid(StringLookup.Get(-2001737822));

    private static Guid ClassGuid27 = new Guid(StringLookup.Get(-2001737831));

    private static Guid ClassGuid28 = new Guid(StringLookup.Get(-2001737740));

    private static bool Initialized = false;

    private static Byte[] DataBuffer = new byte[256];
}
[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class ResourceStrings
{
    internal static ResourceManager GetResourceManager()
    {
        if (ResourceStrings.resourceManager == null)
        {
            ResourceManager resourceManager = new ResourceManager(StringLookup.Get(-2001734091), typeof(ResourceStrings).Assembly);
            ResourceStrings.resourceManager = resourceManager;
        }
        return ResourceStrings.resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return ResourceStrings.resourceCulture;
    }

    internal static void SetCulture(CultureInfo value)
    {
        ResourceStrings.resourceCulture = value;
    }

    internal ResourceStrings()
    {
    }
    private static ResourceManager resourceManager;
    private static CultureInfo resourceCulture;
} 
namespace ElteLix.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings GetInstance()
        {
            return ElteLix.Properties.Settings.defaultInstance;
        }

        private static Settings defaultInstance = ((Settings)(SettingsBase.Synchronized(new Settings())));
    }
}
