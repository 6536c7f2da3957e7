/* Stand-in for the native sensor library evreNia.HWiNFO.dll (HWAPI). It serves the report
   report.xml and the sensor readings sensors.json from the folder named by HWINFO_STANDIN_DIR
   (default: the current folder). Readings are read afresh on every ParseSensors call, so new
   values written between polls are picked up. Returned buffers are malloc'd and freed by FreePtr. */
#include <stdio.h>
#include <stdlib.h>

static int inited;

static char *load(const char *name)
{
    const char *dir = getenv("HWINFO_STANDIN_DIR");
    char path[4096];
    snprintf(path, sizeof path, "%s/%s", dir ? dir : ".", name);
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    rewind(f);
    char *s = malloc(n + 1);
    s[fread(s, 1, n, f)] = 0;
    fclose(f);
    return s;
}

/* Succeeds when there is a report to serve. */
int Init(void) { char *s = load("report.xml"); free(s); return inited = s != NULL; }
void DeInit(void) { inited = 0; }
char *GetXml(void) { return inited ? load("report.xml") : NULL; }
char *ParseSensors(void) { return inited ? load("sensors.json") : NULL; }
void FreePtr(void *p) { free(p); }

/* One sensor group per object of the top-level JSON array. */
int GetSensorCount(void)
{
    char *s = ParseSensors(), *p;
    int depth = 0, count = 0, str = 0;
    if (!s) return 0;
    for (p = s; *p; p++) {
        if (str) { if (*p == '\\' && p[1]) p++; else if (*p == '"') str = 0; }
        else if (*p == '"') str = 1;
        else if (*p == '[' || *p == '{') { if (*p == '{' && depth == 1) count++; depth++; }
        else if (*p == ']' || *p == '}') depth--;
    }
    free(s);
    return count;
}
