using System;
using System.Collections.Generic;

namespace Renbevia.Core
{
    /// <summary>
    /// Base of the view models. A view model made by another one keeps it as its generating view
    /// model: it shares its module context and finds the services registered locally there.
    /// </summary>
    public abstract class ViewModelBase : NotifyPropertyBase
    {
        private readonly Dictionary<Type, object> localServices = new Dictionary<Type, object>();

        protected ViewModelBase()
        {
        }

        protected ViewModelBase(object generatingViewModel)
        {
            this.GeneratingViewModel = generatingViewModel;
        }

        internal object GeneratingViewModel { get; }

        public T GetService<T>()
        {
            for (var viewModel = this; viewModel != null; viewModel = viewModel.GeneratingViewModel as ViewModelBase)
            {
                if (viewModel.localServices.TryGetValue(typeof(T), out var service))
                {
                    return (T)service;
                }
            }

            return ClientServiceManager.Current.GetService<T>();
        }

        public bool HasService<T>()
        {
            for (var viewModel = this; viewModel != null; viewModel = viewModel.GeneratingViewModel as ViewModelBase)
            {
                if (viewModel.localServices.ContainsKey(typeof(T)))
                {
                    return true;
                }
            }

            return ClientServiceManager.Current.HasService<T>();
        }

        /// <summary>
        /// Registers a service for this view model and the view models it generates.
        /// </summary>
        public void AddLocalService<T>(T service)
        {
            this.localServices[typeof(T)] = service;
        }
    }
}
