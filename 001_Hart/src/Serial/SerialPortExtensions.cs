/*
 * Sets the XON/XOFF flow-control thresholds of an open SerialPort, which the port does not expose.
 * It reads the handle and the device-control-block structure from the port's internal stream by
 * reflection, edits the limits on a copy, and sends that copy to the Windows SetCommState call
 * through an unmanaged buffer. The copy is stored back in the stream only after the call succeeds.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.IO;
using System.Security;
using Microsoft.Win32.SafeHandles;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Hart.Serial
{
    internal static class SerialPortExtensions
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool SetCommState(SafeFileHandle hFile, IntPtr lpDCB);

        [System.Security.Permissions.SecurityPermission(
             System.Security.Permissions.SecurityAction.LinkDemand,
             Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        public static void SetXonXoffLimits(this SerialPort port, ushort xonLimit, ushort xoffLimit)
        {
            if (port == null)
                throw new NullReferenceException();

            // The port must already be open, since the handle and structure exist only on its
            // stream.
            Stream stream = port.BaseStream;

            if (stream == null)
                throw new InvalidOperationException(
                    "Cannot change limit until after the port has been opened.");

            try
            {
                Type streamType = stream.GetType();

                SafeFileHandle handle = (SafeFileHandle)streamType.GetField(
                    "_handle",
                    BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stream);
                FieldInfo dcbField = streamType.GetField(
                    "dcb",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                // GetValue returns a boxed copy of the struct; the SetValue calls below change
                // that box, not the stream, until it is written back.
                object dcb = dcbField.GetValue(stream);
                Type dcbType = dcb.GetType();

                dcbType.GetField("XonLim").SetValue(dcb, xonLimit);
                dcbType.GetField("XoffLim").SetValue(dcb, xoffLimit);

                IntPtr fdcb = Marshal.AllocHGlobal(Marshal.SizeOf(dcb));

                try
                {
                    // Passes false because the buffer is fresh and holds nothing to release; the
                    // finally frees it whether or not SetCommState fails.
                    Marshal.StructureToPtr(dcb, fdcb, false);

                    if (!SetCommState(handle, fdcb))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    dcbField.SetValue(stream, dcb);
                }
                finally
                {
                    if (fdcb != IntPtr.Zero)
                        Marshal.FreeHGlobal(fdcb);
                }
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Win32Exception)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Security, memory and Win32 failures pass through unchanged. Any other failure,
                // such as a missing field making GetField return null, is wrapped here with the
                // original as the inner exception.
                throw new ApplicationException(
                    "SetXonXoffLimits has failed due to incorrect " +
                    "assumptions about System.IO.Ports.SerialStream " +
                    "which is an internal type.",
                    ex);
            }
        }
    }
}
