namespace Dorroro.TopologyControl.AccessibleNames {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Dieses Dokument wurde automatisch von der StronglyTypedResourceBuilder-Klasse
    // über ein Tool wie ResGen oder Visual Studio generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AccessibleNames {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AccessibleNames() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dorroro.TopologyControl.AccessibleNames.AccessibleNames", typeof(AccessibleNames).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EdgeControl ähnelt.
        /// </summary>
        public static string TopologyControl_EdgeControlClassName {
            get {
                return ResourceManager.GetString("TopologyControl_EdgeControlClassName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die InterfaceControl ähnelt.
        /// </summary>
        public static string TopologyControl_InterfaceControlClassName {
            get {
                return ResourceManager.GetString("TopologyControl_InterfaceControlClassName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die InterfaceItemsControl ähnelt.
        /// </summary>
        public static string TopologyControl_InterfaceItemsControlClassName {
            get {
                return ResourceManager.GetString("TopologyControl_InterfaceItemsControlClassName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PortControl ähnelt.
        /// </summary>
        public static string TopologyControl_PortControlClassName {
            get {
                return ResourceManager.GetString("TopologyControl_PortControlClassName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Relayout ähnelt.
        /// </summary>
        public static string TopologyControl_Relayout_Button {
            get {
                return ResourceManager.GetString("TopologyControl_Relayout_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die VertexControl ähnelt.
        /// </summary>
        public static string TopologyControl_VertexControlClassName {
            get {
                return ResourceManager.GetString("TopologyControl_VertexControlClassName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EdgeControl ähnelt.
        /// </summary>
        public static string TopologyControlLibrary_EdgeControl {
            get {
                return ResourceManager.GetString("TopologyControlLibrary_EdgeControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die InterfaceControl ähnelt.
        /// </summary>
        public static string TopologyControlLibrary_InterfaceControl {
            get {
                return ResourceManager.GetString("TopologyControlLibrary_InterfaceControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die InterfacesItemsControl ähnelt.
        /// </summary>
        public static string TopologyControlLibrary_InterfacesItemsControl {
            get {
                return ResourceManager.GetString("TopologyControlLibrary_InterfacesItemsControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Overview_ToggleButton ähnelt.
        /// </summary>
        public static string TopologyControlLibrary_Overview_ToggleButton {
            get {
                return ResourceManager.GetString("TopologyControlLibrary_Overview_ToggleButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PortControl ähnelt.
        /// </summary>
        public static string TopologyControlLibrary_PortControl {
            get {
                return ResourceManager.GetString("TopologyControlLibrary_PortControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Selection_ToggleButton ähnelt.
        /// </summary>
        public static string TopologyControlLibrary_Selection_ToggleButton {
            get {
                return ResourceManager.GetString("TopologyControlLibrary_Selection_ToggleButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die VertexControl ähnelt.
        /// </summary>
        public static string TopologyControlLibrary_VertexControl {
            get {
                return ResourceManager.GetString("TopologyControlLibrary_VertexControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZoomToScreen_ToggleButton ähnelt.
        /// </summary>
        public static string TopologyControlLibrary_ZoomToScreen_ToggleButton {
            get {
                return ResourceManager.GetString("TopologyControlLibrary_ZoomToScreen_ToggleButton", resourceCulture);
            }
        }
    }
}
