/* Stand-in for the vendor GPU library (evreNia\evreNia.NVAPI.dll), I2C only: every handle is one card
   whose bus keeps what each address is sent and answers reads with the reply set for that address;
   an address with no reply set has no device. evreNia_Stub_I2C is the device side, for tests. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

static uint8_t sent[128][65536], reply[128][1024];
static int sentLen[128], replyLen[128], present[128];

int evreNia_NVAPI_GetGpuName(void *gpu, char *name) { strcpy(name, "GPU"); return 1; }
int evreNia_NVAPI_GetGpuId(void *gpu, char *id) { sprintf(id, "%lu", (unsigned long)(uintptr_t)gpu); return 1; }
int evreNia_NVAPI_GetCardInfo(void *gpu, void *info) { return 0; }

int evreNia_NVAPI_WriteToi2c(void *gpu, uint8_t addr, uint8_t reg, int regCount, const uint8_t *data, uint32_t n, int speed)
{
    addr &= 127;
    if (!present[addr] || sentLen[addr] + n > sizeof sent[0]) return 0;
    memcpy(sent[addr] + sentLen[addr], data, n);
    sentLen[addr] += n;
    return 1;
}

int evreNia_NVAPI_ReadFromi2c(void *gpu, uint8_t addr, uint8_t reg, int regCount, uint8_t *data, uint32_t n, int speed)
{
    addr &= 127;
    if (!present[addr]) return 0;
    memset(data, 0, n);
    memcpy(data, reply[addr], (uint32_t)replyLen[addr] < n ? (uint32_t)replyLen[addr] : n);
    return 1;
}

/* Puts a device at addr that answers reads with r (len < 0 removes it) and copies out what the
   address was sent since the last call; returns that length. */
int evreNia_Stub_I2C(uint8_t addr, const uint8_t *r, int len, uint8_t *out, int cap)
{
    int n = sentLen[addr &= 127] < cap ? sentLen[addr] : cap;
    memcpy(out, sent[addr], n);
    sentLen[addr] = 0;
    present[addr] = len >= 0;
    replyLen[addr] = len < 0 ? 0 : len < 1024 ? len : 1024;
    if (len > 0) memcpy(reply[addr], r, replyLen[addr]);
    return n;
}
