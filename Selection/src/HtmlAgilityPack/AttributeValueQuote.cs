namespace HtmlAgilityPack
{
    // Summary:
    //     Specifies a value that indicates how an attribute should be quoted.
    public enum AttributeValueQuote
    {
        // Summary:
        //     A single-quote marker (').
        SingleQuote = 0,
        //
        // Summary:
        //     A double-quote marker (").
        DoubleQuote = 1,
    }
}
