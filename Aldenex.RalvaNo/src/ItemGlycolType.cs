/*
 * Pairs an id and display name with an optional GlycolType; a null argument leaves type null.
 */
namespace Aldenex.RalvaNo
{
    public class ItemGlycolType
    {
        public string id { get; set; }
        public GlycolType? type { get; set; }
        public string name { get; set; }
        public ItemGlycolType(string inputId, GlycolType? inputType, string inputName)
        {
            id = inputId;
            if (inputType != null)
                this.type = (GlycolType)inputType;
            name = inputName;
        }
    }
}
