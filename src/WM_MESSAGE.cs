/*
 * Collects Win32 window-style, window-message and system-command constants as named integer
 * values.
 */
using System;

public struct WM_MESSAGE
{
    public const int WS_CHILD = 0x40000000;
    public const int WS_VISIBLE = 0x10000000;
    public const Int32 WM_ACTIVATEAPP = 0x001C;
    public const Int32 WM_DESTROY = 0x0002;
    public const Int32 WM_NCDESTROY = 0x0082;
    public const int WM_CLOSE = 0x0010;
    public const int WM_QUIT = 0x0012;

    public const Int32 WM_WINDOWPOSCHANGED = 0x0047;
    public const int WM_SYSCOMMAND = 0x0112;
    /// <summary>
    /// Value carried in the wParam of WM_SYSCOMMAND when the system starts the screen saver.
    /// </summary>
    public const int SC_SCREENSAVE = 0xF140;

}
