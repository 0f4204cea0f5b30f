/*
 * Lists SMS priority levels as consecutive int values from 0 to 3.
 */
namespace CyreZo
{
    public enum SWI_TYPE_SMS_Priority : int
    {
        SWI_SMS_PRIORITY_NORMAL         = 0x00,
        SWI_SMS_PRIORITY_INTERACTIVE    = 0x01,
        SWI_SMS_PRIORITY_URGENT         = 0x02,
        SWI_SMS_PRIORITY_EMERGENCY      = 0x03
    }
}
