namespace HtmlAgilityPack
{
    /// <summary>
    /// Some common parse errors.
    /// </summary>
    public enum HtmlParseErrorCode
    {
        /// <summary>
        /// A tag is not closed.
        /// </summary>
        TagNotClosed,
        /// <summary>
        /// A tag is not opened.
        /// </summary>
        TagNotOpened,
        /// <summary>
        /// A charset mismatch.
        /// </summary>
        CharsetMismatch,
        /// <summary>
        /// An end tag was not required. For example, &lt;/BR&gt;
        /// </summary>
        EndTagNotRequired,
        /// <summary>
        /// An end tag should be where it is.
        /// </summary>
        EndTagInvalidHere
    }
}
