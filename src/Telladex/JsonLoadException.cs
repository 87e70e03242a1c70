/*
 * Wraps another exception in an application exception that reuses its message and keeps the
 * original as the inner exception.
 */
using System;
using Telladex.Models;
using Telladex.Models.JSON;
using Java.Lang;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace Telladex
{
    public class JsonLoadException : System.ApplicationException
    {
        public JsonLoadException(System.Exception e) : base(e.Message, e)
        {

        }
    }
}
