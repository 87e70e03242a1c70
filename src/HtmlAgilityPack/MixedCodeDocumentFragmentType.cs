namespace HtmlAgilityPack
{
    /// <summary>
    /// Represents the type of a fragment in a code/text document
    /// </summary>
    public enum MixedCodeDocumentFragmentType
    {
        /// <summary>
        /// A code fragment
        /// </summary>
        Code = 0,

        /// <summary>
        /// A text fragment
        /// </summary>
        Text
    }
}
