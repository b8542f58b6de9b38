using Renbevia.Core;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    public static partial class StartupHelper
    {
        /// <summary>
        /// Registers the services of the main window: module catalogue, launching and supervision, hubs and tabs, window
        /// states, the shell's information services and the mandator chooser.
        /// </summary>
        static partial void RegisterMainWindowServices()
        {
            var services = ClientServiceManager.Current;
            if (!services.HasService<IModuleLifecycleInfoFactoryService>()) services.AddService<IModuleLifecycleInfoFactoryService>(new ModuleLifecycleInfoFactoryService());
            if (!services.HasService<IModuleLifecycleSupervisorService>()) services.AddService<IModuleLifecycleSupervisorService>(new ModuleLifecycleSupervisorService());
            if (!services.HasService<IModuleLauncherService>()) services.AddService<IModuleLauncherService>(new ModuleLauncherService());
            if (!services.HasService<ILaunchModulesOnStartupService>()) services.AddService<ILaunchModulesOnStartupService>(new LaunchModulesOnStartupService());
            if (!services.HasService<ITabbedModuleService>()) services.AddService<ITabbedModuleService>(new TabbedModuleService());
            if (!services.HasService<IHubWindowManager>()) services.AddService<IHubWindowManager>(new HubWindowManager());
            if (!services.HasService<IWindowStatePersistorService>()) services.AddService<IWindowStatePersistorService>(new WindowStatePersistorService());
            if (!services.HasService<ICustomerFeedbackService>()) services.AddService<ICustomerFeedbackService>(new CustomerFeedbackService());
            if (!services.HasService<INewsService>()) services.AddService<INewsService>(new NewsService());
            if (!services.HasService<IWebinarInfoService>()) services.AddService<IWebinarInfoService>(new WebinarInfoService());
            if (!services.HasService<IModuleLauncherHintsService>()) services.AddService<IModuleLauncherHintsService>(new ModuleLauncherHintsService());
            if (!services.HasService<IEmployeeService>()) services.AddService<IEmployeeService>(new EmployeeService());
            if (!services.HasService<IJumpListService>()) services.AddService<IJumpListService>(new JumpListService());
            if (!services.HasService<IFeatureToggleService>()) services.AddService<IFeatureToggleService>(new FeatureToggleService());
            if (!services.HasService<IMandatorChooserService>()) services.AddService<IMandatorChooserService>(new MandatorChooserService());
        }
    }
}
