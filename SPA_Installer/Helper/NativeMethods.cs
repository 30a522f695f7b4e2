/*
 * Declares the Win32 WM_COPYDATA message id and its COPYDATASTRUCT, laid out sequentially so field
 * order matches the native structure when marshaled.
 */
using System;

namespace SPA_Installer.Helper
{
    // Helper class containing native methods
    public static class NativeMethods
    {
        public const int WM_COPYDATA = 0x004A;

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
    }
}
