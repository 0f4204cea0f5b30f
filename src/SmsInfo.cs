/*
 * Holds one SMS message for marshaling in declared field order; the text fields pass as
 * platform-default string pointers.
 */
using System;
using System.Runtime.InteropServices;


namespace CyreZo
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SmsInfo
    {
        [MarshalAs(UnmanagedType.LPTStr)]
        public string sms_from;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string sms_to;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string sms_body;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string sms_date;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string sms_time;

        /// <summary>
        /// Both enums pass as their underlying 32-bit int values.
        /// </summary>
        public SWI_TYPE_SMS_Priority sms_priority;

        public SWI_TYPE_SMS_DataEncodeType sms_encodingType;

        public UInt32 sms_id;


    }
}
