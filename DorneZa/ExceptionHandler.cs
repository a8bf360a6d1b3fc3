using System;

using System.Windows;

using DorneZa.Properties;

namespace DorneZa
{
    /// <summary>
    /// Turns exceptions into localized error boxes chosen by exception type.
    /// </summary>
    class ExHandler
    {
        /// <summary>
        /// Optional owner for the message boxes. When it is null, the boxes have no owner.
        /// </summary>
        public static Window Parent { get; set; }

        public static void Handle(Exception e)
        {
            try
            {

                // Rethrown only so that the catch clauses below pick a message by the runtime
                // type.
                throw e;
            }
            catch (Buses.DeviceUnidentifieException ex1)
            {
                Message(Resources.err_unident, ex1);
            }
            catch (Buses.InputOutOfRangeException ex3)
            {
                Message(Resources.err_outofrange, ex3);
            }
            catch (Buses.UnknownFunctionException ex4)
            {
                // Shares its message with CommandException.
                Message(Resources.err_cmd, ex4);
            }
            catch (Buses.CommandException ex5)
            {
                Message(Resources.err_cmd, ex5);
            }
            catch (Buses.UnsupportedFunctionException ex6)
            {
                Message(Resources.unsupportedfunction, ex6);
            }
            catch (Buses.BadRegisterCountException ex7)
            {
                Message(Resources.err_regcount, ex7);
            }
            catch (Devices.DeviceNotFoundException ex8)
            {
                Message(Resources.err_devicenfound, ex8);
            }
            catch (Devices.DeviceUnsupportedException ex9)
            {
                Message(Resources.err_devunsupp, ex9);
            }
            catch (Devices.ProcolUnsupportedException ex10)
            {
                Message(Resources.err_protocol, ex10);
            }
            catch (Buses.ReadException ex11)
            {
                Message(Resources.err_read, ex11);
            }
            catch (Buses.WriteException ex12)
            {
                Message(Resources.err_write, ex12);
            }
            catch (Buses.OpenBusException ex13)
            {
                Message(Resources.err_open, ex13);
            }
            catch (Buses.CRCException ex14)
            {
                Message(Resources.err_crc, ex14);
            }
            catch (Buses.BusException ex15)
            {
                Message(Resources.err_bus, ex15);
            }
            catch (FormatException ex16)
            {
                Message(Resources.err_format, ex16);
            }
            catch (LinearImportException ex18)
            {
                Message(Resources.err_linearimport, ex18);
            }
            catch (System.Net.WebException ex19)
            {
                Message(Resources.err_copy, ex19);
            }
            catch (NullReferenceException ex20)
            {
                Message(Resources.err_nullreference, ex20);
            }
            catch (Exception ex21)
            {
                // For unmapped types the exception's own text is put into the message.
                Message(string.Format(Resources.err_unknw, ex21.Message), ex21);
            }
        }

        private static void Message(string message, Exception err)
        {
            // The title is the error caption followed by the full type name of the exception.
            if (Parent!=null)
                MessageBox.Show(Parent, message, Resources.err + " " + err.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            else
                MessageBox.Show(message, Resources.err + " " + err.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        }

    }

    /// <summary>
    /// Carries only a message and an optional inner exception. The protected constructor supports
    /// serialization.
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
