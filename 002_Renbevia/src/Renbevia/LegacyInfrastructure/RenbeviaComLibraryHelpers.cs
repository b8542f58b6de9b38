using System;
using System.Reflection;
using Renbevia.Core;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// Late-bound access to the COM objects of the legacy program library (SBWPF_START and the like).
    /// </summary>
    public static class RenbeviaComLibraryHelpers
    {
        /// <summary>
        /// Hands the program's default values to the legacy object, as properties named like those of the
        /// module's <see cref="ILegacyContext"/>: JId, CacheHost, CacheLegacyPort, CacheWebServicePort, CachePath,
        /// RenbeviaApplicationPath, RenbeviaUserName and MandatorNumber.
        /// </summary>
        /// <param name="parameters">Which values; <see cref="DefaultParameters.All"/> is the only choice.</param>
        /// <param name="viewModel">The calling view model; the values are those of <paramref name="moduleContext"/>.</param>
        /// <exception cref="MissingMemberException">The object lacks one of the properties.</exception>
        public static void SetUnifiedLegacyProperties(object legacyObject, DefaultParameters parameters, IModuleContext moduleContext, object viewModel)
        {
            if (legacyObject == null)
            {
                throw new ArgumentNullException(nameof(legacyObject));
            }

            var legacyContext = moduleContext?.LegacyContext ?? throw new ArgumentNullException(nameof(moduleContext));
            SetProperty(legacyObject, nameof(legacyContext.JId), legacyContext.JId);
            SetProperty(legacyObject, nameof(legacyContext.CacheHost), legacyContext.CacheHost);
            SetProperty(legacyObject, nameof(legacyContext.CacheLegacyPort), (int)legacyContext.CacheLegacyPort);
            SetProperty(legacyObject, nameof(legacyContext.CacheWebServicePort), (int)legacyContext.CacheWebServicePort);
            SetProperty(legacyObject, nameof(legacyContext.CachePath), legacyContext.CachePath);
            SetProperty(legacyObject, nameof(legacyContext.RenbeviaApplicationPath), legacyContext.RenbeviaApplicationPath);
            SetProperty(legacyObject, nameof(legacyContext.RenbeviaUserName), legacyContext.RenbeviaUserName);
            SetProperty(legacyObject, nameof(legacyContext.MandatorNumber), legacyContext.MandatorNumber);
        }

        /// <summary>
        /// Calls a method of the legacy object by name and returns its result.
        /// </summary>
        public static object InvokeLegacyMethod(object legacyObject, string methodName, params object[] args)
        {
            if (legacyObject == null)
            {
                throw new ArgumentNullException(nameof(legacyObject));
            }

            return legacyObject.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, legacyObject, args ?? new object[0]);
        }

        private static void SetProperty(object legacyObject, string name, object value)
        {
            legacyObject.GetType().InvokeMember(name, BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance, null, legacyObject, new[] { value });
        }
    }
}
