namespace Renbevia.ModuleBase.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the form the StronglyTypedResourceBuilder produces.
    // To add or remove a member, edit Texts.resx and this class together.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Texts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Texts() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Renbevia.ModuleBase.Resources.Texts", typeof(Texts).Assembly);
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
        
        public static string FileDoesNotExist {
            get {
                return ResourceManager.GetString("FileDoesNotExist", resourceCulture);
            }
        }
        
        public static string TextDmsFileChooserBoxDisplayPath {
            get {
                return ResourceManager.GetString("TextDmsFileChooserBoxDisplayPath", resourceCulture);
            }
        }
        
        public static string TitleNewStatusMessage {
            get {
                return ResourceManager.GetString("TitleNewStatusMessage", resourceCulture);
            }
        }
    }
}
