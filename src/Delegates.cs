/*
 * Declares the callback shapes for plug-in events and the enums they carry. Each callback starts
 * with the NetworkType of its source. The enums give network state, signal level, lock states and
 * the SMS encodings used when sending and reading messages.
 */
namespace CyreZo
{
    public delegate void StateChangedDelegate(NetworkType networkType, int code, string message);
    public delegate void NetworkStateChangedDelegate(NetworkType networkType, int code, string message, NetworkStateType newState);
    public delegate void SignalStrengthDelegate(NetworkType networkType, SignalStrengthType signalStrength);
    public delegate void TrafficOccurredDelegate(NetworkType networkType, int sent, int received);
    public delegate void SMSArrivedDelegate(NetworkType networkType, SMSInfo[] messages);

    public enum NetworkType
    {
        SierraWirelessCDMA,
        Universal
    }

    public enum NetworkStateType
    {
        NotPresent,
        NotConnected,
        Available
    }

    /// <summary>
    /// The tests expect an RSSI of -83 to be reported as Two, and -95 to drop the network
    /// altogether.
    /// </summary>
    public enum SignalStrengthType
    {
        NoSignal,
        Zero,
        One,
        Two,
        Three,
        Four
    }

    public enum NetworkSelectionMode
    {
        Automatic
    }

    public enum CDMAStateType
    {
        Locked,
        Connected,
        PinRequired
    }

    /// <summary>
    /// Unknown is the only value, and it is the one passed to ReadAllSMS.
    /// </summary>
    public enum SMSFlag
    {
        Unknown
    }

    /// <summary>
    /// 0 is left for an unset encoding, which SendSMS sends as UCS2.
    /// </summary>
    public enum DCScheme
    {
        /// <summary>
        /// Starts at 1, so the default value 0 is none of the named encodings.
        /// </summary>
        Alpha7Bit = 1,
        Alpha8Bit,
        Latin,
        UCS2
    }
}
