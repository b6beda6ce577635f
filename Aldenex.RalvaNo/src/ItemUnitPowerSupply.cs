/*
 * Pairs an id and display name with a UnitPowerSupply; a null argument leaves type at the enum's
 * default value, because the property is not nullable.
 */
namespace Aldenex.RalvaNo
{
    public class ItemUnitPowerSupply
    {
        public string id { get; set; }
        public UnitPowerSupply type { get; set; }
        public string name { get; set; }
        public ItemUnitPowerSupply(string inputId, UnitPowerSupply? inputType, string inputName)
        {
            id = inputId;
            if (inputType != null)
                this.type = (UnitPowerSupply)inputType;
            name = inputName;
        }
    }
}
