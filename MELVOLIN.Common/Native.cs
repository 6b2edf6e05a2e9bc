/*
 * P/Invoke declarations for user32 and gdi32. A device context from GetDC must be returned with
 * ReleaseDC for the same window handle. GetPixel reports the colour as 0x00BBGGRR, or CLR_INVALID
 * for a point outside the clipping region.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVOLIN.Common
{
    /// <summary>
    /// The user32 and gdi32 functions the tools call.
    /// </summary>
    public static class Native
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern uint GetPixel(IntPtr hdc, int nXPos, int nYPos);
    }
}
