/*
 * Handles SMS for the same plugin. SendSMS maps the message's data coding scheme to the native
 * encoding type and sends the message while holding the critical flag, so the worker doesn't poll
 * the modem at the same time. ReadAllSMS asks the modem first for the message count and then for
 * the messages, converts each one and asks the modem to delete it. The worker calls ReadAllSMS
 * while a link is up and forwards the result as SMSArrived. The remaining members return fixed
 * values or throw ZMException 50401.
 */
using System;
using System.Threading;
using BugsHandlerNameSpace;

namespace CyreZo
{
	public partial class Sierra580Plugin : DevicePlugin, ICDMASIM, IWirelessNetworkState, INetworkState, ISMS, IConnection
	{
		public bool DeleteSMS(int index)
		{
			throw new ZMException(50401, "Delete SMS not implemented.");
		}

		/// <summary>
		/// Each get returns a new default SMSSettings, and a set discards the value.
		/// </summary>
		public SMSSettings Settings
		{
			get
			{
				return new SMSSettings();
			}
			set
			{
			}
		}

		public bool DeleteAllSMS(int index, SMSFlag flagValue)
		{
			return false;
		}

		public bool ConfigureSMS()
		{
			return false;
		}

		public SMSInfo ReadSMS(int index)
		{
			return null;
		}

		/// <summary>
		/// Sends SMS message to specific destination.
		/// </summary>
		/// <param name="newMessage">Message to send.</param>
		/// <returns>Returns 1 on success, otherwise 0.</returns>
		public int SendSMS(SMSInfo newMessage)
		{
			int returnVal = 0;
			SmsInfo s_newMessage = new SmsInfo();

			try
			{
				Monitor.Enter(this);
				try
				{
					isCriticalActRunning = true;
				}
				finally
				{
					Monitor.Exit(this);
				}

				// Alpha7Bit, Alpha8Bit and Latin map to their native counterparts. UCS2, and any
				// scheme not listed, is sent as Unicode.
				switch (newMessage.SMS_DataCodingScheme.SMSDataEncoding)
				{
					case DCScheme.Alpha7Bit:
						s_newMessage.sms_encodingType = SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_7bitAscii;
						break;
					case DCScheme.Alpha8Bit:
						s_newMessage.sms_encodingType = SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_8bitAscii;
						break;
					case DCScheme.Latin:
						s_newMessage.sms_encodingType = SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_Latin;
						break;
					case DCScheme.UCS2:
						s_newMessage.sms_encodingType = SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_Unicode;
						break;
					default:
						s_newMessage.sms_encodingType = SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_Unicode;
						break;
				}
				s_newMessage.sms_to = newMessage.PhoneNo;
				s_newMessage.sms_body = newMessage.Message;
				// Every message is sent at normal priority, whatever the input message holds.
				s_newMessage.sms_priority = SWI_TYPE_SMS_Priority.SWI_SMS_PRIORITY_NORMAL;

				// Returns 1 only when the native send reports OK. A failed code or an exception
				// returns 0, and the exception is logged.
				rCode = Sierra580Methods.SendSMS(ref s_newMessage);
				if (rCode == SWI_RCODE.SWI_RCODE_OK)
				{
					returnVal = 1;
				}
			}
			catch (Exception ex)
			{
				bugHandler.Log(ex, "CyreZo");
			}
			finally
			{
				Monitor.Enter(this);
				try
				{
					isCriticalActRunning = false;
				}
				finally
				{
					Monitor.Exit(this);
				}
			}
			return returnVal;
		}

		/// <summary>
		/// The string overload required by ISMS always throws ZMException 50401.
		/// </summary>
		int ISMS.SendSMS(string newSMS)
		{
			throw new ZMException(50401, "Not implemented.");
		}

    public SMSInfo[] ReadAllSMS(SMSFlag flagValue) {
      SMSInfo[] returnResult = null;
      SmsInfo[] swi_messages = null ;
      uint intTotMsgs = 0;
      try {

        bugHandler.Log(LogInfoLevel.Debug, "Calling ReadAllSMS ", "CyreZo");
        // The first call passes a null array and uses only the count it reports. If that count is
        // zero or the call fails, the method returns null.
        rCode = Sierra580Methods.ReadAllSMS(swi_messages, ref intTotMsgs);
        bugHandler.Log(LogInfoLevel.Debug, "rCode : " + rCode + "intTotMsgs : " + intTotMsgs.ToString(), "CyreZo");

        if (rCode == SWI_RCODE.SWI_RCODE_OK && intTotMsgs > 0) {

          // Allocates one entry per reported message and fills each with empty strings, id 0 and
          // normal priority before the second read fills them.
          swi_messages = new SmsInfo[intTotMsgs];
          bugHandler.Log(LogInfoLevel.Debug, "arrSwiSMS : " + swi_messages.Length.ToString(), "CyreZo");
          for (int i = 0; i < swi_messages.Length; i++) {

            bugHandler.Log(LogInfoLevel.Debug, "Initializing arrSwiSMS Array...", "CyreZo");
            swi_messages[i] = new SmsInfo();
            swi_messages[i].sms_body = "";
            swi_messages[i].sms_date = "";
            swi_messages[i].sms_from = "";
            swi_messages[i].sms_id = 0;
            swi_messages[i].sms_priority = SWI_TYPE_SMS_Priority.SWI_SMS_PRIORITY_NORMAL;
            swi_messages[i].sms_time = "";
            swi_messages[i].sms_to = "";
            bugHandler.Log(LogInfoLevel.Debug, "arrSwiSMS Array initialized...", "CyreZo");

          }

          bugHandler.Log(LogInfoLevel.Debug, "Calling ReadAllSMS ", "CyreZo");
          rCode = Sierra580Methods.ReadAllSMS(swi_messages, ref intTotMsgs);
          bugHandler.Log(LogInfoLevel.Debug, "rCode : " + rCode + "intTotMsgs : " + intTotMsgs.ToString(), "CyreZo");

          if (rCode == SWI_RCODE.SWI_RCODE_OK && intTotMsgs > 0) {

            bugHandler.Log(LogInfoLevel.Information, "Found " + intTotMsgs.ToString() + " new messages. Reading...", "CyreZo");
            // Sized from the count returned by the second read, while the loop runs over the array
            // sized by the first count.
            returnResult = new SMSInfo[intTotMsgs];
            for (int i = 0; i < swi_messages.Length; i++) {
              returnResult[i] = new SMSInfo();
              returnResult[i].Message = swi_messages[i].sms_body;
              returnResult[i].SMSCNo = swi_messages[i].sms_from;
              returnResult[i].PhoneNo = swi_messages[i].sms_to;
              // A number of 12 or more characters is treated as international and gets a leading
              // "+". For example, "123456789012" becomes "+123456789012".
              if (returnResult[i].PhoneNo.Length >= 12) returnResult[i].PhoneNo = "+" + returnResult[i].PhoneNo;
              string strMsgTimeStamp = swi_messages[i].sms_date + swi_messages[i].sms_time;
              // Date and time are joined without a separator and parsed with the current culture.
              // A parse failure ends the loop in the catch, and the array is returned with the
              // later entries still null.
              DateTime msgTimeStamp = Convert.ToDateTime(strMsgTimeStamp);
              returnResult[i].DateTimeStamp = new DateTime(msgTimeStamp.Year, msgTimeStamp.Month, msgTimeStamp.Day, msgTimeStamp.Hour, msgTimeStamp.Minute, msgTimeStamp.Second);
              returnResult[i].SMS_FirstOctet = new FirstOctet();
              returnResult[i].SMS_FirstOctet.SMSDeliver = true;
              returnResult[i].SMS_DataCodingScheme = new DataCodingScheme();
              switch (swi_messages[i].sms_encodingType) {
                case SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_7bitAscii:
                  returnResult[i].SMS_DataCodingScheme.SMSDataEncoding = DCScheme.Alpha7Bit;
                  break;
                case SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_8bitAscii:
                  returnResult[i].SMS_DataCodingScheme.SMSDataEncoding = DCScheme.Alpha8Bit;
                  break;
                case SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_Latin:
                  returnResult[i].SMS_DataCodingScheme.SMSDataEncoding = DCScheme.Latin;
                  break;
                case SWI_TYPE_SMS_DataEncodeType.SWI_SMS_DATAENCODE_Unicode:
                  returnResult[i].SMS_DataCodingScheme.SMSDataEncoding = DCScheme.UCS2;
                  break;
                default:
                  returnResult[i].SMS_DataCodingScheme.SMSDataEncoding = DCScheme.UCS2;
                  break;
              }

              // Each message is deleted right after it is converted. A failed delete is only
              // logged, and that message may be returned again on a later read.
              rCode = Sierra580Methods.DeleteSMS(swi_messages[i].sms_id);

              if (rCode != SWI_RCODE.SWI_RCODE_OK) {
                bugHandler.Log(LogInfoLevel.Information, "Unable to delete SMS. Code : " + rCode.ToString(), "CyreZo");
              }

            }
          }
        }
      } catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      return returnResult;
    }
	}
}
