/* Stand-in for the vendor headset audio library nordeTiaAudioAPI\nordeTiaAudio.dll, for Mono on Linux: the
   equalizer of each endpoint (chip type, index) of up to 8, its switch and its ten band levels, kept as set.
   Build: gcc -shared -fPIC -o libnordeTiaAudio.so (evreNia.dll.config maps the DLL name to it). */
#include <string.h>

static int enabled[2][8], bands[2][8][10];

static int ok(int chip, int index) { return chip >= 0 && chip < 2 && index >= 0 && index < 8; }

void nordeTiaAudio_GetEnable_EQ(int chip, int index, int *flag) { if (ok(chip, index)) *flag = enabled[chip][index]; }
void nordeTiaAudio_SetEnable_EQ(int chip, int index, int flag) { if (ok(chip, index)) enabled[chip][index] = flag != 0; }
void nordeTiaAudio_GetEQ_Slider(int chip, int index, int *buffer) { if (ok(chip, index)) memcpy(buffer, bands[chip][index], sizeof bands[0][0]); }
void nordeTiaAudio_SetEQ_Slider_EX(int chip, int index, const int *value) { if (ok(chip, index)) memcpy(bands[chip][index], value, sizeof bands[0][0]); }
