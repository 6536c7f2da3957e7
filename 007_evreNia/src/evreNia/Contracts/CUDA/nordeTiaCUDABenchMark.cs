/*
 * Wraps a native benchmark library. Init caches the device count in a static field.
 * DeviceBenchMark runs the benchmark for one device index, stores the native return code in static
 * Last_CODE, and returns the score the library wrote into result.
 */
namespace evreNia.Contracts.CUDA
{
    using System.Runtime.InteropServices;

    public class nordeTiaCUDABenchMark
    {
        public const string DllPath = ".\\evreNia\\nordeTiaCUDABenchMark.dll";

        /// <summary>
        /// Static, so shared by all instances and overwritten by each DeviceBenchMark call. The
        /// cast keeps any int, including ones with no named member.
        /// </summary>
        public static nordeTiaCUDABenchMark_Code Last_CODE;

        public static int nordeTiaCUDABenchMark_DeviceCount;

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int nordeTiaCUDABenchMark_Get_DeviceCount();

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int nordeTiaCUDABenchMark_Set_DeviceBenchMark(int index, ref nordeTiaCUDABenchMark_Result result);

        /// <summary>
        /// Init is an instance method but writes a static field, so every instance sees the count
        /// from the latest Init.
        /// </summary>
        public void Init()
        {
            nordeTiaCUDABenchMark_DeviceCount = nordeTiaCUDABenchMark_Get_DeviceCount();
        }

        public double DeviceBenchMark(int index, ref nordeTiaCUDABenchMark_Result result)
        {
            Last_CODE = (nordeTiaCUDABenchMark_Code)nordeTiaCUDABenchMark_Set_DeviceBenchMark(index, ref result);
            // result.point is returned whatever code came back, so a caller reads Last_CODE to
            // learn whether this call failed.
            return result.point;
        }
    }
}
