/* Stand-in for the vendor lighting calculator evreNia\evreNia.LEDCalc.dll, for Mono on Linux: it keeps the
   effect last set for each device ID (up to 16), the synchronised effect, and the colour of each LED bar
   pin; there is no Razer bridge here. evreNia_Stub_LEDCalc reports a device's effect, for tests. */
#include <stdint.h>
#include <string.h>

typedef struct { uint8_t R, G, B; } ColorRGB;
typedef struct { int LightingEffect, Speed, Dir, Bri; uint32_t ColorCount; ColorRGB Colors[512]; } LightingParam;
typedef struct { int EnableAtmosSync, LightingEffect, Speed, Dir, Bri; ColorRGB Color; int ConnectedDevices; } AtmosSyncParam;

static char ids[16][128];
static LightingParam effects[16];
static AtmosSyncParam atmosSync;
static ColorRGB bars[16][8];

static int slot(const char *id, int add)
{
    for (int i = 0; i < 16; i++)
        if (!strcmp(ids[i], id) || (add && !ids[i][0])) { strncpy(ids[i], id, 127); return i; }
    return -1;
}

int evreNia_LEDCalc_SetLightingEffect(const char *id, LightingParam p)
{
    int i = slot(id, 1);
    if (i < 0) return 3;
    effects[i] = p;
    return 0;
}

int evreNia_LEDCalc_SetAtmosSyncLightingEffect(AtmosSyncParam p) { atmosSync = p; return 0; }

int evreNia_LEDCalc_SetLedBarColor(const char *id, uint32_t pin, ColorRGB color)
{
    int i = slot(id, 1);
    if (i < 0 || pin >= 8) return 3;
    bars[i][pin] = color;
    return 0;
}

int evreNia_LEDCalc_CorrectLedBar(const char *id, uint32_t pin, uint16_t red, uint16_t green) { return slot(id, 0) < 0 || pin >= 8 ? 3 : 0; }
int evreNia_LEDCalc_CanRazerConnect(void) { return 0; }

/* Device side, for tests: the effect and brightness last set for id; 0 when none was. */
int evreNia_Stub_LEDCalc(const char *id, int *effect, int *bri)
{
    int i = slot(id, 0);
    if (i < 0) return 0;
    *effect = effects[i].LightingEffect;
    *bri = effects[i].Bri;
    return 1;
}
