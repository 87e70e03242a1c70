/*
 * Plain data classes with public parameterless constructors, so they can be created empty and
 * filled one property at a time. Information groups an effort value with a list of filling
 * amounts. FillingsRecipe adds a diameter and a litre quantity, both as text, to PersonAmount.
 * FoodAddonWRecipe holds text fields, a body and a title, and keeps a Recipe in AdditionalField4.
 */
using System.Collections.Generic;

namespace Telladex.Models.JSON
{
    public class Information
    {
        public Information() { }

        /// <summary>
        /// Null until it is assigned; no default object is created.
        /// </summary>
        PersonAmount _effort;
        public PersonAmount Effort
        {
            get { return _effort; }
            set { _effort = value; }
        }

        /// <summary>
        /// No empty list is created, so readers must expect null when no amounts were given.
        /// </summary>
        List<FillingsRecipe> _amounts;
        public List<FillingsRecipe> Amounts
        {
            get { return _amounts; }
            set { _amounts = value; }
        }
    }

    public class FillingsRecipe : PersonAmount
    {
        public FillingsRecipe()
        {

        }

        /// <summary>
        /// Stored as text, so any units or number formatting stay as they appear in the source
        /// data.
        /// </summary>
        string _diameter;
        public string Diameter
        {
            get { return _diameter; }
            set { _diameter = value; }
        }

        string _liter;
        public string Litre
        {
            get { return _liter; }
            set { _liter = value; }
        }
    }

    public class FoodAddonWRecipe
    {
        public FoodAddonWRecipe() { }

        string _additionalField1;
        public string AdditionalField1
        {
            get { return _additionalField1; }
            set { _additionalField1 = value; }
        }

        string _additionalField2;
        public string AdditionalField2
        {
            get { return _additionalField2; }
            set { _additionalField2 = value; }
        }

        string _additionalField3;
        public string AdditionalField3
        {
            get { return _additionalField3; }
            set { _additionalField3 = value; }
        }

        /// <summary>
        /// The only field that is not a string. When it is set, DuroLibVariantItem wraps it in a
        /// DuroLibRecipeItem.
        /// </summary>
        Recipe _additionalField4;
        public Recipe AdditionalField4
        {
            get { return _additionalField4; }
            set { _additionalField4 = value; }
        }

        string _additionalField5;
        public string AdditionalField5
        {
            get { return _additionalField5; }
            set { _additionalField5 = value; }
        }

        string _body;
        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }

        string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
    }
}
