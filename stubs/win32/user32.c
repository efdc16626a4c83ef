/*
 * Stand-in for the user32 calls of HelpClass.WinApi (Mono on Linux has no user32): the borderless
 * window's drag runs, and the window does not move. Built into libuser32.so beside UploadEL.exe.
 */
int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *hwnd, int msg, int wparam, int lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}
