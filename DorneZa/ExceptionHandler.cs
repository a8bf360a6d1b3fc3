/*
 * Central error reporting: Handle maps an exception's type to a localized message and shows it in
 * an error box titled with the exception's type name. The box is owned by Parent when Parent is
 * set. The exception is rethrown inside a try so that the catch clauses can pick the first
 * matching type, top to bottom. That order matters wherever one listed type derives from another.
 * Anything unmatched gets the general message with the exception's own text. LinearImportException
 * is the application's own exception type, with the standard constructors.
 */
using System;

using System.Windows;

using DorneZa.Properties;

namespace DorneZa
{
    class ExHandler
    {
        /// <summary>
        /// Static and shared by every caller. When it is null, message boxes are shown without an
        /// owner window.
        /// </summary>
        public static Window Parent { get; set; }

        public static void Handle(Exception e)
        {
            try
            {

                throw e;
            }
            catch (Buses.DeviceUnidentifieException ex)
            {
                Message(Resources.err_unident, ex);
            }
            catch (Buses.InputOutOfRangeException ex)
            {
                Message(Resources.err_outofrange, ex);
            }
            catch (Buses.UnknownFunctionException ex)
            {
                // Unknown-function and command errors share one message.
                Message(Resources.err_cmd, ex);
            }
            catch (Buses.CommandException ex)
            {
                Message(Resources.err_cmd, ex);
            }
            catch (Buses.UnsupportedFunctionException ex)
            {
                Message(Resources.unsupportedfunction, ex);
            }
            catch (Buses.BadRegisterCountException ex)
            {
                Message(Resources.err_regcount, ex);
            }
            catch (Devices.DeviceNotFoundException ex)
            {
                Message(Resources.err_devicenfound, ex);
            }
            catch (Devices.DeviceUnsupportedException ex)
            {
                Message(Resources.err_devunsupp, ex);
            }
            catch (Devices.ProcolUnsupportedException ex)
            {
                Message(Resources.err_protocol, ex);
            }
            catch (Buses.ReadException ex)
            {
                Message(Resources.err_read, ex);
            }
            catch (Buses.WriteException ex)
            {
                Message(Resources.err_write, ex);
            }
            catch (Buses.OpenBusException ex)
            {
                Message(Resources.err_open, ex);
            }
            catch (Buses.CRCException ex)
            {
                Message(Resources.err_crc, ex);
            }
            catch (Buses.BusException ex)
            {
                // Reached by a BusException, or by a type derived from it that is not caught by
                // any earlier clause.
                Message(Resources.err_bus, ex);
            }
            catch (FormatException ex)
            {
                Message(Resources.err_format, ex);
            }
            catch (LinearImportException ex)
            {
                Message(Resources.err_linearimport, ex);
            }
            catch (System.Net.WebException ex)
            {
                Message(Resources.err_copy, ex);
            }
            catch (NullReferenceException ex)
            {
                Message(Resources.err_nullreference, ex);
            }
            catch (Exception ex)
            {
                // The general message is a format string whose placeholder receives the
                // exception's own message.
                Message(string.Format(Resources.err_unknw, ex.Message), ex);
            }
        }

        private static void Message(string message, Exception err)
        {
            if (Parent!=null)
                MessageBox.Show(Parent, message, Resources.err + " " + err.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            else
                MessageBox.Show(message, Resources.err + " " + err.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        }

    }

    /// <summary>
    /// Serializable, with the protected serialization constructor that the standard exception
    /// pattern needs for serialized instances.
    /// </summary>
    [Serializable]
    public class LinearImportException : Exception
    {
        public LinearImportException() { }
        public LinearImportException(string message) : base(message) { }
        public LinearImportException(string message, Exception inner) : base(message, inner) { }
        protected LinearImportException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
