using System;
using System.Runtime.InteropServices;

namespace SoltaVo.Windows.Framework.Unity
{
    /// <summary>
    /// Loads a native library at run time and hands out its exports as delegates, through the
    /// Windows loader (kernel32). Under Mono on Linux the dllmap in
    /// SoltaVo.Windows.Framework.Unity.dll.config sends kernel32.dll to the stand-in
    /// libkernel32.so (stubs/kernel32).
    /// </summary>
    public class DynamicDllHelper
    {
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        private IntPtr hModule = IntPtr.Zero;

        /// <summary>
        /// The library's handle, or IntPtr.Zero when it cannot be loaded.
        /// </summary>
        public IntPtr LoadDll(string dllPath)
        {
            hModule = LoadLibrary(dllPath);
            return hModule;
        }

        /// <summary>
        /// The export of the loaded library as a delegate of type T; an export that is missing throws.
        /// </summary>
        public Delegate LoadDelegate<T>(string functionName)
        {
            IntPtr address = GetProcAddress(hModule, functionName);
            return Marshal.GetDelegateForFunctionPointer(address, typeof(T));
        }
    }
}
