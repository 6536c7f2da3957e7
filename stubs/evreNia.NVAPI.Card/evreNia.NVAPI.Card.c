/* Stand-in for the card entry points of the vendor GPU library (evreNia\evreNia.NVAPI.dll): the library
   loads and one card, handle 1, is present. Its temperature and fans are what NVAPI_STANDIN_CARD gives at
   load ("temperature x fan type x fans", e.g. "45x0x1") or evreNia_Stub_Card sets; fan level writes are
   kept and printed on stderr. Built together with ../evreNia.NVAPI/evreNia.NVAPI.c (I2C, name, ID) into
   libevreNia.NVAPI.so, loaded through that folder's dllmap. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef struct { uint32_t DefaultMax, DefaultMin, CurrentMax, CurrentMin, Speed, MaxSpeed, MinSpeed, Level, Target; int Mode, Support; } Fan;
typedef struct { Fan Fans[3]; uint32_t Count; int Type; } FanInfoEx1;

static int temperature, levels[4];
static FanInfoEx1 fans;

int evreNia_NVAPI_Load(void)
{
    const char *s = getenv("NVAPI_STANDIN_CARD");
    if (s && sscanf(s, "%dx%dx%u", &temperature, &fans.Type, &fans.Count) == 3 && fans.Count > 3) fans.Count = 3;
    return 1;
}
void evreNia_NVAPI_Unload(void) { }
int evreNia_NVAPI_GetPhyGpuHandles(void **handles, uint32_t *count) { handles[0] = (void *)1; *count = 1; return 1; }
int evreNia_NVAPI_GetThermalInfo(void *gpu, int *info) { info[0] = 0; info[1] = 100; info[2] = temperature; return 1; }
int evreNia_NVAPI_GetFanInfo1(void *gpu, FanInfoEx1 *info) { *info = fans; return 1; }
int evreNia_NVAPI_SetFanLevel(void *gpu, int level, int mode)
{
    levels[0] = fans.Fans[0].Level = level;
    fprintf(stderr, "GPU fan level %d%%\n", level);
    return 1;
}
int evreNia_NVAPI_SetFanLevel1(void *gpu, int level, int mode, int cooler)
{
    if (cooler < 1 || cooler > 3) return 0;
    levels[cooler] = fans.Fans[cooler - 1].Level = level;
    fprintf(stderr, "GPU cooler %d level %d%%\n", cooler, level);
    return 1;
}
/* No hardware fan curve and no fan-stop arbiters. */
int evreNia_GetFanCurveAdjInfo(void *gpu, void *info) { return 0; }
int evreNia_NVAPI_GetFanArbiterInfo1(void *gpu, void *info) { return 0; }

/* Device side, for tests: sets the temperature, fan type and fan count, and returns the level last
   written to cooler (0: the whole card). */
int evreNia_Stub_Card(int temp, int type, int count, int cooler)
{
    temperature = temp;
    fans.Type = type;
    fans.Count = count;
    return levels[cooler & 3];
}
