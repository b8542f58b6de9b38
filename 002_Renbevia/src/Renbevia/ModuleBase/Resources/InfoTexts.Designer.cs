namespace Renbevia.ModuleBase.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the form the StronglyTypedResourceBuilder produces.
    // To add or remove a member, edit InfoTexts.resx and this class together.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class InfoTexts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal InfoTexts() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Renbevia.ModuleBase.Resources.InfoTexts", typeof(InfoTexts).Assembly);
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string InvalidCharactersOfPastedTextWasReplaced {
            get {
                return ResourceManager.GetString("InvalidCharactersOfPastedTextWasReplaced", resourceCulture);
            }
        }
        
        public static string PatchInstalled {
            get {
                return ResourceManager.GetString("PatchInstalled", resourceCulture);
            }
        }
    }
}
