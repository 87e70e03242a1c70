/*
 * Carries the CookService instance back to a client bound in the same process, so that client can
 * call the service directly.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Media;
using Android.Support.V4.App;
using Telladex.Core.Cooking;
using Telladex.Core;
using Telladex.Core.Utils;

namespace SolbeNor
{
    public class CookServiceBinder : Binder
	{
		private CookService _service;
		public CookServiceBinder(CookService service)
		{
			_service = service;
		}

		public CookService CookService
		{
			get { return _service; }
		}
	}
}
