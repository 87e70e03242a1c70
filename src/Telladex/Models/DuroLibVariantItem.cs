/*
 * Builds a cooking variant from a JSON variant record by parsing its time, temperature and letter
 * codes into typed values and linking it to its parent cook item. Duration and Temperature ask the
 * repository for a saved override on every read and fall back to the parsed originals. Their
 * setters store only the changed value and raise the matching event. Reverting deletes the saved
 * data and raises both events with the originals. Most other properties are copied from the JSON
 * record and can be reassigned freely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using Android.Util;
using Telladex.DataAccess;

namespace Telladex.Models
{
    /// <summary>
    /// A cooking variant whose duration and temperature can be overridden by values saved through
    /// TelladexRepository; the original values stay in the private fields so they can be restored.
    /// </summary>
    public class DuroLibVariantItem : DuroLibItem
    {
        /// <summary>
        /// Both events start with an empty handler, so raising them with no subscribers does not
        /// throw a null reference.
        /// </summary>
        public event EventHandler<TimeSpan> DurationChanged = delegate { };
        public event EventHandler<float> TemperatureChanged = delegate { };

        /// <summary>
        /// Values are enum numbers as strings, so the regex replacement turns a letter code into
        /// text that int.TryParse can read; for example "b" becomes the number of big_pieces.
        /// </summary>
        private static readonly Dictionary<string, string> FOODKIND_REPLACEMENTS = new Dictionary<string, string>
        {
            { "l", ((int)DM_Control.FoodKind.liquid).ToString() },
            { "s", ((int)DM_Control.FoodKind.small_pieces).ToString() },
            { "b", ((int)DM_Control.FoodKind.big_pieces).ToString() },
            { "p", ((int)DM_Control.FoodKind.pasty).ToString() },
        };
        private static readonly Dictionary<string, string> COOLING_REPLACEMENTS = new Dictionary<string, string>
        {
            { "s", ((int)DM_Control.Cooling.slow).ToString() },
            { "f", ((int)DM_Control.Cooling.fast).ToString() },
            { "p", ((int)DM_Control.Cooling.passive).ToString() },
        };

        /// <summary>
        /// A new regex is built on every access from the escaped keys joined by "|", so it matches
        /// any single key letter. Replace swaps every match, and any leftover character makes the
        /// later parse fail and yields 0. Regex.Replace throws on null input, so FoodType must not
        /// be null.
        /// </summary>
        private static Regex FoodKindReplacer
        {
            get { return new Regex(string.Join("|", FOODKIND_REPLACEMENTS.Keys.Select(k => Regex.Escape(k)))); }
        }

        /// <summary>
        /// Works like FoodKindReplacer but with the cooling table, and it applies to
        /// PressureReleaseType, which must not be null either.
        /// </summary>
        private static Regex CoolingKindReplacer
        {
            get { return new Regex(string.Join("|", COOLING_REPLACEMENTS.Keys.Select(k => Regex.Escape(k)))); }
        }

        /// <summary>
        /// Time is in whole or decimal minutes and Temperature in °C, as text. The food type and
        /// the pressure release type are letter codes swapped for enum numbers through the tables
        /// above; a code that gives no number leaves the enum at 0 (liquid, passive).
        /// </summary>
        public DuroLibVariantItem(DuroLibCookItem parent, JSON.Variant v)
            : base(v.ID, v.CuttingStyle, parent.IconPath)
        {
            _parent = parent;
            double minutes;
            // A failed parse leaves minutes at 0, which gives a zero duration. The invariant
            // culture keeps "2.5" read as 2 minutes 30 seconds whatever the device locale.
            double.TryParse(v.Time, NumberStyles.Float, CultureInfo.InvariantCulture, out minutes);
            _duration = TimeSpan.FromMinutes(minutes);
            // On a failed parse the original temperature is 0.
            float.TryParse(v.Temperature, NumberStyles.Float, CultureInfo.InvariantCulture, out _temperature);
            int code;
            // Each match is one of the table keys, so the dictionary lookup cannot miss; "p"
            // becomes the number of pasty.
            int.TryParse(FoodKindReplacer.Replace(v.FoodType, m => FOODKIND_REPLACEMENTS[m.Value]), out code);
            _foodKind = (DM_Control.FoodKind)code;
            // Reusing code is safe because TryParse sets it to 0 on failure, so the food kind
            // number never carries over into Cooling.
            int.TryParse(CoolingKindReplacer.Replace(v.PressureReleaseType, m => COOLING_REPLACEMENTS[m.Value]), out code);
            _cooling = (DM_Control.Cooling)code;
            _pressureReleaseSpeed = v.PressureReleaseSpeed;
            _liquidAmount = v.LiquidAmount;
            _foodAdditionalSlide1 = v.FoodAdditionalSlide1;
            _foodAdditionalSlide2 = v.FoodAdditionalSlide2;
            _foodInfo = v.FoodInfo;
            // Only recipe variants carry a recipe; single cook items leave Recipe null.
            if (v.FoodAdditionalSlide2 != null && v.FoodAdditionalSlide2.AdditionalField4 != null)
                _recipe = new DuroLibRecipeItem(v.FoodAdditionalSlide2.AdditionalField4);
        }

        private DuroLibCookItem _parent;
        public DuroLibCookItem Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Returns the parent's own Variants list, not a copy.
        /// </summary>
        public List<DuroLibVariantItem> Siblings
        {
            get { return _parent.Variants; }
        }

        private TimeSpan _duration;
        public TimeSpan Duration
        {
            // The override is used only when the load succeeds and holds a duration; a saved
            // temperature with no duration still returns the parsed original.
            get
            {
                float? temperature;
                TimeSpan? duration;
                
                if(TelladexRepository.Instance.LoadVariantExtraData(this, out duration, out temperature) && duration.HasValue)
                {
                    return duration.Value;
                }
                else
                {
                    return _duration;
                }
            }
            set
            {
                // Values under one minute are raised to one minute, so a 30-second value is stored
                // and reported as 1:00.
                var val = value < new TimeSpan(0, 1, 0) ? new TimeSpan(0, 1, 0) : value;
                // Null is passed for the temperature, so only the duration is supplied to the
                // repository.
                TelladexRepository.Instance.SaveVariantExtraData(this, val, null);
                // The event carries the clamped value, not the one assigned.
                DurationChanged(this, val);
            }
        }
        /// <summary>
        /// Always the value parsed from JSON, ignoring any saved override.
        /// </summary>
        public TimeSpan DurationOriginal
        {
            get { return _duration; }
        }

        private float _temperature;
        public float Temperature
        {
            get
            {
                float? temperature;
                TimeSpan? duration;
                
                // A saved temperature is returned only when the load succeeds and the value is
                // present; otherwise the parsed original is used.
                if(TelladexRepository.Instance.LoadVariantExtraData(this, out duration, out temperature) && temperature.HasValue)
                {
                    return temperature.Value;
                }
                else
                {
                    return _temperature;
                }
            }
            set
            {
                // No range check is applied, so any float is saved as given.
                TelladexRepository.Instance.SaveVariantExtraData(this, null, value);
                TemperatureChanged(this, value);
            }
        }

        public void RevertCustomDurationAndTemperature()
        {
            // Deleting first means later reads of Duration and Temperature fall back to the
            // originals, which the events below then announce to listeners.
            TelladexRepository.Instance.DeleteVariantExtraData(this);
            DurationChanged(this, _duration);
            TemperatureChanged(this, _temperature);
        }

        // variant extra properties
        DM_Control.Cooling _cooling;
        public DM_Control.Cooling Cooling
        {
            get { return _cooling; }
            set { _cooling = value; }
        }
        DM_Control.FoodKind _foodKind;
        public DM_Control.FoodKind FoodKind
        {
            get { return _foodKind; }
            set { _foodKind = value; }
        }
        string _pressureReleaseSpeed;
        public string PressureReleaseSpeed
        {
            get { return _pressureReleaseSpeed; }
            set { _pressureReleaseSpeed = value; }
        }
        string _liquidAmount;
        public string LiquidAmount
        {
            get { return _liquidAmount; }
            set { _liquidAmount = value; }
        }
        JSON.FoodAddon _foodAdditionalSlide1;
        public JSON.FoodAddon FoodAdditionalSlide1
        {
            get { return _foodAdditionalSlide1; }
            set { _foodAdditionalSlide1 = value; }
        }
        JSON.FoodAddonWRecipe _foodAdditionalSlide2;
        public JSON.FoodAddonWRecipe FoodAdditionalSlide2
        {
            get { return _foodAdditionalSlide2; }
            set { _foodAdditionalSlide2 = value; }
        }
        JSON.FoodAddon _foodInfo;
        public JSON.FoodAddon FoodInfo
        {
            get { return _foodInfo; }
            set { _foodInfo = value; }
        }
        /// <summary>
        /// The constructor never sets this flag, so it stays false until it is assigned.
        /// </summary>
        bool _maxHalfPotFilling;
        public bool MaxHalfPotFilling
        {
            get { return _maxHalfPotFilling; }
            set { _maxHalfPotFilling = value; }
        }
        DuroLibRecipeItem _recipe;
        public DuroLibRecipeItem Recipe
        {
            get { return _recipe; }
            set { _recipe = value; }
        }
    }
}
