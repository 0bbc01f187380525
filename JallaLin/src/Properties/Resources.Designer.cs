namespace JallaLin.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JallaLin.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authorization failed. Credentials invalid..
        /// </summary>
        internal static string AuthorizationException {
            get {
                return ResourceManager.GetString("AuthorizationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the sign-in page link.
        /// </summary>
        internal static string MivenoWebsiteLink {
            get {
                return ResourceManager.GetString("MivenoWebsiteLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the main website link.
        /// </summary>
        internal static string MivenoWebsiteMainLink {
            get {
                return ResourceManager.GetString("MivenoWebsiteMainLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ERROR: Failed to connect to the server at this time. Please try again later..
        /// </summary>
        internal static string ConnectionException {
            get {
                return ResourceManager.GetString("ConnectionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internet connection problem..
        /// </summary>
        internal static string ConnectionProblem {
            get {
                return ResourceManager.GetString("ConnectionProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The directory with name {0} does not exist.
        /// </summary>
        internal static string DirectoryNotExist {
            get {
                return ResourceManager.GetString("DirectoryNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File is too large. If you continue your SOLIDWORKS session might read slowly..
        /// </summary>
        internal static string DownloadWarning {
            get {
                return ResourceManager.GetString("DownloadWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File is empty?.
        /// </summary>
        internal static string EmptyAssembly {
            get {
                return ResourceManager.GetString("EmptyAssembly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred. Please try to open the application for SOLIDWORKS PDM again or contact customer service, if the error persists..
        /// </summary>
        internal static string Exception {
            get {
                return ResourceManager.GetString("Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ERROR: File {0} does not exist.
        /// </summary>
        internal static string FileNotExist {
            get {
                return ResourceManager.GetString("FileNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading....
        /// </summary>
        internal static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The requested entity has problematic name (longer than {0} characters)..
        /// </summary>
        internal static string LongName {
            get {
                return ResourceManager.GetString("LongName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File does not exist on the device..
        /// </summary>
        internal static string NeedsSave {
            get {
                return ResourceManager.GetString("NeedsSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SW PART and ASSEMBLY Files (.sldprt, .sldasm; .prt, .asm)|*.sldprt;*.sldasm;*.prt;*.asm|All files (*.*)|*.*.
        /// </summary>
        internal static string OpenFileDialogFilter {
            get {
                return ResourceManager.GetString("OpenFileDialogFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to pdmamn22.dll.
        /// </summary>
        internal static string PdmInstalledKey {
            get {
                return ResourceManager.GetString("PdmInstalledKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MivenoSWIntegration.
        /// </summary>
        internal static string PdmIntegrationKey {
            get {
                return ResourceManager.GetString("PdmIntegrationKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        internal static string PdmIntegrationSubKey {
            get {
                return ResourceManager.GetString("PdmIntegrationSubKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the privacy policy link.
        /// </summary>
        internal static string PrivacyPolicyLink {
            get {
                return ResourceManager.GetString("PrivacyPolicyLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Software\S3DConnect.
        /// </summary>
        internal static string SettingsKey {
            get {
                return ResourceManager.GetString("SettingsKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        internal static string SettingsSubKey {
            get {
                return ResourceManager.GetString("SettingsSubKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SOLIDWORKS error. Please restart SOLIDWORKS..
        /// </summary>
        internal static string SWOpenError {
            get {
                return ResourceManager.GetString("SWOpenError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the terms of use link.
        /// </summary>
        internal static string TermsOfUseLink {
            get {
                return ResourceManager.GetString("TermsOfUseLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The requested entity has invalid extension (e.g .sldprt, .sldasm, .prt, .asm)..
        /// </summary>
        internal static string UnsupportedFileExtension {
            get {
                return ResourceManager.GetString("UnsupportedFileExtension", resourceCulture);
            }
        }
    }
}
