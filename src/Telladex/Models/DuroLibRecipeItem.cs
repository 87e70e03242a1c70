/*
 * Turns a parsed JSON recipe into display models. A recipe item holds one Instruction for each
 * serving size (2, 4 or 6 persons) whose ingredient amount list is present in the JSON. Each
 * Instruction reads the text for its size from every preparation step, cooking step, effort and
 * pot-filling entry. It then pairs the semicolon-separated amounts with units and names by
 * position to build Ingredient objects. Each Ingredient parses its amount text to choose singular
 * or plural wording and renders itself as "amount unit name". Failures while building instructions
 * reach callers as a JsonLoadException.
 */
using Telladex.Core;
using DM_Control;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Telladex.Models
{
    public class DuroLibRecipeItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Instruction> _Instructions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _VerboseName;

        /// <summary>
        /// Builds up to three instructions, in 2, 4, 6 order, and skips any size whose amount list
        /// is null; a recipe with none of them gets an empty list. RecipeName is read outside the
        /// try, so a null recipe throws directly rather than as JsonLoadException.
        /// </summary>
        public DuroLibRecipeItem(JSON.Recipe r)
        {
            VerboseName = r.RecipeName;
            try
            {
                Instructions = new List<Instruction>();
                if (r.Ingredients.Amount.P2 != null)
                    Instructions.Add(new Instruction(2, r));
                if (r.Ingredients.Amount.P4 != null)
                    Instructions.Add(new Instruction(4, r));
                if (r.Ingredients.Amount.P6 != null)
                    Instructions.Add(new Instruction(6, r));
            }
            catch (Exception e)
            {
                // Wraps every failure from the Instruction constructors, including null and index
                // errors from missing or mismatched JSON parts, so callers see one exception type
                // for a bad recipe.
                throw new JsonLoadException(e);
            }
        }


        public List<Instruction> Instructions
        {
            get { return _Instructions; }
            set { _Instructions = value; }
        }

        public string VerboseName
        {
            get { return _VerboseName; }
            set { _VerboseName = value; }
        }

        /// <summary>
        /// The recipe text for one serving size. All values are fixed in the constructor from the
        /// JSON property named after that size.
        /// </summary>
        public class Instruction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private int _NumberOfPersons;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private List<Ingredient> _Ingredients;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private List<string> _PreparationSteps;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private List<string> _CookingStepsPart1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string _CookingStepsPart2Cook;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string _CookingStepsPart2Steam;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private List<string> _CookingStepsPart3;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private TimeSpan _Effort;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Dictionary<PotSize, PotFilling> _Fillings;

            /// <summary>
            /// numberOfPersons selects which PersonAmount property (P2, P4 or P6) is read. Any
            /// other value leaves the ingredient and step lists empty, Effort at zero and Fillings
            /// null.
            /// </summary>
            public Instruction(int numberOfPersons, JSON.Recipe r)
            {
                NumberOfPersons = numberOfPersons;
                Ingredients = new List<Ingredient>();
                PreparationSteps = new List<string>();
                CookingStepsPart1 = new List<string>();
                CookingStepsPart3 = new List<string>();

                // Units and names are parallel lists: the n-th entry of each belongs to the n-th
                // amount. If any of them has fewer entries than the amount list, the loop at the
                // end throws IndexOutOfRangeException.
                var unitsSingular = r.Ingredients.Unit.Singular.Split(';');
                var unitsPlural = r.Ingredients.Unit.PluralBoth.Split(';');
                var captionsSingular = r.Ingredients.Name.Singular.Split(';');
                var captionsPlural = r.Ingredients.Name.PluralBoth.Split(';');

                string[] ingredients;

                switch (NumberOfPersons)
                {
                    case 2:
                        ingredients = r.Ingredients.Amount.P2.Split(';');
                        foreach (JSON.PersonAmount s in r.Preparation)
                        {
                            PreparationSteps.Add(s.P2);
                        }
                        foreach (JSON.PersonAmount s in r.Cooking.Slide1)
                        {
                            CookingStepsPart1.Add(s.P2);
                        }
                        // A missing Slide2, Cook or Steam entry throws here. Both texts then
                        // become empty, even if Cook was read before Steam failed.
                        try
                        {
                            CookingStepsPart2Cook = r.Cooking.Slide2.Cook.P2;
                            CookingStepsPart2Steam = r.Cooking.Slide2.Steam.P2;
                        }
                        catch (System.Exception)
                        {
                            CookingStepsPart2Cook = "";
                            CookingStepsPart2Steam = "";
                        }
                        foreach (JSON.PersonAmount s in r.Cooking.Slide3)
                        {
                            CookingStepsPart3.Add(s.P2);
                        }
                        int effortInt;
                        // Effort text is whole minutes, so "25" gives 25 minutes. Anything that is
                        // not an integer, such as "25 min" or null, gives zero.
                        if (int.TryParse(r.Information.Effort.P2, out effortInt))
                        {
                            Effort = new TimeSpan(0, effortInt, 0);
                        }
                        else
                        {
                            Effort = new TimeSpan(0, 0, 0);
                        }
                        // Maps each listed pot size to how full it gets at this serving size. Two
                        // entries that resolve to the same pot size make Add throw
                        // ArgumentException; this includes two unreadable sizes that both fall
                        // back to the default.
                        Fillings = new Dictionary<PotSize, PotFilling>();
                        foreach (JSON.FillingsRecipe s in r.Information.Amounts)
                        {
                            Fillings.Add(StringToPotSize(s.Litre), StringToPotFilling(s.P2));
                        }
                        break;
                    // Same steps as the 2-person case, reading P4 throughout.
                    case 4:
                        ingredients = r.Ingredients.Amount.P4.Split(';');
                        foreach (JSON.PersonAmount s in r.Preparation)
                        {
                            PreparationSteps.Add(s.P4);
                        }
                        foreach (JSON.PersonAmount s in r.Cooking.Slide1)
                        {
                            CookingStepsPart1.Add(s.P4);
                        }
                        try
                        {
                            CookingStepsPart2Cook = r.Cooking.Slide2.Cook.P4;
                            CookingStepsPart2Steam = r.Cooking.Slide2.Steam.P4;
                        }
                        catch (System.Exception)
                        {
                            CookingStepsPart2Cook = "";
                            CookingStepsPart2Steam = "";
                        }
                        foreach (JSON.PersonAmount s in r.Cooking.Slide3)
                        {
                            CookingStepsPart3.Add(s.P4);
                        }
                        if (int.TryParse(r.Information.Effort.P4, out effortInt))
                        {
                            Effort = new TimeSpan(0, effortInt, 0);
                        }
                        else
                        {
                            Effort = new TimeSpan(0, 0, 0);
                        }
                        Fillings = new Dictionary<PotSize, PotFilling>();
                        foreach (JSON.FillingsRecipe s in r.Information.Amounts)
                        {
                            Fillings.Add(StringToPotSize(s.Litre), StringToPotFilling(s.P4));
                        }
                        break;
                    // Same steps as the 2-person case, reading P6 throughout.
                    case 6:
                        ingredients = r.Ingredients.Amount.P6.Split(';');
                        foreach (JSON.PersonAmount s in r.Preparation)
                        {
                            PreparationSteps.Add(s.P6);
                        }
                        foreach (JSON.PersonAmount s in r.Cooking.Slide1)
                        {
                            CookingStepsPart1.Add(s.P6);
                        }
                        try
                        {
                            CookingStepsPart2Cook = r.Cooking.Slide2.Cook.P6;
                            CookingStepsPart2Steam = r.Cooking.Slide2.Steam.P6;
                        }
                        catch (System.Exception)
                        {
                            CookingStepsPart2Cook = "";
                            CookingStepsPart2Steam = "";
                        }
                        foreach (JSON.PersonAmount s in r.Cooking.Slide3)
                        {
                            CookingStepsPart3.Add(s.P6);
                        }
                        if (int.TryParse(r.Information.Effort.P6, out effortInt))
                        {
                            Effort = new TimeSpan(0, effortInt, 0);
                        }
                        else
                        {
                            Effort = new TimeSpan(0, 0, 0);
                        }
                        Fillings = new Dictionary<PotSize, PotFilling>();
                        foreach (JSON.FillingsRecipe s in r.Information.Amounts)
                        {
                            Fillings.Add(StringToPotSize(s.Litre), StringToPotFilling(s.P6));
                        }
                        break;
                    default:
                        // DuroLibRecipeItem only passes 2, 4 or 6, so this branch is reached only
                        // by other callers.
                        ingredients = new string[] { };
                        break;
                }
                // Amounts are trimmed before parsing, so "1; 2" yields "1" and "2". Units and
                // names are stored untrimmed.
                int index = 0;
                foreach (string str in ingredients)
                {
                    var ing = new Ingredient(str.Trim());
                    ing.UnitSingular = unitsSingular[index];
                    ing.UnitPlural = unitsPlural[index];
                    ing.CaptionSingular = captionsSingular[index];
                    ing.CaptionPlural = captionsPlural[index];
                    Ingredients.Add(ing);
                    index++;
                }
            }

            public int NumberOfPersons
            {
                get { return _NumberOfPersons; }
                set { _NumberOfPersons = value; }
            }

            public List<Ingredient> Ingredients
            {
                get { return _Ingredients; }
                set { _Ingredients = value; }
            }

            public List<string> PreparationSteps
            {
                get { return _PreparationSteps; }
                set { _PreparationSteps = value; }
            }

            public List<string> CookingStepsPart1
            {
                get { return _CookingStepsPart1; }
                set { _CookingStepsPart1 = value; }
            }

            public string CookingStepsPart2Cook
            {
                get { return _CookingStepsPart2Cook; }
                set { _CookingStepsPart2Cook = value; }
            }

            public string CookingStepsPart2Steam
            {
                get { return _CookingStepsPart2Steam; }
                set { _CookingStepsPart2Steam = value; }
            }

            public List<string> CookingStepsPart3
            {
                get { return _CookingStepsPart3; }
                set { _CookingStepsPart3 = value; }
            }

            public TimeSpan Effort
            {
                get { return _Effort; }
                set { _Effort = value; }
            }

            public Dictionary<PotSize, PotFilling> Fillings
            {
                get { return _Fillings; }
                set { _Fillings = value; }
            }

            /// <summary>
            /// Accepts only integer text that names a defined PotSize value. Anything else,
            /// including null, falls back to the configured default size.
            /// </summary>
            private PotSize StringToPotSize(string str)
            {
                PotSize potSize;
                int intSize;
                if (int.TryParse(str, out intSize) && Enum.IsDefined(typeof(PotSize), (PotSize)intSize))
                {
                    potSize = (PotSize)intSize;
                }
                else
                {
                    potSize = CommonConsts.DefaultSettings.POTSIZE_ENUM;
                }
                return potSize;
            }

            /// <summary>
            /// Returns the exact PotFilling for a defined integer. Otherwise it picks the defined
            /// value numerically closest to the input; with members 10 and 20, for instance, an
            /// input of 14 would give 10.
            /// </summary>
            private PotFilling StringToPotFilling(string str)
            {
                PotFilling potFilling;
                int intFilling;
                if (int.TryParse(str, out intFilling) && Enum.IsDefined(typeof(PotFilling), (PotFilling)intFilling))
                {
                    potFilling = (PotFilling)intFilling;
                }
                else
                {
                    // Text that does not parse leaves intFilling at 0, so the search then looks
                    // for the value closest to zero.
                    var bestMatch = new List<int>();
                    var fillings = Enum.GetValues(typeof(PotFilling)).Cast<PotFilling>();
                    foreach (var filling in fillings)
                    {
                        bestMatch.Add((int)filling);
                    }
                    // The search starts from POT_TOO_SMALL_CODE and replaces it only with a
                    // strictly closer value. That code therefore wins unless some member is
                    // nearer, and on a tie the value found first is kept.
                    var bestInt = CommonConsts.JSON.POT_TOO_SMALL_CODE;
                    foreach (var i in bestMatch)
                    {
                        if (Math.Abs(i - intFilling) < Math.Abs(bestInt - intFilling))
                            bestInt = i;
                    }

                    potFilling = (PotFilling)bestInt;
                }
                return potFilling;
            }
        }

        /// <summary>
        /// One ingredient line: the amount text as shown, its parsed numeric bounds, and the
        /// singular and plural unit and name texts, with Singular choosing between them.
        /// </summary>
        public class Ingredient
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string _Amount;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private float _Min;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private float _Max;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool _Singular;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string _UnitSingular;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string _UnitPlural;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string _CaptionSingular;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string _CaptionPlural;


            /// <summary>
            /// Decides Singular from the amount text. A "p" marks plural and an "s" marks singular,
            /// with "p" checked first; the marker is removed from Amount and Min and Max stay zero.
            /// Otherwise the number is parsed: "1" is singular and "3" plural, and a range "1-2"
            /// sets Min 1 and Max 2 and is plural because Max exceeds 1. Text that cannot be parsed
            /// counts as plural. Outside the marker case, Amount keeps the text unchanged for
            /// display.
            /// </summary>
            public Ingredient(string amount)
            {
                Amount = amount;
                if (amount.Contains("p"))
                {
                    Singular = false;
                    Amount = amount.Replace("p", "");
                }
                else if (amount.Contains("s"))
                {
                    Singular = true;
                    Amount = amount.Replace("s", "");
                }
                else
                {
                    float number;
                    // Whole numbers and decimals are handled here. Ranges and fractions fail this
                    // parse and fall through to the split below.
                    if (!float.TryParse(amount, out number))
                    {
                        // Only the ends of each part are trimmed, so a mixed number like "1 1/2"
                        // keeps the space FractionToDouble splits on.
                        var split = amount.Split('-');
                        // Exactly one hyphen means a range. With more hyphens, the whole text goes
                        // to FractionToDouble, which throws, and the amount is marked plural.
                        if (split.Length == 2)
                        {
                            try
                            {
                                Min = (float)FractionToDouble(split[0].Trim());
                                Max = (float)FractionToDouble(split[1].Trim());
                                // Plural or singular follows the upper bound: "1/2-1" gives Min
                                // 0.5 and Max 1 and stays singular.
                                if (Max > 1)
                                {
                                    Singular = false;
                                }
                                else
                                {
                                    Singular = true;
                                }
                            }
                            catch (FormatException)
                            {
                                // If the first bound parsed but the second did not, Min keeps its
                                // value and Max stays zero.
                                Singular = false;
                            }
                        }
                        else
                        {
                            try
                            {
                                Min = (float)FractionToDouble(amount);
                                // A mixed number "1 1/2" gives 1.5 and is plural; "1/2" gives 0.5
                                // and is singular.
                                if (Min > 1)
                                {
                                    Singular = false;
                                }
                                else
                                {
                                    Singular = true;
                                }
                            }
                            catch (FormatException)
                            {
                                Singular = false;
                            }
                        }
                    }
                    else if (number > 1)
                    {
                        Min = number;
                        Singular = false;
                    }
                    else
                    {
                        Min = number;
                        Singular = true;
                    }
                }
            }

            public string Amount
            {
                get { return _Amount; }
                set { _Amount = value; }
            }
            /// <summary>
            /// Stays zero for "p"/"s"-marked amounts and for text that cannot be parsed. Max is set
            /// only for ranges.
            /// </summary>
            public float Min
            {
                get { return _Min; }
                set { _Min = value; }
            }
            public float Max
            {
                get { return _Max; }
                set { _Max = value; }
            }
            public bool Singular
            {
                get { return _Singular; }
                set { _Singular = value; }
            }
            public string UnitSingular
            {
                get { return _UnitSingular; }
                set { _UnitSingular = value; }
            }
            public string UnitPlural
            {
                get { return _UnitPlural; }
                set { _UnitPlural = value; }
            }
            public string CaptionSingular
            {
                get { return _CaptionSingular; }
                set { _CaptionSingular = value; }
            }
            public string CaptionPlural
            {
                get { return _CaptionPlural; }
                set { _CaptionPlural = value; }
            }

            /// <summary>
            /// Parses a plain number, a fraction such as "3/4" (0.75) or a mixed number such as "1
            /// 3/4" (1 + 3/4 = 1.75). Any other shape throws FormatException, which the constructor
            /// catches. A zero denominator gives infinity or NaN from double division rather than
            /// an exception.
            /// </summary>
            private double FractionToDouble(string fraction)
            {
                double simpleParse;
                if (double.TryParse(fraction, out simpleParse))
                {
                    return simpleParse;
                }
                // Splitting on both space and slash gives two parts for a fraction and three for a
                // mixed number. Extra spaces add empty parts, which fail the length check or the
                // integer parse.
                var split = fraction.Split(' ', '/');
                if (split.Length == 2 || split.Length == 3)
                {
                    int numerator;
                    int denominator;
                    if (int.TryParse(split[0], out numerator) && int.TryParse(split[1], out denominator))
                    {
                        if (split.Length == 2)
                        {
                            return (double)numerator / (double)denominator;
                        }
                        else
                        {
                            int fractionDenominator;
                            if (int.TryParse(split[2], out fractionDenominator))
                            {
                                // With three parts the names shift: split[0] is the whole number,
                                // split[1] the numerator and split[2] the denominator.
                                return numerator + (double)denominator / (double)fractionDenominator;
                            }
                        }
                    }
                }
                throw new FormatException("Not a valid fraction.");
            }

            /// <summary>
            /// Joins amount, unit and name with single spaces and skips a blank amount or unit. A
            /// singular item prefers the singular unit and name and falls back to the plural ones
            /// when those are blank; a plural item never uses the singular texts. For example,
            /// Amount "2", plural, UnitPlural "cups" and CaptionPlural "flour" give "2 cups flour".
            /// </summary>
            public override string ToString()
            {
                var ret = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(Amount))
                {
                    ret.Append(Amount);
                    ret.Append(" ");
                }
                if (Singular)
                {
                    if (!string.IsNullOrWhiteSpace(UnitSingular))
                    {
                        ret.Append(UnitSingular);
                        ret.Append(" ");
                    }
                    else if (!string.IsNullOrWhiteSpace(UnitPlural))
                    {
                        ret.Append(UnitPlural);
                        ret.Append(" ");
                    }
                    if (string.IsNullOrWhiteSpace(CaptionSingular))
                    {
                        ret.Append(CaptionPlural);
                    }
                    else
                    {
                        ret.Append(CaptionSingular);
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(UnitPlural))
                    {
                        ret.Append(UnitPlural);
                        ret.Append(" ");
                    }
                    ret.Append(CaptionPlural);
                }
                return ret.ToString();
            }

            /// <summary>
            /// Lets an ingredient be used where a string is expected, yielding the ToString text. A
            /// null ingredient throws NullReferenceException.
            /// </summary>
            public static implicit operator string(Ingredient i)
            {
                return i.ToString();
            }
        }
    }
}
