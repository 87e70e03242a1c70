/*
 * Shared constants spread over partial class files: service and characteristic GUIDs, user-facing
 * message strings and broadcast action names. All are static readonly fields set once when the
 * type is initialized.
 */
using System;

namespace Telladex.Core
{
    public static partial class CommonConsts
    {
        #region UUID_DEFINITIONS_FROM_STOVE
        /// <summary>
        /// Each Guid is parsed from its literal during type initialization; a malformed literal
        /// would throw there and make the whole class fail to initialize.
        /// </summary>
        public static readonly Guid SERVICE_UUID_CONTROL	= new Guid("87970001-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid SERVICE_UUID_INFO		= new Guid("87970002-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_POT_UUID			= new Guid("87970101-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_CMD_UUID			= new Guid("87970102-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_TEMPERATURE_UUID	= new Guid("87970103-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_ON_OFF_UUID		= new Guid("87970104-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_SN_UUID			= new Guid("87970201-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_SW_REV_UUID		= new Guid("87970202-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_HW_REV_UUID		= new Guid("87970203-4a96-4f04-829e-b42c84a96ab5");
		public static readonly Guid CHAR_STOVE_KIND_UUID	= new Guid("87970204-4a96-4f04-829e-b42c84a96ab5");
		public static readonly Guid CHAR_YEAR_MANUF_UUID	= new Guid("87970205-4a96-4f04-829e-b42c84a96ab5");
		public static readonly Guid CHAR_WEEK_MANUF_UUID	= new Guid("87970206-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_COUNTRY_UUID		= new Guid("87970207-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_CUST_UUID_1		= new Guid("87970208-4a96-4f04-829e-b42c84a96ab5");
        public static readonly Guid CHAR_CUST_UUID_2		= new Guid("87970209-4a96-4f04-829e-b42c84a96ab5");
        #endregion

		/// <summary>
		/// Strings is not static but has only static members, so its values are read through the
		/// class name.
		/// </summary>
		public class Strings
		{
			public static readonly string ERROR_CONNECT_NO_ALTERNATIVES	= "Found more than one device, but no alternatives for selection.";
			/// <summary>
			/// Concatenated at initialization into one message with an embedded newline between its
			/// two sentences.
			/// </summary>
			public static readonly string COM_LOSS_ALARM_MESSAGE		= "The connection to the ralla-cooking-pot has been lost."
																				+ "\nPlease move the pot inside of the cooking-ring.";
			public static readonly string PROGRESSBAR_MESSAGE_WAIT		= "Please wait...";
			/// <summary>
			/// The "%@" token is kept as literal text; nothing in this class substitutes it.
			/// </summary>
			public static readonly string FIND_TELLADEX_DIALOG_TITLE	= "%@ are nearby";
			public static readonly string EXCEPTION_WIFI_PROBLEM		= "Lookung...";
		}

		/// <summary>
		/// Broadcast action definition strings
		/// </summary>
		public sealed class Action
		{
			/// <summary>
			/// This value uses a different prefix from the three action names below it.
			/// </summary>
			public static readonly string SHOW_MESSAGE = "Android.intent.action.START_M_CLASS";
            public static readonly string BLE_CONNECTION_ESTABLISHED = "Telladex_BLE_CONNECTION_ESTABLISHED";
			public static readonly string UPDATE_BOOTLOADER = "Telladex_UPDATE_BOOTLOADER";
			public static readonly string POT_CHANGED = "Telladex_POT_CHANGED";
		}
    }

}
