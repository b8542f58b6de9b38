using System;
using System.Runtime.CompilerServices;

namespace Renbevia.Core
{
    public class ModuleService : IModuleService
    {
        private readonly ConditionalWeakTable<object, IModuleContext> contexts = new ConditionalWeakTable<object, IModuleContext>();

        public IModuleContext GetModuleContext(object viewModel)
        {
            if (!this.TryGetModuleContext(viewModel, out var moduleContext))
            {
                throw new System.Collections.Generic.KeyNotFoundException("Für " + (viewModel?.GetType().FullName ?? "null") + " ist kein Modulkontext registriert.");
            }

            return moduleContext;
        }

        public bool TryGetModuleContext(object viewModel, out IModuleContext moduleContext)
        {
            for (var current = viewModel; current != null; current = (current as ViewModelBase)?.GeneratingViewModel)
            {
                if (this.contexts.TryGetValue(current, out moduleContext))
                {
                    return true;
                }
            }

            moduleContext = null;
            return false;
        }

        public void RegisterViewModel(object viewModel, IModuleContext moduleContext)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            lock (this.contexts)
            {
                this.contexts.Remove(viewModel);
                this.contexts.Add(viewModel, moduleContext ?? throw new ArgumentNullException(nameof(moduleContext)));
            }
        }

        public void UnregisterViewModel(object viewModel)
        {
            if (viewModel != null)
            {
                this.contexts.Remove(viewModel);
            }
        }
    }
}
