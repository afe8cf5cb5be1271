/*
 * Registry and MSI helpers. InstalledAsEveryone tells whether the product was installed
 * per-machine, which turns auto-update off. AttemptToOpenSubkey opens a registry key and turns
 * every failure into a traced null.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;

namespace JalvoRio.PowerPointAddIn
{
  class Util
  {
    public const String JalvoRioRegistrySubkey = "Software\\JalvoRio";

    private static readonly String productName = "ProductName";

    [DllImport("msi.dll", CharSet = CharSet.Unicode, PreserveSig = true, EntryPoint = "MsiGetProductInfo")]
    static extern int MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref int len);


    [DllImport("msi.dll", SetLastError = true, EntryPoint = "MsiEnumProducts")]
    private static extern int MsiEnumProducts(int iProductIndex, StringBuilder lpProductBuf);

    /// <summary>
    /// Walks the installed MSI products. Only the first one whose ProductName contains "JalvoRio"
    /// decides the result: true when its AssignmentType starts with '1' (per-machine). No match or
    /// any exception gives false.
    /// </summary>
    public static bool InstalledAsEveryone()
    {
      try
      {
        // 39 characters fit a product code GUID in braces (38) plus the terminator.
        StringBuilder productSB = new StringBuilder(39);
        int index = 0;
        int valSz = 1024;
        StringBuilder propertyValue = new StringBuilder(valSz);

        int bufSz = 512;
        StringBuilder nameValue = new StringBuilder(bufSz);

        // MsiEnumProducts returns 0 while products remain, and a nonzero code once the index
        // passes the last one, which ends the loop.
        while (MsiEnumProducts(index++, productSB) == 0)
        {
          nameValue.Clear();
          // MsiGetProductInfo writes the length back through bufSz, so bufSz is reset to the full
          // capacity before each call.
          bufSz = nameValue.Capacity;
          MsiGetProductInfo(productSB.ToString(), productName, nameValue, ref bufSz);
          if (nameValue.ToString().Contains("JalvoRio"))
          {
            MsiGetProductInfo(productSB.ToString(), "AssignmentType", propertyValue, ref valSz);
            Console.WriteLine("assignment type {0}: {1}", nameValue, propertyValue);
            // An empty AssignmentType makes propertyValue[0] throw, which ends in the catch and
            // false.
            return propertyValue[0] == '1';
          }
        }

        return false;
      }
      catch (Exception e)
      {
        Trace.TraceError("Unexpected exception caught while checking install context, callstack: {0}", e.Message);
      }

      return false;
    }

    public static RegistryKey AttemptToOpenSubkey(RegistryKey regKey, String subkeyName, bool writeable)
    {
      try
      {
        Trace.TraceInformation("Attempting to open subkey: {0}, as writeable: {1}", regKey.Name + "\\" + subkeyName, writeable);
        // OpenSubKey returns null when the key does not exist, so callers must check for null and
        // also dispose the key.
        return regKey.OpenSubKey(subkeyName, writeable);
      }
      catch (ObjectDisposedException)
      {
        Trace.TraceError("{0} key is closed.", JalvoRioRegistrySubkey);
      }
      catch (System.Security.SecurityException ex)
      {
        Trace.TraceError("The current user {0} does not have read permissions to HKCU\\{1} subkey. Please contact IT about this registry key's permissions.", Environment.UserName, subkeyName);
        Trace.TraceError(ex.Message);
      }
      catch (Exception ex)
      {
        Trace.TraceError("Unexpected exception upon opening HKCU\\{0}", subkeyName);
        Trace.TraceError(ex.Message);
      }
      return null;
    }
  }
}
