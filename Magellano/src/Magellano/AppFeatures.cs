namespace zentaVio
{
    /// <summary>
    /// What the program shows to the current user; Common.ApplicationInfo.Customize and the user's
    /// feature list set it after the login.
    /// </summary>
    public static class AppFeatures
    {
        public static bool IsLoginNeeded, ShowDocumentation, ShowSelection, ShowOOP, ShowSearch, ShowCatalog, ShowCloud,
            ShowMeasures, ShowHistory, ShowVerticalBanner, ShowTS11300, ShowDetFisc, ShowContoTermico, ShowValCEE, ShowBetaUnits;

        static AppFeatures() { Reset(); }

        /// <summary>
        /// Back to the features of a program that has no user yet: everything general on, the
        /// country- and user-bound ones off, a login needed.
        /// </summary>
        public static void Reset()
        {
            IsLoginNeeded = ShowDocumentation = ShowSelection = ShowOOP = ShowSearch = ShowCatalog = ShowCloud = ShowMeasures = ShowHistory = true;
            ShowVerticalBanner = ShowTS11300 = ShowDetFisc = ShowContoTermico = ShowValCEE = ShowBetaUnits = false;
        }
    }
}
