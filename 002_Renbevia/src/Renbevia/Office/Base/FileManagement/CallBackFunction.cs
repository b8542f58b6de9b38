/*
 * Parameterless callback type that unmanaged code can call with the stdcall convention.
 */
using System.Runtime.InteropServices;

namespace Renbevia.Office.Base.FileManagement;

[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate void CallBackFunction();
