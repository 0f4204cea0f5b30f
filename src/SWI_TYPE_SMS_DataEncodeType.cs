namespace CyreZo
{
    /// <summary>
    /// Values are bit flags of the driver's encoding field, not sequential indices.
    /// </summary>
    public enum SWI_TYPE_SMS_DataEncodeType : int
    {
        /// <summary>
        /// Zero is the default encoding, so an uninitialized field reads as 8-bit.
        /// </summary>
        SWI_SMS_DATAENCODE_8bitAscii = 0x00,            // Binary if sms_format  is  TYPE_SMS_FORMAT_UMTS else ASCII Character Set
        SWI_SMS_DATAENCODE_7bitAscii = 0x02,            // GSM/UMTS dependent and the sms_format = TYPE_SMS_FORMAT_UMTS
        SWI_SMS_DATAENCODE_Unicode = 0x04,          // UCS-2 and the sms_format= TYPE_SMS_FORMAT_UMTS
        SWI_SMS_DATAENCODE_Latin = 0x08             // ISO L1 and the sms_format = TYPE_SMS_FORMAT_UMTS
    }
}
