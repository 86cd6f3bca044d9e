/*
 * Encrypts and decrypts strings by passing a command, "Encrypt." or "Decrypt." followed by the
 * text, to SnmpDllCaller.Call, and returns its output when the call returns 0.
 */
using System;
using ObvoVio.PrinterExtension;
using ObvoVio.Snmp;

namespace ObvoVio.DataMaps
{
    public class EncryptedString
    {
        public static string Decrypt(string cypherString)
        {
            string plainString = "";
   
            if (String.IsNullOrWhiteSpace(cypherString))
            {
                return plainString;
            }
   
            // Any nonzero result returns "", the same as blank input, so callers cannot tell a
            // failed call from an empty value.
            if (SnmpDllCaller.Call("Decrypt." + cypherString, out plainString) == 0)
            {
                return plainString;
            }
   
            return "";
        }

        public static string Encrypt(string plainString)
        {
            string cypherString = "";
   
            if (String.IsNullOrWhiteSpace(plainString))
            {
                return "";
            }
   
            if (SnmpDllCaller.Call("Encrypt." + plainString, out cypherString) == 0)
            {
                return cypherString;
            }
   
            return "";
        }

    }
}
