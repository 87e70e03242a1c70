/*
 * Builds styled Android text for display: an HTML string followed by a small inline image, a
 * temperature in the user's chosen unit, and a duration whose layout depends on its length.
 * Temperatures and durations are split into number pieces styled HomeTextMenu and unit pieces
 * styled CondensedMedium. Each piece gets a span over its full length and is then wrapped with
 * TextUtils.StringOrSpannedStringFormatted. ConcatFormatted joins the pieces so every span carries
 * into the result. The temperature unit is read from the repository setting on every call, so a
 * changed setting shows on the next call.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Telladex.Core;
using Telladex.Core.Settings;
using Java.Lang;
using System;

namespace SolbeNor
{
    public static class FormattedTextHelper
    {

		/// <summary>
		/// Parses text as HTML and then appends three spaces. The image span later covers only the
		/// last of those spaces, so two plain spaces separate the text from the icon.
		/// </summary>
		public static ISpanned TextWithTrailingImg(string text, float textSize, string imgpath)
		{
			SpannableStringBuilder builder = new SpannableStringBuilder();
			ISpanned spannedText = Html.FromHtml(text); 

			builder.Append(spannedText, 0, spannedText.Length()).Append(@"   ");

			var imgDrawable = ResourceGen.GetDrawableByName (imgpath);


			//http://stackoverflow.com/questions/7263358/how-to-use-an-image-resource-with-imagespan-instead-of-drawable
            //http://stackoverflow.com/questions/19974430/android-textview-leading-space-before-a-drawable
            imgDrawable.Bounds = new Rect(0, 0, (int)(textSize * 1.2f), (int)(textSize * 1.2f));
            // Bounds are a square 1.2 times the text size, so textSize 20 gives 24 by 24. The span
            // runs from Length()-1 to Length(), which is just the final appended space, and uses
            // no span flags.
            builder.SetSpan(new ImageSpan(imgDrawable), builder.Length() - 1, builder.Length(), 0);
			imgDrawable.Dispose ();
			return builder;
		}

        /// <summary>
        /// Produces the rounded number plus a space in one style, followed by the unit abbreviation
        /// in another.
        /// </summary>
        public static ICharSequence GetTemperature(Context c, float temperatureCelsius)
        {
            SpannableString cookTempUnitStr;
            // Rounded to a whole number, below zero too, e.g. -5 °C.
            if ((TemperatureUnit.Unit)Telladex.DataAccess.TelladexRepository.Instance.TemperatureType == TemperatureUnit.Unit.CELSIUS)
            {
                // The trailing space keeps the number apart from the abbreviation appended after
                // it, so 180.4 becomes "180 ".
                cookTempUnitStr = new SpannableString(Convert.ToInt32(temperatureCelsius).ToString()+" ");
            }
            else
            {
                // Converts before rounding, so the rounding applies to the unit that is shown.
                cookTempUnitStr = new SpannableString(Convert.ToInt32(TemperatureUnit.CelsiusToFahrenheit(temperatureCelsius)).ToString()+" ");
            }

            cookTempUnitStr.SetSpan(new TextAppearanceSpan(c, Resource.Style.HomeTextMenu),
                0, cookTempUnitStr.Length(),
                SpanTypes.ExclusiveExclusive);



            SpannableString cookTempDenomStr;
            // The abbreviation comes from the same repository setting that chose the branch above,
            // so number and unit stay consistent.
            cookTempDenomStr = new SpannableString(Telladex.DataAccess.TelladexRepository.Instance.TemperatureType.Abbreviation);

            cookTempDenomStr.SetSpan(new TextAppearanceSpan(c, Resource.Style.CondensedMedium),
                0, cookTempDenomStr.Length(),
                SpanTypes.ExclusiveExclusive);

            var tempUnitFormatted = TextUtils.StringOrSpannedStringFormatted(cookTempUnitStr);
            var tempDenomFormatted = TextUtils.StringOrSpannedStringFormatted(cookTempDenomStr);

            return TextUtils.ConcatFormatted(tempUnitFormatted, tempDenomFormatted);
        }

        /// <summary>
        /// Chooses one of four layouts by length: whole hours only, hours with padded minutes, m:ss
        /// with a min suffix, or whole minutes only.
        /// </summary>
        public static ICharSequence GetDuration(Context c, TimeSpan ts)
        {
            // This branch takes strictly more than 24 hours and drops the minutes, so 30 h 45 min
            // shows as "30 h". Exactly 24 h fails this test and goes to the next branch, giving
            // "24 h 00 min".
            if (ts.TotalHours > 24)
            {
                SpannableString _h = new SpannableString(((int)ts.TotalHours).ToString());

                _h.SetSpan(
                    new TextAppearanceSpan(c, Resource.Style.HomeTextMenu),
                    0, _h.Length(),
                    SpanTypes.ExclusiveExclusive);

                SpannableString _h_txt = new SpannableString(" h");
                _h_txt.SetSpan(
                    new TextAppearanceSpan(c, Resource.Style.CondensedMedium),
                    0, _h_txt.Length(),
                    SpanTypes.ExclusiveExclusive);

                var h = TextUtils.StringOrSpannedStringFormatted(_h);
                var h_txt = TextUtils.StringOrSpannedStringFormatted(_h_txt);

                return TextUtils.ConcatFormatted(h, h_txt);
            }
            else if (ts.TotalHours >= 1)
            {
                SpannableString _h = new SpannableString(((int)ts.TotalHours).ToString());

                _h.SetSpan(
                    new TextAppearanceSpan(c, Resource.Style.HomeTextMenu),
                    0, _h.Length(),
                    SpanTypes.ExclusiveExclusive);

                // The trailing space separates the unit from the minute digits that follow.
                SpannableString _h_txt = new SpannableString(" h ");
                _h_txt.SetSpan(
                    new TextAppearanceSpan(c, Resource.Style.CondensedMedium),
                    0, _h_txt.Length(),
                    SpanTypes.ExclusiveExclusive);

                // Minutes are padded to two digits and the hours are truncated by the int cast, so
                // 1 h 5 min 50 s shows as "1 h 05 min".
                SpannableString _m = new SpannableString(ts.Minutes.ToString("D2"));


                _m.SetSpan(
                    new TextAppearanceSpan(c, Resource.Style.HomeTextMenu),
                    0, _m.Length(),
                    SpanTypes.ExclusiveExclusive);

                SpannableString _m_txt = new SpannableString(" min");
                _m_txt.SetSpan(
                    new TextAppearanceSpan(c, Resource.Style.CondensedMedium),
                    0, _m_txt.Length(),
                    SpanTypes.ExclusiveExclusive);

                var h = TextUtils.StringOrSpannedStringFormatted(_h);
                var h_txt = TextUtils.StringOrSpannedStringFormatted(_h_txt);
                var m = TextUtils.StringOrSpannedStringFormatted(_m);
                var m_txt = TextUtils.StringOrSpannedStringFormatted(_m_txt);

                return TextUtils.ConcatFormatted(h, h_txt, m, m_txt);
            }
            else
            {

                // Under ten minutes, seconds are shown as m:ss, so 5 min 7 s becomes "5:07 min".
                // From ten minutes up, seconds are dropped, so 12 min 40 s becomes "12 min".
                if (ts.Minutes < 10)
                {
                    SpannableString _m = new SpannableString(ts.Minutes.ToString());


                    _m.SetSpan(
                        new TextAppearanceSpan(c, Resource.Style.HomeTextMenu),
                        0, _m.Length(),
                        SpanTypes.ExclusiveExclusive);

                    // The colon uses the digit style, so m:ss reads as a single number in front of
                    // the unit.
                    SpannableString _m_s = new SpannableString(":");
                    _m_s.SetSpan(
                        new TextAppearanceSpan(c, Resource.Style.HomeTextMenu),
                        0, _m_s.Length(),
                        SpanTypes.ExclusiveExclusive);

                    SpannableString _s = new SpannableString(ts.Seconds.ToString("D2"));

                    _s.SetSpan(
                         new TextAppearanceSpan(c, Resource.Style.HomeTextMenu),
                         0, _s.Length(),
                         SpanTypes.ExclusiveExclusive);

                    SpannableString _m_txt = new SpannableString(" min");
                    _m_txt.SetSpan(
                        new TextAppearanceSpan(c, Resource.Style.CondensedMedium),
                        0, _m_txt.Length(),
                        SpanTypes.ExclusiveExclusive);

                    var m = TextUtils.StringOrSpannedStringFormatted(_m);
                    var m_s = TextUtils.StringOrSpannedStringFormatted(_m_s);
                    var s = TextUtils.StringOrSpannedStringFormatted(_s);
                    var m_txt = TextUtils.StringOrSpannedStringFormatted(_m_txt);


                    return TextUtils.ConcatFormatted(m, m_s, s, m_txt);
                }

                else
                {
                    SpannableString _m = new SpannableString(ts.Minutes.ToString());
                    _m.SetSpan(
                        new TextAppearanceSpan(c, Resource.Style.HomeTextMenu),
                        0, _m.Length(),
                        SpanTypes.ExclusiveExclusive);


                    SpannableString _m_txt = new SpannableString(" min");
                    _m_txt.SetSpan(
                        new TextAppearanceSpan(c, Resource.Style.CondensedMedium),
                        0, _m_txt.Length(),
                        SpanTypes.ExclusiveExclusive);

                    var m = TextUtils.StringOrSpannedStringFormatted(_m);
                    var m_txt = TextUtils.StringOrSpannedStringFormatted(_m_txt);

                    return TextUtils.ConcatFormatted(m, m_txt);
                }



            }
        }

    }
}
