namespace evreNia.Contracts.CUDA
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Native result layout: a fixed 256-element char array for the device name, followed by the
    /// score as a double.
    /// </summary>
    public struct nordeTiaCUDABenchMark_Result
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] DeviceName;

        public double point;
    }
}
