/*
 * Holds the settings of one cooking run. Food kind and sieve use are coupled: setting one may
 * change the other. Setting a liquid or pasty food turns the sieve off, and turning the sieve on
 * changes pasty food to big pieces.
 */
namespace DM_Control
{
    public class CookProcessData
    {
        float cookTime_min;     // Cooking time in min
        int cookTemp_C = 0;        // Cooking Temperature in °C
        /// <summary>
        /// Stays null until a non-null kind is assigned. The setter ignores null, so once set it
        /// cannot be cleared.
        /// </summary>
        FoodKind? foodkind = null;
        int heatPower = 100;
        Cooling coolingBehaviour;     // fast, medium, slow etc.
        float volumeFactor;
        PotFilling foodAmount;     // Indicates the amount of food inside the pot
        PotSize potsize;           // Indicates the pots size
        bool useSieve = true;

        public CookProcessData()
        {
        }

        public float CookTime_min { get => cookTime_min; set => cookTime_min = value; }
        public int CookTemp_C { get => cookTemp_C; set => cookTemp_C = value; }
        /// <summary>
        /// Values outside 1..149 are dropped silently and the previous value, 100 by default,
        /// stays.
        /// </summary>
        public int HeatPower_percent { get { return heatPower; } set { if (value > 0 && value < 150) heatPower = value; } }
        public Cooling CoolingBehaviour { get => coolingBehaviour; set => coolingBehaviour = value; }
        public float VolumeFactor { get => volumeFactor; set => volumeFactor = value; }
        public PotFilling FoodAmount { get => foodAmount; set => foodAmount = value; }
        public PotSize Potsize { get => potsize; set => potsize = value; }
        public FoodKind? Foodkind
        {
            get { return foodkind; }
            set
            {
                // Liquid and pasty food switch the sieve off, while both piece kinds switch it on.
                // Any other enum value is stored as small_pieces with the sieve on.
                if (value != null) switch (value)
                    {
                        case FoodKind.liquid:
                            foodkind = FoodKind.liquid;
                            useSieve = false;
                            break;

                        case FoodKind.small_pieces:
                            foodkind = FoodKind.small_pieces;
                            useSieve = true;
                            break;

                        case FoodKind.big_pieces:
                            foodkind = FoodKind.big_pieces;
                            useSieve = true;
                            break;

                        case FoodKind.pasty:
                            foodkind = FoodKind.pasty;
                            useSieve = false;
                            break;

                        default:
                            foodkind = FoodKind.small_pieces;
                            useSieve = true;
                            break;
                    }
            }
        }
        public bool UseSieve { get { return useSieve; }
            set
            {
                // Turning the sieve off leaves the food kind untouched.
                if (value == true)
                {
                    useSieve = true;
                    if (foodkind == FoodKind.pasty) foodkind = FoodKind.big_pieces;
                }
                else useSieve = false;
            }
        }

        /// <summary>
        /// Returns the sieve setting that results, e.g. pasty returns false.
        /// </summary>
        public bool SetFoodkind(FoodKind kind)
        {
            Foodkind = kind;
            return UseSieve;
        }

        /// <summary>
        /// Returns the food kind after any adjustment, e.g. true while pasty returns big_pieces.
        /// </summary>
        public FoodKind? SetUseSieve(bool use)
        {
            UseSieve = use;
            return Foodkind;
        }



    }
}
