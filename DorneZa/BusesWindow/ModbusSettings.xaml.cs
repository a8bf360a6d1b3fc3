/*
 * Sets the serial port parameters of a bus in a modal dialog. On construction it fills the port
 * list with the system's port names, sorted by PortComparer. Edit or New then loads the bus into
 * the controls, and OK copies the controls back into the same bus object before setting Result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Buses;
using System.IO.Ports;

namespace DorneZa.BusesWindow
	{
	/// <summary>
	/// Interakční logika pro ModbusSettings.xaml
	/// </summary>
	public partial class ModbusSettings : Window, ISettingWindow<IBus>
		{
		#region Variables
		private bool result = false;
		/// <summary>
		/// Typed as ASCIIbus, so it can hold both an edited ASCIIbus and the new Modbus created by
		/// New.
		/// </summary>
		private ASCIIbus bus;
		#endregion

		#region Constructors
		public ModbusSettings()
			{
			InitializeComponent();

			string[] ports = SerialPort.GetPortNames();
			Array.Sort(ports, new PortComparer());

			SetItems(lPortName.Items, ports);
			}
		#endregion

		#region Functions
		private void SetItems(ItemCollection collection, IEnumerable<object> data)
			{
			collection.Clear();
			foreach (object item in data)
				collection.Add(item);
			}

		private void LoadBus()
			{
			lPortName.SelectedItem = bus.PortName;
			tComm.BaudRate = bus.BaudRate;
			tComm.Parity = bus.Parity;
			tComm.StopBits = bus.StopBits;
			}
		#endregion

		#region ISettingWindow implementation
		public void Edit(IBus element)
			{
			bus = element as ASCIIbus;
			// A bus whose isSettingable is false is refused with UnsupportedFunctionException,
			// before any control is changed.
			if(bus.isSettingable == false)
				throw new UnsupportedFunctionException();
			LoadBus();
			}

		public void New()
			{
			// New starts from a default Modbus bus and shows its values.
			bus = new Modbus();
			LoadBus();
			}

		public IBus Value
			{
			get { return bus; }
			}

		public bool Result
			{
			get { return result; }
			}

		public bool Dialog()
			{
			ShowDialog();
			return result;
			}
		#endregion

		#region Event handlers
		private void bOK_Click(object sender, RoutedEventArgs e)
			{
			// The bus object is changed only on OK, so Cancel leaves it as it was. If no port is
			// selected, PortName is set to null.
			bus.PortName = (string)lPortName.SelectedItem;
			bus.BaudRate = tComm.BaudRate;
			bus.Parity = tComm.Parity;
			bus.StopBits = tComm.StopBits;
			result = true;
			Close();
			}

		private void bCancel_Click(object sender, RoutedEventArgs e)
			{
			Close();
			}

		private void bFind_Click(object sender, RoutedEventArgs e)
			{
			SerialPortFind window = new SerialPortFind();
			window.ShowDialog();
			}
		#endregion
		}
	}
