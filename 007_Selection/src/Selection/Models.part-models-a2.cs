// What the air-to-water models of group A2 call and their owners' classes did not have when they came into the build.
namespace Selection
{
    static class ConfigEngineValues
    {
        /// <summary>True when the key holds one of the values (ConfigEngine.IsValue takes several only as an array).</summary>
        public static bool IsValue(this Aldenex.Configurator.ConfigEngine config, string configKey, params string[] configValues) =>
            config.IsValue(configKey, configValues);
    }
}

namespace Aldenex.Configurator
{
    public partial class ConfigEngine
    {
        /// <summary>The names of the configuration keys, as NRG_2002_CO reads them.</summary>
        public static class FieldNames
        {
            public const string Size = "size", Model = "model", Version = "version", FanGroup = "fan_group", Plumbing = "plumbing",
                HeatRecovery = "heat_recovery", Application = "application";
        }
    }
}
