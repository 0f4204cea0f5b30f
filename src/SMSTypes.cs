/*
 * An SMS message as the host sees it: text, service-centre and peer numbers, timestamp, and
 * encoding. Messages read from the card also set SMSDeliver.
 */
using System;

namespace CyreZo
{
    public class SMSInfo
    {
        public string Message { get; set; }
        public string SMSCNo { get; set; }
        public string PhoneNo { get; set; }
        public DateTime DateTimeStamp { get; set; }
        public FirstOctet SMS_FirstOctet { get; set; }
        public DataCodingScheme SMS_DataCodingScheme { get; set; }
    }

    public class FirstOctet
    {
        public bool SMSDeliver { get; set; }
    }

    public class DataCodingScheme
    {
        public DCScheme SMSDataEncoding { get; set; }
    }

    public class SMSSettings
    {
    }
}
