using System;
using System.Runtime.InteropServices;

namespace CyreZo
{
    /// <summary>
    /// Consolidation of all Marshalling related constants used with Sierra 580
    /// Includes members from PassThruTypes.h and SwiSDKDefines.h
    /// These sizes must match the native headers exactly; any mismatch shifts every field after
    /// it in a marshalled structure.
    /// </summary>
    public class SierraConstants
    {
        //PassThruTypes.h
        public const int LENGTH_MaxPPPString = 33;
        public const int LENGTH_DebugFormatString = 40;
        public const int LENGTH_DebugFileName = 13;
        public const int LENGTH_MaxDebugString = 201;
        public const int MAX_NO_CONTEXT = 3; // PDP only
        public const int NUMBER_PLMN = 14; // Permitted PLMN and Preferred PLMN lists, per mmode data class, all are the same!
        public const int NUMBER_Band = 5; // SWI_BAND_BITMAP_GSM850 + SWI_BAND_BITMAP_PGSM900 + SWI_BAND_BITMAP_DCS1800 + SWI_BAND_BITMAP_PCS1900 + SWI_BAND_BITMAP_EGSM900 
        public const int LENGTH_IPAddress = 16; // Use this for IPv4 and IPv6
        public const int LENGTH_MaxAccessPointName = 101;
        public const int LENGTH_MaxName = 34;
        public const int LENGTH_MaxLabel = 31;
        public const int LENGTH_AddressNumber = 20; // Phone number or IMSI number (ITU spec for E.164 is "max 15 digits")
        public const int LENGTH_SME = 20; // Short message entity
        /// <summary>
        /// Fourteen characters, two each for year, month, day, hour, minute, second and zone, as in
        /// "yymmddhhmmsszz".
        /// </summary>
        public const int LENGTH_SMSTimestamp = 14; // Timestamp length for SMS service center time stamp, as "yymmddhhmmsszz"
        public const int LENGTH_SMSValidityPeriod = 16; // Timestamp length for SMS validity period type
        // ASCII format time relative to yyyymmddThhmmss zzz GMT time zone
        //   0xA0 sign bit, 0 positive, 1 negative (not for the SMS_VAL_RELATIVE case)
        //   10xx0101 BCD nibble format: yyyymmdd
        //   0001Thhmmss BCD nibble format: The letter T as defined by ISO 8601 BCD nibble format: 
        //   11000110 zz, timezone in quarter-hour increments, and LSB is +15 minutes from GMT.
        //   tag TLV = SMS_VAL_AbsoluteFmt = 12 - _26 00a0108100 01510c30010310130506 #21
        //   tag TLV = SMS_VAL_AbsoluteFmt = 12 - _38 00a020810001312c20010403810906 #33
        public const int LENGTH_MaxCHV = 9; // Card holder verification, passwords and PINs

		/// <summary>
		/// Unlike the other lengths here, this size leaves out the terminator, so a marshalled
		/// buffer needs LENGTH_MaxPhone + 1 = 21 bytes.
		/// </summary>
		public const int LENGTH_MaxPhone = 20; // Size does not include NULL terminator.
		public const int LENGTH_CallerName = 82; //Sierra_LENGTH_CLINNumber next
		public const int MAX_CALLS = 7; // Number of calls supported by this application

		public const int LENGTH_DcsMsgInd = 3;
		public const int LENGTH_Timestamp = 14;
		public const int LENGTH_Validity = 16;
		public const int LENGTH_SPN = 17;
		public const int LENGTH_PLMN = 32;
		public const int LENGTH_AbvPLMN = 14;

		//SwiSDKDefines.h
		public const int LENGTH_MAX_Sms = 1024;
		/// <summary>
		/// One more than 160, which leaves room for a null terminator after the message text.
		/// </summary>
		public const int LENGTH_MAX_SmsMsgData = 161;
		public const int LENGTH_MsgWaiting = 3;

		public const int LENGTH_EntryName = 31;
		public const int LENGTH_PhoneNumber = 40;
		public const int LENGTH_EmergencyPhoneNumber = 6;
		public const int LENGTH_MEPCode = 13;

        public const int LENGTH_ForwardNumber = 38;
        public const int LENGTH_ForwardInfo = 18;
        public const int LENGTH_SSPassword = 4;

        public const int VERSION_SuppService = 1;
        public const int MAX_FWD_INFO_ENTRIES = 8;
        public const int MAX_CALL_BARR_ENTRIES = 8;
        public const int MAX_INFO_DATA = 70;
        public const int MAX_BS_LIST = 70;
        public const int LENGTH_RawData = 229;
        public const int LENGTH_SSString = 40;
        public const int LENGTH_STKCommand = 119;          // length of STK Refresh Command output
        public const int LENGTH_STKRespInput = 120;        // length of STK Refresh Command input
        public const int MAX_NOTIF_LIST = 122;
        public const int LENGTH_SetFeaturesKey = 21;
        public const int LENGTH_RandNum = 16;
        public const int LENGTH_Kc = 8;
        public const int LENGTH_USSDInput = 100;
        public const int LENGTH_CommandData = 157;
    }

    /// <summary>
    /// All functions that will be called for Sierra 580
    /// </summary>
    public class Sierra580Methods
    {
        /// <summary>
        /// Resolved by file name through the normal DLL search order, so the native library must
        /// sit beside the executable or on the path, and its bitness must match the process.
        /// </summary>
        private const string STR_DLL_NAME = "SIERRA580.dll";

        //Core comms
        [DllImport(STR_DLL_NAME)]
        public static extern SWI_RCODE OpenModem();

		[DllImport(STR_DLL_NAME)]
		public static extern SWI_RCODE GetModemStatus(ref UInt32 pLockStatus);

		[DllImport(STR_DLL_NAME)]
		public static extern SWI_RCODE CloseModem();

		//Helpers
		[DllImport(STR_DLL_NAME)]
		public static extern SWI_RCODE GetNetworkInfo(ref NetworkInfo networkInfo);

		[DllImport(STR_DLL_NAME)]
		public static extern SWI_RCODE GetHardwareInfo(ref HardwareInfo hardwareInfo);

		[DllImport(STR_DLL_NAME)]
		public static extern SWI_RCODE ToggleModemState([MarshalAs(UnmanagedType.LPStr)] string Password, ref UInt32 pResponse);

		[DllImport(STR_DLL_NAME)]
		public static extern SWI_RCODE ChangeLockPassword([MarshalAs(UnmanagedType.LPStr)] string OldPassword, [MarshalAs(UnmanagedType.LPStr)] string NewPassword, ref UInt32 pResponse);
            
        //SMS
        [DllImport(STR_DLL_NAME)]
        public static extern SWI_RCODE ReadAllSMS([In, Out] SmsInfo[] arrMsgs, ref UInt32 pTotalMsgs);

        [DllImport(STR_DLL_NAME)]
        public static extern SWI_RCODE SendSMS(ref SmsInfo pSMS);

        [DllImport(STR_DLL_NAME)]
        public static extern SWI_RCODE DeleteSMS(UInt32 msgID);
    }
}
