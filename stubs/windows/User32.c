/* Stand-in for the parts of Windows' User32.dll that SolveNex imports, for Mono on Linux
 * (Mono loads it as libUser32.so). The "machine" is a state file of key=value lines
 * (WINDOWS_STATE, else /tmp/windows-state), shared with the stand-in programs in programs/:
 * width, height, bits, refresh, dpi, mouse_speed, monitor, windows (top-level titles joined by |).
 * Build: gcc -shared -fPIC -o libUser32.so User32.c */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define KEYS 16
/* one copy a thread: the tray form calls in from its UI thread and its background loop at once */
static __thread char keys[KEYS][32], values[KEYS][512];
static __thread int count;

static const char *state_path(void) {
    const char *p = getenv("WINDOWS_STATE");
    return p && *p ? p : "/tmp/windows-state";
}

static void set_default(const char *key, const char *value) {
    for (int i = 0; i < count; i++) if (!strcmp(keys[i], key)) return;
    if (count == KEYS) return;
    snprintf(keys[count], sizeof keys[0], "%s", key);
    snprintf(values[count++], sizeof values[0], "%s", value);
}

static void load(void) {
    char line[600];
    count = 0;
    FILE *f = fopen(state_path(), "r");
    while (f && count < KEYS && fgets(line, sizeof line, f)) {
        char *eq = strchr(line, '=');
        if (!eq) continue;
        *eq = 0;
        eq[1 + strcspn(eq + 1, "\r\n")] = 0;
        set_default(line, eq + 1);
    }
    if (f) fclose(f);
    set_default("width", "1920"); set_default("height", "1080"); set_default("bits", "32");
    set_default("refresh", "60"); set_default("dpi", "96"); set_default("mouse_speed", "10");
    set_default("monitor", "Generic Monitor"); set_default("windows", "");
}

static const char *get(const char *key) {
    load();
    for (int i = 0; i < count; i++) if (!strcmp(keys[i], key)) return values[i];
    return "";
}

static void put(const char *key, const char *value) {
    load();
    for (int i = 0; i < count; i++) if (!strcmp(keys[i], key)) snprintf(values[i], sizeof values[0], "%s", value);
    /* written beside, then renamed over, so a reader never sees half a file */
    char tmp[600];
    snprintf(tmp, sizeof tmp, "%s.%d.%p", state_path(), (int)getpid(), (void *)&count);
    FILE *f = fopen(tmp, "w");
    if (!f) return;
    for (int i = 0; i < count; i++) fprintf(f, "%s=%s\n", keys[i], values[i]);
    fclose(f);
    rename(tmp, state_path());
}

/* UTF-8 text into a UTF-16 buffer of max units (BMP only); returns the units written */
static int to_utf16(const char *s, uint16_t *out, int max) {
    int n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && n < max - 1) {
        unsigned c = *p++;
        if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        out[n++] = (uint16_t)c;
    }
    out[n] = 0;
    return n;
}

#define SPI_GETMOUSESPEED 0x0070
#define SPI_SETMOUSESPEED 0x0071

int SystemParametersInfo(unsigned action, unsigned param, void *pv, unsigned winini) {
    char text[16];
    if (action == SPI_GETMOUSESPEED) { *(int32_t *)pv = atoi(get("mouse_speed")); return 1; }
    if (action == SPI_SETMOUSESPEED) {
        int speed = (int)(intptr_t)pv;
        if (speed < 1 || speed > 20) return 0;
        snprintf(text, sizeof text, "%d", speed);
        put("mouse_speed", text);
        return 1;
    }
    return 0;
}

unsigned GetDpiForWindow(void *hwnd) { return (unsigned)atoi(get("dpi")); }
unsigned GetDpiForSystem(void) { return (unsigned)atoi(get("dpi")); }

intptr_t SendMessageW(void *hwnd, unsigned msg, uintptr_t wparam, intptr_t lparam) { return 0; }

/* DEVMODEW: dmBitsPerPel at 168, dmPelsWidth 172, dmPelsHeight 176, dmDisplayFrequency 184 */
int EnumDisplaySettingsW(const uint16_t *device, int mode, unsigned char *devmode) {
    if (mode != -1 && mode != 0) return 0;
    *(uint32_t *)(devmode + 168) = (uint32_t)atoi(get("bits"));
    *(uint32_t *)(devmode + 172) = (uint32_t)atoi(get("width"));
    *(uint32_t *)(devmode + 176) = (uint32_t)atoi(get("height"));
    *(uint32_t *)(devmode + 184) = (uint32_t)atoi(get("refresh"));
    return 1;
}

/* DISPLAY_DEVICEW: DeviceName at 4 (32 units), DeviceString at 68 (128 units); device 0 is the monitor */
int EnumDisplayDevicesW(const uint16_t *device, unsigned index, unsigned char *dd, unsigned flags) {
    if (index != 0) return 0;
    to_utf16("\\\\.\\DISPLAY1\\Monitor0", (uint16_t *)(dd + 4), 32);
    to_utf16(get("monitor"), (uint16_t *)(dd + 68), 128);
    return 1;
}

/* top-level windows: the titles in "windows", handles 1, 2, ... */
typedef int (*WNDENUMPROC)(intptr_t hwnd, intptr_t lparam);

static int window_title(intptr_t hwnd, char *title, size_t size) {
    char all[512];
    snprintf(all, sizeof all, "%s", get("windows"));
    char *rest;
    intptr_t n = 1;
    for (char *part = strtok_r(all, "|", &rest); part; part = strtok_r(NULL, "|", &rest), n++)
        if (n == hwnd) { snprintf(title, size, "%s", part); return 1; }
    return 0;
}

int EnumWindows(WNDENUMPROC proc, intptr_t lparam) {
    char title[512];
    for (intptr_t hwnd = 1; window_title(hwnd, title, sizeof title); hwnd++)
        if (!proc(hwnd, lparam)) break;
    return 1;
}

int GetWindowTextW(intptr_t hwnd, uint16_t *text, int max) {
    char title[512];
    if (max <= 0) return 0;
    text[0] = 0;
    return window_title(hwnd, title, sizeof title) ? to_utf16(title, text, max) : 0;
}
