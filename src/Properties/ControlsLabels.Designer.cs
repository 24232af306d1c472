namespace MileLio.Commons.UI.Properties
{
    /// <summary>
    ///   The texts of the shared controls, read from Properties/ControlsLabels.resx.
    /// </summary>
    public class ControlsLabels {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new global::System.Resources.ResourceManager("MileLio.Commons.UI.Properties.ControlsLabels", typeof(ControlsLabels).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static string NullItemEnum_All {
            get {
                return ResourceManager.GetString("NullItemEnum_All");
            }
        }
        
        public static string NullItemEnum_Empty {
            get {
                return ResourceManager.GetString("NullItemEnum_Empty");
            }
        }
        
        public static string SKUHelper_ClearCategories {
            get {
                return ResourceManager.GetString("SKUHelper_ClearCategories");
            }
        }
    }
}
