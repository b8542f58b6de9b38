using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Renbevia.Win32
{
    /// <summary>
    /// Redirects a procedure of a loaded library to a delegate for the whole process: the
    /// procedure's first bytes are overwritten with a jump to the delegate's native entry. The
    /// caller keeps the delegate alive for the lifetime of the process.
    /// </summary>
    public static class ApiRedirection
    {
        private const uint PageExecuteReadWrite = 0x40;

        public static void RedirectApiProcedure(string moduleName, string procedureName, Delegate replacement)
        {
            if (replacement == null)
            {
                throw new ArgumentNullException(nameof(replacement));
            }

            var module = GetModuleHandle(moduleName);
            if (module == IntPtr.Zero)
            {
                module = LoadLibrary(moduleName);
            }

            if (module == IntPtr.Zero)
            {
                throw new ArgumentException("Die Bibliothek " + moduleName + " ist nicht geladen.", nameof(moduleName));
            }

            var procedure = GetProcAddress(module, procedureName);
            if (procedure == IntPtr.Zero)
            {
                throw new ArgumentException("Die Funktion " + procedureName + " fehlt in " + moduleName + ".", nameof(procedureName));
            }

            var target = Marshal.GetFunctionPointerForDelegate(replacement);
            byte[] jump;
            if (IntPtr.Size == 8)
            {
                // mov rax, target; jmp rax
                jump = new byte[12];
                jump[0] = 0x48;
                jump[1] = 0xB8;
                BitConverter.GetBytes(target.ToInt64()).CopyTo(jump, 2);
                jump[10] = 0xFF;
                jump[11] = 0xE0;
            }
            else
            {
                // jmp rel32
                jump = new byte[5];
                jump[0] = 0xE9;
                BitConverter.GetBytes(target.ToInt32() - (procedure.ToInt32() + 5)).CopyTo(jump, 1);
            }

            var size = (UIntPtr)jump.Length;
            if (!VirtualProtect(procedure, size, PageExecuteReadWrite, out var oldProtection))
            {
                throw new ArgumentException(new Win32Exception(Marshal.GetLastWin32Error()).Message, nameof(procedureName));
            }

            Marshal.Copy(jump, 0, procedure, jump.Length);
            VirtualProtect(procedure, size, oldProtection, out _);
            FlushInstructionCache(GetCurrentProcess(), procedure, size);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool VirtualProtect(IntPtr lpAddress, UIntPtr dwSize, uint flNewProtect, out uint lpflOldProtect);

        [DllImport("kernel32.dll")]
        private static extern bool FlushInstructionCache(IntPtr hProcess, IntPtr lpBaseAddress, UIntPtr dwSize);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();
    }
}
