namespace CyreZo
{
   /// <summary>
   /// Values must match the driver's numeric result codes exactly; zero alone means success.
   /// Codes below 100 are general results shared by all subsystems. Each subsystem owns a numeric
   /// block, so a new code must stay inside its group's range. Gaps between blocks are unassigned;
   /// a code there maps to no named member.
   /// </summary>
   public enum SWI_RCODE : int
   {
      SWI_RCODE_OK                            = 0,
      SWI_RCODE_NOT_SUP                       = 1,
      SWI_RCODE_SMALL_BUF                     = 2,
      SWI_RCODE_CLOSED                        = 3,
      SWI_RCODE_INVALID_PAR                   = 4,
      SWI_RCODE_FAILED                        = 5,
      SWI_RCODE_UNEXPECTED_RESP               = 6,
      SWI_RCODE_REQUEST_TIMEOUT               = 7,
      SWI_RCODE_BUSY                          = 8,
      SWI_RCODE_SYSTEM_ERROR                  = 9,
      SWI_RCODE_API_NOT_OPEN                  = 10,

      /* CNS specific return codes (starting at 100) */
      SWI_RCODE_CNS_FAILED                    = 100,
      SWI_RCODE_CNS_OPERATION_ID_INVALID      = 101,
      SWI_RCODE_CNS_OBJECT_ID_INVALID         = 102,
      SWI_RCODE_CNS_UNEXPECTED_NOTIFICATION   = 103,
      SWI_RCODE_CNS_ILLEGAL_NOTIFICATION      = 104,
      SWI_RCODE_CNS_CALLBACK_FAILURE          = 105,

      /* Frame Queue specific return codes (starting at 150) */
      SWI_RCODE_FRAME_QUEUE_FULL              = 150,
      SWI_RCODE_FRAME_QUEUE_EMPTY             = 151,
      SWI_RCODE_PUT_TIMEOUT                   = 152,
      SWI_RCODE_GET_TIMEOUT                   = 153,
      SWI_RCODE_BAD_FRAME                     = 154,
      SWI_RCODE_CANCEL                        = 155,

      /* CWE specific return codes (starting at 200) */
      SWI_RCODE_CWE_FAILED                    = 200,
      SWI_RCODE_CWE_MSG_ID_INVALID            = 201,
      SWI_RCODE_CWE_UNEXPECTED_NOTIFICATION   = 202,
      SWI_RCODE_CWE_ILLEGAL_NOTIFICATION      = 203,
      SWI_RCODE_CWE_CALLBACK_FAILURE          = 204,

      /* OID specific return codes (starting at 205) */
      /// <summary>
      /// The OID block starts at 205, directly after the CWE block's last value, 204, so CWE has no
      /// spare values.
      /// </summary>
      SWI_RCODE_OID_BUFFER_ID_INVALID         = 205,
      SWI_RCODE_OID_FAILED                    = 206,
      SWI_RCODE_OID_UNEXPECTED_NOTIFICATION   = 207,
      SWI_RCODE_OID_ILLEGAL_NOTIFICATION      = 208,
      SWI_RCODE_OID_CALLBACK_FAILURE          = 209,

      /* Link specific return codes (starting 350) */
      SWI_RCODE_LINK_FAILED                   = 350,
      SWI_RCODE_LINK_MSG_ID_INVALID           = 351,
      SWI_RCODE_LINK_NO_PENDING_DATA          = 352,
      SWI_RCODE_PORT_OPEN_FAIL                = 353,
      SWI_RCODE_PORT_INITIALIZE_FAIL          = 354,

      /* Data specific return codes (starting at 400) */
      SWI_RCODE_DATA_INIT_FAILED              = 400,
      SWI_RCODE_DATA_SEND_FAILED              = 401,

      /* Profile specific return codes (starting at 500) */
      SWI_RCODE_PROFILE_FAILED                = 500,
      SWI_RCODE_PROFILE_MSG_ID_INVALID        = 501,
      SWI_RCODE_PROFILE_OP_CODE_INVALID       = 502,

      /* Aircard API specific return codes (starting at 600) */
      SWI_RCODE_REQUEST_REJECTED              = 600,

      /* Cait return codes (starting at 700) */
      SWI_RCODE_CAIT_INIT_FAILED              = 700,
   }

   
}
