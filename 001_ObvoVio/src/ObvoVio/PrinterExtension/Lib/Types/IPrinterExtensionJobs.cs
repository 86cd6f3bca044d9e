/*
 * Defines the contracts a printer extension works through: a context that holds the printer queue,
 * the print ticket and the driver and user property bags, and event arguments that add the
 * invoking reason, a request to complete or cancel, and the parent window for any UI. The event
 * arguments redeclare Queue with a setter using new, so an implementer must satisfy both the
 * read-only member and the settable one. Tickets and capabilities look up features by name, by
 * keyword name or by name plus namespace, and each feature yields its options. Validation and
 * commit return operations with Start, Cancel and a Completed event, and queues deliver bidi
 * answers through an event.
 */
using System;
using System.Runtime.InteropServices;


namespace ObvoVio.PrinterExtension.Lib.Types
{
    /// <summary>
    /// Interface for the printer extension context.
    /// </summary>
    public interface IPrinterExtensionContext
    {
        /// <summary>
        /// Gets the printer queue.
        /// </summary>
        IPrinterQueue Queue { get; }
        /// <summary>
        /// Gets the print schema ticket.
        /// </summary>
        IPrintSchemaTicket Ticket { get; }
        /// <summary>
        /// Gets the print driver properties.
        /// </summary>
        IPrinterPropertyBag DriverProperties { get; }
        /// <summary>
        /// Gets the user properties.
        /// </summary>
        IPrinterPropertyBag UserProperties { get; }
    }


    /// <summary>
    /// Interface for the printer extension event arguments.
    /// </summary>
    public interface IPrinterExtensionEventArgs : IPrinterExtensionContext
    {
        /// <summary>
        /// Gets the notification that triggered the event.
        /// </summary>
        string BidiNotification { get; }
        /// <summary>
        /// Gets the reason ID.
        /// </summary>
        Guid ReasonId { get; }
        /// <summary>
        /// Gets the printer extension request.
        /// </summary>
        IPrinterExtensionRequest Request { get; }
        /// <summary>
        /// Gets the source application.
        /// </summary>
        string SourceApplication { get; }
        /// <summary>
        /// Gets the detailed reason ID.
        /// </summary>
        Guid DetailedReasonId { get; }
        /// <summary>
        /// Gets whether the show UI event is modal window.
        /// </summary>
        bool WindowModal { get; }
        /// <summary>
        /// Gets the parent window handle associated with the show UI event.
        /// </summary>
        IntPtr WindowParent { get; }
        /// <summary>
        /// Gets the printer queue.
        /// </summary>
        new IPrinterQueue Queue { get; set; }
    }

    /// <summary>
    /// Interface for the printer extension request.
    /// </summary>
    public interface IPrinterExtensionRequest
    {
        /// <summary>
        /// Completes the request successfully.
        /// </summary>
        void Complete();
        /// <summary>
        /// Cancel the request with an error.
        /// </summary>
        /// <param name="statusHResult"></param>
        /// <param name="logMessage"></param>
        void Cancel(int statusHResult, string logMessage);
    }

    #region Schema APIs
    /// <summary>
    /// Interface for the PrintSchemaAsyncOperation.
    /// </summary>
    public interface IPrintSchemaAsyncOperation
    {
        /// <summary>
        /// Raised with the operation's result arguments when the work begun by Start ends. Attach
        /// the handler before calling Start so it is in place however soon the operation completes.
        /// Operations come from IPrintSchemaTicket.ValidateAsync and CommitAsync, so a caller
        /// learns the outcome of a validate or commit from this event and not from the call's
        /// return value.
        /// </summary>
        event EventHandler<PrintSchemaAsyncOperationEventArgs> Completed;

        /// <summary>
        /// Starts the schema async operation.
        /// </summary>
        void Start();
        /// <summary>
        /// Cancels the schema async operation.
        /// </summary>
        void Cancel();
    }

    /// <summary>
    /// Enumeration for the print schema constrained setting.
    /// </summary>
    public enum PrintSchemaConstrainedSetting
    {
        /// <summary>
        /// None is 0 and is therefore the value of default(PrintSchemaConstrainedSetting), so a
        /// Constrained value that was never assigned reads as None. Every member has an explicit
        /// number, so casts to and from int keep their meaning even if members are reordered or new
        /// ones are added.
        /// </summary>
        None = 0,
        /// <summary>
        /// PrintTicket, Admin and Device are the sources a constraint on an IPrintSchemaOption can
        /// report. Code that tests Constrained should compare against these names and not against
        /// their numbers.
        /// </summary>
        PrintTicket = 1,
        Admin = 2,
        Device = 3,
    }
    /// <summary>
    /// Enumeration for the print schema selection type.
    /// </summary>
    public enum PrintSchemaSelectionType
    {
        /// <summary>
        /// PickOne is 0, so a selection type that was never assigned reads as PickOne.
        /// </summary>
        PickOne = 0,
        PickMany = 1
    }

    /// <summary>
    /// Constants for the Windows print schema namespaces.
    /// </summary>
    public static class PrintSchemaConstants
    {
        /// <summary>
        /// These are the Print Schema namespace URIs, passed as xmlNamespace to the GetFeature and
        /// GetOption overloads and compared with IPrintSchemaElement.XmlNamespace. The keywords
        /// namespace qualifies the standard feature and option names. Because these are const,
        /// their values are copied into every calling assembly at compile time, so changing one
        /// here does not reach callers until they are rebuilt.
        /// </summary>
        public const string KeywordsNamespaceUri = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
        /// <summary>
        /// A lookup by name plus namespace must use the namespace the keyword is defined in. An XML
        /// name with a different namespace is a different name, so a v11 keyword paired with
        /// KeywordsNamespaceUri names a different element.
        /// </summary>
        public const string KeywordsV11NamespaceUri = "http://schemas.microsoft.com/windows/2013/05/printing/printschemakeywordsv11";
        /// <summary>
        /// The framework namespace qualifies the schema's structural elements, such as Feature,
        /// Option and Property, and not the keyword names they carry.
        /// </summary>
        public const string FrameworkNamespaceUri = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
    }

    /// <summary>
    /// Interface for the print schema capabilities.
    /// </summary>
    public interface IPrintSchemaCapabilities
    {
        /// <summary>
        /// Gets the feature by key name.
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        IPrintSchemaFeature GetFeatureByKeyName(string keyName);
        /// <summary>
        /// Gets the feature by feature name.
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns></returns>
        IPrintSchemaFeature GetFeature(string featureName);
        /// <summary>
        /// Gets the feature by feature name and namespaceUri.
        /// </summary>
        /// <param name="featureName"></param>
        /// <param name="xmlNamespace"></param>
        /// <returns></returns>
        IPrintSchemaFeature GetFeature(string featureName, string xmlNamespace);
        /// <summary>
        /// Gets the page imageable size.
        /// </summary>
        IPrintSchemaPageImageableSize PageImageableSize { get; }
        /// <summary>
        /// Gets the maximum number of copies.
        /// </summary>
        uint JobCopiesAllDocumentsMaxValue { get; }
        /// <summary>
        /// Gets the minimum number of copies.
        /// </summary>
        uint JobCopiesAllDocumentsMinValue { get; }
        /// <summary>
        /// Gets the selected option in the print ticket.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        IPrintSchemaOption GetSelectedOptionInPrintTicket(IPrintSchemaFeature feature);
        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        System.Collections.Generic.IEnumerable<IPrintSchemaOption> GetOptions(IPrintSchemaFeature feature);
        /// <summary>
        /// Gets the read stream.
        /// </summary>
        /// <returns></returns>
        System.IO.Stream GetReadStream();
        /// <summary>
        /// Gets the write stream.
        /// </summary>
        /// <returns></returns>
        System.IO.Stream GetWriteStream();
    }

    /// <summary>
    /// Interface for the print schema element.
    /// </summary>
    public interface IPrintSchemaElement
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets the namespaceUri.
        /// </summary>
        string XmlNamespace { get; }
    }

    /// <summary>
    /// Interface for the print schema displayable element.
    /// </summary>
    public interface IPrintSchemaDisplayableElement : IPrintSchemaElement
    {
        /// <summary>
        /// Gets the display name.
        /// </summary>
        string DisplayName { get; }
    }

    /// <summary>
    /// Interface for the print schema feature.
    /// </summary>
    public interface IPrintSchemaFeature : IPrintSchemaDisplayableElement, IPrintSchemaElement
    {
        /// <summary>
        /// Gets or sets the selected option.
        /// </summary>
        IPrintSchemaOption SelectedOption { get; set; }
        /// <summary>
        /// Gets the selection type.
        /// </summary>
        PrintSchemaSelectionType SelectionType { get; }
        /// <summary> Gets the option by name.
        /// </summary>
        /// <param name="optionName"></param>
        /// <returns></returns>
        IPrintSchemaOption GetOption(string optionName);
        /// <summary>
        /// Gets the option by name and namespaceUri.
        /// </summary>
        /// <param name="optionName"></param>
        /// <param name="xmlNamespace"></param>
        /// <returns></returns>
        IPrintSchemaOption GetOption(string optionName, string xmlNamespace);
        /// <summary>
        /// Gets the display UI.
        /// </summary>
        bool DisplayUI { get; }
    }

    /// <summary>
    /// Interface for the print schema option.
    /// </summary>
    public interface IPrintSchemaOption : IPrintSchemaDisplayableElement, IPrintSchemaElement
    {
        /// <summary>
        /// Gets whether the option is selected.
        /// </summary>
        bool Selected { get; }
        /// <summary>
        /// Gets the constrained setting.
        /// </summary>
        PrintSchemaConstrainedSetting Constrained { get; }
    }

    /// <summary>
    /// Interface for the print schema N-Up option.
    /// </summary>
    public interface IPrintSchemaNUpOption : IPrintSchemaOption, IPrintSchemaDisplayableElement, IPrintSchemaElement
    {
        /// <summary>
        /// Gets the pages per sheet.
        /// </summary>
        uint PagesPerSheet { get; }
    }

    /// <summary>
    /// Interface for the print schema page media size option.
    /// </summary>
    public interface IPrintSchemaPageMediaSizeOption : IPrintSchemaOption, IPrintSchemaDisplayableElement, IPrintSchemaElement
    {
        /// <summary>
        /// Gets the height in microns.
        /// </summary>
        uint HeightInMicrons { get; }
        /// <summary>
        /// Gets the width in microns.
        /// </summary>
        uint WidthInMicrons { get; }
    }

    /// <summary>
    /// Interface for the print schema page imageable size.
    /// </summary>
    public interface IPrintSchemaPageImageableSize : IPrintSchemaElement
    {
        /// <summary>
        /// Gets the extent height in microns.
        /// </summary>
        uint ExtentHeightInMicrons { get; }
        /// <summary>
        /// Gets the extent width in microns.
        /// </summary>
        uint ExtentWidthInMicrons { get; }
        /// <summary>
        /// Gets the imageable size height in microns.
        /// </summary>
        uint ImageableSizeHeightInMicrons { get; }
        /// <summary>
        /// Gets the imageable size width in microns.
        /// </summary>
        uint ImageableSizeWidthInMicrons { get; }
        /// <summary>
        /// Gets the origin height in microns.
        /// </summary>
        uint OriginHeightInMicrons { get; }
        /// <summary>
        /// Gets the origin width in microns.
        /// </summary>
        uint OriginWidthInMicrons { get; }
    }

    /// <summary>
    /// Interface for the print schema ticket.
    /// </summary>
    public interface IPrintSchemaTicket
    {
        /// <summary>
        /// Gets the feature by key name.
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns></returns>
        IPrintSchemaFeature GetFeatureByKeyName(string featureName);
        /// <summary>
        /// Gets the feature by feature name.
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns></returns>
        IPrintSchemaFeature GetFeature(string featureName);
        /// <summary>
        /// Gets the feature by feature name and namespaceUri.
        /// </summary>
        /// <param name="featureName"></param>
        /// <param name="xmlNamespace"></param>
        /// <returns></returns>
        IPrintSchemaFeature GetFeature(string featureName, string xmlNamespace);
        /// <summary>
        /// Validates the print schema ticket asynchronously.
        /// </summary>
        /// <returns></returns>
        IPrintSchemaAsyncOperation ValidateAsync();
        /// <summary>
        /// Commits the print schema ticket asynchronously.
        /// </summary>
        /// <param name="printTicketCommit"></param>
        /// <returns></returns>
        IPrintSchemaAsyncOperation CommitAsync(IPrintSchemaTicket printTicketCommit);
        /// <summary>
        /// Notifies that the print schema ticket has changed.
        /// </summary>
        void NotifyXmlChanged();
        /// <summary>
        /// Gets the print schema capabilities.
        /// </summary>
        /// <returns></returns>
        IPrintSchemaCapabilities GetCapabilities();
        /// <summary>
        /// Gets or sets the job copies all documents.
        /// </summary>
        uint JobCopiesAllDocuments { get; set; }
        /// <summary>
        /// Gets the read stream for the print schema ticket.
        /// </summary>
        /// <returns></returns>
        System.IO.Stream GetReadStream();
        /// <summary>
        /// Gets the write stream for the print schema ticket.
        /// </summary>
        /// <returns></returns>
        System.IO.Stream GetWriteStream();
    }
    #endregion

    #region Property Bag APIs
    /// <summary>
    /// Interface for the printer property bag.
    /// </summary>
    public interface IPrinterPropertyBag
    {
        /// <summary>
        /// Gets the boolean value for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        bool GetBool(string propertyName);
        /// <summary>
        /// Sets the boolean value for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        void SetBool(string propertyName, bool value);
        /// <summary>
        /// Gets the integer value for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        int GetInt(string propertyName);
        /// <summary>
        /// Sets the integer value for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        void SetInt(string propertyName, int value);
        /// <summary>
        /// Gets the string value for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        string GetString(string propertyName);
        /// <summary>
        /// Sets the string value for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        void SetString(string propertyName, string value);
        /// <summary>
        /// Gets the byte array value for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        byte[] GetBytes(string propertyName);
        /// <summary>
        /// Sets the byte array value for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        void SetBytes(string propertyName, byte[] value);
        /// <summary>
        /// Gets the read stream for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        System.IO.Stream GetReadStream(string propertyName);
        /// <summary>
        /// Gets the write stream for the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        System.IO.Stream GetWriteStream(string propertyName);
        /// <summary>
        /// Gets the printer property with the specified name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        PrinterProperty this[string name] { get; }
    }
    #endregion

    /// <summary>
    /// Interface for the printer queue.
    /// </summary>
    public interface IPrinterQueue 
    {
        /// <summary>
        /// Gets the printer queue handle.
        /// </summary>
        IntPtr Handle { get; }
        /// <summary>
        /// Gets the printer queue name.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Sends a bidi query.
        /// </summary>
        /// <param name="bidiQuery"></param>
        void SendBidiQuery(string bidiQuery);
        /// <summary>
        /// Gets the printer properties bag for the printer queue.
        /// </summary>
        /// <returns></returns>
        IPrinterPropertyBag GetProperties();
        /// <summary>
        /// Event for receiving the bidi response.
        /// </summary>
        event EventHandler<PrinterQueueEventArgs> OnBidiResponseReceived;
    }
}
