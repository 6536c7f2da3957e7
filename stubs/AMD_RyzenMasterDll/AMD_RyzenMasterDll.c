/* Stand-in for the AMD CPU-tuning SDK DLL (AMD_RyzenMaster\AMD_RyzenMasterDll.dll): a simulated 8-core CPU
   that keeps the settings it is given and reports them back (4-byte BOOL where the import has no I1). */
#include <stdbool.h>
#include <stdint.h>
#define CORES 8

typedef struct { uint32_t uLength; double *dFreq, *dCurrentFreq; uint8_t *bState; } EffectiveFreqData;
typedef struct {
    uint32_t eMode; EffectiveFreqData stFreqData;
    double dPeakCoreVoltage, dPeakCoreVoltage_1, dSocVoltage, dTemperature, dAvgCoreVoltage, dAvgCoreVoltage_1, dPeakSpeed;
    float fPPTLimit, fPPTValue, fTDCLimit_VDD, fTDCValue_VDD, fTDCValue_VDD_1, fEDCLimit_VDD, fEDCValue_VDD, fEDCValue_VDD_1,
        fcHTCLimit, fFCLKP0Freq, fCCLK_Fmax, fTDCLimit_SOC, fTDCValue_SOC, fEDCLimit_SOC, fEDCValue_SOC, fVDDCR_VDD_Power, fVDDCR_SOC_Power;
} CPUParameters;

static bool inited;
static int eco, pbo, curve;
static unsigned autoOc, allCore;
static double soc = 1.1, freq[CORES], current[CORES];
static uint8_t state[CORES], expoMode, expoApplied;
static uint16_t expoProfile;

bool Dll_Init(void) { return inited = true; }
void Dll_UnInit(void) { inited = false; }

CPUParameters Dll_GetCPUParameters(void)
{
    CPUParameters p = {0};
    unsigned f = allCore ? allCore : autoOc ? autoOc : 4500;
    p.eMode = (allCore ? 2 : 0) | (pbo ? 4 : 0) | (autoOc ? 8 : 0) | (eco == 1 ? 16 : eco == 2 ? 32 : 0);
    if (!p.eMode) p.eMode = 1;
    for (int i = 0; i < CORES; i++) { freq[i] = f; current[i] = f + curve * 5; state[i] = i < CORES / 2 || !eco; }
    p.stFreqData = (EffectiveFreqData){ CORES, freq, current, state };
    p.dPeakCoreVoltage = p.dAvgCoreVoltage = 0.9 + f / 10000.0;
    p.dSocVoltage = soc;
    p.dTemperature = 40 + f / 200.0;
    p.dPeakSpeed = f;
    p.fPPTLimit = eco == 1 ? 88 : eco == 2 ? 142 : 230;
    p.fTDCLimit_VDD = p.fPPTLimit * 0.7f;
    p.fEDCLimit_VDD = p.fPPTLimit;
    p.fCCLK_Fmax = f;
    return p;
}

bool Dll_SetEcoMode(int mode) { eco = mode; return inited; }
int Dll_SetAutoOverclockingCPU(unsigned f) { autoOc = f; return inited ? 0 : -1; }
bool Dll_SetOverclockFreqAllCores(unsigned f) { allCore = f; return inited; }
bool Dll_SetCurveOptimizerForAllCores(short offset) { curve = offset; return inited; }
bool Dll_SetVDDCR_SOC(double v) { soc = v; return inited; }
bool Dll_SetPBOScalar(int on) { pbo = on; return inited; }
bool Dll_SetEXPOMode(uint8_t mode) { expoMode = mode; return inited; }
bool Dll_GetEXPOMode(uint8_t *mode, bool *trained) { *mode = expoMode; *trained = expoApplied; return inited; }
bool Dll_IsEXPOProfileApplied(bool *applied) { *applied = expoApplied; return inited; }
int Dll_GetEXPOProfileCount(void) { return 2; }
bool Dll_SetEXPOProfile(uint16_t index) { expoProfile = index; return inited && index < 2; }
bool Dll_ApplyEXPOProfile(uint16_t flag) { expoApplied = flag != 0; return inited; }
