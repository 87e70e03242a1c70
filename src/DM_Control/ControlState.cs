using System;

namespace DM_Control
{
    // Error handling after paused, look at interface doc
    public enum ErrorHandling:int {
        SOLVED = 0,
        PAUSED,
    }
    /// <summary>
    /// Stagnation codes share bit patterns: each sets bits 0 to 2 plus one higher bit, e.g. 39 = 32
    /// + 7 and 71 = 64 + 7.
    /// </summary>
    public enum Errorcodes:int {
        NO_ERROR                   = 0,
        GO_TO_PAUSE                = 1,
        ALLOW_INSTRUCTIONS         = 2,
        GENERIC_STAGNATION         = 4,
        HEATING_NOT_ON             = 13,
        DRY_START                  = 18,
        TEMP_STAGN_BELOW_DRY    	= 39,
        TEMP_STAGN_BELOW_BURN   	= 71,
        TEMP_STAGN_VALVE_DRY    	= 135,
        TEMP_STAGN_VALVE_BURN   	= 263,
        TEMP_STAGN_ABOVE_DRY    	= 519,
        TEMP_STAGN_ABOVE_BURN   	= 1031,
        /// <summary>
        /// Bit 11 and bit 12 are single flags so they can be tested apart from the stagnation
        /// codes.
        /// </summary>
        VALVE_EARLY                = 1 << 11,
		LID_OPEN				   = 1 << 12, // special status with a high prio (don't show fail) (for physical lid)
		/// <summary>
		/// Mask of bits 2 to 15, used to pick the error kind out of a code.
		/// </summary>
		MASK_ERRORKIND             =16383<<2,
    };

	/// <summary>
	/// Codes the control reports after handling; every entry with 0 collapses to the same value, so
	/// these names are aliases of one another.
	/// </summary>
	public enum SolvedErrorcodes:int {
		PROC_NO_ERROR					= 0,
		PROC_GO_TO_PAUSE				= 0,
		PROC_ALLOW_INSTRUCTIONS			= 0,
		PROC_GENERIC_STAGNATION			= 0, 
		PROC_HEATING_NOT_ON             = 0, 
		PROC_DRY_START					= 0, 
		PROC_TEMP_STAGN_BELOW_DRY    	= 0, 
		PROC_TEMP_STAGN_BELOW_BURN   	= 0, 
		PROC_TEMP_STAGN_VALVE_DRY    	= 0, 
		PROC_TEMP_STAGN_VALVE_BURN   	= 0, 
		PROC_TEMP_STAGN_ABOVE_DRY    	= 0, 
		PROC_TEMP_STAGN_ABOVE_BURN   	= 0, 
		PROC_VALVE_EARLY                = (int)Errorcodes.VALVE_EARLY, // can happen (as of wpr version 2.6.8)
		PROC_LID_OPEN					= (int)Errorcodes.NO_ERROR, // lid open ist nicht behebbar, daher NO_ERROR
		PROC_RESET_AFTER_OPEN			= 28703, // can also happen (as of wpr version 2.6.8)
	}

	public delegate void ControlStateNotificationEventHandler(object sender, ControlStateNotificationEventArgs e);

    // FoodKind tells Telladex the type of the food which should be cooked
    public enum FoodKind:int {
        liquid     = 0 << 0, // default
        small_pieces    = 1 << 0, // corresponds to previous toffy "small" (up to 1.5 cm)
        big_pieces = 1 << 1, // corresponds to previous toffy "big" (more than 1.5 cm)
        pasty      = 3,  // corresponds to previous toffy "pasty" (e.g. oatmeal)
    }


    public enum StoveKind:int {
        No_Kind          = 0,
        Induction        = 1,
        Glass_Ceramic    = 2,
        Cast_Iron       = 3,
        Gas              = 4,
    }

    // what cooling should do when end temp (menge) of the current
    // step has been reached 
    public enum Cooling:int {
        /// <summary>
        /// Must stay 0 so an unset cooling value means passive.
        /// </summary>
        passive  = 0, // THIS VALUE HAS TO BE 0. Previously a Config value go_config.c
		slow     = 1, // used for the first cooling step where target is boil
		fast     = 2, // used in the second cooling step (also used above boil)
    }

	public enum PotSize : short {
		DM22_4_L = 4,
		DM22_6_L = 6,
		DM22_8_L = 8
	}

	public struct PotAttributes {
		public float Mass_kg;     // PAPAddMass
		public float Radius_m; // sqrt (PAPDiameter in m): Masse im Abstand Radius von der Mitte(x-Achse)
		public float Height_m;    // PAPHeadHigh
		public PotCoolingCoefficients CoolCoeff;  // Quadratic regression coefficients b0 + b1 x + b2 x^2
	}

	public struct PotCoolingCoefficients {
		public float b0;
		public float b1;
		public float b2;
	}

	/// <summary>
	/// Percentages truncated by the cast, e.g. 0.67 * 100 gives 67 and 0.33 * 100 gives 33.
	/// </summary>
	public enum PotFilling : short {
		filling_min = (short)(0.15*100),
		filling_03 = (short)(0.33 * 100), // 0.3,
		filling_05 = (short)(0.50 * 100), // 0.5,
		filling_07 = (short)(0.67 * 100), // 0.7,
		filling_max = 100, // was 0.9. Must be in sync with TelladexCore/Core/Helpers/CommonConsts.cs Max1Litre
	}

	/// <summary>
	/// Control states; values grouped in tens by phase, so related substates share a leading digit.
	/// </summary>
	public enum DM_State:short {
		Undefined		= 0,
		Init			= 10,
		Ready			= 20,
		Heating			= 30,
		HeatingControl	= 33,
		steam_up		= 36,
		HeatUp_Phase	= 38,
		StopControl		= 40,
		LowPowerEnterFromHeating   = 41,
		LowPowerEnterFromOff       = 42,
		LowPowerTransientFromHeating = 43,
		LowPowerTransientFromOff     = 44,
		LowPowerControl				= 45,
		PowerOffEnter				= 51,
		PowerOffTransient			= 52,
		PowerOffControl				= 55,
		OffTheStove                 = 60,
		cook_completed              = 68,
		SteamPhase                  = 69,
		SteamingCoolEnter           = 70,
		SteamingEnter				= 71,
		SteamingControl				= 75,
		WaitForPressureless			= 80,
		CollectMeasureData			= 85,
		CookingEnd				    = 90, // Actually it is the wait for on stove state
		SteamPhaseEnding		    = 95,
		Pause					    = 100,
		Offline					    = 200,
		Terminate					= 300, // just to have for completeness
	}

	/// <summary>
	/// Misfunction bits; those compared with incoming Errorcodes carry the codes' values.
	/// </summary>
	public enum MisfuncCodes:int {
		NoError				= 0,
		BitPanBigMaybe		= Errorcodes.HEATING_NOT_ON,
		BitDryStart			= Errorcodes.DRY_START,
		BitVentEarlyClosed	= Errorcodes.VALVE_EARLY,
		BitLidOpen			= Errorcodes.LID_OPEN,
		BitValveWrongly		= 1 << 13,
		BitPanSmall			= 1 << 14,
		BitTooHot			= 1 << 15,
		BitPanStagnation	= 1 << 16,
		BitTurnOffFailed	= 1 << 17,
		BitDryAfterPause	= 1 << 18,
		BitMixedFood		= 1 << 19,
		BitOvertemp			= 1 << 20,
		BitTooMuch			= 1 << 21,
	}

	// 6th generation warnings (TM-175)
	public enum UserMessages:int {
        NoMessage						= 0,
		/* Main state (side-infos + warnings when progress is decreasing) */
		// heating
		HeatUp							= 30,
		Simmer							= 40,
		SubseqCook						= 50,
		Overtemperature					= 60,

		// cooling
		SteamingFast					= 71,
		SteamingSlow					= 72,
		Cooling							= 73,
		CondensSteamStart				= 74,
		CondensSteamPeriod				= 75,

		WaitForReady					= 81,
		WaitPressureless				= 82,
		NoCooling						= 91,

		CookingEnd						= 92,
		CookingEndedEarly				= 93,
		Pause							= 100, // only used for the preoperations.xml


		/* pauses (alerts) */
		LidOpen							= 110,
		ValveEarly						= 120,
		Offline							= 200,
		OfflineButton					= 201,

		/* infos (commands) */
		// heating
		TurnOn_info						= 1030,

		// cooling
		Reduce_info						= 1041,
		Increase_info					= 1042,
		TurnOff_info					= 1043,

		OffFast_info					= 1044,
		OffSlow_info					= 1045,
		OffPassive_info					= 1046,

		OffRemove_info					= 1047,

		OnAgain_info					= 1051,
		SteamFast_info					= 1052,
		SteamSlow_info					= 1053,
		CoolPassive_info				= 1054,
		WillBeReady_info				= 1055, // remove-if(mainstate != COOL), volume != small, factor < x
		BackOnStove_info				= 1061,

		/* commands (for communication with DuroBridge, not for operation) */
		TurnOn							= 10030,
		TurnOnPasty						= 10031, // usually some sound warning
		TurnOnBoost						= 10032,
		// Simmer is currently not defined as an info (does not make sense)
		Reduce							= 10041,
		Increase						= 10042,
		TurnOff							= 10043,

		OffFast							= 10044,
		OffSlow							= 10045,
		OffPassive						= 10046,

		OffRemove						= 10047,
		
		OnAgain							= 10051,
		SteamFast						= 10052,
		SteamSlow						= 10053,
		CoolPassive						= 10054,
		TakeFromStove					= 10056, // play "from stove" tip when start from off the stove
		BackOnStove						= 10061,

        Disconnected = 100200,
        Reconnect = 100201,
        Connected = 100202,
        SoonOffline = 100203
    }

    /// <summary>
    /// Each kind's value lies just below its message range, e.g. Connection 100999 sits above the
    /// connection messages.
    /// </summary>
    public enum UserMessageKind : int
    {
        Undefined   = 0,
        Status      = 999,
        Alert       = 9999,
        Command     = 99999,
        Connection  = 100000 + Status,
    }

	// The type Errorcodes is given in the sense of Standard C which from our point of view is a relaxation towards enum in general
	// of C# which is inconvenient for bitoperations (requires casting)

	public delegate void ControlStartedEventHandler(object sender, EventArgs e);

    public delegate void ConnectionMessageEventHandler(object sender, GenericMessageEventArgs e);
    /// <summary>
    /// Mirrors the connection entries of UserMessages, so the numbers convert directly between the
    /// two enums.
    /// </summary>
    public enum ConnectionMessages : int
    {
        Connected = (int)UserMessages.Connected,
        Disconnected = (int)UserMessages.Disconnected,
        Reconnect = (int)UserMessages.Reconnect,
        SoonOffline = (int)UserMessages.SoonOffline,
    }

    public delegate void GenericMessageEventHandler(object sender, GenericMessageEventArgs e);
    public delegate void OrdinaryMessageEventHandler(object sender, OrdinaryMessageEventArgs e);
	public delegate void PercentNotificationEventHandler(object sender, PercentNotificationEventArgs e);

	public delegate void TemperatureNotificationEventHandler(object sender, TemperatureNotificationEventArgs e);

	public delegate void TimeNotificationEventHandler(object sender, TimeNotificationEventArgs e);


}
