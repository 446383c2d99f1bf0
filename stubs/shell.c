/*
 * Stand-in for the Windows shell libraries that Form1 calls (ole32.dll, shell32.dll, user32.dll).
 * The wrapper script with-standins builds it into libole32.so, libshell32.so, libShell32.so and
 * libuser32.so, where Mono's DllImport finds them. It keeps one stand-in taskbar window and
 * appends each call it gets as one line to the file named by STANDIN_LOG (standard error when
 * unset). No theme is applied and no window is touched.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef struct { int left, top, right, bottom; } RECT;
/* As Form1 declares APPBARDATA. */
typedef struct { uint32_t cbSize; void *hWnd; uint32_t uCallbackMessage, uEdge; RECT rc; int32_t lParam; } APPBARDATA;

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)

static void record(const char *format, ...)
{
    const char *path = getenv("STANDIN_LOG");
    FILE *out = path && *path ? fopen(path, "a") : NULL;
    va_list args;
    va_start(args, format);
    vfprintf(out ? out : stderr, format, args);
    va_end(args);
    fputc('\n', out ? out : stderr);
    if (out)
        fclose(out);
}

/* ---- user32: the stand-in taskbar ---- */

static char *const taskbar = (char *)0x10010;
enum { TASKBAR_WIDTH = 50, TASKBAR_HEIGHT = 15 };

void *FindWindow(const char *className, const char *windowName)
{
    (void)windowName;
    return className && strcmp(className, "Shell_TrayWnd") == 0 ? taskbar : NULL;
}

int SendNotifyMessage(void *hWnd, uint32_t msg, intptr_t wParam, const char *lParam)
{
    record("SendNotifyMessage %ld 0x%X %ld %s", (long)(intptr_t)hWnd, msg, (long)wParam, lParam ? lParam : "");
    return 1;
}

int GetClientRect(void *hWnd, RECT *rect)
{
    if (hWnd != taskbar)
        return 0;
    rect->left = rect->top = 0;
    rect->right = TASKBAR_WIDTH;
    rect->bottom = TASKBAR_HEIGHT;
    return 1;
}

intptr_t SendMessage(void *hWnd, uint32_t msg, int wParam, int lParam)
{
    record("SendMessage %ld %u %d %d", (long)(intptr_t)hWnd, msg, wParam, lParam);
    return 0;
}

/* ---- shell32 ---- */

enum { ABM_GETSTATE = 4, ABM_SETSTATE = 10 };
static int32_t taskbarState;

uint32_t SHAppBarMessage(uint32_t message, APPBARDATA *data)
{
    if (message == ABM_SETSTATE && data->hWnd == taskbar)
        taskbarState = data->lParam;
    record("SHAppBarMessage %u %ld %d", message, (long)(intptr_t)data->hWnd, data->lParam);
    return message == ABM_GETSTATE ? (uint32_t)taskbarState : 1;
}

int SHChangeNotify(int eventId, int flags, void *item1, void *item2)
{
    record("SHChangeNotify 0x%X 0x%X %p %p", eventId, flags, item1, item2);
    return 0;
}

/* ---- ole32: the theme manager COM class ---- */

static const GUID CLSID_ThemeManager = { 0xC04B329E, 0x5823, 0x4415, { 0x9C, 0x93, 0xBA, 0x44, 0x68, 0x89, 0x47, 0xB0 } };
static const GUID IID_IThemeManager = { 0x0646EBBE, 0xC1B7, 0x4045, { 0x8F, 0xD0, 0xFF, 0xD6, 0x5D, 0x3F, 0xC7, 0x92 } };
static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 } };

typedef struct ThemeManager ThemeManager;
typedef struct {
    HRESULT (*QueryInterface)(ThemeManager *self, const GUID *iid, void **object);
    uint32_t (*AddRef)(ThemeManager *self);
    uint32_t (*Release)(ThemeManager *self);
    HRESULT (*get_CurrentTheme)(ThemeManager *self, void **theme);
    HRESULT (*ApplyTheme)(ThemeManager *self, const uint16_t *bstrThemePath);
} ThemeManagerVtbl;
struct ThemeManager { const ThemeManagerVtbl *vtbl; uint32_t references; };

static int same_guid(const GUID *a, const GUID *b) { return memcmp(a, b, sizeof(GUID)) == 0; }

static uint32_t ThemeManager_AddRef(ThemeManager *self) { return ++self->references; }

static uint32_t ThemeManager_Release(ThemeManager *self)
{
    uint32_t left = --self->references;
    if (left == 0)
        free(self);
    return left;
}

static HRESULT ThemeManager_QueryInterface(ThemeManager *self, const GUID *iid, void **object)
{
    if (!object)
        return E_POINTER;
    if (!same_guid(iid, &IID_IUnknown) && !same_guid(iid, &IID_IThemeManager) && !same_guid(iid, &CLSID_ThemeManager)) {
        *object = NULL;
        return E_NOINTERFACE;
    }
    ThemeManager_AddRef(self);
    *object = self;
    return S_OK;
}

static HRESULT ThemeManager_get_CurrentTheme(ThemeManager *self, void **theme)
{
    (void)self;
    *theme = NULL;
    record("ThemeManager.get_CurrentTheme");
    return S_OK;
}

static HRESULT ThemeManager_ApplyTheme(ThemeManager *self, const uint16_t *bstrThemePath)
{
    char path[4096];
    size_t n = 0;
    (void)self;
    /* UTF-16 to UTF-8, characters of the basic plane. */
    for (const uint16_t *c = bstrThemePath; c && *c && n + 4 < sizeof path; c++) {
        if (*c < 0x80) {
            path[n++] = (char)*c;
        } else if (*c < 0x800) {
            path[n++] = (char)(0xC0 | *c >> 6);
            path[n++] = (char)(0x80 | (*c & 0x3F));
        } else {
            path[n++] = (char)(0xE0 | *c >> 12);
            path[n++] = (char)(0x80 | (*c >> 6 & 0x3F));
            path[n++] = (char)(0x80 | (*c & 0x3F));
        }
    }
    path[n] = '\0';
    record("ThemeManager.ApplyTheme %s", path);
    return S_OK;
}

static const ThemeManagerVtbl themeManagerVtbl = {
    ThemeManager_QueryInterface, ThemeManager_AddRef, ThemeManager_Release,
    ThemeManager_get_CurrentTheme, ThemeManager_ApplyTheme,
};

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **object)
{
    (void)outer;
    (void)context;
    *object = NULL;
    if (!same_guid(clsid, &CLSID_ThemeManager))
        return REGDB_E_CLASSNOTREG;
    ThemeManager *manager = calloc(1, sizeof *manager);
    manager->vtbl = &themeManagerVtbl;
    HRESULT result = ThemeManager_QueryInterface(manager, iid, object);
    if (result != S_OK)
        free(manager);
    return result;
}
