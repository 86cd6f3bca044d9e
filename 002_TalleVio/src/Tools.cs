/*
 * Static helpers that carry out each installer step against the local print spooler, the file
 * system and the Spooler service. The steps depend on each other's results:
 * ExtractDriverFromAssemblyAsync unpacks the embedded zip into the temp folder, and
 * UploadSystemKPrinterDriverPackageAsync stages the INF found there and returns a driver store
 * path. InstallSystemKPrinterDriverAsync installs the driver from that path,
 * AddSystemKPrinterPortAsync creates a port named "SystemKv4-" plus the host, and
 * InstallSystemKPrinterAsync creates a queue bound to that port and driver. Blocking native and
 * System.Printing calls run inside Task.Run. Failures are written through WriteLogEntry to a
 * size-rotated log whose path comes from Constants.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.IO;
using System.Linq.Expressions;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;

namespace TalleVio
{
    public static class Tools
    {
        #region Internal Static Methods

        /// <summary>
        /// Returns the name of the member that a parameterless lambda reads or calls; for example,
        /// GetMemberName(() =&gt; queue.Name) gives "Name". The lambda is only inspected as an
        /// expression tree and is never run.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We want to enforce the strongly typed lambda expression as a parameter.")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static string GetMemberName<TMember>(Expression<Func<TMember>> expression)
        {
            return GetMemberNameInExpressionBody(expression);
        }

        /// <summary>
        /// Works the same for a lambda that takes the owner as its parameter, so no instance is
        /// needed: GetMemberName&lt;PrintQueue, string&gt;(q =&gt; q.Name) also gives "Name".
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We want to enforce the strongly typed lambda expression as a parameter.")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static string GetMemberName<TOwner, TMember>(Expression<Func<TOwner, TMember>> expression)
        {
            return GetMemberNameInExpressionBody(expression);
        }

        /// <summary>
        /// Both overloads arrive here as a LambdaExpression, so only the body's node type decides
        /// the result: a member access gives the member name and a method call gives the method
        /// name. A null tree throws ArgumentNullException named "expression", because the captured
        /// local compiles into a field access on the closure and takes the member branch.
        /// </summary>
        private static string GetMemberNameInExpressionBody(LambdaExpression expression)
        {
            // Make sure the parameter expression is valid
            if (expression == null)
                throw new ArgumentNullException(GetMemberName(() => expression)); // recursive

            // Just a quick sanity check... Surely the body must be a memberExpression
            if (expression.Body is MemberExpression memberExpression)
                return memberExpression.Member.Name;

            // If method call expression
            if (expression.Body is MethodCallExpression methodCallExpression)
                return methodCallExpression.Method.Name;

            // If we can't figure out what it is, just tell the user to specify the caller member manually.
            _ = GetMemberName(() => expression);
            // Any other body ends here, for example x => (object)x.Count, whose boxing conversion
            // makes the body a UnaryExpression.
            throw new ArgumentException();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Appends one line of the form "| yyyy-MM-dd HH:mm:ss | text" plus CRLF to
        /// Constants.LogFile, after making sure the per-user folder under LocalApplicationData
        /// exists. The folder check sits outside the try, so its errors reach the caller, while any
        /// error inside the try is swallowed and that entry is lost.
        /// </summary>
        public static void WriteLogEntry(string itemToLog)
        {
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Constants.ExecutingAssemblyName))
            {
                _ = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Constants.ExecutingAssemblyName);
            }
            try
            {
                if (System.IO.File.Exists(Constants.LogFile))
                {
                    var fileInfo = new FileInfo(Constants.LogFile);
                    // At 10,000,000 bytes or more the current file is renamed aside, and the
                    // append below then creates a fresh file.
                    if (fileInfo.Length >= 10000000)
                    {
                        // The timestamp goes before the last dot, which is the one in ".Log"
                        // because LogFile always ends that way: "<name>.Log" becomes
                        // "<name>_yyyy-MM-dd_HHmmss.Log".
                        System.IO.File.Move(Constants.LogFile, Constants.LogFile.Insert(Constants.LogFile.LastIndexOf("."), "_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss")));
                    }
                }
                System.IO.File.AppendAllText(Constants.LogFile, "| " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + itemToLog + "\r\n");
            }
            catch (Exception)
            {
                // File in use most likely.
            }
        }

        /// <summary>
        /// Apart from GetPrinterPublishedStateAsync, every method here reports failure through its
        /// return value instead of throwing: false, an empty string, zero, an empty list or
        /// IntPtr.Zero, with the cause in the log. Callers need to check each result before
        /// starting the next step.
        /// </summary>
        public static class PrinterDriverOperations
        {
            #region Extract Driver Resource From Assembly

            /// <summary>
            /// Performs required Environment Setup operations.
            /// </summary>
            /// <returns>True on Success. False on Error.</returns>
            public static async Task<bool> ExtractDriverFromAssemblyAsync()
            {
                // The resource is looked up as "<assembly name>.DRIVER.zip"; when it is absent,
                // resource is null and this call writes no zip.
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                string tempPath = Path.GetTempPath();
                try
                {
                    await Task.Run(() =>
                    {
                        // Extract the Driver Resources...
                        using (Stream resource = executingAssembly.GetManifestResourceStream(executingAssembly.GetName().Name + ".DRIVER.zip"))
                        {
                            if (resource != null)
                            {
                                using (FileStream file = File.Create(tempPath + "DRIVER.zip")) { resource.CopyTo(file); }
                            }
                        }

                        // UploadSystemKPrinterDriverPackageAsync expects the INF under
                        // TempPath\<assembly name>\, so the archive, extracted into the temp root,
                        // has to supply that folder. Any earlier copy is removed first because
                        // ZipFile.ExtractToDirectory throws IOException when a file it would write
                        // already exists.
                        if (Directory.Exists(tempPath + executingAssembly.GetName().Name))
                            Directory.Delete(tempPath + executingAssembly.GetName().Name, true);
                        ZipFile.ExtractToDirectory(tempPath + "DRIVER.zip", tempPath);
                        // This line runs only after a successful extraction; an exception on the
                        // way leaves DRIVER.zip in the temp folder and the method returns false.
                        File.Delete(tempPath + "DRIVER.zip");
                    });
                    return true;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("ExtractDriverFromAssemblyAsync: " + ex.Message);
                    return false;
                }
            }
            #endregion

            #region Add System K Printer Port Methods

            /// <summary>
            /// Adds the System K Monitor Port. An existing port with the same name will be removed and replaced.
            /// </summary>
            /// <param name="IpOrHostname"></param>
            /// <returns>bool</returns>
            public static async Task<bool> AddSystemKPrinterPortAsync(string IpOrHostname)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        // Creating Printer Port
                        NativeMethods.PrinterDefaults driverDefaults = new NativeMethods.PrinterDefaults() { DesiredAccess = NativeMethods.PrinterAccess.ServerAdmin };
                        IntPtr monitorHandle = IntPtr.Zero;
                        IntPtr pData = IntPtr.Zero;
                        IntPtr outputData = IntPtr.Zero;
                        IntPtr deleteData = IntPtr.Zero;
                        uint needed = 0;
                        // Starts nonzero so that a status the monitor never writes back still
                        // reads as a failure.
                        uint pStatus = uint.MaxValue;
                        uint pcbNeeded = 0;
                        uint pcReturned = 0;

                        // Get printer port information.
                        _ = NativeMethods.EnumPorts(null, 1, IntPtr.Zero, 0, ref needed, ref pcReturned);
                        // Two-call pattern: the first EnumPorts, with no buffer, only reports the
                        // required byte count in needed, which sizes this allocation. The second
                        // call fills the buffer with pcReturned level-1 entries.
                        IntPtr addr = Marshal.AllocHGlobal((int)needed);
                        if (NativeMethods.EnumPorts(null, 1, addr, needed, ref needed, ref pcReturned))
                        {
                            // Loop through printer ports. Deleting any ports named THIS driver's name in case they exist.
                            IntPtr offset = addr;
                            // The level-1 entries lie back to back at the start of the buffer with
                            // their strings after them, so offset advances by the managed struct
                            // size. With three ports, it reads at addr, addr + size and addr + 2 ×
                            // size.
                            NativeMethods.PortInfo[] portinfo = new NativeMethods.PortInfo[pcReturned];
                            for (int i = 0; i < pcReturned; i++)
                            {
                                portinfo[i] = (NativeMethods.PortInfo)Marshal.PtrToStructure(offset, typeof(NativeMethods.PortInfo));
                                // Only an exact, case-sensitive match on the name this method
                                // creates is removed: for IpOrHostname "host1" that is
                                // "SystemKv4-host1", so a port named "systemkv4-host1" is left
                                // alone.
                                if (portinfo[i].pPortName == "SystemKv4-" + IpOrHostname)
                                {
                                    NativeMethods.DeletePortData portData = new NativeMethods.DeletePortData() { psztPortName = portinfo[i].pPortName, dwVersion = 1, dwReserved = 0 };
                                    // Get Priv Printer Port Handle.
                                    if (NativeMethods.OpenPrinter(",XcvMonitor Standard TCP/IP Port", out monitorHandle, ref driverDefaults) != 0)
                                    {
                                        // The Standard TCP/IP Port monitor is reached through its
                                        // ",XcvMonitor" name with server-admin access. Its
                                        // "DeletePort" command reads the port name from a
                                        // DeletePortData structure, so the structure is copied
                                        // into unmanaged memory and passed with its byte size.
                                        int portDataSize = Marshal.SizeOf(portData);
                                        deleteData = Marshal.AllocHGlobal(portDataSize);
                                        Marshal.StructureToPtr(portData, deleteData, true);
                                        // A zero return aborts the whole method through the catch,
                                        // so no new port is added while the old one still exists.
                                        if (NativeMethods.XcvDataW(monitorHandle, "DeletePort", deleteData, (uint)portDataSize, out outputData, 0, out pcbNeeded, out pStatus) == 0)
                                        {
                                            NativeMethods.ClosePrinter(monitorHandle); Marshal.FreeHGlobal(addr); Marshal.FreeHGlobal(deleteData); throw new Exception();
                                        }
                                        NativeMethods.ClosePrinter(monitorHandle);
                                    }
                                }
                                offset = (IntPtr)(offset.ToInt64() + Marshal.SizeOf(typeof(NativeMethods.PortInfo)));
                            }
                            Marshal.FreeHGlobal(addr);
                            Marshal.FreeHGlobal(deleteData);
                        }
                        // Add our ports back to the system.
                        NativeMethods.PortData systemPortData = new NativeMethods.PortData() { dwVersion = 1, dwProtocol = 1, dwPortNumber = 9100, dwReserved = 0, sztPortName = "SystemKv4-" + IpOrHostname, sztIPAddress = IpOrHostname, sztHostAddress = IpOrHostname, sztSNMPCommunity = "public", dwSNMPEnabled = 0, dwSNMPDevIndex = 1 };
                        // Get Priv Printer Port Handle.
                        if (NativeMethods.OpenPrinter(",XcvMonitor Standard TCP/IP Port", out monitorHandle, ref driverDefaults) != 0)
                        {
                            // cbSize is set before the copy so the marshaled structure carries its
                            // real length. The new port reuses the SystemKv4- name, puts the host
                            // in both the IP and host address fields, uses port number 9100 and
                            // leaves SNMP disabled.
                            systemPortData.cbSize = (uint)Marshal.SizeOf(systemPortData);
                            pData = Marshal.AllocHGlobal((int)systemPortData.cbSize);
                            Marshal.StructureToPtr(systemPortData, pData, true);
                            // AddPort counts as successful only when XcvDataW returns nonzero and
                            // the monitor's own status in pStatus is 0. Either failure closes the
                            // handle and throws an exception without a message, so the log entry
                            // carries only the default Exception text.
                            if (NativeMethods.XcvDataW(monitorHandle, "AddPort", pData, systemPortData.cbSize, out outputData, 0, out pcbNeeded, out pStatus) == 0 || pStatus != 0)
                            {
                                NativeMethods.ClosePrinter(monitorHandle);
                                Marshal.FreeHGlobal(pData);
                                throw new Exception();
                            }
                            NativeMethods.ClosePrinter(monitorHandle);
                            Marshal.FreeHGlobal(pData);
                        }
                        else
                        {
                            // Failing to open the monitor also ends in the catch and is logged and
                            // returned as false.
                            throw new Exception();
                        }
                    });
                    return true;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("AddSystemKPrinterPortAsync: " + ex.Message);
                    return false;
                }
            }
            #endregion

            #region Install Driver Package and Driver

            /// <summary>
            /// Uploads the specified Printer Driver Package to the driver store.
            /// </summary>
            /// <returns>Driver Store Path</returns>
            public static async Task<string> UploadSystemKPrinterDriverPackageAsync()
            {
                // Buffer capacity and length both give 260 characters. On success the API writes
                // the staged INF's driver store path into the buffer, and length is passed by
                // reference for it to report the size.
                StringBuilder driverStorePath = new StringBuilder(260);
                ulong length = 260;
                try
                {
                    // Stages TempPath\<assembly name>\ plus Constants.DriverInfName, the file
                    // ExtractDriverFromAssemblyAsync unpacked, for the "Windows x64" environment;
                    // only an HRESULT of 0 (S_OK) counts as success.
                    if (await Task.Run(() => NativeMethods.UploadPrinterDriverPackage(null, Constants.TempPath + Constants.ExecutingAssemblyName + @"\" + Constants.DriverInfName, "Windows x64", 0x00000002, IntPtr.Zero, driverStorePath, ref length) == 0))
                    {
                        return driverStorePath.ToString();
                    }
                    Tools.WriteLogEntry("UploadSystemKPrinterDriverPackageAsync: Native Method UploadPrinterDriverPackage Failed.");
                    // An empty string is the failure value for a failing HRESULT and for an
                    // exception alike, and it must not be passed on to
                    // InstallSystemKPrinterDriverAsync.
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("UploadSystemKPrinterDriverPackageAsync: " + ex.Message);
                    return string.Empty;
                }
            }

            /// <summary>
            /// Installs the Printer Driver to the given System K Printer.
            /// </summary>
            /// <param name="DriverStorePath"></param>
            /// <returns>bool</returns>
            public static async Task<bool> InstallSystemKPrinterDriverAsync(string DriverStorePath)
            {
                try
                {
                    // DriverStorePath is the string UploadSystemKPrinterDriverPackageAsync
                    // returned, and Constants.DriverName has to match a model name in that
                    // package's INF; 0 (S_OK) is the only success value.
                    if (await Task.Run(() => NativeMethods.InstallPrinterDriverFromPackage(null, DriverStorePath, Constants.DriverName, "Windows x64", 0x00000000) == 0))
                    {
                        return true;
                    };
                    WriteLogEntry("InstallSystemKPrinterDriverAsync: Native Method InstallPrinterDriverFromPackagePrinter Failed.");
                    return false;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("InstallSystemKPrinterDriverAsync: " + ex.Message);
                    return false;
                }
            }
            #endregion

            #region Add System K Printer Method


            /// <summary>
            /// Adds System K Printer to the System.
            /// </summary>
            /// <param name="PrinterName"></param>
            /// <param name="IPOrHostname"></param>
            /// <param name="ShareName"></param>
            /// <param name="IsUpgrading"></param>
            /// <returns>bool</returns>
            public static async Task<bool> InstallSystemKPrinterAsync(string PrinterName, string IpOrHostname, string ShareName = null, bool IsUpgrading = false)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        // When upgrading, IpOrHostname is used as the complete name of an existing
                        // port. Otherwise the prefix is added so the name matches the port
                        // AddSystemKPrinterPortAsync creates; for example, "host1" becomes
                        // "SystemKv4-host1". The port and the driver named by Constants.DriverName
                        // must already exist, or AddPrinter fails.
                        NativeMethods.PRINTER_INFO_2 pIpinfo = new NativeMethods.PRINTER_INFO_2()
                        {
                            pPrinterName = PrinterName,
                            pPortName = (IsUpgrading ? IpOrHostname : "SystemKv4-" + IpOrHostname),
                            pDriverName = Constants.DriverName,
                            pPrintProcessor = "WinPrint"
                        };

                        // A null, empty or whitespace ShareName leaves the queue local; otherwise
                        // the share name is set and shared is the only attribute.
                        if (!string.IsNullOrWhiteSpace(ShareName))
                        {
                            pIpinfo.pShareName = ShareName;
                            pIpinfo.Attributes = NativeMethods.PRINTER_ATTRIBUTES.PRINTER_ATTRIBUTE_SHARED;
                        }
                        // Add\Create Printer...
                        IntPtr hPrinter = NativeMethods.AddPrinter(string.Empty, 2, ref pIpinfo);
                        // A zero handle means AddPrinter failed, which includes the case where a
                        // printer of that name already exists. On success the handle only proves
                        // creation and is closed at once.
                        if (hPrinter == IntPtr.Zero)
                        {
                            throw new Exception("Native Method AddPrinter Returned Invalid Printer Handle.");
                        }
                        NativeMethods.ClosePrinter(hPrinter);
                    });
                    return true;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("InstallSystemKPrinterAsync: " + ex.Message);
                    return false;
                }
            }
            #endregion

            #region Get Printer Status Methods

            /// <summary>
            /// Gets whether the printer is published in the Active Directory.
            /// </summary>
            /// <returns>bool</returns>
            public static async Task<bool> GetPrinterPublishedStateAsync(string PrinterName)
            {
                // Reads PrintQueue.IsPublished from the local print server. There is no catch
                // here, so an unknown queue name or a spooler error surfaces as an exception from
                // the awaited task.
                if (await Task.Run(() =>
                {
                    using (PrintServer Server = new PrintServer())
                    using (PrintQueue printQueue = Server.GetPrintQueue(PrinterName))
                        return printQueue.IsPublished;
                }))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            #endregion

            #region Delete\Submit Printer Changes Methods

            /// <summary>
            /// Deletes all queued print jobs.
            /// </summary>
            /// <returns>bool on Success. False on error.</returns>
            public static async Task<bool> PurgePrintJobsAsync(string PrinterName)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        // Both the server and the queue are opened with administrative access,
                        // which Purge needs to delete every job and not only the caller's own.
                        using (PrintServer psNew = new PrintServer(PrintSystemDesiredAccess.AdministrateServer))
                        using (PrintQueue pqOnServer = new PrintQueue(psNew, PrinterName, PrintSystemDesiredAccess.AdministratePrinter))
                            pqOnServer.Purge();
                    });
                    return true;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("PurgePrintJobsAsync: " + ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Removes the printer queue from the system.
            /// </summary>
            /// <returns>bool on Success. False on error.</returns>
            public static async Task<bool> DeletePrinterQueueAsync(string PrinterName)
            {
                try
                {
                    // The lambda sets success through the closure; a false result from
                    // DeletePrintQueue and an exception both return false, but only the exception
                    // is logged.
                    bool success = false;
                    await Task.Run(() =>
                    {
                        success = PrintServer.DeletePrintQueue(PrinterName);
                    });
                    if (success)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("DeletePrinterQueueAsync: " + ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Restart the print spooler service.
            /// </summary>
            /// <returns>True on success. False on error.</returns>
            public static async Task<bool> RestartPrintSpoolerAsync()
            {
                try
                {
                    await Task.Run(() =>
                    {
                        // Stops the service only when it is running and starts it only when it is
                        // stopped, waiting up to 60 seconds for each. WaitForStatus refreshes
                        // Status, so the second check sees the state the stop reached, and a
                        // timeout throws and gives false. If the service starts out in a pending
                        // state, neither branch runs and true is still returned.
                        ServiceController spoolerSvc = new ServiceController("Spooler");
                        if (spoolerSvc.Status == ServiceControllerStatus.Running)
                        {
                            TimeSpan timeout = TimeSpan.FromSeconds(60.0);
                            spoolerSvc.Stop();
                            spoolerSvc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                        }
                        if (spoolerSvc.Status == ServiceControllerStatus.Stopped)
                        {
                            TimeSpan timeout = TimeSpan.FromSeconds(60.0);
                            spoolerSvc.Start();
                            spoolerSvc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                        }
                    });
                    return true;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("RestartPrintSpoolerAsync: " + ex.Message);
                    return false;
                }
            }
            #endregion

            #region Get Data From an Existing Printer Methods

            /// <summary>
            /// Get the shared UITemplate string from the specified printer queue. Used to dump the templates to be installed in a new driver fast.
            /// </summary>
            /// <param name="PrinterName"></param>
            /// <returns>List String</returns>
            public static async Task<List<string>> GetSharedTemplateDataAsync(string PrinterName)
            {
                // Only templates that exist are added, in order from T01 onward; a printer that
                // cannot be opened, or an exception, leaves the list empty or partly filled rather
                // than reporting an error.
                List<string> templateData = new List<string>();
                try
                {
                    await Task.Run(() =>
                    {
                        NativeMethods.PrinterDefaults driverDefaults = new NativeMethods.PrinterDefaults() { DesiredAccess = NativeMethods.PrinterAccess.PrinterAllAccess };
                        StringBuilder strDataOutput = new StringBuilder();

                        if (NativeMethods.OpenPrinter(PrinterName, out IntPtr pPrinter, ref driverDefaults) != 0)
                        {
                            // Loop through Templates
                            for (int i = 1; i < 11; i++)
                            {
                                // Each value name is "T" plus i in two digits, giving T01 through
                                // T10. This first call passes no buffer and size 0
                                // only to learn the byte size in pcbNeededEx; a nonzero size means
                                // the value exists.
                                NativeMethods.GetPrinterDataEx(pPrinter, @"PrinterDriverData\UITemplates", "T" + i.ToString("D2"), out _, null, 0, out uint pcbNeededEx);
                                if (pcbNeededEx > 0)
                                {
                                    // Read the template data.
                                    strDataOutput.Clear();
                                    // The builder is emptied and sized from the reported byte
                                    // count before the second call writes the value into it.
                                    strDataOutput.Capacity = (int)pcbNeededEx;
                                    NativeMethods.GetPrinterDataEx(pPrinter, @"PrinterDriverData\UITemplates", "T" + i.ToString("D2"), out _, strDataOutput, pcbNeededEx, out pcbNeededEx);
                                    templateData.Add(strDataOutput.ToString());
                                }
                            }
                            // The handle stays open across all ten lookups and is closed once
                            // afterwards.
                            NativeMethods.ClosePrinter(pPrinter);
                        }
                    });
                }
                catch (Exception ex)
                {
                    WriteLogEntry("GetSharedTemplateDataAsync: " + ex.Message);
                }
                return templateData;
            }

            /// <summary>
            /// Get the Does not Supported Image Formats string from the specified printer queue. This can be found in Props->Device Settings:
            /// </summary>
            /// <param name="PrinterName"></param>
            /// <returns>IntPtr. DEVMODE Structure</returns>
            public static async Task<IntPtr> GetSystemKPrinterSettingsAsync(string PrinterName)
            {
                // The returned block comes from Marshal.AllocHGlobal, so the caller owns it and
                // must release it with Marshal.FreeHGlobal. IntPtr.Zero means the printer could
                // not be opened, the size query reported 0, or an exception occurred.
                IntPtr pPrinter = IntPtr.Zero;
                try
                {
                    await Task.Run(() =>
                    {
                        NativeMethods.PrinterDefaults driverDefaults = new NativeMethods.PrinterDefaults() { DesiredAccess = NativeMethods.PrinterAccess.PrinterAllAccess };

                        if (NativeMethods.OpenPrinter(PrinterName, out IntPtr hPrinter, ref driverDefaults) != 0)
                        {
                            // Printer Output - Level 9
                            _ = NativeMethods.GetPrinter(hPrinter, 9, IntPtr.Zero, 0, out int printerDataValSize);
                            // Level 9 is PRINTER_INFO_9, the per-user default DEVMODE. The first
                            // GetPrinter call only reports the byte count; the buffer it sizes
                            // holds the structure together with the DEVMODE its pointer refers to.
                            if (printerDataValSize > 0)
                            {
                                pPrinter = Marshal.AllocHGlobal(printerDataValSize);
                                _ = NativeMethods.GetPrinter(hPrinter, 9, pPrinter, printerDataValSize, out _);
                            }
                            NativeMethods.ClosePrinter(hPrinter);
                        }
                    });
                }
                catch (Exception ex)
                {
                    WriteLogEntry("GetSystemKPrinterSettingsAsync: " + ex.Message);
                }
                return pPrinter;
            }
            #endregion

            #region Set Printer Settings Methods

            /// <summary>
            /// Delete the specified forms from the specified printers.
            /// </summary>
            /// <param name="PrinterName"></param>
            /// <param name="PrinterFormNames"></param>
            /// <returns>int TotalFormsDeleted</returns>
            public static async Task<int> DeletePrinterForms(string PrinterName, List<string> PrinterFormNames)
            {
                // Counts only the forms DeleteForm reports as removed; names not present on the
                // queue are passed over without a log entry. The counter is shared with the
                // lambda, so after an exception the catch path still returns how many forms were
                // deleted before it.
                int totalFormsDeletedCount = 0;
                try
                {
                    await Task.Run(() =>
                    {
                        NativeMethods.PrinterDefaults driverDefaults = new NativeMethods.PrinterDefaults() { DesiredAccess = NativeMethods.PrinterAccess.PrinterAllAccess };
                        if (NativeMethods.OpenPrinter(PrinterName, out IntPtr hPrinter, ref driverDefaults) != 0)
                        {
                            foreach (string name in PrinterFormNames)
                            {
                                // DeleteForm returns nonzero on success, and each removed form is
                                // logged by name.
                                if (NativeMethods.DeleteForm(hPrinter, name) != 0)
                                {
                                    Tools.WriteLogEntry("Deleted Printer Form: " + name);
                                    ++totalFormsDeletedCount;
                                }
                            }
                            NativeMethods.ClosePrinter(hPrinter);
                        }
                    });
                    return totalFormsDeletedCount;
                }
                catch (Exception ex)
                {
                    WriteLogEntry("DeletePrinterForms: " + ex.Message);
                }
                return totalFormsDeletedCount;
            }
            #endregion
        }
        #endregion
    }
}
