namespace UnitsConversion.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Errors {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UnitsConversion.Resources.Errors", typeof(Errors).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string FactorZeroError {
            get {
                return ResourceManager.GetString("FactorZeroError");
            }
        }
        
        internal static string UnitTagError {
            get {
                return ResourceManager.GetString("UnitTagError");
            }
        }
        
        internal static string ConversionTagError {
            get {
                return ResourceManager.GetString("ConversionTagError");
            }
        }
    }
}
