using System;

namespace HtmlAgilityPack
{
    // Summary:
    //     Defines flags for elements.
    [Flags]
    public enum HtmlElementFlag
    {
        // Summary:
        //     Defines normalized CDATA tag.
        CData = 1,
        //
        // Summary:
        //     Defines a element as empty. Empty elements won't have a closing tag; for example, the img element is an empty element and can be written
        // <img>.
        Empty = 2,
        //
        // Summary:
        //     Defines a element as Closed. Closed elements close themselves, as in <img />.
        Closed = 4,
        //
        // Summary:
        //     Defines an element as CanOverlap. This is useful for tags like a, font, div, span, etc...
        CanOverlap = 8,
    }
}
