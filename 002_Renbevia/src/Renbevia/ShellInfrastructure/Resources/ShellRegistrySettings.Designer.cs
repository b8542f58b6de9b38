namespace Renbevia.ShellInfrastructure.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the form the StronglyTypedResourceBuilder produces.
    // To add or remove a member, edit ShellRegistrySettings.resx and this class together.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ShellRegistrySettings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ShellRegistrySettings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renbevia.ShellInfrastructure.Resources.ShellRegistrySettings", typeof(ShellRegistrySettings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string CacheWebServicePort {
            get {
                return ResourceManager.GetString("CacheWebServicePort", resourceCulture);
            }
        }
        
        public static string ChangedPrimaryServerConnectionStringSetting {
            get {
                return ResourceManager.GetString("ChangedPrimaryServerConnectionStringSetting", resourceCulture);
            }
        }
        
        public static string DeactivateClientVersionCheckSetting {
            get {
                return ResourceManager.GetString("DeactivateClientVersionCheckSetting", resourceCulture);
            }
        }
        
        public static string DeactivateDatabaseEngineVersionCheckSetting {
            get {
                return ResourceManager.GetString("DeactivateDatabaseEngineVersionCheckSetting", resourceCulture);
            }
        }
        
        public static string DisableHardwareRendering {
            get {
                return ResourceManager.GetString("DisableHardwareRendering", resourceCulture);
            }
        }
        
        public static string HybridShellRunningFlagSetting {
            get {
                return ResourceManager.GetString("HybridShellRunningFlagSetting", resourceCulture);
            }
        }
        
        public static string IsOutlookDefaultEMailClientLegacySetting {
            get {
                return ResourceManager.GetString("IsOutlookDefaultEMailClientLegacySetting", resourceCulture);
            }
        }
        
        public static string LicenseNumberSetting {
            get {
                return ResourceManager.GetString("LicenseNumberSetting", resourceCulture);
            }
        }
        
        public static string MainMenuSizeSetting {
            get {
                return ResourceManager.GetString("MainMenuSizeSetting", resourceCulture);
            }
        }
        
        public static string PrimaryCachePathSetting {
            get {
                return ResourceManager.GetString("PrimaryCachePathSetting", resourceCulture);
            }
        }
        
        public static string PrimaryServerConnectionStringSetting {
            get {
                return ResourceManager.GetString("PrimaryServerConnectionStringSetting", resourceCulture);
            }
        }
        
        public static string RenbeviaVersion {
            get {
                return ResourceManager.GetString("RenbeviaVersion", resourceCulture);
            }
        }
        
        public static string ResetToolBoxUponStartupSetting {
            get {
                return ResourceManager.GetString("ResetToolBoxUponStartupSetting", resourceCulture);
            }
        }
        
        public static string ShellWindowHandleSetting {
            get {
                return ResourceManager.GetString("ShellWindowHandleSetting", resourceCulture);
            }
        }
        
        public static string ShowVersionInfoOnStartupSetting {
            get {
                return ResourceManager.GetString("ShowVersionInfoOnStartupSetting", resourceCulture);
            }
        }
        
        public static string StotaxPathSetting {
            get {
                return ResourceManager.GetString("StotaxPathSetting", resourceCulture);
            }
        }
        
        public static string TnaAppMandatorNumberSetting {
            get {
                return ResourceManager.GetString("TnaAppMandatorNumberSetting", resourceCulture);
            }
        }
        
        public static string WinnerPathLegacySetting {
            get {
                return ResourceManager.GetString("WinnerPathLegacySetting", resourceCulture);
            }
        }
    }
}
