namespace Renbevia.ModuleCore.Resources {
    /// <summary>
    ///   A strongly-typed resource class for the names of the main menu folders ("Folder_" + eight hex digits of the folder id).
    /// </summary>
    // Written by hand in the form the StronglyTypedResourceBuilder produces; the names are read by key only.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MenuFolderNames {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal MenuFolderNames() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renbevia.ModuleCore.Resources.MenuFolderNames", typeof(MenuFolderNames).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
    }
}
