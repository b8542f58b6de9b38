using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Renbevia.Win32
{
    /// <summary>
    /// Creates the COM objects of the legacy libraries by ProgId. The ProgId is the class name
    /// when it is qualified ("SBWPF_WRAPPER.Stotax"), else library and class ("dll.SBWPF_START",
    /// "clsSTART" → "SBWPF_START.clsSTART"). Where COM does not know the ProgId, a .NET class
    /// carrying that [ProgId] is created: from the loaded assemblies or from the library's
    /// assembly beside the program ("SBWPF_START.dll").
    /// </summary>
    public static class ClassLoaderHelper
    {
        private const string LibraryPrefix = "dll.";

        public static object CreateInstance(string libraryName, string className)
        {
            var library = libraryName.StartsWith(LibraryPrefix, StringComparison.OrdinalIgnoreCase) ? libraryName.Substring(LibraryPrefix.Length) : libraryName;
            var progId = className.IndexOf('.') >= 0 ? className : library + "." + className;

            try
            {
                var type = Type.GetTypeFromProgID(progId) ?? FindProgIdClass(progId, library);
                if (type == null)
                {
                    throw new CouldNotCreateComInstanceException("Die COM-Klasse " + progId + " ist nicht registriert.", null);
                }

                return Activator.CreateInstance(type);
            }
            catch (Exception exception) when (exception is COMException || exception is TargetInvocationException || exception is MissingMethodException
                                              || exception is TypeLoadException || exception is UnauthorizedAccessException || exception is FileLoadException)
            {
                throw new CouldNotCreateComInstanceException("Die COM-Klasse " + progId + " konnte nicht erzeugt werden: " + exception.Message, exception);
            }
        }

        private static Type FindProgIdClass(string progId, string library)
        {
            var type = FindProgIdClass(progId, AppDomain.CurrentDomain.GetAssemblies());
            var libraryFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, library + ".dll");
            if (type != null || !File.Exists(libraryFile))
            {
                return type;
            }

            try
            {
                return FindProgIdClass(progId, new[] { Assembly.LoadFrom(libraryFile) });
            }
            catch (BadImageFormatException)
            {
                // A native COM library that is not registered.
                return null;
            }
        }

        private static Type FindProgIdClass(string progId, Assembly[] assemblies)
        {
            return assemblies
                .Where(assembly => !assembly.IsDynamic)
                .SelectMany(GetLoadableTypes)
                .FirstOrDefault(type => type.IsClass && !type.IsAbstract
                                        && string.Equals(type.GetCustomAttribute<ProgIdAttribute>()?.Value, progId, StringComparison.OrdinalIgnoreCase));
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(type => type != null).ToArray();
            }
        }
    }
}
