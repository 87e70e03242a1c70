using Telladex.Core;
using Telladex.Core.I18n;

namespace Telladex
{
	/// <summary>
	/// One entry of the main menu. The title is read from its I18nString on every access, so it
	/// follows a language switch.
	/// </summary>
	public class MenuItem
	{
		private I18nString _title;

		public MenuItem(I18nString title, string iconPath, CommonConsts.MenuItems id)
		{
			_title = title;
			MenuIconImagePath = iconPath;
			ID = id;
		}

		public CommonConsts.MenuItems ID { get; private set; }

		public string MenuTitle { get { return _title; } }

		public string MenuIconImagePath { get; private set; }
	}
}
