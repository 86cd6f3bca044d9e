using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Milatec.Log
{
    /// <summary>
    /// MilatecLog main MilatecLogExtensionMethods class.
    /// </summary>
    public static class MilatecLogExtensionMethods
    {
        /// <summary>
        /// Log for an IFormattable, xmllog file.
        /// </summary>
        /// <param name="obj">The Object to log.</param>
        /// <param name="label">A prefix label.</param>
        /// <param name="file">File path where show is called</param>
        /// <param name="line">Line number where show is called</param>
        /// <param name="method">Method name where show is called</param>
        [Conditional("MILATEC_LOG_ON")]
        public static void MilatecLog(this IFormattable obj, string label = null,
           [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            string message; // the message to add in the xmllog message node

            // the value to log as message
            if (label == null)
                message = obj.ToString();
            else
                message = label + " " + obj.ToString();
        }

        /// <summary>
        /// Log for a string, xmllog file.
        /// </summary>
        /// <param name="str">The string to log.</param>
        /// <param name="label">A prefix label.</param>
        /// <param name="file">File path where show is called</param>
        /// <param name="line">Line number where show is called</param>
        /// <param name="method">Method name where show is called</param>
        [Conditional("MILATEC_LOG_ON")]
        public static void MilatecLog(this string str, string label = null,
           [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            if (str == null)
                str = "[null]";
            else if (str.Length < 1)
                str = "[empty]";

            string message; // the message to add in the xmllog message node

            // the value to log as message
            if (label == null)
                message = str;
            else
                message = label + " " + str;
        }



        /// <summary>
        /// Log for a bool, xmllog file.
        /// </summary>
        /// <param name="B">The bool.</param>
        /// <param name="label">A prefix label.</param>
        /// <param name="file">File path where show is called</param>
        /// <param name="line">Line number where show is called</param>
        /// <param name="method">Method name where show is called</param>
        [Conditional("MILATEC_LOG_ON")]
        public static void MilatecLog(this bool B, string label = null,
           [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            string message = (B) ? "true" : "false"; // the message to add in the xmllog message node
            if (label != null)
                message = label + " " + message;
        }




        /// <summary>
        /// Log for a bool?, xmllog file.
        /// </summary>
        /// <param name="B">The bool.</param>
        /// <param name="label">A prefix label.</param>
        /// <param name="file">File path where show is called</param>
        /// <param name="line">Line number where show is called</param>
        /// <param name="method">Method name where show is called</param>
        [Conditional("MILATEC_LOG_ON")]
        public static void MilatecLog(this bool? B, string label = null,
           [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            string messageBool = (B.HasValue) ? ((B.Value) ? "true" : "false") : "null";
            string message = messageBool; // the message to add in the xmllog message node

            if (label != null)
                message = label + " " + message;
        }





        /// <summary>
        /// Log for an int, xmllog file. 
        /// </summary>
        /// <param name="I">The int</param>
        /// <param name="label">A prefix label</param>
        /// <param name="file">File path where show is called</param>
        /// <param name="line">Line number where show is called</param>
        /// <param name="method">Method name where show is called</param>
        [Conditional("MILATEC_LOG_ON")]
        public static void MilatecLog(this int I, string label = null,
           [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            string message = I.ToString(); // the message to add in the xmllog message node
            if (label != null)
                message = label + " " + message;
        }





        /// <summary>
        /// Log for an exception, xmllog file.
        /// </summary>
        /// <param name="exception">
        /// Exception to log.
        /// </param>
        /// <param name="label">A prefix label.</param>
        /// <param name="file">File path where show is called</param>
        /// <param name="line">Line number where show is called</param>
        /// <param name="method">Method name where show is called</param>
        [Conditional("MILATEC_LOG_ON")]
        public static void MilatecLog(this Exception exception, string label = null,
           [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            string message; // the message to add in the xmllog message node

            // the value to log as message
            if (exception == null)
                message = "[null]";
            else
                message = exception.ToString();

            if (label != null)
                message = label + " " + message;
        }

    }// Class MilatecLogExtensionMethods
}
