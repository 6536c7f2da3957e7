/*
 * Extends the shared overclocking contract with access to an NvCard.
 */
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.OC;

namespace dravoLia.Lite.Service
{
    public interface IOCAPIService : torveNex.Contracts.OC.IOCAPIService
    {
        NvCard GetNvCard();
    }
}
