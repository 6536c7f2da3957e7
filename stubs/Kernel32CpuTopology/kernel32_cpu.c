/* Stand-in for the kernel32.dll process-affinity and CPU-topology calls, for Mono on Linux: a process handle is
   its pid, affinity goes to sched_{get,set}affinity, and the online CPUs are reported as a dual-CCD part
   (first half 96 MB L3, second half 32 MB L3). Build: gcc -shared -fPIC -o libkernel32_cpu.so */
#define _GNU_SOURCE
#include <sched.h>
#include <signal.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

static int cpus(void) { int n = (int)sysconf(_SC_NPROCESSORS_ONLN); return n > 64 ? 64 : n; }

void *OpenProcess(int access, int inherit, int pid) { return kill(pid, 0) == 0 ? (void *)(intptr_t)pid : 0; }
int CloseHandle(void *h) { return 1; }

int SetProcessAffinityMask(void *h, uintptr_t mask)
{
    cpu_set_t set; CPU_ZERO(&set);
    for (int i = 0; i < 64; i++) if (mask >> i & 1) CPU_SET(i, &set);
    return sched_setaffinity((pid_t)(intptr_t)h, sizeof set, &set) == 0;
}

int GetProcessAffinityMask(void *h, uintptr_t *proc, uintptr_t *sys)
{
    cpu_set_t set;
    if (sched_getaffinity((pid_t)(intptr_t)h, sizeof set, &set)) return 0;
    *proc = 0;
    for (int i = 0; i < 64; i++) if (CPU_ISSET(i, &set)) *proc |= (uintptr_t)1 << i;
    *sys = cpus() == 64 ? ~(uintptr_t)0 : ((uintptr_t)1 << cpus()) - 1;
    return 1;
}

/* RelationCache records (56 bytes): Relationship, Size, Level@8, CacheSize@12, GroupCount@38, GroupMask@40. */
int GetLogicalProcessorInformationEx(int relation, unsigned char *buf, int *len)
{
    int need = 2 * 56, half = cpus() / 2;
    if (relation != 2 || !buf || *len < need) { *len = need; return 0; }
    memset(buf, 0, need);
    for (int g = 0; g < 2; g++) {
        unsigned char *r = buf + g * 56;
        uint64_t mask = (((uint64_t)1 << (g ? cpus() - half : half)) - 1) << (g ? half : 0);
        *(int *)r = 2; *(int *)(r + 4) = 56; r[8] = 3;
        *(int *)(r + 12) = (g ? 32 : 96) << 20;
        *(uint16_t *)(r + 38) = 1;
        memcpy(r + 40, &mask, 8);
    }
    *len = need;
    return 1;
}

/* CPU set records (32 bytes): Size, Type, Id@8, LogicalProcessorIndex@14. */
int GetSystemCpuSetInformation(unsigned char *buf, int len, int *ret, void *proc, int flags)
{
    int need = cpus() * 32;
    *ret = need;
    if (!buf || len < need) return 0;
    memset(buf, 0, need);
    for (int i = 0; i < cpus(); i++) {
        unsigned char *r = buf + i * 32;
        *(int *)r = 32; *(int *)(r + 8) = 0x100 + i; r[14] = (unsigned char)i;
    }
    return 1;
}
