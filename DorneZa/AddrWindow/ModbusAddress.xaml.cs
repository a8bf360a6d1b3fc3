/*
 * Edits the bus address of an existing Modbus device in a modal dialog. Edit loads the device and
 * shows its address in hex, Dialog shows the window, and OK parses the text back into the device.
 * Result becomes true only after a successful parse. New is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Devices;

namespace DorneZa.AddrWindow
	{
	/// <summary>
	/// Interakční logika pro ModbusAddress.xaml
	/// </summary>
	public partial class ModbusAddress : Window, ISettingWindow<IDevice>
		{
		#region Variables
		private bool result = false;
		private DeviceModbus device;
		#endregion

		public ModbusAddress()
			{
			InitializeComponent();
			}

		#region Interface for setting window
		public void Edit(IDevice element)
			{
			// The element is cast to DeviceModbus. Its address is shown in hex without padding, so
			// address 10 appears as "A".
			device = element as DeviceModbus;
			txtAddress.Text = device.Address.ToString("X");
			}

		public void New()
			{
			throw new NotSupportedException();
			}

		public IDevice Value
			{
			get { return device; }
			}

		public bool Result
			{
			get { return result; }
			}

		public bool Dialog()
			{
			ShowDialog();
			return Result;
			}
		#endregion

		#region Event handlers
		private void bOK_Click(object sender, RoutedEventArgs e)
			{
			try
				{
				// The text is parsed as a hex byte, so "1F" becomes 31. Text above FF or text that
				// isn't hex throws. The handler then leaves the window open with Result still
				// false.
				device.Address = Convert.ToByte(txtAddress.Text, 16);
				result = true;
				Close();
				}
			catch (Exception ex)
				{
				ExHandler.Handle(ex);
				}
			}

		private void bCancel_Click(object sender, RoutedEventArgs e)
			{
			Close();
			}

		private void Window_Loaded(object sender, RoutedEventArgs e)
			{
			txtAddress.SelectAll();
			txtAddress.Focus();
			}

		private void txtAddress_KeyDown(object sender, KeyEventArgs e)
			{
			// Pressing Enter runs the OK path. It passes null event arguments, which the OK
			// handler never reads.
			if (e.Key == Key.Return)
				bOK_Click(sender, null);
			}
		#endregion


		}
	}
