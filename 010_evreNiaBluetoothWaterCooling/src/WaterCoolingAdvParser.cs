/*
 * Recognizes and decodes manufacturer-specific advertisements for this device. CanParse accepts
 * company ID 0x0642 with a payload of at least 13 bytes whose bytes 10–12 are all 0xCC. Parse
 * reads fields at fixed offsets into a WaterCoolingAdvData.
 */
using System;
using System.Text;
using evreNia.Notebook.Contracts.Bluetooth;

namespace evreNia.Bluetooth.WaterCooling
{
    public class WaterCoolingAdvParser : IAdvertismentParser
    {
        /// <summary>
        /// 可解析的广播
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="payload"></param>
        public bool CanParse(ushort companyId, byte[] payload)
        {
            if (companyId == 0x0642 && payload != null && payload.Length >= 13)
            {
                // A payload accepted here always makes Parse yield Bid 0xCCCCCC, which is the
                // value WaterCoolingProductMatcher.TryMatch requires.
                if (payload[10] == 0xCC && payload[11] == 0xCC && payload[12] == 0xCC)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 解析广播原始内容
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="payload"></param>
        public BleAdvertisementData Parse(ushort companyId, byte[] payload)
        {
            // Parse does not check companyId or the 0xCC marker; callers are expected to have
            // passed CanParse first.
            if (payload == null || payload.Length < 13)
            {
                return null;
            }

            // Length and Type are fixed constants rather than read from the payload; 0xFF is the
            // Bluetooth AD type for manufacturer-specific data.
            WaterCoolingAdvData result = new WaterCoolingAdvData
            {
                Length = 0x10,
                Type = 0xFF,
                CompanyId = companyId,
                Vid = (byte)(payload[0] & 0x0F),
                Pid = BitConverter.ToUInt16(payload, 1),
                Fmsk = payload[9],
                RawData = payload
            };

            StringBuilder macBuilder = new StringBuilder();
            for (int i = 0; i < 6; i++)
            {
                // Each MAC byte is stored XORed with 0xAD. Bytes 3–8 are restored this way and
                // formatted as six colon-separated hex pairs.
                byte originalByte = (byte)(payload[3 + i] ^ 0xAD);
                macBuilder.Append(originalByte.ToString("X2"));
                if (i < 5)
                {
                    macBuilder.Append(":");
                }
            }

            result.ClassicMac = macBuilder.ToString();

            // Bytes 10–12 are read little-endian into the low 24 bits.
            uint bid = (uint)(payload[10] | (payload[11] << 8) | (payload[12] << 16));
            result.Bid = bid;
            return result;
        }
    }
}
