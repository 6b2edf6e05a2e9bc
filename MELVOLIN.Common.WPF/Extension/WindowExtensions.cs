/*
 * SetOwner makes a native window handle the owner of a WPF window, so the WPF window stays above
 * that owner and is minimized and closed along with it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace MELVOLIN.Common.Extension
{
    public static class WindowExtensions
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        public static void SetOwner(this Window window, IntPtr ownerHandle)
        {
            var wih = new WindowInteropHelper(window);
            wih.Owner = ownerHandle;
        }
    }
}
