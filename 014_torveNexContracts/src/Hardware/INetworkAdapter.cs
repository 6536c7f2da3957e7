/*
 * Read-only view of one network adapter's name, transfer speeds and type code.
 */
namespace torveNex.Contracts.Hardware
{
    public interface INetworkAdapter
    {
        string Name { get; }

        long DownloadSpeed { get; }

        long UploadSpeed { get; }

        int NetType { get; }
    }
}
