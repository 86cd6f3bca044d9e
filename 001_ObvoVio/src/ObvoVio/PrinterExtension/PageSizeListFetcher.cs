/*
 * Builds and caches the page size lists the extension offers, each from its own source:
 * PageMediaSize options of the print ticket, names and extents read through SnmpDllCaller, forms
 * defined on a Windows print server, and two fixed tables written in code. Each list is loaded
 * lazily on first access and kept in a static field; only the printer list can be cleared, and the
 * server list is rebuilt when another server name is asked for. Exceptions while fetching the
 * first three are passed to MilatecExceptionHandler.Show instead of being rethrown, so those
 * getters return a list that may be empty or only partly filled.
 */
using Milatec.Log;
using System;
using System.Collections.Generic;
using ObvoVio.PrinterInfo;
using ObvoVio.Snmp;

using ObvoVio.PrinterExtension.Localize;
using ObvoVio.PrinterExtension.Lib.Types;

namespace ObvoVio.PrinterExtension {
    public static class PageSizeListFetcher {
        /// <summary>
        /// Each cached list is null until its getter first runs; the getter fills the field and
        /// returns that same instance afterwards.
        /// </summary>
        private static PageSizeList _CapabilitiesPageSizeList;
        /// <summary>
        /// Base of every SnmpDllCaller key used here: names are read under it, and per-size keys
        /// add an index and an extent name, or IndexOfName and a size name.
        /// </summary>
        private const string DllKey = "Dorrelor.Media.Size";
        private static PageSizeList _PrinterPageSizeList;
        /// <summary>
        /// Cached together with the name in _ServerPageSizeListServerName; asking for a different
        /// name makes ServerPageSizeList rebuild this list.
        /// </summary>
        private static PageSizeList _ServerPageSizeList;
        private static String _ServerPageSizeListServerName;   // the server that list was read from

        /// <summary>
        /// Returns null when the option's interop object is not a page media size option. Width and
        /// height are assigned to the extent fields after construction, so no reordering happens
        /// here: an option wider than tall keeps its width as ShortExtentMicrons. Source is set to
        /// PrintTicket.
        /// </summary>
        private static PageSize Create(Lib.Adapters.PrintSchemaOption option) {
            if (option.InteropOption is PrinterExtensionLib.IPrintSchemaPageMediaSizeOption
                pageMediaSizeOption) {
                PageSize pageSize = new PageSize("", 0, 0, PageSources.Unknown);
                pageSize.Name = pageMediaSizeOption.Name;
                pageSize.ShortExtentMicrons = pageMediaSizeOption.WidthInMicrons;
                pageSize.LongExtentMicrons = pageMediaSizeOption.HeightInMicrons;
                pageSize.Source = PageSources.PrintTicket;
                pageSize.DisplayName = pageMediaSizeOption.DisplayName;
                return pageSize;
            }

            return null;
        }


        /// <summary>
        /// Case-sensitive substring test on the option name; matching options are left out of the
        /// capabilities list.
        /// </summary>
        private static bool IsCustomMediaSize(String name) {
            return name.Contains("CustomMediaSize");
        }

        /// <summary>
        /// Loaded once: nothing in this class clears _CapabilitiesPageSizeList, so if no print
        /// ticket is present on the first call, the empty list is cached and returned from then on.
        /// </summary>
        public static PageSizeList CapabilitiesPageSizeList( ) {
            if( _CapabilitiesPageSizeList == null ) {
                try {
                    // Assigned before enumeration, so sizes added before an exception stay in the
                    // cached list.
                    _CapabilitiesPageSizeList = new PageSizeList();

                    if( ObvoVio.PrintTicket.PrintTicketFeatureHandler.HasPrintTicket ) {
                        var options = ObvoVio.PrintTicket.PrintTicketFeatureHandler.Options( "PageMediaSize" );

                        // A null result leaves the list empty.
                        if( options != null ) {
                            foreach( Lib.Adapters.PrintSchemaOption optionx in options ) {
                                if( !IsCustomMediaSize(optionx.Name) ) {
                                    // Options that Create cannot map come back as null and are
                                    // skipped.
                                    PageSize pageSize = Create(optionx);
                                    if( pageSize != null ) {
                                        _CapabilitiesPageSizeList.Add( pageSize );
                                    }
                                }
                            }
                        }
                    }
                }
                catch( Exception exc ) {
                    MilatecExceptionHandler.Show( exc );
                }

                // Still null only if creating the list itself threw; this keeps the return value
                // non-null.
                if (_CapabilitiesPageSizeList == null) {
                    _CapabilitiesPageSizeList = new PageSizeList();
                }
            }

            return _CapabilitiesPageSizeList;

        }


        /// <summary>
        /// Cached until ResetPrinterPageSizeList. Each name from the SNMP name list is turned into
        /// an index, and only indices of 0 or more produce an entry; the extents read for that
        /// index are put into short/long order by the constructor, with Source set to Snmp.
        /// </summary>
        public static PageSizeList PrinterPageSizeList( ) {
            if( _PrinterPageSizeList == null ) {
                try {
                    _PrinterPageSizeList = new PageSizeList();

                    // PAGE SIZE LIST
                    List<String> pageSizeNames = SnmpDllCaller.GetList( DllKey, "Name" );

                    foreach( String name in pageSizeNames ) {
                        int index = IndexOfName( name );

                        if( index >= 0 ) {
                            // GetShortExtent and GetLongExtent return values taken from
                            // non-negative ints, so casting them back to int leaves them
                            // unchanged.
                            PageSize pageSize = new PageSize(
                                name,
                                (int)GetShortExtent( index ),
                                (int)GetLongExtent( index ),
                                PageSources.Snmp );

                            _PrinterPageSizeList.Add( pageSize );
                        }
                    }
                }
                catch( Exception exc ) {
                    MilatecExceptionHandler.Show( exc );
                }

                if( _PrinterPageSizeList == null ) {
                    _PrinterPageSizeList = new PageSizeList();
                }
            }

            return _PrinterPageSizeList;
        }
        /// <summary>
        /// The next PrinterPageSizeList call then queries SnmpDllCaller again; the other cached
        /// lists are not touched.
        /// </summary>
        public static void ResetPrinterPageSizeList( ) {
            _PrinterPageSizeList = null;
        }


        /// <summary>
        /// Negative indices return 0 without a call. If the call leaves i unchanged the result is
        /// 0, and a negative reply is also mapped to 0, so the PageSize never receives a negative
        /// extent. Example: index 2 reads the key "Dorrelor.Media.Size.2.LongExtent".
        /// </summary>
        private static uint GetLongExtent( int index ) {
            int i = 0;

            if( index < 0 ) {
                return 0;
            }

            String str = $"{DllKey}.{index}.LongExtent";
            SnmpDllCaller.Call( str, ref i );

            return (i >= 0) ? (uint)i : 0;
        }
        /// <summary>
        /// Same steps as GetLongExtent, using the ShortExtent key.
        /// </summary>
        private static uint GetShortExtent( int index ) {
            int i = 0;

            if( index < 0 ) {
                return 0;
            }

            String str = $"{DllKey}.{index}.ShortExtent";
            SnmpDllCaller.Call( str, ref i );

            return (i >= 0) ? (uint)i : 0;
        }
        /// <summary>
        /// i starts at -1, so if the call leaves it unchanged the name counts as not found and
        /// PrinterPageSizeList skips it. The name is appended to the key as given.
        /// </summary>
        private static int IndexOfName( String str ) {
            int i = -1;
            String cmd = $"{DllKey}.IndexOfName.{str}";

            SnmpDllCaller.Call( cmd, ref i );

            return i;
        }





        #region ServerPageSizeList

        /// <summary>
        /// Rebuilt when nothing is cached or ServerName differs from the cached name (an ordinal,
        /// case-sensitive comparison). The name is stored before fetching, so after a failure
        /// further calls with the same name return the empty or partial list instead of retrying.
        /// </summary>
        public static PageSizeList ServerPageSizeList( String ServerName ) {

            if( _ServerPageSizeList == null || _ServerPageSizeListServerName != ServerName ) {
                _ServerPageSizeListServerName = ServerName;
                try {
                    _ServerPageSizeList = new PageSizeList();

                    var forms = WindowsPrinterForms.GetForms(ServerName);

                    foreach( var form in forms ) {
                        // Size.cx and Size.cy become the two extents, ordered by the constructor,
                        // and Flags is cast to FormSource to choose the PageSources tag.
                        PageSize pageSize = new PageSize(
                            form.Name,
                            form.Size.cx,
                            form.Size.cy,
                            FromFormSource((WindowsPrinterForms.FormSource)form.Flags) );

                        _ServerPageSizeList.Add( pageSize );
                    }
                }
                catch( Exception exc ) {
                    MilatecExceptionHandler.Show( exc );
                }
                if( _ServerPageSizeList == null ) {
                    _ServerPageSizeList = new PageSizeList();
                }
            }

            return _ServerPageSizeList;
        }



        /// <summary>
        /// Maps the three known form sources; any other value, including a combination of flags,
        /// gives Unknown.
        /// </summary>
        public static PageSources FromFormSource( WindowsPrinterForms.FormSource fs ) {
            switch( fs ) {
            case WindowsPrinterForms.FormSource.FORM_USER: return PageSources.UserDefined;
            case WindowsPrinterForms.FormSource.FORM_BUILTIN: return PageSources.Server;
            case WindowsPrinterForms.FormSource.FORM_PRINTER: return PageSources.AllPrinters;
            default: return PageSources.Unknown;
            }
        }


        #endregion // ServerPageSizeList


        #region DefaultPageSizeList

        private static PageSizeList _DefaultPageSizeList;

        /// <summary>
        /// Built on first read and then shared; every later read returns the same list instance.
        /// </summary>
        public static PageSizeList DefaultPageSizeList {
            get {
                if( _DefaultPageSizeList == null ) {
                    InitializeDefaultPageSizeList();
                }
                return _DefaultPageSizeList;
            }
        }

        /// <summary>
        /// Takes uint extents, but the PageSize constructor wants int; the table values are far
        /// below int.MaxValue, so the cast keeps them. Every entry is tagged PrintTicketSchema and
        /// carries its own display name.
        /// </summary>
        private static void AddDefaultSize(string name, string displayName, uint width, uint height) {
            _DefaultPageSizeList.Add( new PageSize( name,
                 (int)width, (int)height,
                 PageSources.PrintTicketSchema, displayName ) );
        }


        /// <summary>
        /// Width comes first in each row, in microns; for example 215900 x 279400 at 25400 microns
        /// per inch is the 8.5 x 11 in the display name. None of these rows is checked against
        /// PageSizeHelper's limits.
        /// </summary>
        private static void InitializeDefaultPageSizeList( ) {
            _DefaultPageSizeList = new PageSizeList();

            // Same extents as NorthAmericaLetter in the schema list, but under its own name and
            // with a display name.
            AddDefaultSize( "ANSI_A_DORRELOR", @"ANSI_A 8.5x11",     215900, 279400 );
            AddDefaultSize( "ANSI_B_DORRELOR", @"ANSI_B 11x17",      279400, 431800 );
            AddDefaultSize( "ANSI_C_DORRELOR", @"ANSI_C 17x22",      431800, 558800 );
            AddDefaultSize( "ANSI_D_DORRELOR", @"ANSI_D 22x34",      558800, 863600 );
            AddDefaultSize( "ANSI_E_DORRELOR", @"ANSI_E 34x44",      863600, 1117600 );

            AddDefaultSize( "ARCH_A_DORRELOR", @"ARCH_A 9x12",       228600, 304800 );
            AddDefaultSize( "ARCH_B_DORRELOR", @"ARCH_B 12x18",      304800, 457200 );
            AddDefaultSize( "ARCH_C_DORRELOR", @"ARCH_C 18x24",      457200, 609600 );
            AddDefaultSize( "ARCH_D_DORRELOR", @"ARCH_D 24x36",      609600, 914400 );
            // The short side equals ShortExtentMax exactly; IsOkSize would still accept it, since
            // only larger values count as too big.
            AddDefaultSize( "ARCH_E_DORRELOR", @"ARCH_E 36x48",      914400, 1219200 );
            AddDefaultSize( "ARCH_E1_DORRELOR",@"ARCH_E1 30x42",     762000, 1066800 );

            AddDefaultSize( "ISO_A0_DORRELOR", @"ISO_A0 841x1189",   841000, 1189000 );
            AddDefaultSize( "ISO_A1_DORRELOR", @"ISO_A1 594x841",    594000, 841000 );
            AddDefaultSize( "ISO_A2_DORRELOR", @"ISO_A2 420x594",    420000, 594000 );
            AddDefaultSize( "ISO_A3_DORRELOR", @"ISO_A3 297x420",    297000, 420000 );
            AddDefaultSize( "ISO_A4_DORRELOR", @"ISO_A4 210x297",    210000, 297000 );
            AddDefaultSize( "ISO_B1_DORRELOR", @"ISO_B1 707x1000",   707000, 1000000 );
            AddDefaultSize( "ISO_B2_DORRELOR", @"ISO_B2 500x707",    500000, 707000 );

            AddDefaultSize( "CHN_A0_DORRELOR", @"CHN_A0 880x1230",   880000, 1230000 );
            AddDefaultSize( "CHN_A1_DORRELOR", @"CHN_A1 620x880",    620000, 880000 );
            AddDefaultSize( "CHN_A2_DORRELOR", @"CHN_A2 440x620",    440000, 620000 );
            AddDefaultSize( "CHN_A3_DORRELOR", @"CHN_A3 310x440",    310000, 440000 );
            AddDefaultSize( "CHN_A4_DORRELOR", @"CHN_A4 220x310",    220000, 310000 );

            AddDefaultSize( "JIS_B1_DORRELOR", @"JIS_B1 728x1030",   728000, 1030000 );
            AddDefaultSize( "JIS_B2_DORRELOR", @"JIS_B2 515x728",    515000, 728000 );
            AddDefaultSize( "JIS_B3_DORRELOR", @"JIS_B3 364x515",    364000, 515000 );
            AddDefaultSize( "JIS_B4_DORRELOR", @"JIS_B4 257x364",    257000, 364000 );
        }

        #endregion //DefaultPageSizeList


        #region PrintTicketSchemaPageSizeList

        private static PageSizeList _PrintTicketSchemaPageSizeList;
        /// <summary>
        /// The limit check in AddSchemaSize runs once, when the list is first built, so later
        /// changes to the limits do not alter the cached list.
        /// </summary>
        public static PageSizeList PrintTicketSchemaPageSizeList {
            get {
                if( _PrintTicketSchemaPageSizeList == null ) {
                    InitializePrintTicketSchemaPageSizeList();
                }
                return _PrintTicketSchemaPageSizeList;
            }
        }

        /// <summary>
        /// Sizes failing IsOkSize are dropped without notice. With PageSizeHelper's initial limits,
        /// ISOA4 (210000 x 297000) is kept, ISOA5 (148000 x 210000) is too small, and ISOB0, whose
        /// short side of 1000000 exceeds 914400, is too large.
        /// </summary>
        private static void AddSchemaSize( string name, uint width, uint height) {
            if( PageSizeHelper.IsOkSize(width, height) ) {
                _PrintTicketSchemaPageSizeList.Add(
                    new PageSize( name, (int)width, (int)height, PageSources.PrintTicketSchema)
                );
            }
        }

        /// <summary>
        /// Several names ending in Rotated list the larger extent first; the constructor reorders
        /// them, so any Rotated entry that is kept has the same extents as its unrotated partner
        /// and differs only in name.
        /// </summary>
        private static void InitializePrintTicketSchemaPageSizeList( ) {
            _PrintTicketSchemaPageSizeList = new PageSizeList();

            // ISOA0 (841000 x 1189000) lies within both maxima and is kept.
            AddSchemaSize( "ISOA0", 841000, 1189000 );
            AddSchemaSize( "ISOA1", 594000, 841000 );
            AddSchemaSize( "ISOA10", 26000, 37000 );
            AddSchemaSize( "ISOA2", 420000, 594000 );
            AddSchemaSize( "ISOA3", 297000, 420000 );
            AddSchemaSize( "ISOA3Rotated", 420000, 297000 );
            AddSchemaSize( "ISOA3Extra", 322000, 445000 );
            AddSchemaSize( "ISOA4", 210000, 297000 );
            AddSchemaSize( "ISOA4Rotated", 297000, 210000 );
            AddSchemaSize( "ISOA4Extra", 235500, 322300 );
            AddSchemaSize( "ISOA5", 148000, 210000 );
            AddSchemaSize( "ISOA5Rotated", 210000, 148000 );
            AddSchemaSize( "ISOA5Extra", 174000, 235000 );
            AddSchemaSize( "ISOA6", 105000, 148000 );
            AddSchemaSize( "ISOA6Rotated", 148000, 105000 );
            AddSchemaSize( "ISOA7", 74000, 105000 );
            AddSchemaSize( "ISOA8", 52000, 74000 );
            AddSchemaSize( "ISOA9", 37000, 52000 );
            AddSchemaSize( "ISOB0", 1000000, 1414000 );
            AddSchemaSize( "ISOB1", 707000, 1000000 );
            AddSchemaSize( "ISOB10", 31000, 44000 );
            AddSchemaSize( "ISOB2", 500000, 707000 );
            AddSchemaSize( "ISOB3", 353000, 500000 );
            AddSchemaSize( "ISOB4", 250000, 353000 );
            // Same extents as ISOB4; both pass the limits, so the list holds two equal sizes under
            // different names.
            AddSchemaSize( "ISOB4Envelope", 250000, 353000 );
            AddSchemaSize( "ISOB5Envelope", 176000, 250000 );
            AddSchemaSize( "ISOB5Extra", 201000, 276000 );
            AddSchemaSize( "ISOB7", 88000, 125000 );
            AddSchemaSize( "ISOB8", 62000, 88000 );
            AddSchemaSize( "ISOB9", 44000, 62000 );
            AddSchemaSize( "ISOC0", 917000, 1297000 );
            AddSchemaSize( "ISOC1", 648000, 917000 );
            AddSchemaSize( "ISOC10", 28000, 40000 );
            AddSchemaSize( "ISOC2", 458000, 648000 );
            AddSchemaSize( "ISOC3", 324000, 458000 );
            AddSchemaSize( "ISOC3Envelope", 324000, 458000 );
            AddSchemaSize( "ISOC4", 229000, 324000 );
            AddSchemaSize( "ISOC4Envelope", 229000, 324000 );
            AddSchemaSize( "ISOC5", 162000, 229000 );
            AddSchemaSize( "ISOC5Envelope", 162000, 229000 );
            AddSchemaSize( "ISOC6", 114000, 162000 );
            AddSchemaSize( "ISOC6Envelope", 114000, 162000 );
            AddSchemaSize( "ISOC6C5Envelope", 114000, 229000 );
            AddSchemaSize( "ISOC7", 81000, 114000 );
            AddSchemaSize( "ISOC8", 57000, 81000 );
            AddSchemaSize( "ISOC9", 40000, 57000 );
            AddSchemaSize( "ISODLEnvelope", 110000, 220000 );
            AddSchemaSize( "ISODLEnvelopeRotated", 220000, 110000 );
            AddSchemaSize( "ISOSRA3", 320000, 450000 );
            AddSchemaSize( "JapanQuadrupleHagakiPostcard", 200000, 296000 );

            // JISB0's short side of 1030000 is above ShortExtentMax, so it is not kept.
            AddSchemaSize( "JISB0", 1030000, 1456000 );
            AddSchemaSize( "JISB1", 728000, 1030000 );
            AddSchemaSize( "JISB10", 32000, 45000 );
            AddSchemaSize( "JISB2", 515000, 728000 );
            AddSchemaSize( "JISB3", 364000, 515000 );
            AddSchemaSize( "JISB4", 257000, 364000 );
            AddSchemaSize( "JISB4Rotated", 364000, 257000 );
            AddSchemaSize( "JISB5", 182000, 257000 );
            AddSchemaSize( "JISB5Rotated", 257000, 182000 );
            AddSchemaSize( "JISB6", 128000, 182000 );
            AddSchemaSize( "JISB6Rotated", 182000, 128000 );
            AddSchemaSize( "JISB7", 91000, 128000 );
            AddSchemaSize( "JISB8", 64000, 91000 );
            AddSchemaSize( "JISB9", 45000, 64000 );
            AddSchemaSize( "JapanChou3Envelope", 120000, 235000 );
            AddSchemaSize( "JapanChou3EnvelopeRotated", 235000, 120000 );
            AddSchemaSize( "JapanChou4Envelope", 90000, 205000 );
            AddSchemaSize( "JapanChou4EnvelopeRotated", 205000, 90000 );
            AddSchemaSize( "JapanHagakiPostcard", 100000, 148000 );
            AddSchemaSize( "JapanHagakiPostcardRotated", 148000, 100000 );
            AddSchemaSize( "JapanKaku2Envelope", 240000, 332000 );
            AddSchemaSize( "JapanKaku2EnvelopeRotated", 332000, 240000 );
            AddSchemaSize( "JapanKaku3Envelope", 216000, 277000 );
            AddSchemaSize( "JapanKaku3EnvelopeRotated", 277000, 216000 );
            AddSchemaSize( "JapanYou4Envelope", 105000, 235000 );
            AddSchemaSize( "NorthAmerica10x11", 254000, 279400 );
            AddSchemaSize( "NorthAmerica10x14", 254000, 355600 );
            AddSchemaSize( "NorthAmerica11x17", 279400, 431800 );
            AddSchemaSize( "NorthAmerica9x11", 228600, 279400 );
            AddSchemaSize( "NorthAmericaArchitectureASheet", 228600, 304800 );
            AddSchemaSize( "NorthAmericaArchitectureBSheet", 304800, 457200 );
            AddSchemaSize( "NorthAmericaArchitectureCSheet", 457200, 609600 );
            AddSchemaSize( "NorthAmericaArchitectureDSheet", 609600, 914400 );
            AddSchemaSize( "NorthAmericaArchitectureESheet", 914400, 1219200 );
            AddSchemaSize( "NorthAmericaCSheet", 431800, 558800 );
            AddSchemaSize( "NorthAmericaDSheet", 558800, 863600 );
            AddSchemaSize( "NorthAmericaESheet", 863600, 1117600 );
            AddSchemaSize( "NorthAmericaExecutive", 184150, 266700 );
            AddSchemaSize( "NorthAmericaGermanLegalFanfold", 215900, 330200 );
            AddSchemaSize( "NorthAmericaGermanStandardFanfold", 215900, 304800 );
            AddSchemaSize( "NorthAmericaLegal", 215900, 355600 );
            AddSchemaSize( "NorthAmericaLegalExtra", 241300, 381000 );
            AddSchemaSize( "NorthAmericaLetter", 215900, 279400 );
            // Kept: ordered to 215900 x 279400, which matches NorthAmericaLetter and
            // NorthAmericaNote as well.
            AddSchemaSize( "NorthAmericaLetterRotated", 279400, 215900 );
            AddSchemaSize( "NorthAmericaLetterExtra", 241300, 304800 );
            AddSchemaSize( "NorthAmericaLetterPlus", 215900, 322326 );
            AddSchemaSize( "NorthAmericaMonarchEnvelope", 98425, 177800 );
            AddSchemaSize( "NorthAmericaNote", 215900, 279400 );
            AddSchemaSize( "NorthAmericaNumber10Envelope", 104775, 241300 );
            AddSchemaSize( "NorthAmericaNumber10EnvelopeRotated", 241300, 104775 );
            AddSchemaSize( "NorthAmericaNumber9Envelope", 98425, 225425 );
            AddSchemaSize( "NorthAmericaNumber11Envelope", 114300, 263525 );
            AddSchemaSize( "NorthAmericaNumber12Envelope", 120650, 279400 );
            AddSchemaSize( "NorthAmericaNumber14Envelope", 127000, 292100 );
            AddSchemaSize( "NorthAmericaPersonalEnvelope", 92075, 165100 );
            AddSchemaSize( "NorthAmericaQuarto", 215000, 275000 );
            AddSchemaSize( "NorthAmericaStatement", 139700, 215900 );
            AddSchemaSize( "NorthAmericaSuperA", 227000, 356000 );
            AddSchemaSize( "NorthAmericaSuperB", 305000, 487000 );
            AddSchemaSize( "NorthAmericaTabloid", 279400, 431800 );
            AddSchemaSize( "NorthAmericaTabloidExtra", 296926, 457200 );
            AddSchemaSize( "OtherMetricA4Plus", 210000, 330000 );
            AddSchemaSize( "OtherMetricA3Plus", 329000, 483000 );
            AddSchemaSize( "OtherMetricFolio", 215900, 330200 );
            // Square size: both sides are 220000, so the long side is below LongExtentMin and the
            // entry is not kept with the initial limits.
            AddSchemaSize( "OtherMetricInviteEnvelope", 220000, 220000 );
            AddSchemaSize( "OtherMetricItalianEnvelope", 110000, 230000 );
            AddSchemaSize( "PRC1Envelope", 102000, 165000 );
            AddSchemaSize( "PRC1EnvelopeRotated", 165000, 102000 );
            AddSchemaSize( "PRC10Envelope", 324000, 458000 );
            AddSchemaSize( "PRC10EnvelopeRotated", 458000, 324000 );
            AddSchemaSize( "PRC16K", 146000, 215000 );
            AddSchemaSize( "PRC16KRotated", 215000, 146000 );
            AddSchemaSize( "PRC2Envelope", 102000, 176000 );
            AddSchemaSize( "PRC2EnvelopeRotated", 176000, 102000 );
            AddSchemaSize( "PRC32K", 97000, 151000 );
            AddSchemaSize( "PRC32KRotated", 151000, 97000 );
            AddSchemaSize( "PRC32KBig", 97000, 151000 );
            AddSchemaSize( "PRC3Envelope", 125000, 176000 );
            AddSchemaSize( "PRC3EnvelopeRotated", 176000, 125000 );
            AddSchemaSize( "PRC4Envelope", 110000, 208000 );
            AddSchemaSize( "PRC4EnvelopeRotated", 208000, 110000 );
            AddSchemaSize( "PRC5Envelope", 110000, 220000 );
            AddSchemaSize( "PRC5EnvelopeRotated", 220000, 110000 );
            AddSchemaSize( "PRC6Envelope", 120000, 230000 );
            AddSchemaSize( "PRC6EnvelopeRotated", 230000, 120000 );
            AddSchemaSize( "PRC7Envelope", 160000, 230000 );
            AddSchemaSize( "PRC7EnvelopeRotated", 230000, 160000 );
            AddSchemaSize( "PRC8Envelope", 120000, 309000 );
            AddSchemaSize( "PRC8EnvelopeRotated", 309000, 120000 );
            AddSchemaSize( "PRC9Envelope", 229000, 324000 );
            AddSchemaSize( "PRC9EnvelopeRotated", 324000, 229000 );
            AddSchemaSize( "JapanDoubleHagakiPostcard", 200000, 148000 );
            AddSchemaSize( "JapanDoubleHagakiPostcardRotated", 148000, 200000 );
            AddSchemaSize( "JapanLPhoto", 89000, 127000 );
            AddSchemaSize( "Japan2LPhoto", 127000, 178000 );
            AddSchemaSize( "JapanYou1Envelope", 120000, 176000 );
            AddSchemaSize( "JapanYou2Envelope", 114000, 162000 );
            AddSchemaSize( "JapanYou3Envelope", 98000, 148000 );
            AddSchemaSize( "JapanYou4EnvelopeRotated", 235000, 105000 );
            AddSchemaSize( "JapanYou6Envelope", 98000, 190000 );
            AddSchemaSize( "JapanYou6EnvelopeRotated", 190000, 98000 );
            AddSchemaSize( "NorthAmerica4x6", 101600, 152400 );
            AddSchemaSize( "NorthAmerica4x8", 101600, 203200 );
            AddSchemaSize( "NorthAmerica5x7", 127000, 177800 );
            AddSchemaSize( "NorthAmerica8x10", 203200, 254000 );
            AddSchemaSize( "NorthAmerica10x12", 254000, 304800 );
            AddSchemaSize( "NorthAmerica14x17", 355600, 431800 );

            // all other used sizes
            AddSchemaSize( "BusinessCard", 55000, 91000 );
            AddSchemaSize( "CreditCard", 54000, 86000 );
        }

        #endregion //PrintTicketSchemaPageSizeList
    }
}
