namespace HtmlAgilityPack
{
    /// <summary>
    /// Types of HTML nodes.
    /// </summary>
    public enum HtmlNodeType
    {
        /// <summary>
        /// The root of the document
        /// </summary>
        Document,
        /// <summary>
        /// The root element
        /// </summary>
        Element,
        /// <summary>
        /// The comment element
        /// </summary>
        Comment,
        /// <summary>
        /// The text node element
        /// </summary>
        Text
    }
}
