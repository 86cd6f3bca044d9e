/*
 * Drives the installer window. It keeps the list of printers found on the network, the chosen
 * install mode, and the status and progress texts, and it runs the install sequence. The
 * constructor binds a shared UDP socket and starts a background receive loop, then sends a request
 * built by CreateRequest to an IPv6 multicast group and to the IPv4 broadcast address. Each
 * matching reply adds a FenroNixPrinter to the list. Selecting a printer or typing an address goes
 * through the validators into CanInstall, and InstallCommand runs DoInstallation, which calls
 * PrinterDriverOperations step by step and stops at the first step that fails.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using TalleVio;
using TalleVio.Models;
using TalleVio.Properties;
using static TalleVio.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Printing;
using System.Text;
using System.Threading.Tasks;

namespace TalleVio.ViewModels
{
    public class VMDriverInstance : ViewModelBase
    {
        #region  Public Properties

        public static readonly string LocalQueuesPropertyName = Tools.GetMemberName<VMDriverInstance, List<PrintQueue>>(x => x.LocalQueues);

        /// <summary>
        /// Existing print queues handed in by the constructor; DoInstallation deletes each of them
        /// and later recreates them from their Name, QueuePort and ShareName.
        /// </summary>
        private List<PrintQueue> _localQueues;
        public List<PrintQueue> LocalQueues
        {
            get
            {
                return _localQueues;
            }
            set
            {
                if (_localQueues == value) { return; }
                _localQueues = value;
                RaisePropertyChanged(LocalQueuesPropertyName);
            }
        }

        public static readonly string PrintersPropertyName = Tools.GetMemberName<VMDriverInstance, ObservableCollection<FenroNixPrinter>>(x => x.Printers);

        /// <summary>
        /// Gets or sets the printers.
        /// </summary>
        /// <value>
        /// The printers.
        /// </value>
        public ObservableCollection<FenroNixPrinter> Printers
        {
            // Every read sorts the collection in place by the address string and returns it, so
            // the view keeps the instance it is bound to. Sorting is by text, so an address
            // ending in .10 comes before one ending in .9.
            get
            {
                List<FenroNixPrinter> sorted = _printers.OrderBy(i => i.PrinterIpAddress).ToList();
                for (int index = 0; index < sorted.Count; index++)
                    if (_printers[index] != sorted[index]) { _printers.Move(_printers.IndexOf(sorted[index]), index); }
                return _printers;
            }
            set
            {
                if (_printers == value) { return; }
                _printers = value;
                RaisePropertyChanged(PrintersPropertyName);
                InstallCommand.RaiseCanExecuteChanged();


            }
        }

        /// <summary>
        /// The <see cref="SelectedPrinter" /> property's name.
        /// </summary>
        public static readonly string SelectedPrinterPropertyName = Tools.GetMemberName<VMDriverInstance, FenroNixPrinter>(x => x.SelectedPrinter);

        private FenroNixPrinter _selectedPrinter;

        public FenroNixPrinter SelectedPrinter
        {
            get
            {
                return _selectedPrinter;
            }

            set
            {
                if (_selectedPrinter == value)
                {
                    return;
                }
                // The hostname is cleared before the new value is stored, so the previous
                // printer's name is gone while the new lookup runs.
                DnsHostname = "";
                _selectedPrinter = value;
                RaisePropertyChanged(SelectedPrinterPropertyName);
                // The reverse lookup runs on the thread pool. It resolves the captured value while
                // the null check reads the field, and an exception from GetHostEntry only faults
                // the discarded task, leaving DnsHostname empty. A lookup that ends after another
                // printer was selected is dropped.
                var _ = Task.Run(() =>
                {
                    if (_selectedPrinter != null)
                    {
                        string hostName = Dns.GetHostEntry(value.PrinterIpAddress).HostName;
                        if (_selectedPrinter == value) { DnsHostname = hostName; }
                    }
                });

                InstallCommand.RaiseCanExecuteChanged();

            }
        }
        /// <summary>
        /// The <see cref="ManualIp" /> property's name.
        /// </summary>
        public static readonly string ManualIpPropertyName = Tools.GetMemberName<VMDriverInstance, string>(x => x.ManualIp);

        /// <summary>
        /// Text typed in manual mode; ValidateManualIp copies it into
        /// SelectedPrinter.PrinterIpAddress, which DoInstallation uses as the port address for a
        /// new queue.
        /// </summary>
        private string _manualIp;

        public string ManualIp
        {
            get
            {
                return _manualIp;
            }

            set
            {
                if (_manualIp == value) { return; }
                _manualIp = value;
                RaisePropertyChanged(ManualIpPropertyName);


            }
        }

        public static readonly string DnsHostnamePropertyName = Tools.GetMemberName<VMDriverInstance, string>(x => x.DnsHostname);

        /// <summary>
        /// Filled by background reverse lookups in the SelectedPrinter setter and in
        /// ValidateManualIp, so it can change shortly after the selection does.
        /// </summary>
        private string _dnsHostname;

        public string DnsHostname
        {
            get
            {
                return _dnsHostname;
            }

            set
            {
                if (_dnsHostname == value)
                {
                    return;
                }
                _dnsHostname = value;
                RaisePropertyChanged(DnsHostnamePropertyName);

            }
        }

        /// <summary>
        /// The <see cref="Status" /> property's name.
        /// </summary>
        public static readonly string StatusPropertyName = Tools.GetMemberName<VMDriverInstance, string>(x => x.Status);

        private string _status;

        public string Status
        {
            get
            {
                return _status;
            }

            set
            {
                if (_status == value)
                {
                    return;
                }
                _status = value;
                RaisePropertyChanged(StatusPropertyName);

            }
        }

        public static readonly string WarningPropertyName = Tools.GetMemberName<VMDriverInstance, string>(x => x.Warning);

        /// <summary>
        /// Set by ValidatePrinterName; any non-blank value makes CanInstall return false in
        /// automatic mode only.
        /// </summary>
        private string _warning;

        public string Warning
        {
            get
            {
                return _warning;
            }

            set
            {
                if (_warning == value)
                {
                    return;
                }
                _warning = value;
                RaisePropertyChanged(WarningPropertyName);

            }
        }


        public static readonly string PleaseEnterTextPropertyName = Tools.GetMemberName<VMDriverInstance, string>(x => x.PleaseEnterText);

        /// <summary>
        /// Prompt shown in manual mode while no address is entered; any non-blank value makes
        /// CanInstall return false in manual mode.
        /// </summary>
        private string _pleaseEnterText;

        public string PleaseEnterText
        {
            get
            {
                return _pleaseEnterText;
            }

            set
            {
                if (_pleaseEnterText == value)
                {
                    return;
                }
                _pleaseEnterText = value;
                RaisePropertyChanged(PleaseEnterTextPropertyName);

            }
        }

        /// <summary>
        /// The <see cref="Progress" /> property's name.
        /// </summary>
        public static readonly string ProgressPropertyName = Tools.GetMemberName<VMDriverInstance, int>(x => x.Progress);

        /// <summary>
        /// Percentage set by DoInstallation, mostly in steps of ten; the per-queue increments after
        /// 80 are added, not assigned.
        /// </summary>
        private int _progress;

        public int Progress
        {
            get
            {
                return _progress;
            }

            set
            {
                if (_progress == value)
                {
                    return;
                }
                _progress = value;
                RaisePropertyChanged(ProgressPropertyName);

            }
        }
        /// <summary>
        /// The <see cref="Installing" /> property's name.
        /// </summary>
        public static readonly string InstallingPropertyName = Tools.GetMemberName<VMDriverInstance, bool>(x => x.Installing);

        /// <summary>
        /// True while DoInstallation runs, which makes CanInstall return false; it is set back to
        /// false when the run ends, whether it succeeded or failed.
        /// </summary>
        private bool _installing = false;

        public bool Installing
        {
            get
            {
                return _installing;
            }
            set
            {
                if (_installing == value)
                {
                    return;
                }
                _installing = value;
                RaisePropertyChanged(InstallingPropertyName);
                InstallCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The <see cref="AutomaticInstallation" /> property's name.
        /// </summary>
        public static readonly string AutomaticInstallationPropertyName = Tools.GetMemberName<VMDriverInstance, bool>(x => x.AutomaticInstallation);

        /// <summary>
        /// The constructor and ChangeInstallationType always set this flag and ManualInstallation
        /// to opposite values; CanInstall checks this one first.
        /// </summary>
        private bool _automaticInstallation = false;

        public bool AutomaticInstallation
        {
            get
            {
                return _automaticInstallation;
            }

            set
            {
                if (_automaticInstallation == value)
                {
                    return;
                }
                _automaticInstallation = value;
                RaisePropertyChanged(AutomaticInstallationPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ManualInstallation" /> property's name.
        /// </summary>
        public static readonly string ManualInstallationPropertyName = Tools.GetMemberName<VMDriverInstance, bool>(x => x.ManualInstallation);

        private bool _manualInstallation = false;

        public bool ManualInstallation
        {
            get
            {
                return _manualInstallation;
            }

            set
            {
                if (_manualInstallation == value) { return; }
                _manualInstallation = value;
                RaisePropertyChanged(ManualInstallationPropertyName);
            }
        }

        private RelayCommand _discoverCommand;

        /// <summary>
        /// Sends the discovery request again; replies arrive through the receive loop
        /// DoPrinterDiscovery started, so no new listener is created.
        /// </summary>
        public RelayCommand DiscoverCommand
        {
            get
            {
                return _discoverCommand
                    ?? (_discoverCommand = new RelayCommand(() =>   SendBroadcasts()));
            }
        }

        private RelayCommand<bool> _installationTypeCommand;


        /// <summary>
        /// The bool argument selects automatic mode when true and manual mode when false.
        /// </summary>
        public RelayCommand<bool> InstallationTypeCommand
        {
            get
            {
                return _installationTypeCommand
                    ?? (_installationTypeCommand = new RelayCommand<bool>((obj) =>  
                   ChangeInstallationType (obj) ));
            }
        }

        private RelayCommand _validatePrinterNameCommand;

        public RelayCommand ValidatePrinterNameCommand
        {
            get
            {
                return _validatePrinterNameCommand
                    ?? (_validatePrinterNameCommand = new RelayCommand(() => ValidatePrinterName ()));
            }
        }

        private RelayCommand _validateManualIpCommand;

        public RelayCommand ValidateManualIpCommand
        {
            get
            {
                return _validateManualIpCommand
                    ?? (_validateManualIpCommand = new RelayCommand(() => ValidateManualIp ()));
            }
        }
        private RelayCommand _installCommand;
       
        
        /// <summary>
        /// CanExecute is CanInstall, so the setters and validators that change its inputs call
        /// RaiseCanExecuteChanged.
        /// </summary>
        public RelayCommand InstallCommand
        {
            get
            {
                return _installCommand
                    ?? (_installCommand = new RelayCommand(() => DoInstallation(), () => CanInstall()));
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Static, so one dual-stack UDP socket is shared by every instance; DoPrinterDiscovery
        /// binds it and SendBroadcasts sends from it, so replies come back to the bound port.
        /// </summary>
        protected static Socket discoveryServer = new Socket(SocketType.Dgram, ProtocolType.Udp);

        /// <summary>
        /// Serves both as the bind address (any IPv6 address, port 0 for a system-chosen port) and
        /// as the ref argument that ReceiveFrom overwrites with each reply's sender.
        /// </summary>
        protected static EndPoint discoveredEndPoint = new IPEndPoint(IPAddress.IPv6Any, 0);

        protected static IPEndPoint v4Broadcast = new IPEndPoint(IPAddress.Broadcast, 161);

        /// <summary>
        /// ScopeId is assigned in SendBroadcasts before each send.
        /// </summary>
        protected static IPEndPoint v6Multicast = new IPEndPoint(IPAddress.Parse("FF02::1"), 161);

        #endregion
        #region Private Fields
        private readonly IDialogService dialogService = new DialogService();

       

        /// <summary>
        /// Written by the discovery loop on a background thread and replaced by every read of
        /// Printers.
        /// </summary>
        private ObservableCollection<FenroNixPrinter> _printers = new ObservableCollection<FenroNixPrinter>();
        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VMDriverInstance" /> class.
        /// </summary>
        public VMDriverInstance(List <PrintQueue > LocalQueues)
        {
            AutomaticInstallation = true;
            ManualInstallation = false;
            this.LocalQueues = LocalQueues;
            // DoPrinterDiscovery must set the dual-stack option and bind the shared socket before
            // SendBroadcasts first sends from it. Because the socket is static, each further
            // instance would bind it again.
            DoPrinterDiscovery();
            SendBroadcasts();
            Installing = false;
            Status = Resources.ResourceManager.GetString("Ready", System.Globalization.CultureInfo.CurrentUICulture);


        }

        #endregion
        #region Public Methods

        private async void DoInstallation()
        {
            // Progress runs 10, then 20 (only with existing queues), 30 through 70, then 80 plus
            // per-queue steps, then 100. Each failure shows a message box, sets Status to the
            // failure text, clears Installing so the install can be retried, and returns.
            Installing = true;
            Progress = 10;
            // Existing queues are emptied and removed before the driver is installed; with none,
            // the run goes straight to extraction.
            if(LocalQueues.Count >0)
            {
                Status = Resources.ResourceManager.GetString("Status20", System.Globalization.CultureInfo.CurrentUICulture);
                Progress = 20;
               
                foreach(var localQueue in LocalQueues)
                {
                    // Jobs are purged before the published check, so a published queue has already
                    // lost its jobs when the run stops.
                    await PrinterDriverOperations.PurgePrintJobsAsync(localQueue.Name);
                    if (await PrinterDriverOperations.GetPrinterPublishedStateAsync(localQueue.Name))
                    {
                        dialogService.ShowMessageBox(localQueue.Name + " " + Resources.ResourceManager.GetString("PrinterIsPublished", System.Globalization.CultureInfo.CurrentUICulture), Resources.ResourceManager.GetString("Failure"));
                        Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                        Installing = false;
                        return;
                    }
                    // Forms listed in Constants.PrinterForms are removed before the queue, and
                    // their result is not checked. A failed queue deletion ends the run with the
                    // earlier queues already deleted.
                    await PrinterDriverOperations.DeletePrinterForms(localQueue.Name, Constants.PrinterForms);
                    if (! await PrinterDriverOperations.DeletePrinterQueueAsync(localQueue.Name))
                    {
                        dialogService.ShowMessageBox(localQueue.Name + " " + Resources.ResourceManager.GetString("DriverPrepUpdateFailure", System.Globalization.CultureInfo.CurrentUICulture), Resources.ResourceManager.GetString("Failure"));
                        Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                        Installing = false;
                        return;
                    }
                    
                }

                
                // The spooler restart runs once, after all queues are gone, and a false result
                // stops the run.
                if (!await PrinterDriverOperations.RestartPrintSpoolerAsync())
                {

                    dialogService.ShowMessageBox( Resources.ResourceManager.GetString("DriverPrepUpdateFailure", System.Globalization.CultureInfo.CurrentUICulture), Resources.ResourceManager.GetString("Failure"));
                    Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                    Installing = false;
                    return;
                }
                

            }

            Status = Resources.ResourceManager.GetString("Status30", System.Globalization.CultureInfo.CurrentUICulture);
            Progress = 30;
            if (!await PrinterDriverOperations.ExtractDriverFromAssemblyAsync())
            {

                dialogService.ShowMessageBox(Resources.ResourceManager.GetString("ExtractFilesFailure", System.Globalization.CultureInfo.CurrentUICulture), Resources.ResourceManager.GetString("Failure"));
                Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                Installing = false;
                return;
            }

            Status = Resources.ResourceManager.GetString("Status40", System.Globalization.CultureInfo.CurrentUICulture);
            Progress = 40;
            // A new port is created only when no existing queue has the selected model's name,
            // compared ignoring case; otherwise the recreated queue reuses its old port name at
            // the 60% step.
            if (!LocalQueues.Any(x => x.Name.ToUpperInvariant() == SelectedPrinter.PrinterModel.ToUpperInvariant()))
            {
                if (!await PrinterDriverOperations.AddSystemKPrinterPortAsync(SelectedPrinter.PrinterIpAddress))
                {

                    dialogService.ShowMessageBox(Resources.ResourceManager.GetString("PortCreationFailure", System.Globalization.CultureInfo.CurrentUICulture), Resources.ResourceManager.GetString("Failure"));
                    Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                    Installing = false;
                    return;

                }
            }


            Status = Resources.ResourceManager.GetString("Status50", System.Globalization.CultureInfo.CurrentUICulture);
            Progress = 50;
            // A blank path from the upload counts as failure; otherwise the returned path is
            // handed to the driver install.
            string DriverFile = await PrinterDriverOperations.UploadSystemKPrinterDriverPackageAsync();
            if (string.IsNullOrWhiteSpace(DriverFile))
            {
                dialogService.ShowMessageBox(Resources.ResourceManager.GetString("DriverInstallFailure", System.Globalization.CultureInfo.CurrentUICulture)+" "+Constants.DriverName,   Resources.ResourceManager.GetString("Failure"));
                Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                Installing = false;
                return;
            }
            if(!await PrinterDriverOperations .InstallSystemKPrinterDriverAsync(DriverFile))
            {
                dialogService.ShowMessageBox(Resources.ResourceManager.GetString("DriverInstallFailure", System.Globalization.CultureInfo.CurrentUICulture)+" "+ Constants.DriverName, Resources.ResourceManager.GetString("Failure"));
                Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                Installing = false;
                return;
            }


            Status = Resources.ResourceManager.GetString("Status60", System.Globalization.CultureInfo.CurrentUICulture);
            Progress = 60;
            // If a queue named like the selected model existed, it is recreated with its own port
            // name, share name and a final argument of true, and Single throws if more than one
            // name matches ignoring case. Otherwise a new queue is named after the model, with the
            // printer's address as port and no share.
            if (LocalQueues.Any(x => x.Name.ToUpperInvariant() == SelectedPrinter.PrinterModel.ToUpperInvariant()))
            {
                var selectedQueue = LocalQueues.Where(x => x.Name.ToUpperInvariant() == SelectedPrinter.PrinterModel.ToUpperInvariant()).Single();
                if (!await PrinterDriverOperations .InstallSystemKPrinterAsync(selectedQueue.Name, selectedQueue.QueuePort.Name, string.IsNullOrWhiteSpace (selectedQueue.ShareName) ? null : selectedQueue.ShareName, true))                
                {
                    dialogService.ShowMessageBox(Resources.ResourceManager.GetString("PrinterInstallFailure", System.Globalization.CultureInfo.CurrentUICulture)+" " + selectedQueue.Name, Resources.ResourceManager.GetString("Failure"));
                    Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                    Installing = false;
                    return;
                }
              
         
            }
            else
            {
                if (!await PrinterDriverOperations.InstallSystemKPrinterAsync(SelectedPrinter.PrinterModel, SelectedPrinter.PrinterIpAddress, null, false))                
                {
                    dialogService.ShowMessageBox(Resources.ResourceManager.GetString("PrinterInstallFailure", System.Globalization.CultureInfo.CurrentUICulture)+" " + SelectedPrinter.PrinterModel, Resources.ResourceManager.GetString("Failure"));
                    Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                    Installing = false;
                    return;
                }
                
            }
            Progress = 70;

            // The remaining old queues are recreated from their stored port and share; the
            // selected model's queue is excluded because it was recreated above.
            if (LocalQueues.Count>0 )
            {
                Status = Resources.ResourceManager.GetString("Status70", System.Globalization.CultureInfo.CurrentUICulture);
                Progress = 80;
                foreach (var localQueue in LocalQueues.Where(x => x.Name.ToUpperInvariant() != SelectedPrinter.PrinterModel.ToUpperInvariant()))
                {
                   
                    if (!await PrinterDriverOperations.InstallSystemKPrinterAsync(localQueue.Name, localQueue.QueuePort.Name, string.IsNullOrWhiteSpace(localQueue.ShareName) ? null : localQueue.ShareName, true))
                    {
                        dialogService.ShowMessageBox(Resources.ResourceManager.GetString("PrinterInstallFailure", System.Globalization.CultureInfo.CurrentUICulture) + " " + localQueue.Name, Resources.ResourceManager.GetString("Failure"));
                        Status = Resources.ResourceManager.GetString("Failure", System.Globalization.CultureInfo.CurrentUICulture);
                        Installing = false;
                        return;
                    }
                   
                    // The 20 points from 80 to 100 are shared among the queues, in whole points.
                    Progress += (int)Math.Round(20.0 / LocalQueues.Count);
                }
            }
            Status = Resources.ResourceManager.GetString("Success", System.Globalization.CultureInfo.CurrentUICulture); 
            
                 Progress = 100;
            Installing = false;
        }


        /// <summary>
        /// Sends the same request first to the IPv6 multicast group and then to the IPv4 broadcast
        /// address. Each send has its own try, so a failed one is logged and the other still goes.
        /// </summary>
        private void SendBroadcasts()
        {
            // The multicast endpoint takes the ScopeId of the first IPv6 address GetV6EndPoint
            // finds, or 0 when it finds none; GetV6EndPoint enumerates the interfaces on each of
            // its two calls.
            v6Multicast.Address.ScopeId = (GetV6EndPoint() != null) ? GetV6EndPoint().Address.ScopeId : 0;           
            try
            {
                discoveryServer.SendTo(CreateRequest("get", "public", "1.3.6.1.4.1.2699.1.2.1.2.1.1.3.1"), v6Multicast);
            }
            catch (Exception ex)
            {
                Tools.WriteLogEntry("Send Broadcasts: " + ex.Message);
            }
            try
            {
                discoveryServer.SendTo(CreateRequest("get", "public", "1.3.6.1.4.1.2699.1.2.1.2.1.1.3.1"), v4Broadcast);
            }
            catch (Exception ex)
            {

                Tools.WriteLogEntry("Send Broadcasts: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the request in a 1024-byte buffer. The object id arcs are encoded into MIBid
        /// first, then the headers, community, request fields and encoded id are written at
        /// SNMPIdx, which advances one byte per write. Only the SNMPIdx bytes written are returned
        /// and sent.
        /// </summary>
        private byte[] CreateRequest(string request, string community, string mibstring)
        {
            byte[] SNMPPacket = new byte[1024];
            byte[] tEncoded;
            List<byte> MIBid = new List<byte>(1024);
            int Index;
            int commlen = community.Length;
            string[] MIBObjects = mibstring.Split('.');
            int MIBlen = MIBObjects.Length;
            int octetlen = 0, temp, i;
            int endidx = MIBlen;
            int SNMPIdx = 0;
            for (i = 0; i < endidx; i++)
            {
                // Convert.ToInt16 throws for an empty or non-numeric arc or one above 32767.
                temp = Convert.ToInt16(MIBObjects[i]);
                // Each arc is encoded base-128, most significant group first, with the high bit
                // set on every byte but the last. i + octetlen equals the list's count at this
                // point and stays fixed while the arc loops, so each higher 7-bit group is
                // inserted before the earlier ones. Example: 2699 = 21*128 + 11. The low byte 0x8B
                // is inserted, then 21 becomes 0x95 in front of it, and clearing the last byte's
                // high bit gives 0x95 0x0B.
                octetlen = (MIBid.Count - i);
                while (temp != 0)
                {
                    // Only byte 0 is used, which is the low byte on a little-endian machine; its
                    // top bit is then forced on as the continuation flag.
                    tEncoded = BitConverter.GetBytes(temp);

                    //if high order bit is not set, set high order bit.  
                    if ((tEncoded[0] & 128) == 0)
                        tEncoded[0] |= 0x80;
                    MIBid.Insert(i + octetlen, tEncoded[0]);
                    temp >>= 7;   //shift for next group  
                }
                //turn off high bit in last element of group.  
                MIBid[MIBid.Count - 1] = (byte)(MIBid[MIBid.Count - 1] & 0x7f);
            }
            //build SNMP packet  
            Index = 29 + commlen + MIBlen; //size of SNMP packet - (SEQ + Header)  
            //header  
            SNMPPacket[SNMPIdx++] = 0x30;//header  
            // Index - 2 is the length after the two header bytes. With community "public" (6
            // characters) and the 15-arc id SendBroadcasts uses, Index = 29 + 6 + 15 = 50 and this
            // byte is 48, which matches the bytes written after it.
            SNMPPacket[SNMPIdx++] = (System.Convert.ToByte(Index - 2));//size of pkt  
            //Version  
            SNMPPacket[SNMPIdx++] = 02;
            SNMPPacket[SNMPIdx++] = 01;
            SNMPPacket[SNMPIdx++] = 01;  //SNMP Version 2 is used  
            //community  
            SNMPPacket[SNMPIdx++] = 04;  //typedef enumertion ASN_OCTETSTR  
            // Convert.ToByte throws for a community longer than 255 characters.
            SNMPPacket[SNMPIdx++] = System.Convert.ToByte(commlen);
            byte[] communitypublic = Encoding.ASCII.GetBytes(community);
            //fill community array with ascii values  
            for (i = 0; i < communitypublic.Length; i++)
                SNMPPacket[SNMPIdx++] = communitypublic[i];
            //data  
            //Request  
            if (request == "get")
                SNMPPacket[SNMPIdx++] = 0xA0;
            else
                SNMPPacket[SNMPIdx++] = 0xA1;

            // With MIBlen 15 this is 35, the number of bytes written after it.
            SNMPPacket[SNMPIdx++] = System.Convert.ToByte(20 + MIBlen);  //size of request  
            //request-id  
            SNMPPacket[SNMPIdx++] = 02;
            SNMPPacket[SNMPIdx++] = 04;
            SNMPPacket[SNMPIdx++] = 0x00;
            SNMPPacket[SNMPIdx++] = 0x00;
            SNMPPacket[SNMPIdx++] = 0x00;
            // The request id is always 1; the receive loop does not match replies against it.
            SNMPPacket[SNMPIdx++] = 0x01;
            //error  
            SNMPPacket[SNMPIdx++] = 02;
            SNMPPacket[SNMPIdx++] = 01;
            SNMPPacket[SNMPIdx++] = 00;
            //error-index  
            SNMPPacket[SNMPIdx++] = 02;
            SNMPPacket[SNMPIdx++] = 01;
            SNMPPacket[SNMPIdx++] = 00;
            //variable-bindings  
            SNMPPacket[SNMPIdx++] = 0x30;
            SNMPPacket[SNMPIdx++] = System.Convert.ToByte(6 + MIBlen);
            SNMPPacket[SNMPIdx++] = 0x30;
            SNMPPacket[SNMPIdx++] = System.Convert.ToByte(4 + MIBlen);
            //MIB object identifier  
            SNMPPacket[SNMPIdx++] = 06;  //ASN_OBJIDENTIFIER  
            // MIBlen is the arc count, used here as the encoded length of the id. For the id
            // SendBroadcasts sends, both are 15, because the first two arcs are replaced by the
            // single fixed byte written next and 2699 takes two bytes. The loop below therefore
            // starts at MIBid index 2.
            SNMPPacket[SNMPIdx++] = System.Convert.ToByte(MIBlen);
            SNMPPacket[SNMPIdx++] = 0x2B;
            //Requested Object Indentifier  
            for (i = 2; i < MIBid.Count; i++)
                SNMPPacket[SNMPIdx++] = System.Convert.ToByte(MIBid[i]);

            //terminator  
            SNMPPacket[SNMPIdx++] = 05;
            SNMPPacket[SNMPIdx++] = 0x00;
            Array.Resize(ref SNMPPacket, SNMPIdx);
            return SNMPPacket;
        }


        /// <summary>
        /// Opens the shared socket for both IPv4 and IPv6 replies and starts an endless background
        /// receive loop. The loop never closes the socket; a socket error from ReceiveFrom is logged
        /// and the loop waits for the next reply.
        /// </summary>
        private void DoPrinterDiscovery()
        {
            // IPv6Only must be off before Bind, so that IPv4 replies arrive with IPv4-mapped IPv6
            // senders, which are converted where the address is stored.
            discoveryServer.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
            discoveryServer.EnableBroadcast = true;
            discoveryServer.Bind(discoveredEndPoint);
            byte[] iBuffer = new byte[1024];


            var task = Task.Run(() =>
            {
                while (true)
                {
                    int received;
                    try
                    {
                        received = discoveryServer.ReceiveFrom(iBuffer, ref discoveredEndPoint);
                    }
                    catch (SocketException ex)
                    {
                        Tools.WriteLogEntry("DoPrinterDiscovery: " + ex.Message);
                        continue;
                    }
                    Console.WriteLine(discoveredEndPoint.ToString());

                    // Reads the reply at fixed offsets and takes each length as one byte. Byte 6
                    // is the community length, the id length sits at 23 + commLength, the value
                    // length at 25 + commLength + mibLength, and the value follows. With community
                    // "public" and a 15-byte id, the id length is at 29, the value length at 46
                    // and the value starts at 47. Each check skips a datagram too short to hold
                    // the next field.
                    if (received <= 6)
                    {
                        continue;
                    }
                    int commLength = Convert.ToInt16(iBuffer[6]);
                    if (23 + commLength >= received)
                    {
                        continue;
                    }
                    int mibLength = Convert.ToInt16(iBuffer[23 + commLength]);
                    if (25 + commLength + mibLength >= received)
                    {
                        continue;
                    }
                    int dataLength = Convert.ToInt16(iBuffer[25 + commLength + mibLength]);
                    int dataStart = 26 + commLength + mibLength;
                    if (dataStart + dataLength > received)
                    {
                        continue;
                    }
                    // The value is read as ASCII and logged before the marker test, so every
                    // well-formed reply is logged.
                    String PrinterModel = Encoding.ASCII.GetString(iBuffer, dataStart, dataLength);
                    Tools.WriteLogEntry("DoPrinterDiscovery: Found a printer @" + discoveredEndPoint.ToString() + ": " + PrinterModel);


                    // Only replies containing the manufacturer marker count. The third ';' part is
                    // split on ':' and its second field becomes the model, so a part "X:100"
                    // yields the fixed prefix plus "100". Values with fewer parts or fields are
                    // skipped.
                    if (PrinterModel.Contains("MFG:DORRELOR"))
                    {
                        string[] modelParts = PrinterModel.Split(';');
                        if (modelParts.Length < 3)
                        {
                            continue;
                        }
                        string[] modelFields = modelParts[2].Split(':');
                        if (modelFields.Length < 2)
                        {
                            continue;
                        }
                        // IPv4 senders, arriving as IPv4-mapped IPv6, are stored in dotted IPv4
                        // form, and IPv6 senders lose any '%' scope suffix. An address already
                        // listed, from another send or an earlier round, is not added again.
                        IPAddress senderAddress = ((IPEndPoint)discoveredEndPoint).Address;
                        string senderText = senderAddress.ToString();
                        int scopeIndex = senderText.LastIndexOf('%');
                        string printerAddress = senderAddress.IsIPv4MappedToIPv6 ? senderAddress.MapToIPv4().ToString() : (scopeIndex >= 0 ? senderText.Remove(scopeIndex) : senderText);
                        // The window's list is bound to this collection, so the add runs on its
                        // dispatcher thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (!_printers.Any(p => p.PrinterIpAddress == printerAddress))
                                _printers.Add(new FenroNixPrinter() { PrinterIpAddress = printerAddress, PrinterModel = "DORRELOR " + modelFields[1] });
                        });
                    }
                }
            });
        }
/// <summary>
/// Warns when the selected model contains a backslash, comma or '!' or is blank, then re-queries
/// InstallCommand; with no selection, the warning stays cleared. PrinterModel must not be null
/// here, because IndexOfAny runs before the blank check.
/// </summary>
private void ValidatePrinterName()
        {
            Warning = string.Empty;
            if ((SelectedPrinter != null && SelectedPrinter.PrinterModel.IndexOfAny("\\,!".ToCharArray()) != -1) || (SelectedPrinter != null && string.IsNullOrWhiteSpace(SelectedPrinter.PrinterModel)))
            {
                Warning = Resources.ResourceManager.GetString("PrinterNameCaution", System.Globalization.CultureInfo.CurrentUICulture);
            }

          
            InstallCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns the first IPv6 unicast address of the first interface that is up, supports IPv6
        /// and is not loopback, in the order the system lists them. The port is 0 because callers
        /// read only ScopeId. Any exception during enumeration gives null, the same as finding
        /// nothing.
        /// </summary>
        public IPEndPoint GetV6EndPoint()
        {
            try
            {
                foreach (var networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up && networkInterface.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv6) && networkInterface.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    {
                        foreach (var address in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                            {
                                return new IPEndPoint(address.Address, 0);
                            }
                        }
                    }
                }
            }
            catch
            {
                return null;
            }

            return null;
        }


        /// <summary>
        /// Copies the typed text into the selected printer's address before any check, so
        /// SelectedPrinter must be set. Text that is not an IP address is stored too and later used
        /// as the port address, and a discovered printer selected earlier has its address
        /// overwritten.
        /// </summary>
        private void ValidateManualIp()
        {
            
                System.Net.IPAddress ipAddress;

            PleaseEnterText = string.Empty;
            DnsHostname = string.Empty;
            SelectedPrinter.PrinterIpAddress = ManualIp;
            // Only a parseable address gets a background reverse lookup; a blank entry in manual
            // mode brings back the prompt, and any other text passes without a message.
            if (!string.IsNullOrWhiteSpace(ManualIp) && ManualInstallation && System.Net.IPAddress.TryParse(ManualIp, out ipAddress) == true)
            {
                Task.Run(new Action(() =>
                {
                    DnsHostname = Dns.GetHostEntry(ipAddress).HostName;


                }));
            }
            else if(string.IsNullOrWhiteSpace(ManualIp) && ManualInstallation)
            {
                PleaseEnterText = Resources.ResourceManager.GetString("HostNameOrIPCaution", System.Globalization.CultureInfo.CurrentUICulture);
            }
            InstallCommand.RaiseCanExecuteChanged();
        }
        private void ChangeInstallationType(bool IsAutomatic)
        {
            PleaseEnterText = string.Empty;
            if (IsAutomatic)
            {
                // Switching to automatic mode selects the first printer in address-sorted order.
                AutomaticInstallation = true;
                ManualInstallation = false;
                if (Printers.Count > 0)
                {
                    SelectedPrinter = Printers.First();
                }
            }
            else
            {
                // Manual mode clears the address. When no printer is selected, it adds and selects
                // an entry with a fixed model name and no address, giving ValidateManualIp and
                // CanInstall an entry to use.
                AutomaticInstallation = false;
                ManualInstallation = true;
                DnsHostname = string.Empty;
                ManualIp = string.Empty;
                if (SelectedPrinter == null)
                {
                    FenroNixPrinter manualPrinter = new FenroNixPrinter() { PrinterModel = "DORRELOR System K V4" };
                    Printers.Add(manualPrinter);
                    SelectedPrinter = manualPrinter;
                }

                // ManualIp was just cleared, so this test always passes and the prompt is always
                // shown on entering manual mode.
                if (string.IsNullOrWhiteSpace(ManualIp))
                {
                    PleaseEnterText = Resources.ResourceManager.GetString("HostNameOrIPCaution", System.Globalization.CultureInfo.CurrentUICulture);
                }
            }

                InstallCommand.RaiseCanExecuteChanged();
            }


        /// <summary>
        /// Automatic mode needs no warning, no install running, and a selected printer with an
        /// address. Manual mode needs no prompt, no install running, a typed address and a selected
        /// printer with a model name. With neither flag set, it returns false.
        /// </summary>
        private bool CanInstall()
        {
            if (AutomaticInstallation)
            {

                if (string.IsNullOrWhiteSpace(Warning)
                    && !Installing
                    && SelectedPrinter != null
                    && !string.IsNullOrWhiteSpace(SelectedPrinter.PrinterIpAddress))
                    { return true; }
                else
                {
                    return false;
                }
            }
            else if(ManualInstallation)
            {
                if (string.IsNullOrWhiteSpace(PleaseEnterText)
                    && !Installing
                    && !string.IsNullOrWhiteSpace(ManualIp)
                    && SelectedPrinter != null
                    && !string.IsNullOrWhiteSpace(SelectedPrinter.PrinterModel)
                   )
                { return true; }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion #region Public Methods
    }
}
