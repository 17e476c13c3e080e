namespace MathParserNet {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MathParserNet.StringResources", typeof(StringResources).Assembly);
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
        ///   Looks up a localized string similar to Could not parse this expression: &apos;{0}&apos;.
        /// </summary>
        internal static string Could_not_parse_this_expression {
            get {
                return ResourceManager.GetString("Could_not_parse_this_expression", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mismatched parenthesis detected.
        /// </summary>
        internal static string Mismatched_Parenthesis {
            get {
                return ResourceManager.GetString("Mismatched_Parenthesis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No such function &apos;{0}&apos; defined.
        /// </summary>
        internal static string No_such_function_defined {
            get {
                return ResourceManager.GetString("No_such_function_defined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undefined Variable &apos;{0}&apos;.
        /// </summary>
        internal static string Undefined_Variable {
            get {
                return ResourceManager.GetString("Undefined_Variable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Variable &apos;{0}&apos; has already been defined.
        /// </summary>
        internal static string Variable_already_defined {
            get {
                return ResourceManager.GetString("Variable_already_defined", resourceCulture);
            }
        }
    }
}
