/*
 * Holds device details for marshaling in declared field order; the strings pass as ANSI string
 * pointers despite CharSet.Auto.
 */
using System;
using System.Runtime.InteropServices;

namespace CyreZo
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct HardwareInfo
    {
        /// <summary>
        /// The device identifier passes as its enum's underlying 32-bit int.
        /// </summary>
        public SWI_TYPE_AirCard_EX hardware_deviceName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string hardware_manufacturer;
        [MarshalAs(UnmanagedType.LPStr)]
        public string hardware_deviceDescName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string hardware_imsiNumber;
        [MarshalAs(UnmanagedType.LPStr)]
        public string hardware_driverVersion;
        [MarshalAs(UnmanagedType.LPStr)]
        public string hardware_mobileNumber;
        [MarshalAs(UnmanagedType.LPStr)]
        public string hardware_firmwareVersion;
        /// <summary>
        /// These are plain 32-bit integers, not strings.
        /// </summary>
        public Int32 hardware_esnNumber;
        public Int32 hardware_prlVersion;
    }
}
