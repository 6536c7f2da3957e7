using System;

namespace evreNia.Bluetooth.WaterCooling.Fota
{
    /// <summary>
    /// Parsed OTA info returned by the device for an OtaGetInfo request:
    /// <c>[StartAddress(4)][BlockSize(4)][AllowUpdate(1)]</c>.
    /// </summary>
    public sealed class OtaInfo
    {
        /// <summary>Start address for the OTA upload (byte offset in firmware file).</summary>
        public int StartAddress { get; }

        /// <summary>Block size per OtaSendData round. <c>-1</c> means send the whole file at once.</summary>
        public int BlockSize { get; }

        /// <summary>Whether the device allows the update to proceed.</summary>
        public bool AllowUpdate { get; }

        /// <summary>
        /// Parse from the assembled payload.
        /// Expected layout: [StartAddress:4][BlockSize:4][AllowUpdate:1] (9 bytes).
        /// </summary>
        public OtaInfo(byte[] payload)
        {
            // The length is checked here as well as by the caller, so direct construction also
            // rejects other lengths.
            if (payload == null || payload.Length != 9)
                throw new ArgumentException(
                    $"OtaInfo payload must be exactly 9 bytes, got {payload?.Length ?? 0}.");

            // Fields are read in host byte order, matching how the request is built with
            // BitConverter.
            StartAddress = BitConverter.ToInt32(payload, 0);
            BlockSize = BitConverter.ToInt32(payload, 4);
            // Only the exact value 1 allows the update. Any other byte refuses it.
            AllowUpdate = payload[8] == 1;
        }

        /// <summary>
        /// All 0xFF bytes read as int give -1, which FotaManager treats as sending the rest of the
        /// file in one block.
        /// </summary>
        public bool IsUndefinedBlock => BlockSize == unchecked((int)OtaCommandCode.UndefinedBlockSize);

        public override string ToString() =>
            $"OtaInfo {{ StartAddress=0x{StartAddress:X}, BlockSize={(IsUndefinedBlock ? "UNDEFINED" : BlockSize.ToString())}, AllowUpdate={AllowUpdate} }}";
    }
}
