using System.Collections.Generic;

namespace Telladex.Models.JSON
{
	/// <summary>
	/// A recipe carried in a variant's FoodAdditionalSlide2.AdditionalField4. Amounts and steps
	/// hold one text per serving size; units and names are semicolon separated lists matched to
	/// the amount list by position.
	/// </summary>
	public class Recipe
	{
		public Recipe()
		{
		}

		public string RecipeName { get; set; }
		public RecipeIngredients Ingredients { get; set; }
		public List<PersonAmount> Preparation { get; set; }
		public RecipeCooking Cooking { get; set; }
		public Information Information { get; set; }
	}

	public class RecipeIngredients
	{
		public PersonAmount Amount { get; set; }
		public RecipeWording Unit { get; set; }
		public RecipeWording Name { get; set; }
	}

	/// <summary>
	/// The singular wording and the one plural wording shared by every serving size.
	/// </summary>
	public class RecipeWording
	{
		public string Singular { get; set; }
		public string PluralBoth { get; set; }
	}

	/// <summary>
	/// Steps before cooking (Slide1), the cook and steam texts (Slide2) and the steps after it
	/// (Slide3).
	/// </summary>
	public class RecipeCooking
	{
		public List<PersonAmount> Slide1 { get; set; }
		public RecipeCookingSlide2 Slide2 { get; set; }
		public List<PersonAmount> Slide3 { get; set; }
	}

	public class RecipeCookingSlide2
	{
		public PersonAmount Cook { get; set; }
		public PersonAmount Steam { get; set; }
	}
}
