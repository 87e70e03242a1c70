/*
 * Keeps one shared CookLater object, created once when the class is first used and returned by
 * Instance; the object holds a single DuroLibVariantItem field.
 */
using Telladex.Models;

namespace Telladex.Core.Cooking
{
	/// <summary>
	/// Singleton to save CookLater-data.
	/// </summary>
	public class CookLater
	{	
		#region Member

		private static CookLater _instance = new CookLater();
		private DuroLibVariantItem _variant;
		
		#endregion
		
		#region Properties
		
		public static CookLater Instance {
			get {
				return _instance;
			}			
		}
		
		#endregion
		
		#region C'tor		
		
		public CookLater()
		{			
		}
		
		#endregion				
	}
}
