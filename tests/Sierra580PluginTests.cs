/*
 * xUnit tests that drive Sierra580Plugin the way a host would, configured through SIERRA580_
 * environment variables. Each test gets a fresh plugin with empty inbox and outbox temp files.
 * Every plugin event is turned into a short text line in a blocking queue, and Await pulls lines
 * from it with a time limit. Timed behaviour such as signal, network, traffic and SMS polling is
 * checked by waiting on those lines. Dispose closes the device and deletes the files.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using CyreZo;
using Xunit;

/// <summary>
/// Drives Sierra580Plugin as a host does, on the stand-in card (one per process, so the tests run
/// one at a time) and the stand-in dial-up. Each test starts from a closed, unlocked card with
/// password 0000 and no network, and ends by closing the device.
/// </summary>
public class Sierra580PluginTests : IDisposable {
  /// <summary>
  /// xUnit builds a new class instance for each test, so every test has its own plugin and event
  /// queue.
  /// </summary>
  private readonly Sierra580Plugin plugin = new Sierra580Plugin();
  private readonly string inbox = Path.GetTempFileName();
  private readonly string outbox = Path.GetTempFileName();
  /// <summary>
  /// Event handlers may run on other threads, so a thread-safe blocking queue collects their lines.
  /// </summary>
  private readonly BlockingCollection<string> events = new BlockingCollection<string>();

  /// <summary>
  /// The settings are cleared first because environment variables are process-wide and would
  /// otherwise carry over from an earlier test.
  /// </summary>
  public Sierra580PluginTests() {
    foreach (string setting in new[] { "LOCKED", "PASSWORD", "NETWORK", "RSSI", "RAS_INTERFACE" })
      Environment.SetEnvironmentVariable("SIERRA580_" + setting, null);
    Environment.SetEnvironmentVariable("SIERRA580_INBOX", inbox);
    Environment.SetEnvironmentVariable("SIERRA580_OUTBOX", outbox);
    plugin.DeviceInitialized += (type, code, message) => events.Add("init " + code);
    plugin.CDMASIMSecurityEventOccurred += (type, code, message) => events.Add("security " + code);
    plugin.NetworkStateChanged += (type, code, message, state) => events.Add("network " + code + " " + message + " " + state);
    plugin.SignalStrengthChanged += (type, level) => events.Add("signal " + level);
    plugin.ConnectionStateChanged += (type, code, message) => events.Add("connection " + code);
    plugin.TrafficOccurred += (type, sent, received) => events.Add("traffic");
    // Only the first message of each arrival is recorded.
    plugin.SMSArrived += (type, messages) => events.Add("sms " + messages[0].PhoneNo + " " + messages[0].Message);
  }

  public void Dispose() {
    plugin.CloseDevice();
    File.Delete(inbox);
    File.Delete(outbox);
  }

  /// <summary>
  /// Takes events until one that starts with expected arrives, and returns it.
  /// </summary>
  private string Await(string expected, int seconds) {
    // The time limit covers the whole search, so skipped events use up the same budget.
    DateTime deadline = DateTime.Now.AddSeconds(seconds);
    string next;
    TimeSpan left;
    // Non-matching events are thrown away, so a later Await never sees them; an empty expected
    // string matches the next event of any kind.
    while ((left = deadline - DateTime.Now) > TimeSpan.Zero && events.TryTake(out next, left)) {
      if (next.StartsWith(expected)) return next;
    }
    throw new TimeoutException("No event " + expected);
  }

  private void Connect() {
    // With SIERRA580_RAS_INTERFACE cleared, the dial-up link is interface lo.
    plugin.Connect(new Gen3NetworkProfile { Name = "Test", DialupInformation = "#777", UserCredentials = new NetworkCredential("user", "secret") });
  }

  [Fact]
  public void OpenUnlockedCardInitializesAndReopenReturnsTrue() {
    Assert.True(plugin.OpenDevice());
    // The first event: no security event comes before it.
    Assert.Equal("init 10006", Await("", 1));
    // Await skips nothing here, so code 10004 must come after 10006.
    Assert.Equal("init 10004", Await("init", 1));
    Assert.Equal(NetworkStateType.NotConnected, plugin.ActiveState);
    // A second open of an already open device still returns true.
    Assert.True(plugin.OpenDevice());
  }

  [Fact]
  public void OpenLockedCardDoesNotReportReady() {
    Environment.SetEnvironmentVariable("SIERRA580_LOCKED", "1");
    Assert.True(plugin.OpenDevice());
    Assert.Equal("security 50204", Await("security", 1));
    Assert.Equal("init 10006", Await("init", 1));
    // After 10006, no further init event comes within a second while the card is locked.
    Assert.Throws<TimeoutException>(() => Await("init", 1));
    Assert.Equal("Modem locked", plugin.LockStatus());

    Assert.True(plugin.OpenDevice());
    // Reopening the locked card does not bring code 10004 either.
    Assert.Throws<TimeoutException>(() => Await("init 10004", 1));
  }

  [Fact]
  public void LockUnlockTogglesOnlyWithTheRightPassword() {
    Environment.SetEnvironmentVariable("SIERRA580_PASSWORD", "1234");
    plugin.OpenDevice();
    Assert.Equal("Modem un Locked ", plugin.LockStatus());
    // A wrong password fails and leaves the lock state unchanged.
    Assert.False(plugin.LockUnlock("0000", 1));
    Assert.Equal("Modem un Locked ", plugin.LockStatus());
    Assert.True(plugin.LockUnlock("1234", 1));
    Assert.Equal("Modem locked", plugin.LockStatus());
    Assert.True(plugin.LockUnlock("1234", 0));
    Assert.Equal("Modem un Locked ", plugin.LockStatus());
  }

  [Fact]
  public void ChangeLockNeedsTheOldPassword() {
    plugin.OpenDevice();
    // A change with the wrong old password fails. The following unlock calls show that the new
    // password takes over from 0000.
    Assert.False(plugin.ChangeLock("9999", "4321"));
    Assert.True(plugin.ChangeLock("0000", "4321"));
    Assert.False(plugin.LockUnlock("0000", 1));
    Assert.True(plugin.LockUnlock("4321", 1));
  }

  [Fact]
  public void HardwareInfoIsReadAndRefreshedIntoTheHandedInDevice() {
    plugin.Device = new PCCardModem();
    plugin.OpenDevice();
    HardwareInfo info = plugin.getHardwareInfo();
    Assert.Equal(SWI_TYPE_AirCard_EX.SWI_AIRCARD_AC580, info.hardware_deviceName);
    Assert.Equal("5550100", info.hardware_mobileNumber);
    Assert.Equal(10001, info.hardware_prlVersion);

    // A refresh while a connect runs is skipped and leaves that operation's flag set, so a second
    // one is skipped too.
    plugin.ConnectionStateChanged += (type, code, message) => { plugin.RefreshDeviceData(); plugin.RefreshDeviceData(); };
    Connect();
    PCCardModem modem = (PCCardModem)plugin.Device;
    // Both refreshes in the handler were skipped, so the device's fields are still unset.
    Assert.Null(modem.Name);

    plugin.RefreshDeviceData();
    // Name holds the device-name enum value written out as text.
    Assert.Equal("SWI_AIRCARD_AC580", modem.Name);
    Assert.Equal(info.hardware_deviceDescName, modem.DescriptiveName);
    Assert.Equal(info.hardware_imsiNumber, modem.IMEINo);
    Assert.Equal(info.hardware_driverVersion, modem.Driver);
    Assert.Equal(info.hardware_manufacturer, modem.Manufacturer);
    Assert.Equal(info.hardware_firmwareVersion, modem.Firmware);
  }

  [Fact]
  public void SendSMSPassesTheEncodingAndRefusesAnEmptyNumber() {
    plugin.OpenDevice();
    SMSInfo latin = new SMSInfo { PhoneNo = "5550123", Message = "Hello", SMS_DataCodingScheme = new DataCodingScheme { SMSDataEncoding = DCScheme.Latin } };
    SMSInfo unset = new SMSInfo { PhoneNo = "5550124", Message = "Hi", SMS_DataCodingScheme = new DataCodingScheme() };
    SMSInfo noNumber = new SMSInfo { PhoneNo = "", Message = "Lost", SMS_DataCodingScheme = new DataCodingScheme() };
    Assert.Equal(1, plugin.SendSMS(latin));
    Assert.Equal(1, plugin.SendSMS(unset));
    Assert.Equal(0, plugin.SendSMS(noNumber));
    // The outbox gets one line per sent message: number, encoding code and text, separated by
    // tabs. Latin is written as 8 and an unset encoding as 4, and the message with no number is
    // not written.
    Assert.Equal(new[] { "5550123\t8\tHello", "5550124\t4\tHi" }, File.ReadAllLines(outbox));
  }

  [Fact]
  public void ReadAllSMSConvertsAndDeletesEachMessage() {
    File.WriteAllLines(inbox, new[] {
      "7\t5550100\t441234567890\t2026-12-01 08:30:15\t2\tHello there",
      "9\t5550101\t55501234567\t2026-12-02 21:05:00\t0\tBye" });
    plugin.OpenDevice();
    SMSInfo[] messages = plugin.ReadAllSMS(SMSFlag.Unknown);

    // Inbox lines hold six tab-separated fields: an index, the service-centre number, the peer
    // number, a timestamp, an encoding code and the text.
    Assert.Equal(2, messages.Length);
    Assert.Equal("Hello there", messages[0].Message);
    Assert.Equal("5550100", messages[0].SMSCNo);
    // The first peer number comes back with a leading plus, while the second stays exactly as
    // written.
    Assert.Equal("+441234567890", messages[0].PhoneNo);
    Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 15), messages[0].DateTimeStamp);
    // Encoding code 2 is read as Alpha7Bit; code 0 on the second line is read as Alpha8Bit.
    Assert.Equal(DCScheme.Alpha7Bit, messages[0].SMS_DataCodingScheme.SMSDataEncoding);
    Assert.True(messages[0].SMS_FirstOctet.SMSDeliver);
    Assert.Equal("55501234567", messages[1].PhoneNo);
    Assert.Equal(new DateTime(2026, 12, 2, 21, 5, 0), messages[1].DateTimeStamp);
    Assert.Equal(DCScheme.Alpha8Bit, messages[1].SMS_DataCodingScheme.SMSDataEncoding);
    Assert.Empty(File.ReadAllText(inbox));
    // Reading emptied the inbox, so a second read returns null rather than an empty array.
    Assert.Null(plugin.ReadAllSMS(SMSFlag.Unknown));
  }

  [Fact]
  public void CloseDeviceClosesTheCardAndReportsItRemovedAndOpenOpensItAgain() {
    plugin.OpenDevice();
    Assert.True(plugin.CloseDevice());
    // Closing is reported as code 10603 with state NotConnected.
    Assert.Equal("network 10603 Device Removed NotConnected", Await("network", 1));
    Assert.Equal("", plugin.LockStatus());

    Environment.SetEnvironmentVariable("SIERRA580_NETWORK", "Stand-in Telecom");
    Environment.SetEnvironmentVariable("SIERRA580_RSSI", "-70");
    Assert.True(plugin.OpenDevice());
    Assert.Equal("Modem un Locked ", plugin.LockStatus());
    // The longer wait allows for the time the plugin takes to find the network after the reopen.
    Assert.Equal("network 10602 Network Available. Available", Await("network", 15));
    Connect();
    // Traffic after connecting on the reopened device shows that the reopen brought back dial-up
    // as well.
    Await("traffic", 5);
  }

  [Fact]
  public void ConnectAndDisconnectReportTheConnection() {
    plugin.OpenDevice();
    Connect();
    Assert.Equal("connection 10202", Await("connection", 1));
    // lo's IPv4 address is read only while the link is up, and "" comes back after the hang-up.
    Assert.Equal("127.0.0.1", plugin.ConnectInfo.IPAddress);

    Assert.True(plugin.Disconnect());
    Assert.Equal("connection 10204", Await("connection", 1));
    Assert.Equal("", plugin.ConnectInfo.IPAddress);

    // A second disconnect fails with code 10205, and a connect with a bare Profile fails with
    // 10203.
    Assert.Equal(10205, Assert.Throws<ConnectionException>(() => plugin.Disconnect()).Code);
    Assert.Equal(10203, Assert.Throws<ConnectionException>(() => plugin.Connect(new Profile())).Code);
  }

  [Fact]
  public void TrafficReachesTheHostWhileConnected() {
    plugin.OpenDevice();
    Connect();
    // The dial-up link reports traffic about once a second once connected, so five seconds is
    // ample.
    Await("traffic", 5);
  }

  [Fact]
  public void NetworkIsFoundGradedAndLost() {
    Environment.SetEnvironmentVariable("SIERRA580_NETWORK", "Stand-in Telecom");
    Environment.SetEnvironmentVariable("SIERRA580_RSSI", "-83");
    plugin.OpenDevice();
    Assert.Equal("network 10602 Network Available. Available", Await("network", 15));
    // An RSSI of -83 is graded as signal level Two.
    Assert.Equal("signal Two", Await("signal", 5));
    Assert.Equal(NetworkStateType.Available, plugin.ActiveState);

    // Lowering RSSI to -95 while the device is open makes the plugin report the network as lost.
    Environment.SetEnvironmentVariable("SIERRA580_RSSI", "-95");
    Assert.Equal("network 10603 Network unavailable. NotConnected", Await("network", 15));
    Assert.Equal(NetworkStateType.NotConnected, plugin.ActiveState);
  }

  [Fact]
  public void IncomingSMSArePolledWhileConnected() {
    Environment.SetEnvironmentVariable("SIERRA580_NETWORK", "Stand-in Telecom");
    Environment.SetEnvironmentVariable("SIERRA580_RSSI", "-70");
    plugin.OpenDevice();
    Connect();
    // The message is written only after connecting, so it can come only from polling, not from the
    // open.
    File.WriteAllText(inbox, "3\t5550100\t5550123\t2026-12-01 08:30:15\t8\tPolled\n");
    Assert.Equal("sms 5550123 Polled", Await("sms", 30));
    // The polled message is deleted from the inbox once it has been delivered.
    Assert.Empty(File.ReadAllText(inbox));
  }
}
