using HtmlAgilityPack;
using System.Linq;

namespace HtmlAgilityPack
{
    /// <summary>
    /// A bool shared by reference between the text states of one HTML conversion.
    /// </summary>
    public class BoolWrapper
    {
        public bool Value { get; set; }

        public static implicit operator BoolWrapper(bool value)
        {
            return new BoolWrapper { Value = value };
        }
    }
}

namespace PageDocument.Renderers
{
    internal static class HtmlDocumentExtensions
    {
        /// <summary>
        /// Removes every comment node from the document.
        /// </summary>
        public static void RemoveComments(this HtmlDocument doc)
        {
            foreach (var comment in doc.DocumentNode.Descendants().OfType<HtmlCommentNode>().ToList())
                comment.Remove();
        }
    }
}
