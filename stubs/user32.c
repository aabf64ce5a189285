/* Stand-in for the Windows desktop calls of DropTask.cs (user32.dll, shell32.dll).
 * A window's handle is the process id of its owner. The window in front, and the one
 * under the mouse, is the one in the environment variable FOREGROUND_HWND, else the
 * caller's own process. A mouse hook is told of one left-button release at once. */
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>

#define WM_LBUTTONUP 514

typedef intptr_t (*HOOKPROC)(int code, intptr_t wParam, intptr_t lParam);

typedef struct { int x, y; } POINT;

typedef struct {
    POINT pt;
    uint32_t mouseData, flags, time;
    intptr_t dwExtraInfo;
} MSLLHOOKSTRUCT;

intptr_t SetWindowsHookEx(int idHook, HOOKPROC lpfn, intptr_t hmod, int dwThreadId)
{
    MSLLHOOKSTRUCT release = { { 0, 0 }, 0, 0, 0, 0 };
    lpfn(0, WM_LBUTTONUP, (intptr_t)&release);
    return idHook;
}

intptr_t CallNextHookEx(intptr_t hHook, int nCode, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

intptr_t UnhookWindowsHookEx(intptr_t hHook)
{
    return 1;
}

intptr_t GetForegroundWindow(void)
{
    const char *hwnd = getenv("FOREGROUND_HWND");
    return hwnd != NULL && *hwnd != '\0' ? (intptr_t)atol(hwnd) : (intptr_t)getpid();
}

intptr_t WindowFromPoint(POINT pt)
{
    return GetForegroundWindow();
}

int GetWindowThreadProcessId(intptr_t handle, uint32_t *processId)
{
    *processId = (uint32_t)handle;
    return (int)handle;
}

int SetCursorPos(int x, int y)
{
    return 1;
}

int SetForegroundWindow(intptr_t hWnd)
{
    return 1;
}

int SHChangeNotify(int eventId, int flags, intptr_t item1, intptr_t item2)
{
    return 0;
}
