/*
 * Stand-in for the instance and list objects of the outside database client library. Their
 * methods are real public members, one per name the callers use late-bound (dynamic or
 * Type.InvokeMember); each forwards to the server instance over the Factory's connection.
 */
namespace CacheObjectSubstitute
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An instance of a server class, created by <see cref="Factory.New"/>.
    /// </summary>
    public class CacheObject
    {
        private readonly Factory factory;

        private readonly string oref;

        internal CacheObject(Factory factory, string className, string oref)
        {
            this.factory = factory;
            this.ClassName = className;
            this.oref = oref;
        }

        public string ClassName { get; }

        /// <summary>Instance method of SYS.START.RenbeviaStart: "1" on an archive licence, else "0".</summary>
        public object IsArchivLizenz()
        {
            return (string)this.factory.Invoke(this.oref, "IsArchivLizenz", null)["result"];
        }

        /// <summary>Instance method of Auswertungen.OfficeManagerWebDav: the server list, one "#"-separated entry each.</summary>
        public CacheListOfDataTypes getServerList()
        {
            var answer = this.factory.Invoke(this.oref, "getServerList", null);
            return new CacheListOfDataTypes(answer["list"].Select(x => (string)x));
        }

        /// <summary>Releases the server instance.</summary>
        public void sys_close()
        {
            this.factory.Close(this.oref);
        }
    }

    /// <summary>
    /// A list returned by the server; <see cref="this[short]"/> counts from 1 to <see cref="Count"/>.
    /// </summary>
    public class CacheListOfDataTypes
    {
        private readonly List<string> items;

        internal CacheListOfDataTypes(IEnumerable<string> items)
        {
            this.items = items.ToList();
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public string this[short index]
        {
            get
            {
                if (index < 1 || index > this.items.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }

                return this.items[index - 1];
            }
        }
    }
}
