/* Stand-in for the Win32 window and process calls (user32, oleacc, kernel32) that
 * torveNex.Utils.Win32Api makes: the foreground window is always window 1, and its process
 * is the one named by WIN32STUB_PID, else the calling process. Mapped in for Mono by a dllmap. */
#include <stdlib.h>
#include <unistd.h>

void *GetForegroundWindow(void) { return (void *)1; }
void *GetProcessHandleFromHwnd(void *hwnd) { return hwnd; }
int GetProcessId(void *handle)
{
    const char *pid = getenv("WIN32STUB_PID");
    return pid ? atoi(pid) : (int)getpid();
}
int CloseHandle(void *handle) { return 1; }
