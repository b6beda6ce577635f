/* Stand-in for Windows' user32.dll, which this system lacks: the two functions MainForm calls through
   DllImport (MainForm.cs, MainForm.ModesScroller.cs). No window of this system is a Windows foreground window, and a
   message sent through it reaches nothing. Built into bin/libuser32.so; fenlavik.exe.config maps user32.dll to it. */
void *GetForegroundWindow(void) { return 0; }
void *SendMessage(void *hWnd, int msg, void *wParam, void *lParam) { return 0; }
