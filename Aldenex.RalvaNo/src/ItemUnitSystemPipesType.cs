/*
 * Holds an id, a pipe-system type and a name together, all set once by the constructor.
 */
namespace Aldenex.RalvaNo
{
    public class ItemUnitSystemPipesType
    {
        public string id { get; set; }
        public UnitSystemPipesType type { get; set; }
        public string name { get; set; }

        public ItemUnitSystemPipesType(string inputId, UnitSystemPipesType? inputType, string inputName)
        {
            id = inputId;
            // When inputType is null, type keeps its default, the enum's zero value.
            if (inputType.HasValue)
                type = inputType.Value;
            name = inputName;
        }
    }
}
