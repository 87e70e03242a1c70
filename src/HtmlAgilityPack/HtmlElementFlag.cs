using System;

namespace HtmlAgilityPack
{
    /// <summary>
    /// Flags to describe html element behaviour.
    /// </summary>
    [Flags]
    public enum HtmlElementFlag
    {
        /// <summary>
        /// This is a flag to represent a CDATA element
        /// </summary>
        CData = 1,
        /// <summary>
        /// This is a flag to represent a void element
        /// </summary>
        Empty=2,
        /// <summary>
        /// This is a flag to represent a closed element
        /// </summary>
        Closed=4,
        /// <summary>
        /// This is a flag to represent an element that can overlap
        /// </summary>
        CanOverlap=8
    }
}
