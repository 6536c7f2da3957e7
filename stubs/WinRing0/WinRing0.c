/* Stand-in for the WinRing0 port I/O driver (WinRing0x64.dll) with a Nuvoton Super I/O chip behind it, for
   Mono on Linux: configuration ports 0x2E/0x2F (enter 0x87 0x87, exit 0xAA; chip ID 0xD121 at 0x20/0x21,
   hardware monitor at 0x290 in logical device 0x0B), and the monitor's index/data ports at base + 5/+ 6 with
   bank select 0x4E. Registers keep what is written; temperature inputs and fan speeds start at fixed readings.
   Build: gcc -shared -fPIC -o libWinRing0x64.so (Mono finds it for "WinRing0x64.dll" beside the assembly). */
#include <stdint.h>

static uint8_t global[0x30] = { [0x20] = 0xD1, [0x21] = 0x21 }, ldnRegs[16][256], hwm[16][256];
static int configMode, keys, cfgIndex, hwmIndex, bank;

int InitializeOls(void)
{
    ldnRegs[0x0B][0x60] = 0x02;
    ldnRegs[0x0B][0x61] = 0x90;
    hwm[0][0x27] = 34;                                   /* system temperature */
    hwm[1][0x50] = 47;                                   /* CPU temperature */
    for (int r = 0xB0; r < 0xD0; r += 2) { hwm[4][r] = 0x04; hwm[4][r + 1] = 0xB0; }   /* 1200 RPM */
    return 1;
}

void DeinitializeOls(void) {}

static uint8_t *cfg(int index) { return index < 0x30 ? &global[index] : &ldnRegs[global[7] & 15][index]; }

void WriteIoPortByte(uint16_t port, uint8_t value)
{
    if (port == 0x2E) {
        if (!configMode) { keys = value == 0x87 ? keys + 1 : 0; configMode = keys == 2; }
        else if (value == 0xAA) configMode = keys = 0;
        else cfgIndex = value;
    }
    else if (port == 0x2F && configMode) *cfg(cfgIndex) = value;
    else if (port == 0x295) hwmIndex = value;
    else if (port == 0x296) { if (hwmIndex == 0x4E) bank = value & 15; hwm[bank][hwmIndex] = value; }
}

uint8_t ReadIoPortByte(uint16_t port)
{
    if (port == 0x2F && configMode) return *cfg(cfgIndex);
    if (port == 0x295) return hwmIndex;
    if (port == 0x296) return hwm[bank][hwmIndex];
    return 0xFF;
}
