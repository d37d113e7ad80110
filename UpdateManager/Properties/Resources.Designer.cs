namespace UpdateManager.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UpdateManager.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Icon Blue {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("Blue", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Icon Gray {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("Gray", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Icon Red {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("Red", resourceCulture)));
            }
        }
    }
}
