/*
 * Declares the Options form's nested Commands enum of named actions.
 */
using System.Windows.Forms;
using zentaVio;
using Newtonsoft.Json;
using SettingsManager;
using UnitsConversion;
using Utilities;

namespace Magellano.Tools
{
public partial class Options : Form
{
    #region Enums

    /// <summary>
    /// Nonzero members are distinct powers of two, so cleanTabs|relaunchApp gives 6 and both can
    /// still be read back.
    /// </summary>
    public enum Commands
    {
        none = 0,
        cleanTabs = 2,
        relaunchApp = 4,
        updateLocalization = 8,
        checkDocumentation = 16
    }

    #endregion
}
}
