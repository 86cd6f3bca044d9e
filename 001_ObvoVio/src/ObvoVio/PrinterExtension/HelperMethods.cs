/*
 * Extension wrapper letting account names call String.IsNullOrWhiteSpace directly.
 */
using System;

namespace ObvoVio.PrinterExtension
{
  public static class HelperMethods
  {
    public static bool IsNullOrWhiteSpace(this string str)
    { return String.IsNullOrWhiteSpace(str); }
  }
}
