/*
 * Named negative return codes of the native benchmark call; other values have no name here.
 */
namespace evreNia.Contracts.CUDA
{
    public enum nordeTiaCUDABenchMark_Code
    {
        Error = -1,

        DriverVersionLow = -2,

        OtherError = -3
    }
}
