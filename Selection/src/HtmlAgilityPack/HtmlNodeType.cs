namespace HtmlAgilityPack
{
    // Summary:
    //     Represents the type of a node.
    public enum HtmlNodeType
    {
        // Summary:
        //     This node represents the root of a document.
        Document = 0,
        //
        // Summary:
        //     This node represents an element.
        Element = 1,
        //
        // Summary:
        //     This node represents a comment.
        Comment = 2,
        //
        // Summary:
        //     This node represents a text.
        Text = 3,
    }
}
