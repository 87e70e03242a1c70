/*
 * Hands out one static IBackgroundTaskHandler, bound once to AndroidBackgroundHandler.Instance;
 * the private constructor keeps the class from being instantiated.
 */
using SolbeNor;

namespace Telladex.Core.Utils
{
    public class BackgroundTaskHandler
    {
        static IBackgroundTaskHandler _backgroundHandler = AndroidBackgroundHandler.Instance;
        
        
        private BackgroundTaskHandler(){}
		
		
		public static IBackgroundTaskHandler Instance
		{
			get {
				return _backgroundHandler;
			}
		}
    }
}
