using System;
using System.Collections.Generic;

namespace Renbevia.Core
{
    /// <summary>
    /// The process wide registry of services, one instance per service interface.
    /// </summary>
    public class ClientServiceManager
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static ClientServiceManager Current { get; } = new ClientServiceManager();

        public void AddService<T>(T service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            lock (this.services)
            {
                if (this.services.ContainsKey(typeof(T)))
                {
                    throw new InvalidOperationException("Der Dienst " + typeof(T).FullName + " ist bereits registriert.");
                }

                this.services.Add(typeof(T), service);
            }
        }

        public void ReplaceService<T>(T service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            lock (this.services)
            {
                this.services[typeof(T)] = service;
            }
        }

        public T GetService<T>()
        {
            if (!this.TryGetService(out T service))
            {
                throw new InvalidOperationException("Der Dienst " + typeof(T).FullName + " ist nicht registriert.");
            }

            return service;
        }

        public bool HasService<T>()
        {
            lock (this.services)
            {
                return this.services.ContainsKey(typeof(T));
            }
        }

        public bool TryGetService<T>(out T service)
        {
            lock (this.services)
            {
                if (this.services.TryGetValue(typeof(T), out var value))
                {
                    service = (T)value;
                    return true;
                }
            }

            service = default(T);
            return false;
        }
    }
}
