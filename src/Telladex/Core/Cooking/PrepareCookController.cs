/*
 * Prepares a cooking controller for the stove configured in TelladexRepository. GetController
 * picks the controller subclass from the stored stove type. Manual or Predefined then fills a new
 * CookProcessData, either from the manual settings or from a recipe setup. Both hand off to
 * CommonSetup, which adds altitude, stove settings and pot size and attaches everything to the
 * controller. Both fill methods do nothing when given a null controller, so an unknown stove type
 * leaves nothing configured.
 */
using DM_Control;
using Telladex.Core.Settings;
using Telladex.DataAccess;

namespace Telladex.Core.Cooking
{
    public static class PrepareCookController
    {
        public static DM_Control.DM_Control GetController()
        {
            // The four cases match the four stove kinds offered by the StoveType setting; any
            // other stored value yields null.
            switch ((StoveKind) TelladexRepository.Instance.StoveType)
            {
                case DM_Control.StoveKind.Cast_Iron: return new DM_Control_CastIron();
                case DM_Control.StoveKind.Glass_Ceramic: return new DM_Control_GlassCeramic();
                case DM_Control.StoveKind.Induction: return new DM_Control_Induction();
                case DM_Control.StoveKind.Gas: return new DM_Control_Gas();
                default: return null;
            }
        }

        public static void Manual(DM_Control.DM_Control controller)
        {
            if (controller == null)
                return;
            StoveSettings stoveSettings = new StoveSettings();
            CookProcessData data = new CookProcessData();
            // The cast truncates toward zero, so 99.7 °C becomes 99; the duration becomes
            // fractional minutes, so 90 s gives 1.5.
            data.CookTemp_C = (int)TelladexRepository.Instance.ManualTemperature.TemperatureCelsius;
            data.CookTime_min = (float)TelladexRepository.Instance.ManualDuration.Duration.TotalMinutes;
            // Unlike Predefined, there is no fallback here: float.Parse throws if the stored text
            // is not a number in the current culture.
            data.VolumeFactor = float.Parse(TelladexRepository.Instance.ManualVolumeFactor.Value);
            data.FoodAmount = (PotFilling)TelladexRepository.Instance.ManualFoodAmount;
            data.CoolingBehaviour = (Cooling)TelladexRepository.Instance.ManualSteamRelease;
            data.Foodkind = (FoodKind)TelladexRepository.Instance.ManualFoodKind;
            CommonSetup(controller, stoveSettings, data);
        }

        public static void Predefined(DM_Control.DM_Control controller, CookSetup setup)
        {
            if (controller == null)
                return;
            if (setup.Variant == null)
                return;
            StoveSettings stoveSettings = new StoveSettings();
            CookProcessData data = new CookProcessData();
            data.CookTime_min = (float) setup.Variant.Duration.TotalMinutes;
            data.CookTemp_C = (int)setup.Variant.Temperature;
            int heatPower;
            // If AdditionalField2 is not an integer, HeatPower_percent keeps whatever value
            // CookProcessData starts with.
            if (int.TryParse(setup.Variant.FoodAdditionalSlide2.AdditionalField2, out heatPower))
                data.HeatPower_percent = heatPower;
            float volumeFactor;
            if (float.TryParse(setup.Variant.FoodAdditionalSlide2.AdditionalField5, out volumeFactor))
                data.VolumeFactor = volumeFactor;
            else
                data.VolumeFactor = 0.5f;
            data.FoodAmount = setup.Filling;
            data.CoolingBehaviour = (Cooling)setup.Variant.Cooling;
            data.Foodkind = setup.Variant.FoodKind;
            CommonSetup(controller, stoveSettings, data);
        }

        /// <summary>
        /// The fields shared by both modes are written into the fresh objects before those objects
        /// are assigned to the controller.
        /// </summary>
        private static void CommonSetup(DM_Control.DM_Control controller, StoveSettings settings, CookProcessData processData)
        {
            controller.HeightAboveSeaLevel_m = (int)TelladexRepository.Instance.Altitude;
            settings.HasBoost = (bool)TelladexRepository.Instance.StoveBoost;
            settings.PowerLevels = (int)TelladexRepository.Instance.StoveLevels;
            settings.Stovekind = (StoveKind)TelladexRepository.Instance.StoveType;
            processData.Potsize = (PotSize)TelladexRepository.Instance.Potsize;
            controller.MyStoveSettings = settings;
            controller.ProcessData = processData;
        }
    }
}
