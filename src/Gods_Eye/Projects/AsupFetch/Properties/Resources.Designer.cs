namespace GaldaLor.Synergy.Asup.Fetch.Properties {


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GaldaLor.Synergy.Asup.Fetch.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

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
        ///   Looks up a localized string similar to File does not contain ASUP content..
        /// </summary>
        internal static string DoesNotContainAsupContentMessage {
            get {
                return ResourceManager.GetString("DoesNotContainAsupContentMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetched from local file..
        /// </summary>
        internal static string FetchedFromLocalFileComment {
            get {
                return ResourceManager.GetString("FetchedFromLocalFileComment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetched from local files..
        /// </summary>
        internal static string FetchedFromLocalFilesComment {
            get {
                return ResourceManager.GetString("FetchedFromLocalFilesComment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File does not exist..
        /// </summary>
        internal static string FileDoesNotExistMessage {
            get {
                return ResourceManager.GetString("FileDoesNotExistMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File has no ASUP content..
        /// </summary>
        internal static string FileHasNoAsupContentMessage {
            get {
                return ResourceManager.GetString("FileHasNoAsupContentMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to file.
        /// </summary>
        internal static string FileProviderNoun {
            get {
                return ResourceManager.GetString("FileProviderNoun", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to files.
        /// </summary>
        internal static string FilesProviderNoun {
            get {
                return ResourceManager.GetString("FilesProviderNoun", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing file SYSCONFIG-A in folder..
        /// </summary>
        internal static string SysConfigAFileMissingMessage {
            get {
                return ResourceManager.GetString("SysConfigAFileMissingMessage", resourceCulture);
            }
        }
    }
}
