using System;
using System.Runtime.InteropServices;

namespace CyreZo
{
    /// <summary>
    /// Current network type.
    /// </summary>
    public enum NETWORK_TYPE : int
    {
       /// <summary>
       /// No network available.
       /// </summary>
       NETWORK_TYPE_NO_SERVICE = 0,
       /// <summary>
       /// CDMA Network (1xRTT).
       /// </summary>
       NETWORK_TYPE_CDMA = 1,
       /// <summary>
       /// Evolution Data Optimized Network.
       /// </summary>
       NETWORK_TYPE_EVDO = 2,
       /// <summary>
       /// Both CDMA and EV-DO available.
       /// </summary>
       NETWORK_TYPE_BOTH= 3
     };


    /// <summary>
    /// Sequential layout must mirror the native network structure field for field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct NetworkInfo
    {

        /// <summary>
        /// Marshalled as an ANSI string pointer regardless of the struct's CharSet.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string Network_Name;

        /// <summary>
        /// Marshalled as a 32-bit integer because the enum's underlying type is int.
        /// </summary>
        public NETWORK_TYPE Network_Type;
        /// <summary>
        /// Signal strength as a raw 32-bit value from the driver.
        /// </summary>
        public Int32 rssi;
    }


}
