using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Milatec.Log
{
    /// <summary>
    /// Helper class containing only static methods used to produce a
    /// debug log file, giving and the values of the variables at mesured
    /// points of the code during an execution.
    /// </summary>
    public static class MilatecLog
    {
        [Conditional("MILATEC_LOG_ON")]
        public static void Write(string Message = "\n",
           [CallerFilePath] string file = null, [CallerLineNumber] int line = 0,[CallerMemberName] string method = null)
        {
        }

        [Conditional("MILATEC_LOG_ON")]
        public static void Append(string Message)
        {
        }
    } // Class MilatecLog
} //namespace
