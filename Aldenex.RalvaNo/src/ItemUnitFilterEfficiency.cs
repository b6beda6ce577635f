/*
 * Pairs an id and display name with an optional UnitFilterEfficiency; passing null leaves type
 * null, so readers must handle a missing efficiency.
 */
namespace Aldenex.RalvaNo
{
    public class ItemUnitFilterEfficiency
    {
        public string id { get; set; }
        public UnitFilterEfficiency? type { get; set; }
        public string name { get; set; }

        public ItemUnitFilterEfficiency(string inputId, UnitFilterEfficiency? inputType, string inputName)
        {
            id = inputId;
            if (inputType != null)
                this.type = (UnitFilterEfficiency)inputType;
            name = inputName;
        }
    }
}
