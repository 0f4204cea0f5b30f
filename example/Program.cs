/*
 * A console host that creates the CyreZo plug-in and gives it a PCCardModem as its device. It
 * subscribes a printer to each plug-in event, then runs one plug-in call for each input line.
 * Event output starts with "*" and each echoed command with ">". Events can therefore appear
 * between command lines. Exceptions from a command are printed and the loop goes on, so one bad
 * line never ends the session.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using CyreZo;

namespace ExampleHost
{
    /// <summary>
    /// Does the connection manager's part and no more: creates the plug-in, hands it its device,
    /// prints its events, and calls it for each command read from standard input (see README).
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Sierra580Plugin plugin = new Sierra580Plugin();
            // The device is set before any command runs, and it must be a PCCardModem because the
            // refresh command casts it back to read IMEINo.
            plugin.Device = new PCCardModem();
            // The handlers only print, so events raised while a command is still running show up
            // in the middle of its output.
            plugin.DeviceInitialized += (type, code, message) => Console.WriteLine("* DeviceInitialized {0} {1}", code, message);
            plugin.CDMASIMSecurityEventOccurred += (type, code, message) => Console.WriteLine("* CDMASIMSecurityEventOccurred {0} {1}", code, message);
            plugin.NetworkStateChanged += (type, code, message, state) => Console.WriteLine("* NetworkStateChanged {0} {1} {2}", code, message, state);
            plugin.SignalStrengthChanged += (type, level) => Console.WriteLine("* SignalStrengthChanged {0}", level);
            plugin.SMSArrived += (type, messages) => { Console.WriteLine("* SMSArrived"); PrintMessages(messages); };
            plugin.ConnectionStateChanged += (type, code, message) => Console.WriteLine("* ConnectionStateChanged {0} {1}", code, message);
            plugin.TrafficOccurred += (type, sent, received) => Console.WriteLine("* TrafficOccurred sent {0} received {1}", sent, received);

            string line;
            // Reading stops at end of input (ReadLine returns null) or on the exact word quit.
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                // Split on single spaces, so two spaces in a row give an empty word; for example
                // "send  5550123 hi" makes words[1] empty.
                string[] words = line.Split(' ');
                Console.WriteLine("> " + line);
                try
                {
                    // A command given too few words throws IndexOutOfRangeException at words[n],
                    // which the general catch below prints.
                    switch (words[0])
                    {
                        case "open": Console.WriteLine(plugin.OpenDevice()); break;
                        case "close": Console.WriteLine(plugin.CloseDevice()); break;
                        case "state": Console.WriteLine(plugin.ActiveState); break;
                        case "refresh":
                            plugin.RefreshDeviceData();
                            // RefreshDeviceData fills the device object set above, so its fields
                            // are read from there after the call.
                            PCCardModem modem = (PCCardModem)plugin.Device;
                            Console.WriteLine("{0} | {1} | {2} | driver {3} | firmware {4} | IMEI {5}", modem.Name, modem.DescriptiveName, modem.Manufacturer, modem.Driver, modem.Firmware, modem.IMEINo);
                            break;
                        case "hwinfo":
                            HardwareInfo info = plugin.getHardwareInfo();
                            Console.WriteLine("{0} | {1} | {2} | IMSI {3} | driver {4} | firmware {5} | mobile {6} | ESN {7} | PRL {8}", info.hardware_deviceName, info.hardware_deviceDescName, info.hardware_manufacturer,
                                info.hardware_imsiNumber, info.hardware_driverVersion, info.hardware_firmwareVersion, info.hardware_mobileNumber, info.hardware_esnNumber, info.hardware_prlVersion);
                            break;
                        case "lockstatus": Console.WriteLine(plugin.LockStatus()); break;
                        // Status 0 asks for an unlock; the tests show that status 1 locks the card
                        // with the same password.
                        case "unlock": Console.WriteLine(plugin.LockUnlock(words[1], 0)); break;
                        case "changelock": Console.WriteLine(plugin.ChangeLock(words[1], words[2])); break;
                        case "send":
                            // Everything after the number is joined back with single spaces to
                            // form the text, and the encoding is set explicitly to 7-bit.
                            SMSInfo sms = new SMSInfo { PhoneNo = words[1], Message = string.Join(" ", words.Skip(2)), SMS_DataCodingScheme = new DataCodingScheme { SMSDataEncoding = DCScheme.Alpha7Bit } };
                            Console.WriteLine(plugin.SendSMS(sms));
                            break;
                        // The tests show that reading removes the messages from the card, and that
                        // ReadAllSMS returns null when none are left, which PrintMessages reports.
                        case "read": PrintMessages(plugin.ReadAllSMS(SMSFlag.Unknown)); break;
                        case "connect":
                            // Expects connect NUMBER USER PASSWORD, with the profile name fixed.
                            Gen3NetworkProfile profile = new Gen3NetworkProfile { Name = "Example", DialupInformation = words[1], UserCredentials = new NetworkCredential(words[2], words[3]) };
                            // ConnectInfo is read after Connect returns; the tests show it holds
                            // the link's IPv4 address while connected and "" after a disconnect.
                            Console.WriteLine(plugin.Connect(profile) + ", IP address " + plugin.ConnectInfo.IPAddress);
                            break;
                        case "disconnect": Console.WriteLine(plugin.Disconnect()); break;
                        // Pauses the loop for whole seconds so that timed events such as signal,
                        // traffic or SMS can arrive; a non-numeric argument throws
                        // FormatException, caught below.
                        case "wait": Thread.Sleep(int.Parse(words[1]) * 1000); break;
                        default: Console.WriteLine("Unknown command."); break;
                    }
                }
                catch (ZMException ex)
                {
                    // ConnectionException derives from ZMException, so it lands here too and
                    // prints its own type name and code.
                    Console.WriteLine("{0} {1}: {2}", ex.GetType().Name, ex.Code, ex.Message);
                }
                catch (Exception ex)
                {
                    // Catches every other failure, such as missing words or unparsable numbers,
                    // prints only its message, and goes on to the next line.
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Accesses SMS_DataCodingScheme on each message without a null check, so every message
        /// passed in must have one.
        /// </summary>
        private static void PrintMessages(SMSInfo[] messages)
        {
            if (messages == null) Console.WriteLine("no messages");
            else foreach (SMSInfo sms in messages)
                Console.WriteLine("{0} from {1} to {2} ({3}): {4}", sms.DateTimeStamp, sms.SMSCNo, sms.PhoneNo, sms.SMS_DataCodingScheme.SMSDataEncoding, sms.Message);
        }
    }
}
