/*
 * CookSetup holds the parameters for one cooking run (kind, cook item, variant, person count and
 * pot filling) and keeps them in step with the variant's change events and with repository
 * settings. When UsedToCook is true, a Controller is attached and the phase is not COOL, each
 * change is also sent to the controller, and each change raises SettingChanged or VariantChanged
 * for listeners. The three time estimates are recomputed on every read through
 * PrepareCookController. Dispose detaches the handlers from the variant and the repository
 * settings. CookControllerState is a plain holder of progress and display values and starts on the
 * cook-start animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Telladex.DataAccess;
using Telladex.Models;
using Telladex.Communication;
using Xamarin;

namespace Telladex
{
    namespace Core
    {
        namespace Cooking
        {

            /// <summary>
            /// Current state of a cooking cycle. This is everything needed to start cooking.
            /// </summary>
            public class CookSetup : IDisposable
            {
				// Back fields (only for mutable fields):
				private TimeSpan _heatUpTime;
				private TimeSpan _cookTime;
				private TimeSpan _coolingTime;
				private int _persons;
				private DuroLibRecipeItem.Instruction _currentInstruction;
				private DuroLibVariantItem _variant;
				private DM_Control.PotFilling _potFilling;
				private CookKind _kind;

				// Public properties:
                public CookKind Kind { 
					get { return _kind; } 
					// Repository handlers are added each time MANUAL is assigned, and assigning
					// another kind leaves them attached; Dispose removes one subscription of each.
					set
					{
						_kind = value;
						if (_kind == CookKind.MANUAL) {
							TelladexRepository.Instance.ManualDuration.SettingChanged += ManualTargetDurationChanged;
							TelladexRepository.Instance.ManualTemperature.SettingChanged += ManualTargetTemperatureChanged;
							TelladexRepository.Instance.ManualFoodAmount.SettingChanged += ManualFoodAmountChanged;
							TelladexRepository.Instance.ManualSieve.SettingChanged += ManualUseSieveChanged;
							TelladexRepository.Instance.ManualSteamRelease.SettingChanged += ManualCoolingBehaviorChanged;
							TelladexRepository.Instance.ManualFoodKind.SettingChanged += ManualStyleOfFoodChanged;
						}
					}
				} 
                public DuroLibCookItem CookItem { get; set; }
				/// <summary>
				/// UpdateRecipeFilling only acts for RECIPE, so for other kinds this setter changes
				/// just the count and possibly the instruction.
				/// </summary>
				public int Persons { 
					get { return _persons; }
					set
					{
						_persons = value;
						UpdateRecipeFilling();
						// Filling is recomputed before the instruction is looked up; if no
						// instruction matches the new person count, or there is no variant or
						// recipe, the previous CurrentInstruction is kept.
						var corr = Variant?.Recipe?.Instructions.FirstOrDefault((item) => item.NumberOfPersons == _persons);
						if (corr != null)
							_currentInstruction = corr;
					}
				}
				/// <summary>
				/// Set only by the Persons setter, so it stays null until a person count matching
				/// one of the recipe's instructions has been assigned.
				/// </summary>
				public DuroLibRecipeItem.Instruction CurrentInstruction {
					get { return _currentInstruction; }
				}
				public DuroLibVariantItem Variant { 
					get { return _variant; } 
					// The old variant is detached before the new one is attached, so its later
					// events no longer reach this setup. The new value must not be null, because
					// its events are subscribed without a check.
					set 
					{ 
						if (_variant != null) {
							_variant.DurationChanged -= HandleDurationChanged;
							_variant.TemperatureChanged -= HandleTemperatureChanged;
						}
						_variant = value;
						_variant.DurationChanged += HandleDurationChanged;
						_variant.TemperatureChanged += HandleTemperatureChanged;
						// This guard recurs in every handler: settings reach the controller only
						// during a live cook and never once cooling has begun.
						if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
						{
							Controller.SetFoodkind(_variant.FoodKind);
							Controller.SetCookingTemperature((int)_variant.Temperature);
							// Duration is sent as fractional minutes; for example 90 seconds is
							// sent as 1.5. Temperature is truncated to an int.
							Controller.SetCookingTime((float)_variant.Duration.TotalMinutes);
						}
						// Both events start with an empty delegate, so Invoke never meets a null
						// list even with no listeners.
						VariantChanged.Invoke(this, _variant);
					} 
				}
                public DM_Control.PotFilling Filling { 
					get { return _potFilling; } 
					set 
					{ 
						_potFilling = value;
						if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
						{
							Controller.SetFoodAmount(_potFilling);
						}
						// Raised on every assignment, even when the value is unchanged.
						SettingChanged.Invoke(this, _potFilling);
					} 
				}
                public CookControllerState ControllerState { get; set; }
                public bool UsedToCook { get; set; }
                public DM_Control.DM_Control Controller { get; set; }
                public event EventHandler<object> SettingChanged = delegate { };
                public event EventHandler<DuroLibVariantItem> VariantChanged = delegate { };
				/// <summary>
				/// Each read builds a controller, fills it from this setup (SINGLE, RECIPE) or from
				/// the stored manual settings (MANUAL), and asks it for an estimate.
				/// </summary>
				public TimeSpan HeatUpTime { 
					get { 
						switch (this.Kind) {
						case CookKind.SINGLE:
						case CookKind.RECIPE:
                            var preparationController = PrepareCookController.GetController();
							PrepareCookController.Predefined(preparationController, this);
							_heatUpTime = preparationController.EstimateHeatingTime();
							break;
						case CookKind.MANUAL:
                            var controller = PrepareCookController.GetController();
							PrepareCookController.Manual(controller);
							_heatUpTime = controller.EstimateHeatingTime();
							break;
						default:
							_heatUpTime = new TimeSpan();
							break;
						}
						return _heatUpTime;
					}
					set {
						_heatUpTime = value;
					} 
				} 
				/// <summary>
				/// Same per-read pattern as HeatUpTime, returning the cook-phase estimate.
				/// </summary>
				public TimeSpan CookTime {
					get {
						switch (this.Kind) {
						case CookKind.SINGLE:
						case CookKind.RECIPE:
                            var preparationController = PrepareCookController.GetController();
							PrepareCookController.Predefined(preparationController, this);
							_cookTime = preparationController.EstimateCookTime();
							break;
						case CookKind.MANUAL:
                            var controller = PrepareCookController.GetController();
							PrepareCookController.Manual(controller);
							_cookTime = controller.EstimateCookTime();
							break;
						default:
							_cookTime = new TimeSpan();
							break;
						}
						return _cookTime;
					}
					set {
						_cookTime = value;
					} 
				}
				/// <summary>
				/// Same per-read pattern, returning the cooling estimate.
				/// </summary>
				public TimeSpan CoolingTime { 
					get {
						switch (this.Kind) {
						case CookKind.SINGLE:
						case CookKind.RECIPE:
                            var preparationController = PrepareCookController.GetController();
							PrepareCookController.Predefined(preparationController, this);
							_coolingTime = preparationController.EstimateCoolTime();
							break;
						case CookKind.MANUAL:
                            var controller = PrepareCookController.GetController();
							PrepareCookController.Manual(controller);
							_coolingTime = controller.EstimateCoolTime();
							break;
						default:
							_coolingTime = new TimeSpan();
							break;
						}
						return _coolingTime;
					}
					set {
						_coolingTime = value;
					}
				}

                public CookSetup(CookKind kind)
                {
					// Kind is assigned first so that MANUAL subscriptions exist before anything
					// else runs. UsedToCook is still false here, so the Filling assignments below
					// only raise SettingChanged and never reach a controller.
					Kind = kind;
					var state = new CookControllerState();
					state.CurrentPhase = CookPhase.HEATUP;
					state.CurrentTemperature = 0;
					state.ProgressDone = 0;
					state.ProgressActive = 0;
					state.BLEReception = BLEManager.BLE_RECEPTION.NOT_CONNECTED;
					ControllerState = state;
					// RECIPE derives its filling later from the instruction and follows pot-size
					// changes; SINGLE starts at filling_03; MANUAL starts from the stored manual
					// amount.
					if (Kind == CookKind.RECIPE)
						TelladexRepository.Instance.Potsize.SettingChanged += HandlePotSizeSettingChanged;
					else if (Kind == CookKind.SINGLE)
						Filling = DM_Control.PotFilling.filling_03;
					else if (Kind == CookKind.MANUAL)
						Filling = (DM_Control.PotFilling)TelladexRepository.Instance.ManualFoodAmount;
                }
                /// <summary>
                /// SINGLE and RECIPE start on the first variant. Any exception is caught and
                /// reported, including an empty or null variant list or one thrown by a
                /// VariantChanged listener after the field was assigned, so Variant may be null
                /// afterwards.
                /// </summary>
                public CookSetup(CookKind kind, DuroLibCookItem item) : this(kind)
                {
					CookItem = item;
					switch (kind)
					{
					case CookKind.SINGLE:
						try { Variant = CookItem.Variants[0]; }
						catch (Exception) { ReportNoVariants(item); }
						break;
					case CookKind.RECIPE:
						try { Variant = CookItem.Variants[0]; }
						catch (Exception) { ReportNoVariants(item); }
						// Starts from the preferred count for the stored pot size and falls back
						// to the first usable count in instruction order; for example, preferred 4
						// with usable counts [2, 6] gives 2. Each assignment recomputes filling
						// and instruction.
						Persons = TelladexRepository.Instance.Potsize.PreferredAmountOfPersons;
                        if (!AvailablePersonsForCurrentPot.Contains(Persons))
                        {
                            // When no instruction fits the current pot, for example when every
                            // filling for this pot size is the too-small code, the count stays.
                            Persons = AvailablePersonsForCurrentPot.DefaultIfEmpty(Persons).First();
                        }
						break;
					case CookKind.MANUAL:
						break;
					}
                }
				/// <summary>
				/// Filling is assigned after Variant and after the chained constructor, so it
				/// overrides that constructor's default, such as filling_03 for SINGLE.
				/// </summary>
				public CookSetup(CookKind kind, DuroLibVariantItem variant, DM_Control.PotFilling filling) : this(kind)
				{
					Variant = variant;
					Filling = filling;
				}

				/// <summary>
				/// Sends a tracking event carrying the cook item ID only when the user allows usage
				/// statistics, and forces transmission so the event is not held back.
				/// </summary>
				private void ReportNoVariants(DuroLibCookItem item) {
					if (TelladexRepository.Instance.AllowUsageStatistics)
					{
						string trackId = CommonConsts.Insights.TrackID.ERROR_NO_VARIANTS;
						var props = new System.Collections.Generic.Dictionary<string,string>();
						props.Add(CommonConsts.Insights.COOK_ITEM_ID, item.ID);
						Insights.Track(trackId, props);
						Insights.ForceDataTransmission = true;
					}
				}

				/// <summary>
				/// The event payload is ignored; the filling is derived again from the current pot
				/// size and person count.
				/// </summary>
				private void HandlePotSizeSettingChanged(object sender, KeyValuePair<String, String> e)
				{
					UpdateRecipeFilling();
				}

				private void HandleTemperatureChanged(object sender, float e)
				{
					// Reads the temperature from the variant rather than from the event argument.
					if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
					{
						Controller.SetCookingTemperature((int)_variant.Temperature);
					}
					SettingChanged.Invoke(this, _variant.Temperature);
				}

				private void HandleDurationChanged(object sender, TimeSpan e)
				{
					// Reads the duration from the variant rather than from the event argument.
					if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
					{
						Controller.SetCookingTime((float)_variant.Duration.TotalMinutes);
					}
					SettingChanged.Invoke(this, _variant.Duration);
				}

				private void UpdateRecipeFilling()
				{
					// Takes the first instruction for the current person count and looks up its
					// filling for the stored pot size, using the manual default amount when that
					// pot size has no entry. With no variant or recipe nothing happens and no
					// event is raised.
					if (Kind == CookKind.RECIPE)
					{
						if (Variant != null && Variant.Recipe != null) {
							var instructions = Variant.Recipe.Instructions.Where((i) => i.NumberOfPersons == Persons);
							if (instructions.Any())
							{
								var instruction = instructions.First();
								DM_Control.PotFilling filling;
								if (instruction.Fillings.TryGetValue((DM_Control.PotSize)TelladexRepository.Instance.Potsize, out filling))
								{
									Filling = filling;
								} else {
									Filling = CommonConsts.DefaultsCookManual.FOODAMOUNT_ENUM;
								}
								if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
								{
									Controller.SetFoodAmount(Filling);
								}
							}
							// Raised whenever a recipe is present, even when no instruction
							// matched and the filling is unchanged.
							SettingChanged.Invoke(this, _potFilling);                         
						}
					}
				}

				/// <summary>
				/// Built fresh on each read, in instruction order, from counts whose filling for
				/// the current pot size exists and is not the too-small code. The list is empty for
				/// kinds other than RECIPE, and a count appears twice if two instructions share it.
				/// </summary>
				public List<int> AvailablePersonsForCurrentPot { 
					get { 
                        List<int> possibleList = new List<int>();
                        if (Kind == CookKind.RECIPE)
                        {
                            if (Variant != null && Variant.Recipe != null) {
                                foreach(var i in Variant.Recipe.Instructions)
                                {
                                    DM_Control.PotFilling filling;
                                    if (i.Fillings.TryGetValue((DM_Control.PotSize)TelladexRepository.Instance.Potsize, out filling))
                                    {
                                        if ((short)filling != CommonConsts.JSON.POT_TOO_SMALL_CODE)
                                        {
                                            possibleList.Add(i.NumberOfPersons);
                                        }
                                    }
                                }
                            }
                        }
                        return possibleList;
					}
				}

				/// <summary>
				/// For non-manual kinds this reads Variant directly, so a variant must be set.
				/// </summary>
				public float TargetTemperature {
					get { 
						if (Kind == CookKind.MANUAL)
						{
                            return TelladexRepository.Instance.ManualTemperature.TemperatureCelsius;
                        } else {
							return Variant.Temperature;
						}
					}
				}
                    
				/// <summary>
				/// Truncates toward zero, then lowers odd values by one to an even number; for
				/// example 181.7 gives 181 and then 180, while 182.9 gives 182.
				/// </summary>
				public static int CorrectTargetTemp(float temp)
				{
					var result = (int)temp;
					if (result % 2 == 0) {
						return result;
					} else {
						return result - 1;
					}
				}

				private void ManualTargetTemperatureChanged(object sender, KeyValuePair<string, string> s)
				{
					// Each manual handler ignores the event payload and reads the current value
					// back from the repository.
					if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
					{
						Controller.SetCookingTemperature((int)TelladexRepository.Instance.ManualTemperature.TemperatureCelsius);
					}
					SettingChanged.Invoke(this, TelladexRepository.Instance.ManualTemperature.TemperatureCelsius);
				}

				private void ManualTargetDurationChanged(object sender, KeyValuePair<string, string> s)
				{
					if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
					{
						Controller.SetCookingTime((float)TelladexRepository.Instance.ManualDuration.Duration.TotalMinutes);
					}
					SettingChanged.Invoke(this, TelladexRepository.Instance.ManualDuration.Duration);
				}

                private void ManualCoolingBehaviorChanged(object sender, KeyValuePair<string, string> s)
				{
					if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
					{
						// The second argument is passed as true on every call from this handler.
						Controller.SetCoolingBehaviour((DM_Control.Cooling)TelladexRepository.Instance.ManualSteamRelease, true);
					}
					SettingChanged.Invoke(this, TelladexRepository.Instance.ManualSteamRelease);
				}

				private void ManualUseSieveChanged(object sender, KeyValuePair<string, string> s)
				{
					if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
					{
						Controller.SetUseSieve(TelladexRepository.Instance.ManualSieve);
					}
					SettingChanged.Invoke(this, TelladexRepository.Instance.ManualSieve);
				}

				private void ManualStyleOfFoodChanged(object sender, KeyValuePair<string, string> s)
				{
					if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
					{
						Controller.SetFoodkind((DM_Control.FoodKind)TelladexRepository.Instance.ManualFoodKind);
					}
					SettingChanged.Invoke(this, TelladexRepository.Instance.ManualFoodKind);
				}

				private void ManualFoodAmountChanged(object sender, KeyValuePair<string, string> s)
				{
					if (UsedToCook && Controller != null && ControllerState.CurrentPhase != CookPhase.COOL)
					{
						Controller.SetFoodAmount((DM_Control.PotFilling)TelladexRepository.Instance.ManualFoodAmount);
					}
					// Assigning Filling keeps the stored filling in step and raises its own
					// SettingChanged, so listeners receive two events for one change, the second
					// carrying the raw repository setting.
					Filling = (DM_Control.PotFilling)TelladexRepository.Instance.ManualFoodAmount;
					SettingChanged.Invoke(this, TelladexRepository.Instance.ManualFoodAmount);
				}

				public void Dispose()
				{
					// Handlers are removed whatever the kind; removing one that was never added
					// has no effect on a C# event.
					if (_variant != null) {
						_variant.DurationChanged -= HandleDurationChanged;
						_variant.TemperatureChanged -= HandleTemperatureChanged;
					}
					TelladexRepository.Instance.Potsize.SettingChanged -= HandlePotSizeSettingChanged;
					TelladexRepository.Instance.ManualDuration.SettingChanged -= ManualTargetDurationChanged;
					TelladexRepository.Instance.ManualTemperature.SettingChanged -= ManualTargetTemperatureChanged;
					TelladexRepository.Instance.ManualFoodAmount.SettingChanged -= ManualFoodAmountChanged;
					TelladexRepository.Instance.ManualSieve.SettingChanged -= ManualUseSieveChanged;
					TelladexRepository.Instance.ManualSteamRelease.SettingChanged -= ManualCoolingBehaviorChanged;
					TelladexRepository.Instance.ManualFoodKind.SettingChanged -= ManualStyleOfFoodChanged;
				}
            }

            /// <summary>
            /// Holds progress, phase, connection and instruction-display values for a cook in
            /// progress. The constructor selects the COOKSTART animation; First throws if the
            /// animation table has no such entry.
            /// </summary>
            public class CookControllerState
			{
				public CookControllerState()
				{
					var animations = CommonConsts.Animations.CookAnimations;
					var selectedAnimationPair = from a in animations where a.Key == AnimationID.COOKSTART select a;
					AnimationPath = selectedAnimationPair.First().Value;
					AnimationVisibility = true;
				}
                    
                public string AnimationPath { get; set; }
                public bool AnimationVisibility { get; set; }
                public CookPhase CurrentPhase { get; set; }
                public float ProgressDone { get; set; }
                public float ProgressActive { get; set; }
                public float CurrentTemperature { get; set; }
				public TimeSpan CurrentHeatUpTime { get; set; }
				public TimeSpan CurrentCookTime { get; set; }
				public TimeSpan CurrentCoolingTime { get; set; }
                public BLEManager.BLE_RECEPTION BLEReception { get; set; }
                public bool BLECountDownVisibility { get; set; }
                public int BLECountDownSeconds { get; set; }
                public string CurrentInstructionText { get; set; }
                public string CurrentInstructionIconPath { get; set; }
                public string CurrentInstructionTextTrailingIconPath { get; set; }
                public bool CurrentInstructionVisibility { get; set; }
                public bool CurrentInstructionButtonVisibility { get; set; }
			}
        }
    }
}
