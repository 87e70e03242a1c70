/*
 * Temperature unit setting keyed by the integer value of Unit as text. It also offers
 * Celsius/Fahrenheit conversions, a short unit label, and an implicit conversion of the stored key
 * back to Unit.
 */
using System.Collections.Generic;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;
using Telladex.Models;

namespace Telladex.Core.Settings
{
    public class TemperatureUnit : SettingKindDict
    {
        public TemperatureUnit(string value)
            : base(TemperatureTypes, new KeyValuePair<string, string>(typeof(TemperatureUnit).ToString(), value), Title, CommonConsts.Images.Settings.TEMPERATURE)
        { }

        static I18nString Title
        {
            get { return new I18nString(() => General.GeneralSettings.TemperatureUnit.Title(), "Temperatur-Einheit"); }
        }

        static Dictionary<string, I18nString> TemperatureTypes
        {
            get
            {
                var TempTypes = new Dictionary<string, I18nString>
				{
					{((int)Unit.CELSIUS).ToString(), new I18nString(() => General.GeneralSettings.TemperatureUnit.Celsius(), "°Celsius")},
                    {((int)Unit.FAHRENHEIT).ToString(), new I18nString(() => General.GeneralSettings.TemperatureUnit.Fahrenheit(), "°Fahrenheit")}
                };
                return TempTypes;
            }
        }

        public enum Unit
        {
            CELSIUS= 0,
            FAHRENHEIT=1
        }

        public static float CelsiusToFahrenheit(float celsius)
        {
            // For example 100 °C gives 100 * 1.8 + 32 = 212 °F.
            return celsius * 1.8f + 32;
        }

        public static float FahrenheitToCelsius(float fahrenheit)
        {
            // The inverse of the formula above, for example 212 °F gives 180 / 1.8 = 100 °C; float
            // rounding may leave small errors.
            return (fahrenheit-32)/1.8f;
        }

        public string Abbreviation
        {
            get
            {
                if (Value == ((int)Unit.CELSIUS).ToString())
                    return (string)new I18nString(() => General.GeneralSettings.TemperatureUnit.Celsius(), "°C");
                else if (Value == ((int)Unit.FAHRENHEIT).ToString())
                    return (string)new I18nString(() => General.GeneralSettings.TemperatureUnit.Fahrenheit(), "°F");
                // A stored key that matches neither unit gives an empty label.
                return "";
            }
        }

        public static implicit operator Unit(TemperatureUnit stt)
        {
            // int.Parse throws on text that is not a number, and any integer is cast to Unit even
            // if it names no member.
            return (Unit)int.Parse(stt.Value);
        }
    }
}
