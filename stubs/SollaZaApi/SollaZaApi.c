/* Stand-in for the per-key keyboard LED library SollaZaApi.dll: each LED command is written to standard output
   instead of the keyboard controller, and the layout query answers language 0, type 0.
   Build: gcc -shared -fPIC -o libSollaZaApi.so (Mono finds it for "SollaZaApi.dll" beside the program). */
#include <stdio.h>
#include <string.h>

static int io;

void *InitPerkeyIo(void) { return &io; }

void SetLEDStatus(unsigned char cmd, unsigned char d0, unsigned char d1, unsigned char d2, unsigned char d3)
{
    printf("SetLEDStatus %d %d %d %d %d\n", cmd, d0, d1, d2, d3);
    fflush(stdout);
}

int GetLedData(unsigned char cmd, unsigned char type, unsigned char *arr, unsigned char size)
{
    memset(arr, 0, size);
    return size;
}
