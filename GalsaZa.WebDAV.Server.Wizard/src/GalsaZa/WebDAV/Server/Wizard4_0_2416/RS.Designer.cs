namespace GalsaZa.WebDAV.Server.Wizard4_0_2416 {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class RS {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RS() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GalsaZa.WebDAV.Server.Wizard4_0_2416.RS", typeof(RS).Assembly);
                    resourceMan = temp;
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
        
        public static global::System.Drawing.Bitmap _1 {
            get {
                object obj = ResourceManager.GetObject("1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string AddWebDAVServerCommandText {
            get {
                return ResourceManager.GetString("AddWebDAVServerCommandText", resourceCulture);
            }
        }
        
        public static string AddWebDAVServerCommandTooltip {
            get {
                return ResourceManager.GetString("AddWebDAVServerCommandTooltip", resourceCulture);
            }
        }
        
        public static string BasicAuthCodePattern {
            get {
                return ResourceManager.GetString("BasicAuthCodePattern", resourceCulture);
            }
        }
        
        public static string CanNotFindPath {
            get {
                return ResourceManager.GetString("CanNotFindPath", resourceCulture);
            }
        }
        
        public static string DidgestAuthCodePattern {
            get {
                return ResourceManager.GetString("DidgestAuthCodePattern", resourceCulture);
            }
        }
        
        public static string ErrorPathInvalidChars {
            get {
                return ResourceManager.GetString("ErrorPathInvalidChars", resourceCulture);
            }
        }
        
        public static string ErrorPathRelative {
            get {
                return ResourceManager.GetString("ErrorPathRelative", resourceCulture);
            }
        }
        
        public static global::System.Drawing.Bitmap fb_32 {
            get {
                object obj = ResourceManager.GetObject("fb_32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap gplus_32 {
            get {
                object obj = ResourceManager.GetObject("gplus_32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string InvalidServerUrl {
            get {
                return ResourceManager.GetString("InvalidServerUrl", resourceCulture);
            }
        }
        
        public static string MsofbaCodePattern {
            get {
                return ResourceManager.GetString("MsofbaCodePattern", resourceCulture);
            }
        }
        
        public static string NonRootSiteMessage {
            get {
                return ResourceManager.GetString("NonRootSiteMessage", resourceCulture);
            }
        }
        
        public static string NonRootSiteTitle {
            get {
                return ResourceManager.GetString("NonRootSiteTitle", resourceCulture);
            }
        }
        
        public static string NtfsRequired {
            get {
                return ResourceManager.GetString("NtfsRequired", resourceCulture);
            }
        }
        
        public static string OutOfPortRange {
            get {
                return ResourceManager.GetString("OutOfPortRange", resourceCulture);
            }
        }
        
        public static string PortBusy {
            get {
                return ResourceManager.GetString("PortBusy", resourceCulture);
            }
        }
        
        public static string ServiceExists {
            get {
                return ResourceManager.GetString("ServiceExists", resourceCulture);
            }
        }
        
        public static string SpecifyFolder {
            get {
                return ResourceManager.GetString("SpecifyFolder", resourceCulture);
            }
        }
        
        public static global::System.Drawing.Bitmap twitter_bird32 {
            get {
                object obj = ResourceManager.GetObject("twitter_bird32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string WarningFileStorageLocationNotEmpty {
            get {
                return ResourceManager.GetString("WarningFileStorageLocationNotEmpty", resourceCulture);
            }
        }
    }
}
