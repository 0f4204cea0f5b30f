/*
 * Contracts a plug-in implements beside DevicePlugin: dial-up connection, network state, card
 * security, and SMS. The example host and tests call them through Sierra580Plugin. Results come
 * back as bools or counts, and changes arrive later through the events declared here.
 */
namespace CyreZo
{
    public interface IConnection
    {
        CurrentConnectionInfo ConnectInfo { get; }
        event StateChangedDelegate ConnectionStateChanged;
        bool Disconnect();
        bool AbortConnection();
        bool Connect(Profile profile);
        event TrafficOccurredDelegate TrafficOccurred;
    }

    public interface INetworkState
    {
        NetworkStateType ActiveState { get; set; }
        event NetworkStateChangedDelegate NetworkStateChanged;
    }

    public interface IWirelessNetworkState
    {
    }

    public interface ICDMASIM
    {
        bool ChangeLock(string oldLockPassword, string newLockPassword);
        event StateChangedDelegate CDMASIMSecurityEventOccurred;
        bool EnableLock(bool enabled, string lockPassword);
        /// <summary>
        /// The tests show status 1 locking and status 0 unlocking. Either one returns false when
        /// the password is wrong.
        /// </summary>
        bool LockUnlock(string lockPasword, int status);
        event SignalStrengthDelegate SignalStrengthChanged;
        /// <summary>
        /// The tests expect "Modem locked", "Modem un Locked " with a trailing space, or "" once
        /// the device is closed.
        /// </summary>
        string LockStatus();
        HardwareInfo getHardwareInfo();
    }

    public interface ISMS
    {
        bool DeleteSMS(int index);
        SMSSettings Settings { get; set; }
        bool DeleteAllSMS(int index, SMSFlag flagValue);
        bool ConfigureSMS();
        SMSInfo ReadSMS(int index);
        int SendSMS(SMSInfo newMessage);
        int SendSMS(string newSMS);
        SMSInfo[] ReadAllSMS(SMSFlag flagValue);
        bool SupportsPDU { get; }
        event SMSArrivedDelegate SMSArrived;
    }
}
