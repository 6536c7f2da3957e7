/*
 * Wraps Windows SetupAPI, cfgmgr32 and WMI calls that find, remove, change the state of or
 * re-enumerate devices. The SetupAPI methods share one pattern: get a device information set
 * across all classes, walk it by index until the last error is 259, filter by class GUID and by a
 * string read through GetDeviceProperty, and release the set in a finally block. Failures become
 * ApplicationException through checkError, which each method either swallows, returning a default,
 * or lets reach its caller. The WMI methods query Win32_SDBusDevice and return a default on any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace GalvaLia.HID
{
	public class DeviceControl
	{
		/// <summary>
		/// Values passed as the Property argument of SetupDiGetDeviceRegistryProperty; the code
		/// here reads only DEVICEDESC and HARDWAREID.
		/// </summary>
		public enum SPDRP
		{
			SPDRP_DEVICEDESC = 0,
			SPDRP_HARDWAREID = 1,                // Hardware Id's of the device
			SPDRP_COMPATIBLEIDS = 2,             // Compatible Device Id's
			SPDRP_UNUSED0 = 3,
			SPDRP_SERVICE = 4,                   // Service Name of the device
			SPDRP_UNUSED1 = 5,
			SPDRP_UNUSED2 = 6,
			SPDRP_CLASS = 7,                     // Class Name of the device (eg KEYBOARD, MODEM, PCMCIA, FLOPPYDISK, HDC, SCSIADAPTER, MOUSE, DISPLAY)
			SPDRP_CLASSGUID = 8,                 // Class GUID of the device
			SPDRP_DRIVER = 9,                    // Name of the driver (device driver key under registry)
			SPDRP_CONFIGFLAGS = 10,              // Configuration flags
			SPDRP_MFG = 11,                      // Manufacturer
			SPDRP_FRIENDLYNAME = 12,             // Friendly name
			SPDRP_LOCATION_INFORMATION = 13,     // Physical location
			SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = 14, // Physical device object name
			SPDRP_CAPABILITIES = 15,             // Device capabilities
			SPDRP_UI_NUMBER = 16,                // UI number
			SPDRP_UPPERFILTERS = 17,             // Upper filters
			SPDRP_LOWERFILTERS = 18,             // Lower filters
			SPDRP_BUSTYPEGUID = 19,              // Bus type GUID
			SPDRP_LEGACYBUSTYPE = 20,            // Legacy bus type
			SPDRP_BUSNUMBER = 21,                // Bus number
			SPDRP_ENUMERATOR_NAME = 22,          // Enumerator name
			SPDRP_SECURITY = 23,                 // Security descriptor (binary form)
			SPDRP_SECURITY_SDS = 24,             // Security descriptor (standard form)
			SPDRP_DEVTYPE = 25,                  // Device type
			SPDRP_EXCLUSIVE = 26,                // Device is exclusive-access
			SPDRP_CHARACTERISTICS = 27,          // Device characteristics
			SPDRP_ADDRESS = 28,                  // Device address
			SPDRP_UI_NUMBER_DESC_FORMAT = 29,    // UiNumberDescFormat
			SPDRP_DEVICE_POWER_DATA = 30,        // Device power state mappings
			SPDRP_REMOVAL_POLICY = 31,           // Removal policy (current)
			SPDRP_REMOVAL_POLICY_HW_DEFAULT = 32,// Removal policy (from hardware)
			SPDRP_REMOVAL_POLICY_OVERRIDE = 33,  // Removal policy (overridden)
			SPDRP_INSTALL_STATE = 34,            // Install state
			SPDRP_LOCATION_PATHS = 35            // Location paths
		}

		/// <summary>
		/// Values for PropChangeParams.StateChange, passed to Disable_Device as its action
		/// argument.
		/// </summary>
		public enum StateChangeAction
		{
			Enable = 1,
			Disable = 2,
			PropChange = 3,
			Start = 4,
			Stop = 5
		}

		/// <summary>
		/// Class GUIDs compared with DevInfoData.ClassGuid while scanning, since the set itself is
		/// fetched across every class.
		/// </summary>
		private static Guid GUID_DEVCLASS_HID = new Guid("745A17A0-74D3-11D0-B6FE-00A0C90F57DA");
		private static Guid GUID_DEVCLASS_USB = new Guid("36FC9E60-C465-11CF-8056-444553540000");
		private static Guid GUID_DEVCLASS_DISKDRIVE = new Guid("4D36E967-E325-11CE-BFC1-08002BE10318");

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, out DevInfoData DeviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiSetClassInstallParams(IntPtr DeviceInfoSet, [In] ref DevInfoData DeviceInfoData, [In] ref PropChangeParams ClassInstallParams, uint ClassInstallParamsSize);

		[DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsW", SetLastError = true)]
		private static extern IntPtr SetupDiGetClassDevs([In] ref Guid ClassGuid, [MarshalAs(UnmanagedType.LPWStr)] string Enumerator, IntPtr hwndParent, UInt32 Flags);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiChangeState(IntPtr DeviceInfoSet, [In] ref DevInfoData DeviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern bool SetupDiRemoveDevice(IntPtr DeviceInfoSet, [In] ref DevInfoData DeviceInfoData);

		[DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceRegistryPropertyW", SetLastError = true)]
		private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, [In] ref DevInfoData DeviceInfoData, uint Property, out UInt32 PropertyRegDataType, IntPtr PropertyBuffer, UInt32 PropertyBufferSize, [In, Out] ref UInt32 RequiredSize);

		[DllImport("setupapi.dll", SetLastError = true)]
		private static extern int CM_Get_DevNode_Status(ref int pulStatus, ref int pulProblemNumber, UInt32 dnDevInst, int ulFlags);

		private struct ClassInstallHeader
		{
			public UInt32 CbSize;
			public UInt32 InstallFunction;
		}

		/// <summary>
		/// Laid out to match the native SP_DEVINFO_DATA; CbSize must hold Marshal.SizeOf of this
		/// struct before the first enumeration call, as each scanning method sets it.
		/// </summary>
		private struct DevInfoData
		{
			public UInt32 CbSize;
			public Guid ClassGuid;
			public UInt32 DevInst;
			public IntPtr Reserved;
		}

		/// <summary>
		/// Matches the native SP_PROPCHANGE_PARAMS, whose first member is the class-install header,
		/// so it can be passed where SetupDiSetClassInstallParams expects that header.
		/// </summary>
		private struct PropChangeParams
		{
			public ClassInstallHeader Header;
			public UInt32 StateChange;
			public UInt32 Scope;
			public UInt32 HwProfile;
		}

		[DllImport("User32.dll")]
		private static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

		public struct COPYDATASTRUCT
		{
			public int dwData;
			public int cbData;
			public uint lpData;
		}

		[DllImport("user32.dll")]
		private static extern int FindWindow(string lpClassName, string lpWindowName);

		[DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retStr, int bufferSize, string filePath);

		[DllImport("DataAddress.dll")]
		private static extern UInt32 DataAddress(IntPtr buffer);

		[DllImport("cfgmgr32.dll")]
		public static extern uint CM_Locate_DevNode(ref uint DevInst, string pDeviceID, uint Flags);
		[DllImport("cfgmgr32.dll", SetLastError = true)]
		public static extern uint CM_Reenumerate_DevNode(uint DevInst, uint Flags);

		/// <summary>
		/// Returns true for the first HID-class device whose description contains "cvhid" and whose
		/// devnode status can be read; reaching the end of the list or any error returns false.
		/// </summary>
		public bool FoundI2CHID()
		{


			Guid ClassGuid = Guid.Empty;
			IntPtr hDevInfo = IntPtr.Zero;
			try
			{
				// Flag 0x4 is DIGCF_ALLCLASSES, so the empty ClassGuid is ignored and devices of
				// every class are listed.
				hDevInfo = SetupDiGetClassDevs(ref ClassGuid, null, IntPtr.Zero, 0x00000004);
				checkError(@"Garnelia Device SDK", -1);
				DevInfoData DeviceInfoData = new DevInfoData();
				DeviceInfoData.CbSize = (UInt32)Marshal.SizeOf(DeviceInfoData);
				for (UInt32 i = 0; ; i++)
				{
					SetupDiEnumDeviceInfo(hDevInfo, i, out DeviceInfoData);

					// 259 is ERROR_NO_MORE_ITEMS, reported once the index passes the last device;
					// it is checked before checkError, which would otherwise throw on it.
					if (Marshal.GetLastWin32Error() == 259L) return false;

					checkError(@"Garnelia Device SDK", -1);

					if (DeviceInfoData.ClassGuid == GUID_DEVCLASS_HID)
					{
						string hardwareId=null;
						try
						{
							hardwareId = GetDeviceProperty(hDevInfo, DeviceInfoData, ((uint)SPDRP.SPDRP_DEVICEDESC));
						}
						catch 
						{
						}
						int cr_dnDevInst = 0;
						int cr_status = 0;
						// A non-zero result means the devnode status could not be read, and the
						// entry is skipped.
						int ret = CM_Get_DevNode_Status(ref cr_status, ref cr_dnDevInst, DeviceInfoData.DevInst, 0);
						if (ret != 0) continue;
						if (hardwareId == null)continue;
						if (hardwareId.Contains("cvhid")) return true;
					}

				}
			}
			catch {}
			finally
			{
				if (hDevInfo != IntPtr.Zero)
				{
					SetupDiDestroyDeviceInfoList(hDevInfo);
				}
			}
			return false;
		}

		/// <summary>
		/// Works like FoundI2CHID but over USB-class devices, matching vendor IDs 12d1 or 413c in
		/// the hardware ID without regard to case; with no catch, a checkError failure reaches the
		/// caller instead of returning false.
		/// </summary>
		public bool FoundHauwei4G()
		{

			Guid ClassGuid = Guid.Empty;
			IntPtr hDevInfo = IntPtr.Zero;
			try
			{
				hDevInfo = SetupDiGetClassDevs(ref ClassGuid, null, IntPtr.Zero, 0x00000004);
				checkError(@"Garnelia Device SDK", -1);
				DevInfoData DeviceInfoData = new DevInfoData();
				DeviceInfoData.CbSize = (UInt32)Marshal.SizeOf(DeviceInfoData);
				for (UInt32 i = 0; ; i++)
				{
					SetupDiEnumDeviceInfo(hDevInfo, i, out DeviceInfoData);

					if (Marshal.GetLastWin32Error() == 259L) return false;

					checkError(@"Garnelia Device SDK", -1);

					if (DeviceInfoData.ClassGuid == GUID_DEVCLASS_USB)
					{
						string hardwareId = null;
						try
						{
							hardwareId = GetDeviceProperty(hDevInfo, DeviceInfoData, ((uint)SPDRP.SPDRP_HARDWAREID));
						}
						catch 
						{
						}
						if (hardwareId == null) continue;
						if (hardwareId.IndexOf("VID_12d1", StringComparison.OrdinalIgnoreCase) >= 0 || hardwareId.IndexOf("VID_413c", StringComparison.OrdinalIgnoreCase) >= 0)//Huawei or Dell
						{
							int cr_dnDevInst = 0;
							int cr_status = 0;
							int ret = CM_Get_DevNode_Status(ref cr_status, ref cr_dnDevInst, DeviceInfoData.DevInst, 0);
							if (ret != 0) continue;
							return true;
						}
					}

				}
			}
			finally
			{
				if (hDevInfo != IntPtr.Zero)
				{
					SetupDiDestroyDeviceInfoList(hDevInfo);
				}
			}
		}

		/// <summary>
		/// Removes the first present USB- or disk-class device matching vendor 1a40 or USBSTOR and returns
		/// 999; returns 99 when none matches.
		/// </summary>
		private int RemoveUSBHub()
		{

			Guid ClassGuid = Guid.Empty;
			IntPtr hDevInfo = IntPtr.Zero;
			try
			{
				hDevInfo = SetupDiGetClassDevs(ref ClassGuid, null, IntPtr.Zero, 0x00000004);
				checkError(@"Garnelia Device SDK", -1);
				DevInfoData DeviceInfoData = new DevInfoData();
				DeviceInfoData.CbSize = (UInt32)Marshal.SizeOf(DeviceInfoData);
				for (UInt32 i = 0; ; i++)
				{
					SetupDiEnumDeviceInfo(hDevInfo, i, out DeviceInfoData);

					if (Marshal.GetLastWin32Error() == 259L) return 99;

					checkError(@"Garnelia Device SDK", -1);

					// Disk-drive entries are scanned too, so a USBSTOR hardware ID on a disk
					// matches, as does vendor 1a40.
					if (DeviceInfoData.ClassGuid == GUID_DEVCLASS_USB || DeviceInfoData.ClassGuid == GUID_DEVCLASS_DISKDRIVE)
					{
						string hardwareId = null;
						try
						{
							hardwareId = GetDeviceProperty(hDevInfo, DeviceInfoData, ((uint)SPDRP.SPDRP_HARDWAREID));
						}
						catch 
                        {
                        }
                        if (hardwareId == null) continue;
						if (hardwareId.IndexOf("VID_1a40", StringComparison.OrdinalIgnoreCase) >= 0 || hardwareId.Contains("USBSTOR"))
						{
							int cr_dnDevInst = 0;
							int cr_status = 0;
							int ret = CM_Get_DevNode_Status(ref cr_status, ref cr_dnDevInst, DeviceInfoData.DevInst, 0);
							if (ret != 0) continue;
							// A failed removal throws through checkError unless the last error
							// reads 0, in which case 999 is still returned; the set is released by
							// finally either way.
							if (!SetupDiRemoveDevice(hDevInfo, ref DeviceInfoData))
								checkError("SetupDiRemoveDevice", -1);
							return 999;
						}
					}

				}
			}
			finally
			{
				if (hDevInfo != IntPtr.Zero)
				{
					SetupDiDestroyDeviceInfoList(hDevInfo);
				}
			}

		}
		/// <summary>
		/// Passing -1 reads the thread's last Win32 error, while any other value is checked as
		/// given. A result of 0 returns quietly; anything else throws, for example "Error 5 during
		/// RegQueryValueEx."
		/// </summary>
		private static void checkError(string message, int errorCode)
		{
			int error = errorCode == -1 ? Marshal.GetLastWin32Error() : errorCode;
			if (error != 0)
			{
				throw new System.ApplicationException(string.Format("Error {0} during {1}.", error, message));
			}
		}

		/// <summary>
		/// Reads one registry property into a fixed 512-byte buffer and decodes it as UTF-16. For
		/// the multi-string hardware-ID list the result keeps its separating nulls, so a caller's
		/// Contains or IndexOf searches every ID at once.
		/// </summary>
		private static String GetDeviceProperty(IntPtr devInfo, DevInfoData devData, uint property)
		{
			const int MAX_BUFFER_SIZE = 512;
			IntPtr buffer = IntPtr.Zero;
			string propertyValue;
			try
			{
				// Allocate buffer.
				uint bufferSize = MAX_BUFFER_SIZE;
				buffer = Marshal.AllocHGlobal((int)bufferSize);

				// Get the property.
				uint requiredSize = 0;
				uint propertyRegDataType;
				SetupDiGetDeviceRegistryProperty(devInfo, ref devData, property, out propertyRegDataType, buffer, bufferSize, ref requiredSize);

				// Read into byte buffer.
				byte[] propertyValueBytes = new byte[Math.Min(requiredSize, bufferSize)];
				// Copies at most the bytes the call reported: a requiredSize of 40 gives 40 bytes,
				// or 20 characters, and a size above 512 is cut to the buffer size.
				Marshal.Copy(buffer, propertyValueBytes, 0, propertyValueBytes.Length);

				int errorCode = Marshal.GetLastWin32Error();
				// 13 is ERROR_INVALID_DATA, which maps to null so that callers skip the device;
				// any other non-zero error throws.
				if (errorCode == 13)
				{
					return null;
				}
				checkError("RegQueryValueEx", errorCode);

				// Convert to string and return.
				propertyValue = System.Text.Encoding.Unicode.GetString(propertyValueBytes);
			}
			finally
			{
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
			return propertyValue;
		}

		/// <summary>
		/// Locates the root devnode (null device ID) and asks Plug and Play to re-enumerate it;
		/// returns -1 if the locate fails, -2 if re-enumeration fails and 0 otherwise.
		/// </summary>
		private int VerifyUHC()
		{
			uint uiDevInst = 0;
			uint ret = CM_Locate_DevNode(ref uiDevInst, null, 0x00000000);
			if (ret != 0)
			{
				return -1;
			}
			else
			{
				ret = CM_Reenumerate_DevNode(uiDevInst, 0x00000000);
				if (ret != 0)
				{
					return -2;
				}
				else
				{
					return 0;
				}
			}
		}
		/// <summary>
		/// Applies the given state change to the first device of any class whose hardware ID
		/// contains VID, matched with case, and then stops. Any error, including one from
		/// GetDeviceProperty, ends the scan silently.
		/// </summary>
		private void Disable_Device(String VID, uint action)
		{
			Guid ClassGuid = Guid.Empty;
			IntPtr hDevInfo = IntPtr.Zero;
			try
			{
				hDevInfo = SetupDiGetClassDevs(ref ClassGuid, null, IntPtr.Zero, 0x00000004);
				checkError(@"Garnelia Device SDK", -1);
				DevInfoData DeviceInfoData = new DevInfoData();
				DeviceInfoData.CbSize = (UInt32)Marshal.SizeOf(DeviceInfoData);
				for (UInt32 i = 0; ; i++)
				{
					SetupDiEnumDeviceInfo(hDevInfo, i, out DeviceInfoData);

					if (Marshal.GetLastWin32Error() == 259L) break;

					string hardwareId = String.Empty;
					DeviceInfoData.DevInst.ToString();
					hardwareId = GetDeviceProperty(hDevInfo, DeviceInfoData, ((uint)SPDRP.SPDRP_HARDWAREID));
					if (hardwareId != null)
					{
						if (hardwareId.Contains(VID))
						{
							ClassInstallHeader header = new ClassInstallHeader();
							header.CbSize = (UInt32)Marshal.SizeOf(header);
							// 0x12 is DIF_PROPERTYCHANGE, scope 2 is DICS_FLAG_CONFIGSPECIFIC and
							// HwProfile 0 selects the current profile; these parameters must be
							// set before SetupDiChangeState, which acts on them.
							header.InstallFunction = 0x12;
							PropChangeParams propChangeParams = new PropChangeParams();
							propChangeParams.Header = header;
							propChangeParams.StateChange = action;
							propChangeParams.Scope = 2;
							propChangeParams.HwProfile = 0;
							SetupDiSetClassInstallParams(hDevInfo, ref (DeviceInfoData), ref (propChangeParams), (UInt32)Marshal.SizeOf(propChangeParams));
							checkError("SetupDiSetClassInstallParams", -1);

							SetupDiChangeState(hDevInfo, ref DeviceInfoData);
							Marshal.GetLastWin32Error();
							checkError("SetupDiChangeState", -1);
							return;
						}
					}
				}
			}
			catch
			{

			}
			finally
			{
				if (hDevInfo != IntPtr.Zero)
				{
					SetupDiDestroyDeviceInfoList(hDevInfo);
				}
			}

		}

		/// <summary>
		/// Returns the DeviceID of the last SD bus device whose description contains both the
		/// query's "SD / MMC Stack" and "SD Host Controller" and whose ID contains "SDB&amp;0";
		/// returns an empty string when none match or the query fails.
		/// </summary>
		public string CardReaderID()
		{
			string strExtCardReaderID = String.Empty;

			try
			{
				using (ManagementObjectSearcher SDHC_ID = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_SDBusDevice WHERE Description like '%SD / MMC Stack%'"))
				using (ManagementObjectCollection SDHC_List = SDHC_ID.Get())
				foreach (ManagementObject mo in SDHC_List)
				using (mo)
				{
					if (mo["Description"] != null)
					{
						string strDescription = mo["Description"].ToString();
						if (strDescription.Contains("SD Host Controller"))
						{
							String DeviceID = mo["DeviceID"].ToString();
							if (DeviceID.Contains("SDB&0"))
							{
								strExtCardReaderID = mo["DeviceID"].ToString();
							}
						}
					}
				}
			}
			catch { };
			return strExtCardReaderID;
		}
		/// <summary>
		/// Returns true at the first SD bus device whose Name contains "SD / MMC Stack" in any
		/// case; a device with no Name throws on ToString, and the catch turns that into false.
		/// </summary>
		public bool Check_SDHC_Card()
		{
			bool isSDHCExist = false;
			try
			{
				using (ManagementObjectSearcher SDHC_ID = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_SDBusDevice WHERE Name like '%SD / MMC Stack%'"))
				using (ManagementObjectCollection SDHC_List = SDHC_ID.Get())
				foreach (ManagementObject mo in SDHC_List)
				using (mo)
				{
					string strName = mo["Name"].ToString().ToUpper();
					if (strName.Contains("SD / MMC STACK"))
					{
						return true;
					}
				}
			}
			catch { };
			return isSDHCExist;
		}

		/// <summary>
		/// Only builds a quoted command line naming an executable in the startup folder with cmd
		/// and HWID, and passes it to EventLogWriter.WriteSecondaryEventLog.
		/// </summary>
		public void Device_Control(string cmd, string HWID)
		{
			EventLogWriter.WriteSecondaryEventLog("run \"" + Application.StartupPath + "\\GarneliaPluginSDK.exe\" \"" + cmd + "\" \"" + HWID + "\"");
		}


	}
}
