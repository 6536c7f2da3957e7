/* LD_PRELOAD for the tests: a pseudo-terminal has no modem lines, so Mono's SerialPort.Open fails
   setting DTR/RTS on it; here those requests succeed (no lines set) and all else goes to libc. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <asm/ioctls.h>

int ioctl(int fd, unsigned long req, void *arg)
{
    static int (*real)(int, unsigned long, void *);
    if (!real) real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, req, arg);
    if (r == -1 && errno == ENOTTY && (req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC))
    {
        if (req == TIOCMGET) *(int *)arg = 0;
        return 0;
    }
    return r;
}
