/*
 * Gives managed code a native memory-copy call; the static constructor runs before its first use,
 * throwing FileNotFoundException if the DLL is absent, then preloading it through kernel32
 * LoadLibrary and discarding the returned handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MELVOLIN.Common.Interop
{
    internal static class NativeLibraryHelper
    {
        private const string DllPath = "MELVOLIN.Common.Native.dll";

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MemoryCopy(nint dest, nint src, int size);

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern nint LoadLibrary(string libraryName);

        static NativeLibraryHelper()
        {
            // The relative path is checked against the process's current working directory.
            if (!File.Exists(DllPath))
            {
                throw new FileNotFoundException("Native Library DLL not found", DllPath);
            }

            if (IntPtr.Size == 4)
            {
                _ = LoadLibrary(DllPath);
            }
            else
            {
                _ = LoadLibrary(DllPath);
            }
        }
    }
}
