namespace UI.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Strings {

        public static string Multiple_Values {
            get {
                return ResourceManager.GetString("Multiple_Values", resourceCulture);
            }
        }
    }
}
