/*
 * Describes the hardware the host hands to a plug-in; a modem card adds its IMEI.
 */
namespace CyreZo
{
    public class HardwareDevice
    {
        public string Name { get; set; }
        public string DescriptiveName { get; set; }
        public string Driver { get; set; }
        public string Manufacturer { get; set; }
        public string Firmware { get; set; }
    }

    public class PCCardModem : HardwareDevice
    {
        public string IMEINo { get; set; }
    }
}
