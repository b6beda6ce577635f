namespace zentaVio.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The page template, styles and scripts of the HTML report.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("zentaVio.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string bootstrap_css { get { return ResourceManager.GetString("bootstrap_css", Culture); } }
        internal static string bootstrap_js { get { return ResourceManager.GetString("bootstrap_js", Culture); } }
        internal static string chart { get { return ResourceManager.GetString("chart", Culture); } }
        internal static string chart_stuff { get { return ResourceManager.GetString("chart_stuff", Culture); } }
        internal static string jquery { get { return ResourceManager.GetString("jquery", Culture); } }
        internal static string page { get { return ResourceManager.GetString("page", Culture); } }
        internal static string scripts { get { return ResourceManager.GetString("scripts", Culture); } }
        internal static string style { get { return ResourceManager.GetString("style", Culture); } }
    }
}
