/*
 * A thin wrapper over a native library. Init restarts it, Set_EasyCalc, Set_SpaceCalc and Set_Mode
 * pass settings straight through, and Get_RGBData returns one filled data struct. The imports are
 * static and the class has no fields, so every instance drives the same loaded library and shares
 * its state.
 */
namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    using System.Runtime.InteropServices;

    public class nordeTiaTransfer
    {
        #region Extern Methods

        /// <summary>
        /// A relative path with a folder part. It is loaded at the first call into an extern, and a
        /// missing file throws DllNotFoundException then, not at construction.
        /// </summary>
        public const string DllPath = ".\\evreNia\\nordeTiaTransfer.dll";

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern void nordeTiaTransfer_UnInit();

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern void nordeTiaTransfer_Init();

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern void nordeTiaTransfer_Set_EasyCalc();

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern void nordeTiaTransfer_Set_SpaceCalc();

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern void nordeTiaTransfer_Set_Mode(int Mode);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern void nordeTiaTransfer_Get_RGBData(ref nordeTiaTransfer_RGBData_ToApp data);

        #endregion Extern Methods

        /// <summary>
        /// Calls UnInit before Init, so calling Init again restarts the native side instead of
        /// initialising on top of a running one.
        /// </summary>
        public void Init()
        {
            nordeTiaTransfer_UnInit();
            nordeTiaTransfer_Init();
        }

        public void Set_EasyCalc()
        {
            nordeTiaTransfer_Set_EasyCalc();
        }

        public void Set_SpaceCalc()
        {
            nordeTiaTransfer_Set_SpaceCalc();
        }

        public void Set_Mode(int Mode)
        {
            nordeTiaTransfer_Set_Mode(Mode);
        }

        /// <summary>
        /// Passes a zeroed struct by ref for the native call to fill, then returns the filled copy
        /// by value.
        /// </summary>
        public nordeTiaTransfer_RGBData_ToApp Get_RGBData()
        {
            var data = new nordeTiaTransfer_RGBData_ToApp();
            nordeTiaTransfer_Get_RGBData(ref data);
            return data;
        }
    }
}
