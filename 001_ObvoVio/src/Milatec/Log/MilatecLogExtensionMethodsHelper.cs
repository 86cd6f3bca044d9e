/*
 * Declares an internal Write method that takes a message and the caller's file, line and member;
 * calls to it are compiled only when the MILATEC_LOG_ON symbol is defined.
 */
using System.Diagnostics;

namespace Milatec.Log
{
    /// <summary>
    /// MilatecLogExtensionMethods dispatch class.
    /// </summary>
    internal static class MilatecLogExtensionMethodsHelper
    {
        [Conditional("MILATEC_LOG_ON")]
        internal static void Write(string message, string file, int line, string method)
        {
        }
    } //  Class MilatecLogExtensionMethodsHelper
}
