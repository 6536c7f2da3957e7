/* Stand-in for the vendor LCD library evreNia\evreNia.LCD.dll (first-generation panels), for Mono on Linux:
   each card carries the panel version named by LCD_STANDIN_VERSION (1 or 2; none when unset), which keeps
   whether it is on and the display mode last set; evreNia_Stub_LCD reports them, for tests. */
#include <stdint.h>
#include <stdlib.h>

typedef struct { uint8_t CurrentDisplayMode, FlashStatus; int Version; } LcdData;

static int enabled = 1, mode;

static int version(void) { const char *s = getenv("LCD_STANDIN_VERSION"); return s ? atoi(s) : 0; }

int GetLCDInfo(void *gpu, LcdData *data)
{
    if (version() != 1 && version() != 2) return 0;
    data->CurrentDisplayMode = mode;
    data->FlashStatus = 0;
    data->Version = version();
    return 1;
}

int LCD1_Enabled(void *gpu, int enable) { enabled = enable; return version() == 1; }
int LCD1_ChangeDisplayMode(void *gpu, int displayMode) { mode = displayMode; return version() == 1; }
int LCD2_Setting(void *gpu, int enable, int brightness, int language) { enabled = enable; return version() == 2; }

/* Device side, for tests. */
void evreNia_Stub_LCD(int *isEnabled, int *displayMode) { *isEnabled = enabled; *displayMode = mode; }
