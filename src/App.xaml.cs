/*
 * Starts the app from command-line switches and, in console mode, drives a TWAIN scan driver
 * through line-based messages on standard input and output. Application_Startup parses the
 * switches, turns on logging, optionally shows the main window, and with -RunConsoleCOM enters
 * ConsoleReadLoop. That loop hands each line to ProcessConsoleData until a command ends it. Device
 * queries are answered at once, but a Scan command ends the loop, and its result comes back
 * through the driver's EventInvoked event, whose handler writes the reply and then reenters the
 * read loop. Driver errors and failed commands shut the app down.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using ISSAMO.Core;
using ISSAMO.Core.IPC.Console;
using ISSAMO.TypeExtensions;

using vs2012lib.Scan.Drivers.TWAIN;

namespace SAMOScan
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Known switches, handed to StartupArgumentsParser.Parse together with the raw arguments;
        /// the startup handler tests the parsed result for exactly these four keys.
        /// </summary>
        public List<string> StartupParameters = new List<string>() { "-NoUI", "-RunConsoleCOM", "-ShowConsole", "-LogToFile" };

        #region Attributes With Properties
        #endregion

        #region Attributes Without Properties

        /// <summary>
        /// Created only in console mode. Command handling calls it directly, and its EventInvoked
        /// event is the way scan results and driver errors reach this class.
        /// </summary>
        private Drivers.TWAIN.TwainDriver TwainDriver;

        private bool DebugCOM = false;
        #endregion

        #region Constructors and destructors

        #endregion

        #region Public methods

        #endregion

        #region Private methods

        #region Command line

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MethodID mid = MethodCallTracing.GetMethodNameWithID(this);
            try
            {
                MethodCallLogging.LogEntry(LogEntryType.InMethod, mid);

                StartupArgumentsCollection startupArguments = StartupArgumentsParser.Parse(e.Args, StartupParameters);

                // -ShowConsole and -LogToFile each turn logging on by themselves; both may be
                // given, enabling console and file output together.
                if (startupArguments.ContainsKey("-ShowConsole"))
                {
                    MethodCallLogging.LogEntry(mid, "Logovanie do konzoly zapnuté.");
                    MethodCallLogging.Enabled = true;
                    MethodCallLogging.LogToConsole = true;
                }

                if (startupArguments.ContainsKey("-LogToFile"))
                {
                    MethodCallLogging.LogEntry(mid, "Logovanie do súboru zapnuté.");
                    MethodCallLogging.Enabled = true;
                    MethodCallLogging.LogToFile = true;
                }

                foreach (string argument in startupArguments.Keys)
                {
                    MethodCallLogging.LogEntry(mid, $"Startup argument: {argument}");
                }

                // The window and console mode are independent, so without -NoUI one process can
                // both show the window and serve console commands.
                if (!startupArguments.ContainsKey("-NoUI"))
                {
                    this.MainWindow = new Windows.MainWindow();
                    this.MainWindow.Show();
                }

                if (startupArguments.ContainsKey("-RunConsoleCOM"))
                {
                    MethodCallLogging.LogEntry(mid, "Spustenie ConsoleCOM.");
                    // Keeps the app running, with or without a window, until Shutdown is called by
                    // the Shutdown command, a driver error, a failed command or closed input.
                    this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                    this.TwainDriver = new Drivers.TWAIN.TwainDriver();
                    // Subscribed before the loop starts, so ScanEnd and Error events for a scan
                    // started by the loop reach OnEventInvoked.
                    this.TwainDriver.EventInvoked += OnEventInvoked;

                    // Blocks this startup handler until a command ends the loop, which the Scan and
                    // Shutdown commands and any failed command do, or until input is closed.
                    ConsoleReadLoop();

                    if (this.DebugCOM)
                    {
                        RunDebugCOM();
                    }
                }

                MethodCallLogging.LogEntry(LogEntryType.OutMethod, mid);
            }
            catch (Exception exception)
            {
                MethodCallLogging.LogEntry(mid, exception);
                MessageBox.Show(exception.Message);
                // In explicit mode nothing else would end the process, so a startup failure shuts
                // it down here.
                if (this.ShutdownMode == ShutdownMode.OnExplicitShutdown)
                {
                    Shutdown();
                }
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            MethodCallLogging.LogEntry(MethodCallTracing.GetMethodNameWithID(this), $"Application exit.");
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Acts only on events whose most recent entry was sent by this TwainDriver; anything else
        /// is logged in and out and otherwise ignored. Error ends the app after reporting, while
        /// ScanEnd reports the scan and resumes reading commands.
        /// </summary>
        private void OnEventInvoked(EventStack e)
        {
            MethodID mid = MethodCallTracing.GetMethodNameWithID(this);
            MethodCallLogging.LogEntry(LogEntryType.InMethod, mid);
            if (e.Last.Sender == this.TwainDriver)
            {
                switch (e.Last.EventType)
                {
                    case EventType.Error:
                        {
                            // The event's Args is treated as the Exception. Its message is written
                            // as an Error reply with no action name, and then the app shuts down.
                            MethodCallLogging.LogEntry(mid, $"Chyba: {((Exception)e.Last.Args).Message}");
                            ConsoleCOMMessage error = new ConsoleCOMMessage(ConsoleCOMMessage.MessageType.Error, "App", null, ((Exception)e.Last.Args).Message);
                            SendProcessMessage(error);
                            Shutdown();
                            break;
                        }

                    case EventType.ScanEnd:
                        {
                            // The type is checked on the first entry's sender, while the ScanJob
                            // holding the files is read from the last entry's Args.
                            if (e.First.Sender.GetType() == typeof(vs2012lib.Scan.Drivers.TWAIN.ScanJob))
                            {
                                ConsoleCOMMessage scanJobResult;

                                // Only the first file is reported. With no files the reply is
                                // still Success, but with null data, so a reader must test the
                                // data to learn whether a file was produced.
                                if (((vs2012lib.Scan.Drivers.TWAIN.ScanJob)e.Last.Args).Files.Count > 0)
                                {
                                    MethodCallLogging.LogEntry(mid, $"Výsledný súbor: {((vs2012lib.Scan.Drivers.TWAIN.ScanJob)e.Last.Args).Files[0]}");

                                    scanJobResult = new ConsoleCOMMessage(ConsoleCOMMessage.MessageType.Success, "App", "Scan", ((vs2012lib.Scan.Drivers.TWAIN.ScanJob)e.Last.Args).Files[0]);
                                }
                                else
                                {
                                    MethodCallLogging.LogEntry(mid, "Žiadny výsledný súbor.");
                                    scanJobResult = new ConsoleCOMMessage(ConsoleCOMMessage.MessageType.Success, "App", "Scan", null);
                                }

                                SendProcessMessage(scanJobResult);
                                // The read loop stopped when Scan was processed, so it is
                                // reentered here for the next command and runs inside this event
                                // handler until it ends again.
                                ConsoleReadLoop();
                            }

                            break;
                        }
                }
            }
            MethodCallLogging.LogEntry(LogEntryType.OutMethod, mid);
        }

        /// <summary>
        /// Reads standard input one line at a time and passes each non-null line to
        /// ProcessConsoleData. A true result stops the loop without shutting down; any shutdown is
        /// left to the command.
        /// </summary>
        private void ConsoleReadLoop()
        {
            while (true)
            {
                string consoleData = System.Console.ReadLine();

                // ReadLine returns null once input is closed; with no more commands to come, the
                // program ends as on Shutdown.
                if (consoleData == null)
                {
                    Shutdown();
                    break;
                }

                if (ProcessConsoleData(consoleData))
                {
                    break;
                }

                // Pauses 20 ms between lines that keep the loop running.
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Each reply is one serialized message on its own line of standard output, so a reader can
        /// take one reply per line.
        /// </summary>
        private void SendProcessMessage(ConsoleCOMMessage message)
        {
            System.Console.WriteLine(message.Serialize());
        }

        /// <summary>
        /// Returns true to end the read loop. That happens after Scan, whose result arrives later
        /// through ScanEnd, after Shutdown, and after any exception. Blank lines, undeserialisable lines,
        /// non-Command messages and unknown actions are ignored, and reading continues.
        /// </summary>
        private bool ProcessConsoleData(string data)
        {
            MethodID mid = MethodCallTracing.GetMethodNameWithID(this);
            try
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    // A null result means the line could not be read as a message, and the line is
                    // skipped.
                    ConsoleCOMMessage command = ConsoleCOMMessage.TryDeserialize(data);
                    if (command != null)
                    {
                        MethodCallLogging.LogEntry(mid, $"Command: {data}");
                        if (command.Type == ConsoleCOMMessage.MessageType.Command)
                        {
                            if (command.Action == "HandlingCapabilities")
                            {
                                // The reply data is the flatbed, feeder and duplex values joined
                                // by ';' in that order.
                                vs2012lib.Scan.ScanDeviceHandlingCapabilities capabilities = TwainDriver.GetDeviceHandlingCapabilities();
                                string capabilitiesString = SerializeHandlingCapabilities(capabilities);

                                MethodCallLogging.LogEntry(mid, $"Handling capabilities: {capabilitiesString}");

                                ConsoleCOMMessage response = new ConsoleCOMMessage(ConsoleCOMMessage.MessageType.Success, "App", "HandlingCapabilities", capabilitiesString);
                                SendProcessMessage(response);
                            }
                            else if (command.Action == "SelectDevice")
                            {
                                // The driver picks the device, and its ID is sent back as the
                                // reply data.
                                string deviceID = TwainDriver.SelectDevice();

                                MethodCallLogging.LogEntry(mid, $"Selected DeviceID: {deviceID}");

                                ConsoleCOMMessage response = new ConsoleCOMMessage(ConsoleCOMMessage.MessageType.Success, "App", "SelectDevice", deviceID);
                                SendProcessMessage(response);
                            }
                            else if (command.Action == "ConnectDevice")
                            {
                                // The command data is passed as the device ID to connect, and the
                                // reply carries the ID the driver returns.
                                string deviceID = TwainDriver.ConnectDevice(command.Data);

                                MethodCallLogging.LogEntry(mid, $"Connected DeviceID: {deviceID}");

                                ConsoleCOMMessage response = new ConsoleCOMMessage(ConsoleCOMMessage.MessageType.Success, "App", "ConnectDevice", deviceID);
                                SendProcessMessage(response);
                            }
                            else if (command.Action == "Scan")
                            {
                                MethodCallLogging.LogEntry(mid, $"Scan: {command.Data}");

                                // This only starts the scan. The reply is sent later by
                                // OnEventInvoked on ScanEnd, which also restarts reading.
                                RunScan(command.Data);

                                return true;
                            }
                            else if (command.Action == "Shutdown")
                            {
                                MethodCallLogging.LogEntry(mid, "Vypnutie scanu.");

                                Shutdown();

                                // Shutdown only queues; it runs once the loop has stopped.
                                return true;
                            }
                        }
                    }
                }
                // Reached for blank lines, unreadable lines, non-Command messages, unknown actions
                // and finished device queries, all of which keep the loop reading.
                return false;
            }
            catch (Exception exception)
            {
                MethodCallLogging.LogEntry(mid, exception);

                // The failure is logged but no Error reply is written. The app shuts down, and the
                // return below ends the loop.
                Shutdown();
            }

            return true;
        }

        /// <summary>
        /// Data holds four ';'-separated fields: device handling, output format, DPI and color
        /// mode. Extra fields are ignored. Fewer than four fields or a non-numeric DPI throws,
        /// which ProcessConsoleData catches and turns into a shutdown.
        /// </summary>
        private void RunScan(string data)
        {
            MethodID mid = MethodCallTracing.GetMethodNameWithID(this);
            MethodCallLogging.LogEntry(LogEntryType.InMethod, mid);

            // Example: "Duplex;Pdf;300;Color" splits into Duplex, Pdf, 300 and Color, giving the
            // handling, the format, an int DPI of 300 and the color mode.
            string[] settings = data.Split(';');

            vs2012lib.Scan.Drivers.TWAIN.ScanDeviceHandling deviceHandling = settings[0].ParseEnum<vs2012lib.Scan.Drivers.TWAIN.ScanDeviceHandling>();
            vs2012lib.Scan.Drivers.TWAIN.ScanFormat outputFormat = settings[1].ParseEnum<vs2012lib.Scan.Drivers.TWAIN.ScanFormat>();
            int dpi = int.Parse(settings[2]);
            vs2012lib.Scan.Drivers.TWAIN.ScanColorMode colorMode = settings[3].ParseEnum<vs2012lib.Scan.Drivers.TWAIN.ScanColorMode>();

            // No file is returned here; the result reaches the console reader only through the
            // driver's ScanEnd event.
            TwainDriver.Scan(deviceHandling, outputFormat, dpi, colorMode);
            MethodCallLogging.LogEntry(LogEntryType.OutMethod, mid);
        }

        private void RunDebugCOM()
        {
            // Feeds a fixed Scan command through the same path as a console line, exercising
            // ProcessConsoleData and RunScan without any input.
            ConsoleCOMMessage scanCommand = new ConsoleCOMMessage(ConsoleCOMMessage.MessageType.Command, "ScanManagerCOM", "Scan", $"Duplex;Pdf;300;Color");
            ProcessConsoleData(scanCommand.Serialize());
        }

        private string SerializeHandlingCapabilities(vs2012lib.Scan.ScanDeviceHandlingCapabilities capabilities)
        {
            // The order is flatbed, feeder, duplex, each value rendered with its ToString.
            return $"{capabilities.Flatbed.ToString()};{capabilities.Feeder.ToString()};{capabilities.Duplex.ToString()}";
        }

        #endregion

        #endregion
    }
}
