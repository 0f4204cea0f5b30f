/*
 * Drives a modem through the Sierra580Methods calls and reports its state to listeners through
 * events. OpenDevice opens the modem and reads its lock status. If the modem is unlocked, it
 * starts a background worker that polls network info, turns the RSSI into a signal level and
 * collects SMS while a dial-up link is up. Connect and Disconnect dial through a RASConnection and
 * report the result through onConnectionStateChanged. CloseDevice stops the worker, closes the
 * modem and leaves a fresh thread and shutdown event for the next open. Public operations set
 * isCriticalActRunning under a lock on this object, and the worker skips its device calls while
 * that flag is set.
 */
using System;
using System.Text;
using System.Threading;
using BugsHandlerNameSpace;

namespace CyreZo
{
  public partial class Sierra580Plugin : DevicePlugin, ICDMASIM, IWirelessNetworkState, INetworkState, ISMS, IConnection {

    #region Private Members

    private BugsHandler bugHandler;
    private Thread thrdSierra580;
    /// <summary>
    /// Keeps the worker's inner loop running. It is set only under the lock on this object, by
    /// startThread and stopThread.
    /// </summary>
    private bool continueThread;
    /// <summary>
    /// The worker's outer loop waits on this event for 5 seconds at a time. CloseDevice signals it
    /// so the worker can leave, then replaces it with a new unsignaled event.
    /// </summary>
    private ManualResetEvent shutdownDevice;
    /// <summary>
    /// Created as a Gen3Network by OpenDevice and null until then. The worker casts it to
    /// Gen25Network to set its fields. Every event raiser reads its TypeOfNetwork, so an event
    /// raised before OpenDevice ends in the raiser's catch.
    /// </summary>
    private Network curNetwork;
    private NetworkSelectionMode curNetSelMode;
    private Network[] foundNetworks;

    private string strManufacturer;
    private string strDriverVersion;
    private string strRevId;
    private string strSerialNo;

    private bool connected;
    private CurrentConnectionInfo curConInfo;
    private bool openCalled;
    /// <summary>
    /// The latest network info fetched by the worker. getRssi reads this field instead of querying
    /// the device, so it reflects only the last poll.
    /// </summary>
    private NetworkInfo newNetInfo;
    private NetworkInfo netInfo;
    /// <summary>
    /// Return code shared by every native call in the class. getNetworkInfo resets it to
    /// SWI_RCODE_CLOSED on exit, so the value it holds after a call is not that call's outcome.
    /// </summary>
    private SWI_RCODE rCode;
    private RASConnection rasCon;
    private bool isModemLock;
    private HardwareInfo HwdInfo;
    /// <summary>
    /// Lock, connection and PIN flags shared by OpenDevice, the worker and
    /// onConnectionStateChanged. The worker reads Connected before it reads SMS.
    /// </summary>
    private CDMAStateTypes cdmaStates;

    #endregion

    #region Methods

    /// <summary>
    /// Worker body. The outer loop wakes every 5 seconds until shutdownDevice is set. Each time it
    /// resets the local state and re-enters the inner loop, which runs while continueThread stays
    /// true. Each inner pass polls, then sleeps about 3.5 seconds in total, so network state is
    /// read on passes 1, 2, 5, 10, 15 and SMS on passes 4, 8, 12.
    /// </summary>
    private void runSierra580Processes() {
      try {
        while (!shutdownDevice.WaitOne(5000, false)) {
          SignalStrengthType enRssiValue;
          SignalStrengthType enCurrentRSSI;
          // Pass counter for the current inner-loop run. It starts again at zero after each wake
          // of the outer loop, so the first two passes always poll.
          int attempt = 0;
          enRssiValue = enCurrentRSSI = SignalStrengthType.NoSignal;
          string strEquipSvcProvider = "";
          SMSInfo[] all_smsMessages;
          NetworkStateType enCurrentCDMAState;
          NetworkStateType enNewCDMAState;
          enCurrentCDMAState = enNewCDMAState = NetworkStateType.NotPresent;
          while (continueThread) {
            attempt++;
            if (!continueThread) {
              break;
            }
            // Polls only once OpenDevice has marked the device ready and the modem opened. A ready
            // but disabled device drops to the branch further down.
            if (isReady && enabled) {
              try {
                // Get the Network state.
                if (attempt < 3 || attempt % 5 == 0) {
                  // Skipped while Connect, Disconnect, SendSMS or another critical operation holds
                  // the flag, so the worker doesn't call the modem at the same time.
                  if (!isCriticalActRunning) {
                    bugHandler.Log(LogInfoLevel.Debug, "Get the Network Status.", "CyreZo");
                    newNetInfo = getNetworkInfo();
                    // The boundary is strict. An rssi of -89 counts as Available, while -90 counts
                    // as NotConnected even though getRssi maps -90 to level One.
                    if (newNetInfo.rssi > -90) {
                      // Check for the Network RSSI. If > -90, Network is available.
                      enNewCDMAState = NetworkStateType.Available;
                    }
                    else {
                      enNewCDMAState = NetworkStateType.NotConnected;
                    }
                    bugHandler.Log(LogInfoLevel.Information, "newCDMAState" + enNewCDMAState.ToString(), "CyreZo");
                    if (enNewCDMAState == NetworkStateType.Available) {
                      // An event is raised only on the move into Available. Later Available polls
                      // keep the state and only refresh the signal further down.
                      if (enCurrentCDMAState == NetworkStateType.NotPresent ||
                          enCurrentCDMAState == NetworkStateType.NotConnected) {
                        strEquipSvcProvider = newNetInfo.Network_Name;
                        bugHandler.Log(LogInfoLevel.Information, "Network Operator : " + strEquipSvcProvider, "CyreZo");
                        enCurrentCDMAState = enNewCDMAState;
                        ((Gen25Network)curNetwork).Name = strEquipSvcProvider;
                        ((Gen25Network)curNetwork).MNC = "";
                        ((Gen25Network)curNetwork).MCC = "";
                        ((Gen25Network)curNetwork).SignalStrength = enRssiValue = SignalStrengthType.NoSignal;
                        enCurrentRSSI = enRssiValue;
                        curNetwork.State = NetworkStateType.Available;
                        curNetwork.TypeOfNetwork = NetworkType.Universal;
                        Thread.Sleep(250);
                        onNetworkStateChanged(10602, "Network Available.", curNetwork.State);
                      }
                    }
                    else if (enNewCDMAState == NetworkStateType.NotConnected &&
                             enCurrentCDMAState == NetworkStateType.Available) {
                      enCurrentCDMAState = enNewCDMAState;
                      ((Gen25Network)curNetwork).Name = "";
                      ((Gen25Network)curNetwork).MNC = "";
                      ((Gen25Network)curNetwork).MCC = "";
                      ((Gen25Network)curNetwork).SignalStrength = enRssiValue = SignalStrengthType.NoSignal;
                      enCurrentRSSI = enRssiValue;
                      curNetwork.State = NetworkStateType.NotConnected;
                      onNetworkStateChanged(10603, "Network unavailable.", curNetwork.State);
                    }
                  }
                }


                bugHandler.Log(LogInfoLevel.Information, "Check for Signal when Network state is :" + enCurrentCDMAState.ToString(), "CyreZo");
                // Get the Signal when state is Network is available.
                if (enCurrentCDMAState == NetworkStateType.Available) {
                  if (!continueThread) {
                    break;
                  }
                  Thread.Sleep(500);



                  if (attempt < 3 || attempt % 5 == 0) {
                    if (!isCriticalActRunning) {
                      bugHandler.Log(LogInfoLevel.Information, "Inside Check Signal", "CyreZo");
                      // getRssi reuses the newNetInfo fetched above in this pass, so the two
                      // always agree on the reading.
                      enRssiValue = getRssi();
                      bugHandler.Log(LogInfoLevel.Information, "Signal Strength Type : " + enRssiValue.ToString(), "CyreZo");
                      bugHandler.Log("Signal Strength type :" + enRssiValue.ToString());
                      // Listeners hear only real level changes. For example, readings of -84 and
                      // then -82 both map to Two and raise nothing.
                      if (enCurrentRSSI != enRssiValue) {
                        enCurrentRSSI = enRssiValue;
                        ((Gen25Network)curNetwork).SignalStrength = enCurrentRSSI;
                        onSignalStrengthChanged(enCurrentRSSI);
                      }
                    }
                  }
                }

                if (!continueThread) {
                  break;
                }
                Thread.Sleep(500);

                // Get SMS messages : Post msgs only while SWI is connected.
                if (attempt % 4 == 0 && enCurrentCDMAState == NetworkStateType.Available) {
                  if (!isCriticalActRunning) {
                    all_smsMessages = null;
                    if (!isCriticalActRunning && cdmaStates.getStatus(CDMAStateType.Connected)) {
                      if (continueThread) {
                        all_smsMessages = ReadAllSMS(SMSFlag.Unknown);
                        if ((all_smsMessages != null) && (all_smsMessages.Length > 0)) {
                          // Handlers run through BeginInvoke, so the worker does not wait for them
                          // to process the messages.
                          onSMSArrived(all_smsMessages);
                        }
                      }
                    }
                  }
                }
                if (!continueThread) {
                  break;
                }
                Thread.Sleep(500);
              }
              catch (Exception ex) {
                // An exception in one pass is logged and the loop goes on with the next pass after
                // the 2-second sleep.
                bugHandler.Log(ex, "CyreZo");
              }
            }
            else if (isReady && !enabled) {
              if (enCurrentCDMAState == NetworkStateType.Available) {
                enCurrentCDMAState = NetworkStateType.NotConnected;
              }
              strEquipSvcProvider = "";
            }
            Thread.Sleep(2000);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    /// <summary>
    /// Clears the inner-loop flag under the lock on this object. The worker notices it only at its
    /// next check, which can be up to one sleep later.
    /// </summary>
    private void stopThread() {
      try {
        Monitor.Enter(this);
        continueThread = false;
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      finally {
        Monitor.Exit(this);
      }
    }

    private void startThread() {
      try {
        Monitor.Enter(this);
        continueThread = true;
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      finally {
        Monitor.Exit(this);
      }
    }


    /// <summary>
    /// Calls each handler in turn on the caller's thread, always with
    /// NetworkType.SierraWirelessCDMA. An exception from one handler is logged and the remaining
    /// handlers are not called.
    /// </summary>
    private void onDeviceInitialized(int code, string message) {
      try {
        if (DeviceInitialized != null) {
          Delegate[] arrEventHandlers = DeviceInitialized.GetInvocationList();
          foreach (StateChangedDelegate newStateChanged in arrEventHandlers) {
            newStateChanged(NetworkType.SierraWirelessCDMA, code, message);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    /// <summary>
    /// Starts each handler through BeginInvoke with curNetwork's type, so the caller does not wait
    /// for listeners.
    /// </summary>
    private void onNetworkStateChanged(int code, string message, NetworkStateType newState) {
      try {
        if (NetworkStateChanged != null) {
          Delegate[] arrEventHandlers = NetworkStateChanged.GetInvocationList();
          foreach (NetworkStateChangedDelegate newNetStateChanged in arrEventHandlers) {
            newNetStateChanged.BeginInvoke(curNetwork.TypeOfNetwork, code, message, newState, null, null);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    /// <summary>
    /// Reports the new level to every handler asynchronously. The worker calls it only when the
    /// level differs from the last one reported.
    /// </summary>
    private void onSignalStrengthChanged(SignalStrengthType enNewRssi) {
      try {
        if (SignalStrengthChanged != null) {
          Delegate[] arrEventHandlers = SignalStrengthChanged.GetInvocationList();
          foreach (SignalStrengthDelegate newSStrengthChanged in arrEventHandlers) {
            newSStrengthChanged.BeginInvoke(curNetwork.TypeOfNetwork, enNewRssi, null, null);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    /// <summary>
    /// Calls the CDMASIMSecurityEventOccurred handlers synchronously, the same way
    /// onCDMASIMSecurityEventOccurred does.
    /// </summary>
    private void onSIMSecurityEventOccurred(int code, string message) {
      try {
        if (CDMASIMSecurityEventOccurred != null) {
          Delegate[] arrEventHandlers = CDMASIMSecurityEventOccurred.GetInvocationList();
          foreach (StateChangedDelegate newSimChanged in arrEventHandlers) {
            newSimChanged(curNetwork.TypeOfNetwork, code, message);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    /// <summary>
    /// Replaces the caller's struct with an empty one before the native call. On a failed code, the
    /// caller gets whatever the call left in it, and the failure is only logged.
    /// </summary>
    private void getNetworkStatus(ref NetworkInfo netStatus) {
      netStatus = new NetworkInfo();
      try {
        SWI_RCODE result = Sierra580Methods.GetNetworkInfo(ref netStatus);
        if (result != SWI_RCODE.SWI_RCODE_OK) {
          bugHandler.Log(LogInfoLevel.Information, "Cannot retrieve network status. Code : " + result.ToString(), "CyreZo");
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    /// <summary>
    /// Joins the decimal text of the first length bytes. For example, {1, 23, 4} with length 3
    /// gives "1234". A length beyond the array is logged, and the digits built so far are returned.
    /// </summary>
    private string byteArrayToString(byte[] arrOfBytes, uint length) {
      StringBuilder numberString = new StringBuilder();
      try {
        for (uint number = 0; number < length; number++) {
          numberString.Append(arrOfBytes[number].ToString());
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      return numberString.ToString();
    }

    /// <summary>
    /// Parses each character as one digit, so "123" gives {1, 2, 3}. A character that is not a
    /// digit is logged, and the bytes from there on stay 0.
    /// </summary>
    private byte[] stringToByteArray(string newValue) {
      byte[] returnResult = new byte[newValue.Length];
      try {
        for (int chr = 0; chr < returnResult.Length; chr++) {
          returnResult[chr] = byte.Parse(newValue.Substring(chr, 1));
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      return returnResult;
    }

    /// <summary>
    /// Writes the parsed digits into the caller's array. If the string is longer than the array,
    /// the write fails at the first excess index and is logged.
    /// </summary>
    private void stringToByteArray(byte[] arrDest, string newValue) {
      try {
        for (int chr = 0; chr < newValue.Length; chr++) {
          arrDest[chr] = byte.Parse(newValue.Substring(chr, 1));
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    /// <summary>
    /// Queries the device under the lock on this object and returns the result even when the call
    /// fails. In that case the caller gets the empty struct or whatever the call filled.
    /// </summary>
    private NetworkInfo getNetworkInfo() {
      NetworkInfo returnResult = new NetworkInfo();
      try {
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          rCode = Sierra580Methods.GetNetworkInfo(ref returnResult);
          if (rCode == SWI_RCODE.SWI_RCODE_OK) {
            bugHandler.Log(LogInfoLevel.Information, "Network Found", "CyreZo");
          }
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress

      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      finally {
        rCode = SWI_RCODE.SWI_RCODE_CLOSED;
      }
      return returnResult;
    }

    /// <summary>
    /// Maps newNetInfo.rssi to a level. -137 gives NoSignal, -136 to -91 gives Zero, -90 to -86
    /// gives One, -85 to -81 gives Two, -80 to -76 gives Three and above -76 gives Four. For
    /// example, -88 gives One and -70 gives Four. Values below -137 match no branch and stay
    /// NoSignal.
    /// </summary>
    private SignalStrengthType getRssi() {
      SignalStrengthType enRssiType = SignalStrengthType.NoSignal;
      try {
        #region Assign enRssiType
        if (newNetInfo.rssi == -137) {
          enRssiType = SignalStrengthType.NoSignal;
        }
        else if (newNetInfo.rssi >= -136 && newNetInfo.rssi <= -91) {
          enRssiType = SignalStrengthType.Zero;
        }
        else if (newNetInfo.rssi >= -90 && newNetInfo.rssi <= -86) {
          enRssiType = SignalStrengthType.One;
        }
        else if (newNetInfo.rssi >= -85 && newNetInfo.rssi <= -81) {
          enRssiType = SignalStrengthType.Two;
        }
        else if (newNetInfo.rssi >= -80 && newNetInfo.rssi <= -76) {
          enRssiType = SignalStrengthType.Three;
        }
        else if (newNetInfo.rssi > -76) {
          enRssiType = SignalStrengthType.Four;
        }
        #endregion Assign enRssiType
      }
      catch (Exception) {
      }
      return enRssiType;
    }

    /// <summary>
    /// Raised by OpenDevice with code 50204 when the modem reports locked. Handlers run
    /// synchronously on the opening thread.
    /// </summary>
    private void onCDMASIMSecurityEventOccurred(int code, string message) {
      try {
        if (CDMASIMSecurityEventOccurred != null) {
          Delegate[] arrEventHandlers = CDMASIMSecurityEventOccurred.GetInvocationList();
          foreach (StateChangedDelegate newSimChanged in arrEventHandlers) {
            newSimChanged(curNetwork.TypeOfNetwork, code, message);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    /// <summary>
    /// Code 10202 marks the link connected and reads the IP address from the dial-up connection.
    /// Any other code clears Connected and the IP address. The second switch keeps the profile for
    /// 10202 and 10207 and forgets it for all other codes. Handlers are then called synchronously.
    /// </summary>
    private void onConnectionStateChanged(int code, string message) {
      try {
        switch (code) {
          case 10202:
            connected = true;
            cdmaStates.setStatus(CDMAStateType.Connected, true);
            if (rasCon != null) rasCon.GetConnectionInfo(ref curConInfo.IPAddress);
            break;
          default:
            connected = false;
            cdmaStates.setStatus(CDMAStateType.Connected, false);
            curConInfo.IPAddress = "";
            break;
        }
        switch (code) {
          case 10202:
            break;
          case 10207:
            break;
          default:
            profileName = "";
            zmProfile = null;
            break;
        }

        if (ConnectionStateChanged != null) {
          Delegate[] arrEventHandlers = ConnectionStateChanged.GetInvocationList();
          foreach (StateChangedDelegate newConChanged in arrEventHandlers) {
            newConChanged(curNetwork.TypeOfNetwork, code, message);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    private void onRASTrafficOccurred(NetworkType networkType, int sentbytes, int recdbytes) {
      try {
        if (curConInfo.IPAddress.Length == 0 || curConInfo.IPAddress == "0.0.0.0") rasCon.GetConnectionInfo(ref curConInfo.IPAddress);
        if (TrafficOccurred != null) {
          Delegate[] arrEventHandlers = TrafficOccurred.GetInvocationList();
          foreach (TrafficOccurredDelegate newTrafficOccurred in arrEventHandlers) {
            newTrafficOccurred.BeginInvoke(curNetwork.TypeOfNetwork, sentbytes, recdbytes, null, null);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    private void onSMSArrived(SMSInfo[] messages) {
      try {
        if (SMSArrived != null) {
          Delegate[] arrEventHandlers = SMSArrived.GetInvocationList();
          foreach (SMSArrivedDelegate newSMSArrived in arrEventHandlers) {
            newSMSArrived.BeginInvoke(curNetwork.TypeOfNetwork, messages, null, null);
          }
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
    }

    private void initializeForNetwork() {
      try {
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      finally {
      }
    }

    #endregion Methods

    #region Events

    /// <summary>
    /// Raised with codes 10006 and 10007 while OpenDevice configures the device, and 10004 once it
    /// is ready.
    /// </summary>
    override public event StateChangedDelegate DeviceInitialized;

    #endregion Events

    #region Constructor

    /// <summary>
    /// Builds the worker thread but does not start it, creates the dial-up connection and
    /// subscribes to its traffic. The shutdown event starts unsignaled.
    /// </summary>
    public Sierra580Plugin() {
      device = null;
      pluginId = "Sierra580Plugin";
      cdmaStates = new CDMAStateTypes();
      HwdInfo = new HardwareInfo();
      thrdSierra580 = new Thread(runSierra580Processes);
      thrdSierra580.IsBackground = true;
      continueThread = false;
      connected = false;
      bugHandler = BugsHandler.Instance;
      curNetSelMode = NetworkSelectionMode.Automatic;
      rasCon = new RASConnection("CDMA-Sierra 580 Connection");
      rasCon.TrafficOccurred += new TrafficOccurredDelegate(onRASTrafficOccurred);
      shutdownDevice = new ManualResetEvent(false);
      curConInfo = new CurrentConnectionInfo();
      curConInfo.IPAddress = "";
      openCalled = false;
      isModemLock = false;
    }

    #endregion Constructor

    #region IPlugin Members


    /// <summary>
    /// A repeat call once the device is ready returns true at once, with the lock flags left
    /// untouched. After an open that failed or found the modem locked, a call opens it again.
    /// </summary>
    override public bool OpenDevice() {
      bool returnResult = false;
      bool isInitialized = false;
      uint nStatus = 4;

      try {
        // Repeat-call shortcut. The return skips the lock and leaves isCriticalActRunning
        // untouched, though the finally block below still runs and raises 10004 again.
        if (openCalled && isReady) {
          bugHandler.Log(LogInfoLevel.Information, "Device Already Opened", "CyreZo");
          returnResult = isReady = true;
          isInitialized = true;
          return true;
        }
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          // Blocks the worker's polling while the modem is opened and its status read.
          isCriticalActRunning = true;
          openCalled = true;
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress
        // A device already ready but with openCalled false skips the open and only reports
        // success.
        if (!isReady) {

          curNetwork = new Gen3Network();
          curNetwork.VolumeUnit = "Bytes";
          curNetwork.TypeOfNetwork = NetworkType.Universal;
          curNetwork.State = NetworkStateType.NotConnected;

          bugHandler.Log(LogInfoLevel.Information, "Opening Modem", "CyreZo");
          // Whether the modem opened is stored in enabled, which the worker also checks before
          // polling.
          rCode = Sierra580Methods.OpenModem();
          if (rCode == SWI_RCODE.SWI_RCODE_OK) {
            enabled = true;
          }
          else {
            enabled = false;
          }
          if (enabled) {

            // nStatus starts at 4 and so matches neither lock branch. If the status call fails or
            // returns another value, the lock flags keep their earlier values.
            rCode = Sierra580Methods.GetModemStatus(ref nStatus);
            bugHandler.Log(LogInfoLevel.Information, "rCode : " + rCode.ToString(), "CyreZo");
            if (rCode == SWI_RCODE.SWI_RCODE_OK) {
              bugHandler.Log(LogInfoLevel.Information, "lockStats : " + nStatus.ToString(), "CyreZo");
              // Status 0 marks the modem as unlocked; status 1 marks it locked and raises a security
              // event asking for credentials.
              if (nStatus == 0) {
                bugHandler.Log(LogInfoLevel.Information, "Setting Modem as Un - Locked.", "CyreZo");
                cdmaStates.setStatus(CDMAStateType.Locked, false);
                cdmaStates.setStatus(CDMAStateType.Connected, false);
                cdmaStates.setStatus(CDMAStateType.PinRequired, true);
                bugHandler.Log(LogInfoLevel.Information, "Modem is Un - Locked.", "CyreZo");
                isModemLock = false;
              }
              else if (nStatus == 1) {
                bugHandler.Log(LogInfoLevel.Information, "Setting Modem as Locked.", "CyreZo");
                cdmaStates.setStatus(CDMAStateType.Locked, true);
                cdmaStates.setStatus(CDMAStateType.Connected, false);
                cdmaStates.setStatus(CDMAStateType.PinRequired, true);
                bugHandler.Log(LogInfoLevel.Information, "Modem is Locked.", "CyreZo");
                isModemLock = true;
                onCDMASIMSecurityEventOccurred(50204, "SIM locked, credentials required.");
              }
            }

            // Sent on every successful modem open, whether the modem is locked or not.
            onDeviceInitialized(10006, "Configuring device...");
            bugHandler.Log(LogInfoLevel.Information, "If pin processing is done, then do some network initialization.", "CyreZo");
            if (cdmaStates.getStatus(CDMAStateType.PinRequired) &&
                cdmaStates.getStatus(CDMAStateType.Connected)) {
              onDeviceInitialized(10007, "Searching for network...");
            }

            bugHandler.Log(LogInfoLevel.Information, "Not Gettig hardware Info.", "CyreZo");
            bugHandler.Log(LogInfoLevel.Information, "Beginning thread...", "CyreZo");

            // The worker thread starts only while the modem is unlocked. A Thread object can be
            // started only once, so CloseDevice leaves a new one for the next open.
            if (!cdmaStates.getStatus(CDMAStateType.Locked)) {
              startThread();
              thrdSierra580.Start();
              isInitialized = true;
            }
            // Reports success even for a locked modem, where the worker was not started and
            // isInitialized stayed false.
            returnResult = true;
          }
          else {
            enabled = false;
            isInitialized = false;
            returnResult = false;
          }
        }
        else {
          // The device was already ready, so success is reported without touching the modem.
          isInitialized = returnResult = true;
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      finally {
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          isCriticalActRunning = false;
          // isReady only moves from false to true here; CloseDevice clears it. A locked modem opens
          // with true returned but isReady left false.
          if (!isReady) isReady = isInitialized;
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress
        // Raised on the first successful open and again on every repeat call through the shortcut
        // above.
        if (isReady) {
          bugHandler.Log(LogInfoLevel.Debug, "Device Opened", "CyreZo");
          onDeviceInitialized(10004, "Device successfully opened.");
        }

      }
      return returnResult;

    }

    /// <summary>
    /// Marks a critical operation so the worker stops polling, then ends the worker, tears down the
    /// dial-up connection, closes the modem and resets state for a later open. Returns true only
    /// when CloseModem succeeds.
    /// </summary>
    override public bool CloseDevice() {
      bool returnResult = false;
      try {
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          isCriticalActRunning = true;
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress

        #region Terminate thread

        try {
          // Ends the worker's inner loop. Setting the event below then releases the outer loop's
          // 5-second wait.
          stopThread();
          if (connected) rasCon.Dispose();
          // Join and Abort are used only on a thread that has been started. After an open of a
          // locked modem, the thread is still unstarted and this step is skipped.
          if ((thrdSierra580.ThreadState & ThreadState.Unstarted) != ThreadState.Unstarted) {
            shutdownDevice.Set();
            // Waits up to 5 seconds for the worker. Beyond that, the thread is aborted and given
            // another 5 seconds.
            if (!thrdSierra580.Join(5000)) {
              bugHandler.Log(LogInfoLevel.Information, "Aborting Thread...", "CyreZo");
              thrdSierra580.Abort();
              thrdSierra580.Join(5000);
            }
            else {
              bugHandler.Log(LogInfoLevel.Information, "Thread terminated normally...", "CyreZo");
            }
          }

        }
        catch (Exception ex) { bugHandler.Log(ex, "CyreZo"); }
        #endregion Terminate thread

        if (shutdownDevice != null) shutdownDevice.Close();
        // Unhooks the traffic handler before disposing the dial-up connection, so no traffic
        // callbacks arrive during close.
        rasCon.TrafficOccurred -= new TrafficOccurredDelegate(onRASTrafficOccurred);
        rasCon.Dispose();

        // Closing the modem happens even if the thread shutdown above threw, because that block
        // catches its own exceptions.
        rCode = Sierra580Methods.CloseModem();
        if (rCode == SWI_RCODE.SWI_RCODE_OK) {
          returnResult = true;
        }
        else {
          returnResult = false;
          bugHandler.Log(LogInfoLevel.Information, "Device not closed properly. Code : " + rCode.ToString(), "CyreZo");
        }

      }
      catch (Exception ex) { bugHandler.Log(ex, "CyreZo"); }
      finally {
        if (connected) bugHandler.Log(LogInfoLevel.Information, "Succesfully Disconnected.", "CyreZo");
        // Raised in the finally block, so listeners see "Device Removed" even when the close
        // failed.
        onNetworkStateChanged(10603, "Device Removed", NetworkStateType.NotConnected);

        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          isCriticalActRunning = false;
          openCalled = false;
          // A later OpenDevice opens the modem again, on a new worker thread and shutdown event.
          isReady = false;
          shutdownDevice = new ManualResetEvent(false);
          thrdSierra580 = new Thread(runSierra580Processes);
          thrdSierra580.IsBackground = true;
          rasCon.TrafficOccurred += new TrafficOccurredDelegate(onRASTrafficOccurred);
          // Forces a garbage collection while still holding the lock on this object.
          GC.Collect();
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress
      }
      return returnResult;
    }

    /// <summary>
    /// Has no work to do and always returns true. ResumeProcess always returns false.
    /// </summary>
    override public bool PauseProcess() {
      bool returnResult = false;
      try {
        returnResult = true;
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      return returnResult;
    }

    override public bool ResumeProcess() {
      return false;
    }

    /// <summary>
    /// Copies hardware details from the modem into the device object. Manufacturer, driver,
    /// firmware and serial number are cached in fields and filled only while empty, so later
    /// refreshes keep the first values read. The device name and description are refreshed on every
    /// call.
    /// </summary>
    override public void RefreshDeviceData() {
      bool objectLocked = false;
      try {
        #region Refresh general properties of the device

        // Skipped while another critical operation runs or before the device is ready. The finally
        // block then leaves the flag to that operation.
        if (!isCriticalActRunning && isReady) {
          Monitor.Enter(this);
          try {
            #region while objectLocked in progress

            isCriticalActRunning = true;
            // Records that this call set the flag, so the finally block clears only a flag it
            // owns.
            objectLocked = true;
          }
          finally {
            Monitor.Exit(this);
          }
          #endregion while objectLocked in progress
          if (device != null) {
            rCode = Sierra580Methods.GetHardwareInfo(ref HwdInfo);
            if (rCode == SWI_RCODE.SWI_RCODE_OK) {
              if (strManufacturer == null || strManufacturer == string.Empty) strManufacturer = HwdInfo.hardware_manufacturer;
              if (strDriverVersion == null || strDriverVersion == string.Empty) strDriverVersion = HwdInfo.hardware_driverVersion;
              if (strRevId == null || strRevId == string.Empty) strRevId = HwdInfo.hardware_firmwareVersion;
              // The serial number is taken from the hardware info's IMSI field and stored on the
              // modem as its IMEINo.
              if (strSerialNo == null || strSerialNo == string.Empty) strSerialNo = HwdInfo.hardware_imsiNumber;

              device.Name = HwdInfo.hardware_deviceName.ToString();
              device.DescriptiveName = HwdInfo.hardware_deviceDescName;
              ((PCCardModem)device).IMEINo = strSerialNo;
              device.Driver = strDriverVersion;
              device.Manufacturer = strManufacturer;
              device.Firmware = strRevId;
            }
          }
        }
        #endregion Refresh general properties of the device
      }
      catch (Exception ex) { bugHandler.Log(ex, "CyreZo"); }
      finally {
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          if (objectLocked) isCriticalActRunning = false;
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress
      }
    }

    #endregion

    #region IConnection Members

    public CurrentConnectionInfo ConnectInfo {
      get { return curConInfo; }
    }

    public event StateChangedDelegate ConnectionStateChanged;

    /// <summary>
    /// Hangs up the dial-up link while blocking the worker's polls. Code 10204 falls to the default
    /// branch of both switches in onConnectionStateChanged, so it clears Connected, the IP address
    /// and the profile.
    /// </summary>
    public bool Disconnect() {
      bool returnResult = false;
      try {
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          isCriticalActRunning = true;
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress

        bugHandler.Log(LogInfoLevel.Information, "Calling Sierra 580 Disconnect Method..", "CyreZo");
        rasCon.Disconnect(true);
        returnResult = true;

        profileName = "";
        bugHandler.Log(LogInfoLevel.Information, "Succesfully Disconnected.", "CyreZo");
        onConnectionStateChanged(10204, "Disconnected.");
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
        // The failure is logged and rethrown as a ConnectionException with code 10205. The finally
        // block still clears the critical flag.
        throw new ConnectionException(10205, "Cannot disconnect.", ex);
      }
      finally {
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          isCriticalActRunning = false;
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress
      }
      return returnResult;
    }

    public bool AbortConnection() {
      return Disconnect();
    }

    /// <summary>
    /// Dials synchronously with the profile's dial-up info and credentials, then reports code
    /// 10202. That sets Connected, which lets the worker start reading SMS.
    /// </summary>
    public bool Connect(Profile profile) {
      bool returnResult = false;

      Gen3NetworkProfile profileInfo;
      try {
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          isCriticalActRunning = true;
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress

        if (curNetwork != null) bugHandler.Log(LogInfoLevel.Debug, "Current Network Type :" + curNetwork.TypeOfNetwork.ToString(), "CyreZo");


        bugHandler.Log(LogInfoLevel.Information, "Port flushed succesfully", "CyreZo");

        // A profile that is not a Gen3NetworkProfile fails this cast. Like any dial failure, it
        // reaches the caller as a ConnectionException with code 10203.
        profileInfo = (Gen3NetworkProfile)profile;
        profileName = profileInfo.Name;
        rasCon.ConnectSync("Sierra Wireless AirCard 580 Modem", profileInfo.DialupInformation, profileInfo.UserCredentials);
        returnResult = true;
        onConnectionStateChanged(10202, "Connected.");
      }
      catch (Exception ex) {
        throw new ConnectionException(10203, "Cannot connect.", ex);
      }
      finally {
        Monitor.Enter(this);
        try {
          #region while objectLocked in progress

          isCriticalActRunning = false;
        }
        finally {
          Monitor.Exit(this);
        }
        #endregion while objectLocked in progress
      }
      return returnResult;
    }

    public event TrafficOccurredDelegate TrafficOccurred;

    #endregion IConnection Members

    #region INetworkState Members

    /// <summary>
    /// Returns the state stored by the worker and by OpenDevice, and needs curNetwork to exist.
    /// Setting it always throws.
    /// </summary>
    public NetworkStateType ActiveState {
      get {
        return curNetwork.State;
      }
      set {
        throw new ZMException(10601, "Not implemented.");
      }
    }

    public event NetworkStateChangedDelegate NetworkStateChanged;

    #endregion INetworkState Members

    #region ICDMASIM Members

    /// <summary>
    /// After a successful call, returnstatus 1 means the password was changed and 0 means the old
    /// password was wrong. Any other outcome, including a failed call, returns false.
    /// </summary>
    public bool ChangeLock(string oldLockPassword, string newLockPassword) {
      bool returnVal;
      uint returnstatus = 0;
      returnVal = false;

      try {
        rCode = Sierra580Methods.ChangeLockPassword(oldLockPassword, newLockPassword, ref returnstatus);
        if (rCode == SWI_RCODE.SWI_RCODE_OK) {
          if (returnstatus == 0)
            bugHandler.Log(LogInfoLevel.Information, "Password Incorrect", "CyreZo");
          else if (returnstatus == 1) {
            bugHandler.Log(LogInfoLevel.Information, "Password Changed", "CyreZo");
            returnVal = true;
          }
        }
        else {
          bugHandler.Log(LogInfoLevel.Information, "Command Execution Error " + rCode.ToString(), "CyreZo");
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
        returnVal = false;
      }
      return returnVal;
    }

    public event StateChangedDelegate CDMASIMSecurityEventOccurred;

    /// <summary>
    /// Always returns false without calling the modem.
    /// </summary>
    public bool EnableLock(bool enabled, string lockPassword) {
      return false;
    }

    /// <summary>
    /// A retStatus of 1 means the password was accepted and returns true. The else pairs with the
    /// inner if, so a failed call returns false without logging.
    /// </summary>
    public bool LockUnlock(string lockPasword, int status) {
      bool returnVal;
      uint retStatus = 0;
      returnVal = false;

      try {
        rCode = Sierra580Methods.ToggleModemState(lockPasword, ref retStatus);
        if (rCode == SWI_RCODE.SWI_RCODE_OK)
          if (retStatus == 0)
            bugHandler.Log(LogInfoLevel.Information, "Password Incorrect", "CyreZo");
          else if (retStatus == 1) {
            bugHandler.Log(LogInfoLevel.Information, "Password Correct", "CyreZo");
            returnVal = true;
          }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
        returnVal = false;
      }
      return returnVal;
    }

    public event SignalStrengthDelegate SignalStrengthChanged;

    /// <summary>
    /// status starts at 9, so a failed call, or a status other than 0 or 1, returns an empty
    /// string.
    /// </summary>
    public string LockStatus() {
      string returnVal = "";
      uint status = 9;

      try {
        rCode = Sierra580Methods.GetModemStatus(ref status);
        bugHandler.Log(LogInfoLevel.Information, "rCode : " + rCode + Environment.NewLine + "status : " + status, "CyreZo");
        if (rCode == SWI_RCODE.SWI_RCODE_OK) {
          if (status == 0)
            returnVal = "Modem un Locked ";
          else if (status == 1)
            returnVal = "Modem locked";
        }
      }
      catch (Exception ex) {
        bugHandler.Log(ex, "CyreZo");
      }
      return returnVal;
    }

    /// <summary>
    /// Queries the modem directly, without taking the critical flag. Any exception is swallowed,
    /// and the caller then gets an empty HardwareInfo.
    /// </summary>
    public HardwareInfo getHardwareInfo() {
      var hwInfo = new HardwareInfo();

      try {
        rCode = Sierra580Methods.GetHardwareInfo(ref hwInfo);
        if (rCode == SWI_RCODE.SWI_RCODE_OK) {
          bugHandler.Log("Hardware Information Succesfuly Retrieved .");
        }
      }
      catch {
        // Ignore
      }

      return hwInfo;

    }

    #endregion

    #region ISMS Members

    /// <summary>
    /// The plugin always reports that it does not handle PDU-format messages.
    /// </summary>
    public bool SupportsPDU {
      get { return false; }
    }

    public event SMSArrivedDelegate SMSArrived;

    #endregion ISMS Members
  }
}
