namespace CyreZo
{
    public class Network
    {
        public NetworkStateType State { get; set; }
        public NetworkType TypeOfNetwork { get; set; }
        public string VolumeUnit { get; set; }
    }

    public class Gen25Network : Network
    {
        public string Name { get; set; }
        public string MNC { get; set; }
        public string MCC { get; set; }
        public SignalStrengthType SignalStrength { get; set; }
    }

    public class Gen3Network : Gen25Network
    {
    }

    /// <summary>
    /// One flag for each CDMAStateType, all false at first.
    /// </summary>
    public class CDMAStateTypes
    {
        private readonly bool[] states = new bool[3];

        public bool getStatus(CDMAStateType state)
        {
            return states[(int)state];
        }

        public void setStatus(CDMAStateType state, bool value)
        {
            states[(int)state] = value;
        }
    }

    /// <summary>
    /// IPAddress is a field, since the plug-in passes it by ref to be filled in.
    /// </summary>
    public class CurrentConnectionInfo
    {
        public string IPAddress;
    }

    public class Profile
    {
        public string Name { get; set; }
    }

    public class Gen3NetworkProfile : Profile
    {
        /// <summary>
        /// The number to dial.
        /// </summary>
        public string DialupInformation { get; set; }
        public System.Net.NetworkCredential UserCredentials { get; set; }
    }
}
