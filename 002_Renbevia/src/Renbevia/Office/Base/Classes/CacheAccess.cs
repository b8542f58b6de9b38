/*
 * Fetches a server list from the cache database over a COM bridge and returns each entry split on
 * '#'. Every call to the bridge is late-bound through InvokeMember, so member names are checked
 * only at run time. The finally block releases each COM object that was created, whether the
 * method returns or throws.
 */
using System;
using System.Collections.Generic;
using CacheObjectSubstitute;
using System.Runtime.InteropServices;

namespace Renbevia.Office.Base.Classes
{
    /// <summary>
    /// class to access the cache database directly
    /// </summary>
    public class CacheAccess
    {
        /// <summary>
        /// Connects, creates the server-side instance, reads its list and closes the instance. Any
        /// failure reaches the caller only after cleanup has run.
        /// </summary>
        public static List<string[]> GetConnections(string cacheIp, string cachePort, string credentials)
        {
            object cacheInstance = null;
            object connectionStrings = null;
            object factory = null;

            try
            {
                factory = new Factory();

                // The connection string has the form "cn_iptcp:h[p]:k" for cacheIp h, cachePort p
                // and credentials k. A false result becomes an exception, so no instance is ever
                // created without a connection.
                if (!(bool)factory.GetType().InvokeMember("Connect", System.Reflection.BindingFlags.InvokeMethod, null, factory, new object[] { string.Format("cn_iptcp:{0}[{1}]:{2}", cacheIp, cachePort, credentials) }))
                {
                    throw new InvalidOperationException();
                }

                // create an instance of our cache class
                cacheInstance = factory.GetType().InvokeMember("New", System.Reflection.BindingFlags.InvokeMethod, null, factory, new object[] { "Auswertungen.OfficeManagerWebDav" });

                // instance method, with no parameters
                connectionStrings = InvokeCacheMethod(cacheInstance, "getServerList", new string[] { });

                // don't forget to close
                cacheInstance.GetType().InvokeMember("sys_close", System.Reflection.BindingFlags.InvokeMethod, null, cacheInstance, null);

                List<string[]> returnResult = new List<string[]>();

                // The collection is indexed from 1, so i runs from 1 to Count inclusive. Count is
                // read again on every pass.
                for (short i = 1; i <= (int)connectionStrings.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, connectionStrings, null); i++)
                {
                    // An entry "a#b" yields ["a","b"], and an entry without '#' yields a
                    // one-element array.
                    string[] connection = ((string)connectionStrings.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, connectionStrings, new object[] { i })).Split('#');
                    returnResult.Add(connection);
                }

                return returnResult;
            }
            finally
            {
                // Objects are released in the reverse order of creation. The null checks skip
                // objects that were never reached because an earlier step threw.
                if (connectionStrings != null)
                    if (Marshal.IsComObject(connectionStrings))
                        Marshal.FinalReleaseComObject(connectionStrings);

                if (cacheInstance != null)
                    if (Marshal.IsComObject(cacheInstance))
                        Marshal.FinalReleaseComObject(cacheInstance);

                if (factory!=null)
                    if (Marshal.IsComObject(factory))
                        Marshal.FinalReleaseComObject(factory);

            }
        }

        /// <summary>
        /// calls a method and return result
        /// </summary>
        /// <param name="cobj"></param>
        /// <param name="methode"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static object InvokeCacheMethod(object cobj, string methode, string[] parameters)
        {
            // The array becomes the argument list, so an empty array calls the method with no
            // arguments.
            return cobj.GetType().InvokeMember(methode, System.Reflection.BindingFlags.InvokeMethod, null, cobj, parameters);
        }
    }
}
