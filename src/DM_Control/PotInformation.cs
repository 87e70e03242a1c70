namespace DM_Control
{
	/// <summary>
	/// Class containing definitions of pot attributes and properties
	/// depending on the selection of the pot.
	/// </summary>
	public class PotInformation
	{
		/// <summary>
		/// Default constructor sets nothing.
		/// </summary>
		public PotInformation() { }

		/// <summary>
		/// This function returns the attributes of the selected pot
		/// </summary>
		public static PotAttributes GetPotAttributes(PotSize potKind)
		{
			// Cooling coefficients are taken first and do not depend on the switch below.
			PotAttributes attr = new PotAttributes();

			attr.CoolCoeff = GetCoolingCoefficients(potKind);

			// Unknown sizes fall back to the 6 l body dimensions.
			switch (potKind)
			{
				case PotSize.DM22_4_L:
					attr.Mass_kg    = 2.3f;
					attr.Radius_m   = 0.11f;
					attr.Height_m   = 0.12f;
                    break;
				case PotSize.DM22_6_L:
					attr.Mass_kg    = 2.8f;
					attr.Radius_m   = 0.11f;
					attr.Height_m   = 0.165f;
                    break;
				case PotSize.DM22_8_L:
					attr.Mass_kg    = 2.8f;
					attr.Radius_m   = 0.11f;
					attr.Height_m   = 0.21f;
                    break;
				default:
					attr.Mass_kg    = 2.8f;
					attr.Radius_m   = 0.11f;
					attr.Height_m   = 0.165f;
                    break;
			}

			return attr;
		}

		/// <summary>
		/// Function gets the cooling curves of the selected pot.
		/// </summary>
		public static PotCoolingCoefficients GetCoolingCoefficients(PotSize pot)
		{
			// Each size gets its own b0..b2 cooling set; unknown sizes reuse the 8 l set.
			PotCoolingCoefficients PCC = new PotCoolingCoefficients();

			switch (pot)
			{
				case PotSize.DM22_4_L:
					PCC.b0 = -0.0425f;
					PCC.b1 = 0.0346f;
					PCC.b2 = -0.0101f;
					break;

				case PotSize.DM22_6_L:
					PCC.b0 = -0.0158f;
					PCC.b1 = 0.0091f;
					PCC.b2 = -0.0025f;
					break;

				case PotSize.DM22_8_L:
					PCC.b0 = -0.0323f;
					PCC.b1 =  0.0147f;
					PCC.b2 = -0.0021f;
					break;

				// Same values as the 8 l case, so adding a size without its own case silently gets
				// the 8 l curve.
				default:
					PCC.b0 = -0.0323f;
					PCC.b1 = 0.0147f;
					PCC.b2 = -0.0021f;
					break;
			}

			return PCC;
		}
	}
}
