namespace Renbevia.ModuleBase.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the form the StronglyTypedResourceBuilder produces.
    // To add or remove a member, edit ExceptionTexts.resx and this class together.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ExceptionTexts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ExceptionTexts() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Renbevia.ModuleBase.Resources.ExceptionTexts", typeof(ExceptionTexts).Assembly);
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
        
        public static string CharacterIsNotValid {
            get {
                return ResourceManager.GetString("CharacterIsNotValid", resourceCulture);
            }
        }
        
        public static string CriticalFileNotFound {
            get {
                return ResourceManager.GetString("CriticalFileNotFound", resourceCulture);
            }
        }
        
        public static string FileIsLocked {
            get {
                return ResourceManager.GetString("FileIsLocked", resourceCulture);
            }
        }
        
        public static string IllegalFolderReference {
            get {
                return ResourceManager.GetString("IllegalFolderReference", resourceCulture);
            }
        }
        
        public static string InvalidValue {
            get {
                return ResourceManager.GetString("InvalidValue", resourceCulture);
            }
        }
    }
}
