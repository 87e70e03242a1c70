using System;

namespace HtmlAgilityPack
{
    /// <summary>
    /// The different quotes you can use around your html attribute values
    /// </summary>
    public enum AttributeValueQuote
    {
        /// <summary>
        /// Single quote: '
        /// </summary>
        SingleQuote,
        /// <summary>
        /// Double quote: "
        /// </summary>
        DoubleQuote
    }
}
