namespace HtmlAgilityPack
{
    // Summary:
    //     Represents a error code of an HTML error.
    public enum HtmlParseErrorCode
    {
        // Summary:
        //     Source document contains a tag that is not closed.
        TagNotClosed = 0,
        //
        // Summary:
        //     Source document contains a closing tag that was not opened.
        TagNotOpened = 1,
        //
        // Summary:
        //     The charset of the source document does not match the declared one.
        CharsetMismatch = 2,
        //
        // Summary:
        //     There was an attempt to close the element that does not require closing. Check HtmlElementFlag.Empty flag for more details.
        EndTagNotRequired = 3,
        //
        // Summary:
        //     A closing tag was found at a position where it is not valid.
        EndTagInvalidHere = 4,
    }
}
