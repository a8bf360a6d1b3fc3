/*
 * Gives a manual console for one bus and one device. It sends raw command text over the bus, reads
 * or writes a single device register in hex or as a float, and resets the device. The constructor
 * disables the command group when there is no bus and the memory group when there is no device.
 * Every action that can change the device sets Changed, and handled errors go to ExHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Buses;
using Devices;

namespace DorneZa
	{
	/// <summary>
	/// Interakční logika pro CommandWindow.xaml
	/// </summary>
	public partial class CommandWindow : Window
		{
		public IDevice Device { get; set; }
		public IBus Bus { get; set; }
		/// <summary>
		/// Set by Send, Write and a successful Reset. It stays set even when Send or Write then
		/// fails.
		/// </summary>
		public Boolean Changed = false;

		public CommandWindow(IBus bus, IDevice device, DeviceIdentificator id)
			{
			Bus = bus;
			Device = device;
			InitializeComponent();

			if (Bus == null)
				{
				grpCommand.IsEnabled = false;
				}

			if (Device == null)
				{
				grpMemory.IsEnabled = false;
				// Without a device, the float checkbox setup is skipped, because the memory group
				// is already disabled.
				return;
				}

			if (id.GetParameterBool("UseFloat"))
				{
				chkFloat.Visibility = System.Windows.Visibility.Visible;
				}
			else
				{
				// Unchecking here makes reads and writes use the 16-bit path on devices without
				// float support.
				chkFloat.Visibility = System.Windows.Visibility.Collapsed;
				chkFloat.IsChecked = false;
				}

			}

		private void btnSend_Click(object sender, RoutedEventArgs e)
			{
			try
				{
                Changed = true;
				lblResponse.Content = Bus.SendCommand(txtCommand.Text);
				}
			catch (Exception ex)
				{
				ExHandler.Handle(ex);
				}
			}

		private void Window_Loaded(object sender, RoutedEventArgs e)
			{
			txtCommand.Focus();
			}

		private void txtCommand_KeyDown(object sender, KeyEventArgs e)
			{
			if (e.Key == Key.Return)
				btnSend_Click(sender, null);
			}

		private void btnClose_Click(object sender, RoutedEventArgs e)
			{
			Close();
			}

		private void btnRead_Click(object sender, RoutedEventArgs e)
			{
			try
				{
				if (chkFloat.IsChecked == true)
					{
					// Float mode reads through ReadFloat and shows the result with the current
					// culture's formatting.
					DataBoxF = Device.ReadFloat(AddressBox);
					}
				else
					{
					DataBox = Device.Read(AddressBox);
					}
				}
			catch (Exception ex)
				{
				ExHandler.Handle(ex);
				}
			}

		private void btnWrite_Click(object sender, RoutedEventArgs e)
			{
			try
				{
				Changed = true;

				if (chkFloat.IsChecked == true)
					{
					Device.WriteFloat(AddressBox, DataBoxF);
					}
				else
					{
					Device.Write(AddressBox, DataBox);
					}
				}
			catch (Exception ex)
				{
				ExHandler.Handle(ex);
				}
			}

		private void btnReset_Click(object sender, RoutedEventArgs e)
			{
			try
				{
				Device.Reset();
				Changed = true;
				MessageBox.Show("Device has been restarted", "Restart", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			catch (Exception ex)
				{
				ExHandler.Handle(ex);
				}
			}

		/// <summary>
		/// The address is always typed in hex, so "10" means address 16. Text that isn't hex or is
		/// above FFFF throws, and the click handler reports it.
		/// </summary>
		private UInt16 AddressBox
			{
			get
				{
				return Convert.ToUInt16(txtAddress.Text, 16);
				}
			}

		private UInt16 DataBox
			{
			get
				{
				return Convert.ToUInt16(txtData.Text, 16);
				}
			set
				{
				// The value is shown as 4 hex digits, so 0x1A appears as "001A".
				txtData.Text = value.ToString("X").PadLeft(4, '0');
				}
			}

		private float DataBoxF
			{
			get
				{
				// The text is parsed as a decimal number using the current culture. Under cs-CZ
				// the decimal separator is therefore a comma.
				return (float)Convert.ToDouble(txtData.Text);
				}
			set
				{
				txtData.Text = value.ToString();
				}
			}

		/// <summary>
		/// Enter in the address box reads, and Enter in the data box writes. Both pass null event
		/// arguments to the click handlers.
		/// </summary>
		private void txtAddress_KeyDown(object sender, KeyEventArgs e)
			{
			if (e.Key == Key.Return)
				btnRead_Click(sender, null);
			}

		private void txtData_KeyDown(object sender, KeyEventArgs e)
			{
			if (e.Key == Key.Return)
				btnWrite_Click(sender, null);
			}
		}
	}
