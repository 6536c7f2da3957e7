/* Stand-in for the taskbar monitor strip (evreNia\TaskbarPlugin.dll), for Mono on Linux: no window is
   drawn; the strip keeps whether it is open, its item count, each item's text and width, and the icon
   path, which TB_Stub_Item reports for tests. Texts and the icon path arrive as UTF-16. */
#include <stdint.h>
#include <string.h>

static int open_, count, widths[8], lightMode, iconSpace;
static uint16_t texts[8][256], icon[1024];

static void copy(uint16_t *to, const uint16_t *from, int cap)
{
    int n = 0;
    while (from && from[n] && n < cap - 1) { to[n] = from[n]; n++; }
    to[n] = 0;
}

int TB_OpenTaskbarWindow(void) { open_ = 1; return 1; }
int TB_CloseTaskbarWindow(void) { open_ = 0; return 1; }
int TB_SetItemNum(int num) { count = num; return 1; }
int TB_SetItemText(int i, const uint16_t *text) { if (i < 0 || i > 7) return 0; copy(texts[i], text, 256); return 1; }
int TB_SetItemWidth(int i, int width) { if (i < 0 || i > 7) return 0; widths[i] = width; return 1; }
void TB_SetLightColorMode(int mode) { lightMode = mode; }
void TB_AdjustTaskbarWindowPos(void) { }
void TB_SetIcon(const uint16_t *path, int size) { copy(icon, path, 1024); }
void TB_SetIconSpace(int space) { iconSpace = space; }

/* Device side, for tests: item i's text (i < 0: the icon path); *state gets open, item count, width. */
const uint16_t *TB_Stub_Item(int i, int *state)
{
    state[0] = open_;
    state[1] = count;
    state[2] = i >= 0 && i < 8 ? widths[i] : 0;
    return i < 0 ? icon : i < 8 ? texts[i] : NULL;
}
