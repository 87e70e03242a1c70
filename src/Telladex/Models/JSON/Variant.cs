/*
 * One variant record, with cooking parameters held as strings plus addon objects, and compared by
 * ID.
 */
using System;

namespace Telladex.Models.JSON
{
	public class Variant : IEquatable<Variant>
	{
		public Variant()
		{
		}

		public string ID { get; set; }
		/// <summary>
		/// Time, pressure, temperature and amounts are all strings, so no numeric parsing or range
		/// check happens here.
		/// </summary>
		public string Time { get; set; }
		public string PressureLevel { get; set; }
		public FoodAddon FoodAdditionalSlide1 { get; set; }
		public string CuttingStyle { get; set; }
		public string PressureReleaseSpeed { get; set; }
		/// <summary>
		/// Unlike the slide 1 field, this one uses FoodAddonWRecipe.
		/// </summary>
		public FoodAddonWRecipe FoodAdditionalSlide2 { get; set; }
		public string LiquidAmount { get; set; }
		public string PressureReleaseType { get; set; }
		public string FoodType { get; set; }
		public FoodAddon FoodInfo { get; set; }
		public string Temperature { get; set; }

		/// <summary>
		/// String ID only. A null ID here, or a null other, throws.
		/// </summary>
		public bool Equals(Variant other)
		{
			return ID.Equals( other.ID );
		}
	}
}
