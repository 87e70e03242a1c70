using System;
using System.Text;
using Telladex.DataAccess;

namespace Telladex.Core.I18n
{


    /// <summary>
    /// Keeps the formatted text and formats it again only when TelladexRepository.Langcode differs
    /// from the code it was last built for.
    /// </summary>
    public class I18nString
    {

        #region Delegate
        public delegate string TextDelegate();
        #endregion

        private string _lastLangcode = null;
        private TextDelegate _text = null;
        private string _translated = null;
        private string _fallback = null;
        private object[] _args = null;
        private bool _translateEnabled = true;

        public I18nString(TextDelegate text, string fallback, params object[] args)
        {
            // A null delegate is replaced by one returning "", so the text always comes from the
            // fallback.
            if (text == null)
                _text = Empty;
            else
                _text = text;
            _fallback = fallback;
            _args = args;
            _translated = TryTranslateCurrentText(_text);
            _translateEnabled = true;
            _lastLangcode = TelladexRepository.Langcode;
        }

        /// <summary>
        /// This text is returned as given, filled with the args if any, and is never re-read on a
        /// language change.
        /// </summary>
        public I18nString(string text, params object[] args)
        {
            _translated = args.Length == 0 ? text : string.Format(text, args);
            _translateEnabled = false;
        }

        public override string ToString()
        {
            return (string)this;
        }

        private string TryTranslateCurrentText(TextDelegate translatedText)
        {
            StringBuilder fallbackVerbose = new StringBuilder();
            // An empty or whitespace-only translation means the current language has no text. The
            // fallback is then used with a leading "*" so it stays recognizable on screen, e.g.
            // fallback "Step {0}" with args {3} gives "*Step 3".
            if (string.IsNullOrWhiteSpace(translatedText()) == true) //No texts found for current langcode and current text, take the fallback text.
            {
                // A format string with bad braces or fewer args than placeholders throws here, and
                // the raw fallback is used unformatted. A null fallback also throws and ends up as
                // just "*".
                try //The fallback text may have unresolvable references or should not be read from json first, use the raw value as fallback. If it can't be parsed, just leave it.
                {
                    return fallbackVerbose.Append("*").AppendFormat(_fallback, _args).ToString();
                }
                catch (Exception)
                {
                    return fallbackVerbose.Append("*").Append(_fallback).ToString();
                }
            }
            else
            {
                try //May not match exaclty the expected pattern. If it can't be parsed, just leave it.
                {
                    // The delegate is called up to three times in this method, and each call reads
                    // the current language data again.
                    return fallbackVerbose.AppendFormat(translatedText(), _args).ToString();
                }
                catch (Exception)
                {
                    return fallbackVerbose.Append(translatedText()).ToString();
                }
            }
        }

        private string Empty() { return ""; }

        public static implicit operator string(I18nString ts)
        {
            // A language check happens only when the instance is converted to string, including
            // through ToString.
            if (ts._translateEnabled && ts._lastLangcode != TelladexRepository.Langcode)
            {
                ts._lastLangcode = TelladexRepository.Langcode;
                ts._translated = ts.TryTranslateCurrentText(ts._text);
            }
            return ts._translated;
        }

    }
}
