/* Stand-in for the load and enumeration entry points of the vendor GPU library
   (evreNia\evreNia.NVAPI.dll) on a machine without an NVIDIA driver: loading fails and no
   physical GPU is found. The I2C entry points are in stubs/evreNia.NVAPI/evreNia.NVAPI.c; built
   on its own here, it is loaded through that folder's dllmap. */
#include <stdint.h>

int evreNia_NVAPI_Load(void) { return 0; }
void evreNia_NVAPI_Unload(void) { }
int evreNia_NVAPI_GetPhyGpuHandles(void **handles, uint32_t *count) { *count = 0; return 0; }
