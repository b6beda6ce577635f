/*
 * Pairs an id and display name with a UnitEngineType; a null argument leaves type at the enum's
 * default value, because the property is not nullable.
 */
namespace Aldenex.RalvaNo
{
    public class ItemUnitEngineType
    {
        public string id { get; set; }
        public UnitEngineType type { get; set; }
        public string name { get; set; }
        public ItemUnitEngineType(string inputId, UnitEngineType? inputType, string inputName)
        {
            id = inputId;
            if (inputType != null)
                this.type = (UnitEngineType)inputType;
            name = inputName;
        }
    }
}
