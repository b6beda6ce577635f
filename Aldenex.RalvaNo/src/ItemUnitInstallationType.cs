/*
 * Pairs an id and display name with an optional UnitInstallationType; a null argument leaves type
 * null instead of a default enum value.
 */
namespace Aldenex.RalvaNo
{
    public class ItemUnitInstallationType
    {
        public string id { get; set; }
        public UnitInstallationType? type { get; set; }
        public string name { get; set; }
        public ItemUnitInstallationType(string inputId, UnitInstallationType? inputType, string inputName)
        {
            id = inputId;
            if (inputType != null)
                this.type = (UnitInstallationType)inputType;
            name = inputName;
        }
    }
}
