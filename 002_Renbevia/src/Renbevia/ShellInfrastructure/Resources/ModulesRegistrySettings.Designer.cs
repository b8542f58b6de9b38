namespace Renbevia.ShellInfrastructure.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the form the StronglyTypedResourceBuilder produces.
    // To add or remove a member, edit ModulesRegistrySettings.resx and this class together.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ModulesRegistrySettings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ModulesRegistrySettings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renbevia.ShellInfrastructure.Resources.ModulesRegistrySettings", typeof(ModulesRegistrySettings).Assembly);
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
        
        public static string FrBuchModuleActiveSetting {
            get {
                return ResourceManager.GetString("FrBuchModuleActiveSetting", resourceCulture);
            }
        }
        
        public static string KBchgActiveSetting {
            get {
                return ResourceManager.GetString("KBchgActiveSetting", resourceCulture);
            }
        }
        
        public static string KontoModuleActiveSetting {
            get {
                return ResourceManager.GetString("KontoModuleActiveSetting", resourceCulture);
            }
        }
        
        public static string KvAufModuleActiveSetting {
            get {
                return ResourceManager.GetString("KvAufModuleActiveSetting", resourceCulture);
            }
        }
        
        public static string OpApModuleActiveSetting {
            get {
                return ResourceManager.GetString("OpApModuleActiveSetting", resourceCulture);
            }
        }
        
        public static string PaBuchModuleActiveSetting {
            get {
                return ResourceManager.GetString("PaBuchModuleActiveSetting", resourceCulture);
            }
        }
        
        public static string PeBuchModuleActiveSetting {
            get {
                return ResourceManager.GetString("PeBuchModuleActiveSetting", resourceCulture);
            }
        }
    }
}
