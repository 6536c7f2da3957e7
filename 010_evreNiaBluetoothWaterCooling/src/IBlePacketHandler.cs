using System.Collections.Generic;

namespace evreNia.Bluetooth.WaterCooling
{
    /// <summary>
    /// Handles BLE packet framing, fragmentation, and reassembly for a specific
    /// BLE protocol variant. Decouples the frame encoding/decoding logic from the
    /// BLE transport and data formatter layers.
    /// </summary>
    public interface IBlePacketHandler<T>
    {
        /// <summary>
        /// Splits a logical payload into an ordered sequence of BLE-ready fragments.
        /// Each fragment must be ≤ <paramref name="maxPacketLength"/> bytes.
        /// </summary>
        IEnumerable<byte[]> FragmentData(byte cmd, byte cmdType, byte[] payload, int maxPacketLength);

        /// <summary>
        /// Accepts a received BLE fragment, buffers it (if reassembly is needed),
        /// and returns the complete parsed result when a logical packet is fully assembled.
        /// Returns null/false when more fragments are still expected.
        /// </summary>
        T AssembleData(byte[] fragment);

        /// <summary>
        /// Clears any partial fragment buffers. Should be called on disconnect
        /// or on any stream-level fault to prevent stale data from leaking into
        /// the next logical packet.
        /// </summary>
        void ResetBuffer();
    }
}
