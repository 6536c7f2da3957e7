/* Stand-in for the vendor LED device libraries evreNia\nordeTia{GCard,MBoard,DRAM,ControlBox,KeyBoard,USBLED}.dll and the effect engines
   evreNia\nordeTiaEasyCalc.dll and nordeTiaSpaceCalc.dll, for Mono on Linux. NORDETIA_DEVICES, read at each
   family's Init, lists the devices, e.g. "GCard=1x1x20,MBoard=1x6x10,DRAM=2x1x8" (devices x channels x LEDs
   per channel). Each device keeps the calc mode, effect, LED test and fan-blade colour last sent to it, and
   the engine the last effect and frame rate; nordeTia_Stub_State reports a device's, for tests. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int X, Y; } Point;
typedef struct { char Name[128]; int Length, MaxLength, ChannelIndex; char Enabled; int Order[3]; float Calibration[3]; Point Points[100]; } Channel;
typedef struct { char Name[128], DeviceID[128]; int DeviceType, DeviceIndex, DeviceFlag, BusIndex, ChannelCount; Channel Channel[16]; int LEDCalcMode, PMode, Win11Support; } Device;
typedef struct { uint8_t R, G, B; } RGB;
typedef struct { int LEDType; RGB Color; float Brightness; int Speed, Direction, LEDCount, FPS, Sensitivity; } Param;
typedef struct { RGB List[100]; int Count; } RGBList;
typedef struct { int Reality, Min, Max; RGB Low, Normal, High; } StateReality;
typedef struct { int LEDType; RGB Color; float Brightness; int Speed, Direction, Sensitivity, FPS, X_length, Y_length; } SpaceParam;
typedef struct { int Mode, PMode, Test; Param Effect; RGB Blade; } State;

static const char *families[] = { "GCard", "MBoard", "DRAM", "ControlBox", "KeyBoard", "USBLED" };
static int counts[6], channels[6], leds[6], fps, running;
static State states[6][8];
static Param engine;

static void init(int f)
{
    const char *s = getenv("NORDETIA_DEVICES"), *p = s ? strstr(s, families[f]) : NULL;
    counts[f] = 0;
    if (p && sscanf(p + strlen(families[f]), "=%dx%dx%d", &counts[f], &channels[f], &leds[f]) != 3) counts[f] = 0;
    if (counts[f] > 8) counts[f] = 8;
    if (channels[f] > 16) channels[f] = 16;
    memset(states[f], 0, sizeof states[f]);
}

static void info(int f, int i, Device *d)
{
    memset(d, 0, sizeof *d);
    snprintf(d->Name, sizeof d->Name, "%s %d", families[f], i);
    snprintf(d->DeviceID, sizeof d->DeviceID, "%s-%d", families[f], i);
    d->DeviceType = f;
    d->DeviceIndex = i;
    d->ChannelCount = channels[f];
    for (int c = 0; c < channels[f]; c++) {
        d->Channel[c].Length = d->Channel[c].MaxLength = leds[f];
        d->Channel[c].ChannelIndex = c;
        d->Channel[c].Enabled = 1;
        d->Channel[c].Order[1] = 1;
        d->Channel[c].Order[2] = 2;
    }
}

static State *at(int f, Device *d) { return d->DeviceIndex >= 0 && d->DeviceIndex < counts[f] ? &states[f][d->DeviceIndex] : &states[f][7]; }
static void set(int f, Device d, Param *p) { State *s = at(f, &d); s->Mode = d.LEDCalcMode; s->PMode = d.PMode; if (p) s->Effect = *p; }

#define FAMILY(F, N) \
    void nordeTia##N##_Init(void) { init(F); } \
    void nordeTia##N##_UnInit(void) { counts[F] = 0; } \
    int nordeTia##N##_Get_Device_Count(void) { return counts[F]; } \
    void nordeTia##N##_Get_Device_Info(int i, Device *d) { info(F, i, d); } \
    void nordeTia##N##_Set_DeviceCalc(Device d, Param p) { set(F, d, &p); } \
    void nordeTia##N##_Set_EasyCalc(Device d) { set(F, d, NULL); } \
    void nordeTia##N##_Set_SpaceCalc(Device d) { set(F, d, NULL); } \
    void nordeTia##N##_Set_LEDTest(Device d, int channel, int index) { at(F, &d)->Test = channel * 1000 + index; } \
    void nordeTia##N##_Set_FPS(int f) { fps = f; } \
    int nordeTia##N##_Get_FPS(int index) { return fps; }
FAMILY(0, GCard)
FAMILY(1, MBoard)
FAMILY(2, DRAM)
FAMILY(3, ControlBox)
FAMILY(4, KeyBoard)
FAMILY(5, USBLED)

int nordeTiaGCard_Check_AD(Device d) { return 0; }
int nordeTiaGCard_Set_ZaWaLuDuo(Device d, RGB color, uint32_t bri, uint32_t blades, int dir, uint32_t speed) { at(0, &d)->Blade = color; return 1; }
int nordeTiaGCard_Stop(void) { running = 0; return 1; }
int nordeTiaGCard_Star(void) { running = 1; return 1; }
int nordeTiaGCard_Check_UpData(void) { return 0; }
int nordeTiaGCard_FW_UpData(void) { return 0; }
void nordeTiaMBoard_Set_Win11Mode(Device d) { set(1, d, NULL); }
/* The keyboard's VIA firmware mode (hardware mode 1 once set, 0 before) and the control box's external sync. */
static int via[8];
int nordeTiaKeyBoard_Set_VIA(Device d) { via[at(4, &d) - states[4]] = 1; return 1; }
int nordeTiaKeyBoard_Get_COM_Mode(Device d) { return via[at(4, &d) - states[4]]; }
void nordeTiaControlBox_Set_CMD(Device d, int cmd) { at(3, &d)->Mode = cmd; }

void nordeTiaEasyCalc_Init(void) { running = 1; }
void nordeTiaEasyCalc_UnInit(void) { running = 0; }
void nordeTiaEasyCalc_Stop(void) { running = 0; }
void nordeTiaEasyCalc_Star(void) { running = 1; }
void nordeTiaEasyCalc_Calc_Effects(Param p) { engine = p; }
Param nordeTiaEasyCalc_Get_Effects(void) { return engine; }
void nordeTiaEasyCalc_Set_FPS(int f) { fps = f; }
int nordeTiaEasyCalc_Get_PacketNumber(void) { return 0; }
static StateReality reality;
void nordeTiaEasyCalc_Set_StateReality(StateReality data) { reality = data; }
/* For tests: the temperature, low and high bounds the status display was last given. */
void nordeTia_Stub_Reality(int *out) { out[0] = reality.Reality; out[1] = reality.Min; out[2] = reality.Max; }

/* The engine's frame: every LED in the effect colour at the effect brightness. */
void nordeTiaEasyCalc_Get_RGBList_APP(RGBList *list)
{
    list->Count = engine.LEDCount < 100 ? engine.LEDCount : 100;
    for (int i = 0; i < list->Count; i++)
        list->List[i] = (RGB){ engine.Color.R * engine.Brightness, engine.Color.G * engine.Brightness, engine.Color.B * engine.Brightness };
}

void nordeTiaSpaceCalc_Init(void) { running = 1; }
void nordeTiaSpaceCalc_Stop(void) { running = 0; }
void nordeTiaSpaceCalc_Calc_Effects(SpaceParam p) { }
int nordeTiaSpaceCalc_Set_Effects(SpaceParam p) { return 1; }
void nordeTiaSpaceCalc_Set_FPS(uint32_t f) { fps = f; }

/* Device side, for tests: what device index of family (in the order of families) was last sent. */
int nordeTia_Stub_State(int family, int index, State *state)
{
    if (family < 0 || family > 5 || index < 0 || index >= counts[family]) return 0;
    *state = states[family][index];
    return 1;
}
