/* Stand-in for the headset audio-effects SDK CmXearSDK.dll: one USB headset (VID 04D2, PID 162E) with a render
   and a capture endpoint. It answers the endpoint list and the USBVendorID/USBProductID/DataFlow/DefaultDevice
   properties, keeps the default role set on an endpoint, and reports the change through the event callback.
   Build: gcc -shared -fPIC -o libCmXearSDK.so (Mono finds it for "CmXearSDK.dll" beside the assembly). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef void (*Callback)(int type, GUID endpoint, int datType, int len, void *dat, void *user);
enum { CE_OK, CE_UnknownError, CE_LicenseError, CE_UnsupportedError, CE_DeviceError, CE_ParameterError, CE_PropertyError };
enum { CDT_None, CDT_ArrayedGUID, CDT_ArrayedInt32, CDT_ArrayedCmDataEventSettings = 7 };
enum { CCT_DefaultDevice = 3 };

static const GUID endpoints[2] = { { 0x5EE70001, 1, 1, { 1 } }, { 0x5EE70002, 1, 1, { 2 } } };
static int inited, defaultRole[2];
static Callback callback;
static void *userData;

static int find(GUID g) { for (int i = 0; i < 2; i++) if (!memcmp(&g, &endpoints[i], sizeof g)) return i; return -1; }

static int is(const uint16_t *s, const char *name)
{
    while (*name && *s == (uint8_t)*name) s++, name++;
    return !*name && !*s;
}

int CmXearInit(void) { inited = 1; return CE_OK; }
int CmXearDeinit(void) { inited = 0; callback = 0; return CE_OK; }
int CmFreeData(int type, int len, void *dat) { free(dat); return CE_OK; }

int CmSetEventSettings(int type, int len, void **dat)
{
    if (type != CDT_ArrayedCmDataEventSettings || len != 1) return CE_ParameterError;
    callback = (Callback)dat[0];
    userData = dat[1];
    return CE_OK;
}

int CmGetAudioEndpoint(int *type, int *len, void **dat)
{
    if (!inited) return CE_UnknownError;
    *dat = malloc(sizeof endpoints);
    memcpy(*dat, endpoints, sizeof endpoints);
    *type = CDT_ArrayedGUID;
    *len = 2;
    return CE_OK;
}

int CmGetProperty(GUID endpoint, const uint16_t *prop, int inType, int inLen, void *inDat, int *type, int *len, void **dat)
{
    int i = find(endpoint), value;
    if (!inited || i < 0) return CE_DeviceError;
    if (is(prop, "USBVendorID")) value = 0x04D2;
    else if (is(prop, "USBProductID")) value = 0x162E;
    else if (is(prop, "DataFlow")) value = i + 1;
    else if (is(prop, "DefaultDevice")) value = defaultRole[i];
    else return CE_PropertyError;
    *dat = malloc(sizeof value);
    memcpy(*dat, &value, sizeof value);
    *type = CDT_ArrayedInt32;
    *len = 1;
    return CE_OK;
}

int CmSetProperty(GUID endpoint, const uint16_t *prop, int type, int len, int *dat)
{
    int i = find(endpoint);
    if (!inited || i < 0) return CE_DeviceError;
    if (!is(prop, "DefaultDevice")) return CE_PropertyError;
    if (type != CDT_ArrayedInt32 || len != 1) return CE_ParameterError;
    defaultRole[i] = dat[0];
    if (callback) callback(CCT_DefaultDevice, endpoint, CDT_ArrayedInt32, 1, dat, userData);
    return CE_OK;
}
