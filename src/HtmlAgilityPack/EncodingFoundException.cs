/*
 * Exception whose only payload is an Encoding, stored at construction and returned unchanged by
 * the read-only Encoding property.
 */
using System;
using System.Text;

namespace HtmlAgilityPack
{
    internal class EncodingFoundException : Exception
    {
        private Encoding _encoding;

        internal EncodingFoundException(Encoding encoding)
        {
            _encoding = encoding;
        }

        internal Encoding Encoding
        {
            get { return _encoding; }
        }
    }
}
