namespace SolveNex.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SolveNex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap nvidia_settings_22459 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("nvidia_settings_22459", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap mouse_icon_134181 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("mouse_icon_134181", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ch_88506_PL1K {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ch_88506_PL1K", resourceCulture)));
            }
        }
    }
}
