namespace CyreZo
{
   /// <summary>
   /// Constants that represent the different Sierra Wireless devices that can be connected
   ///	to an Aircard API application.
   /// Values are the driver's device identifiers and must not be renumbered.
   /// </summary>
   public enum SWI_TYPE_AirCard_EX : int
   {
      /// <summary>
      /// Zero means no device is present.
      /// </summary>
      SWI_AIRCARD_None     = 0,
      SWI_AIRCARD_AC710    = 1,
      SWI_AIRCARD_MP750    = 2,
      SWI_AIRCARD_AC750    = 3,
      SWI_AIRCARD_SB750    = 4,
      SWI_AIRCARD_SB750A   = 5,
      SWI_AIRCARD_AC755    = 6,
      SWI_AIRCARD_AC775    = 7,
      SWI_AIRCARD_MP775    = 8,
      SWI_AIRCARD_AC580    = 9,
   };
}
