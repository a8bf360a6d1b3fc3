/*
 * Copies a device's register contents to a binary file and writes them back from one. The address
 * list comes from the device identificator's parameters. Download and upload each run on a
 * background thread. They disable the window and drive the progress bar through the dispatcher.
 * Every value in the file is stored big-endian: first a 2-byte device identification, then 2 bytes
 * for each address in address-list order.
 */
using Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.IO;

namespace DorneZa
	{
	/// <summary>
	/// Interakční logika pro BitCopyWindow.xaml
	/// </summary>
	public partial class BitCopyWindow : Window
		{
		/// <summary>
		/// This is the highest address used when the identificator gives no address list and no
		/// positive BitCopyMax. Addresses 0 to 47 inclusive make 48 registers.
		/// </summary>
		private const ushort MaximumAddressDefault = 47;
		private ushort MaximumAddress = MaximumAddressDefault;
		public List<ushort> AddressSpace = new List<ushort>();

		private IDevice Device;
		private DeviceIdentificator DeviceIdentificator;
		/// <summary>
		/// Set to true when an upload is started, even if that upload later fails.
		/// </summary>
		public Boolean Changed;

		public BitCopyWindow(IDevice iDevice, DeviceIdentificator ident)
			{
			Device = iDevice;
			DeviceIdentificator = ident;

			InitializeComponent();
			}

		private String path;
		/// <summary>
		/// The setter also shows the path in lblPath, so it must be assigned on the UI thread.
		/// </summary>
		private String Path
			{
			get
				{
				return path;
				}
			set
				{
                lblPath.Content = value;
				path = value;
				}
			}

		private void btnDownload_Click(object sender, RoutedEventArgs e)
			{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.DefaultExt = ".bin";
			dialog.Filter = Properties.Resources.binaryfilter;

			Boolean? result = dialog.ShowDialog();

			if (result == true && result.HasValue)
				{
				Path = dialog.FileName;
				new Thread(DoDownload) { Name = "Download thread" }.Start();
				}
			}

		private void DoDownload(Object obj)
			{
			try
				{
				// The address list is rebuilt on every download, so the file layout matches the
				// identificator's current parameters.
				LoadAddress();
				this.Dispatcher.BeginInvoke(new Action(() =>
					{
						pgStatus.Visibility = System.Windows.Visibility.Visible;
						pgStatus.Maximum = AddressSpace.Count;
						pgStatus.Value = 0;
						this.IsEnabled = false;
					}));
				using (BinaryWriter writer = new BinaryWriter(new FileStream(Path, FileMode.Create, FileAccess.Write)))
					{
					// With identification 0x1234, the file begins with the bytes 0x12, 0x34. Each
					// register value follows the same way, giving a file of 2 + 2 × address count
					// bytes.
					UInt16 id = Device.Identification();
					writer.Write((byte)((0xff00 & id) >> 8));
					writer.Write((byte)(0xff & id));

					foreach (ushort addr in AddressSpace)
						{
						UInt16 val = Device.Read(addr);

						writer.Write((byte)((0xff00 & val) >> 8));
						writer.Write((byte)(0xff & val));

						this.Dispatcher.BeginInvoke(new Action(() => { pgStatus.Value += 1; }));
						}
					}
				}
			catch (Exception ex)
				{
				ExHandler.Handle(ex);
				}
			// This runs after both success and a handled error, so the window is always enabled
			// again.
			this.Dispatcher.BeginInvoke(new Action(() =>
				{
				pgStatus.Visibility = System.Windows.Visibility.Hidden;
				this.IsEnabled = true;
				}));
			}

		/// <summary>
		/// An empty "BitCopyArray" means addresses 0 to BitCopyMax inclusive, falling back to 47
		/// when BitCopyMax is 0. Otherwise the parameter is a ";"-separated list of hex entries,
		/// each either a single address or an inclusive "from-to" range. For example, "0-3; 10"
		/// gives 0, 1, 2, 3, 0x10. Blank entries are skipped, duplicates are kept, and a range
		/// whose end is below its start adds nothing.
		/// </summary>
		private void LoadAddress()
			{
			AddressSpace.Clear();
			string set = DeviceIdentificator.GetParameter("BitCopyArray");
			if (set == "") //backward compability
				{
				MaximumAddress = (ushort)DeviceIdentificator.GetParameterInt("BitCopyMax");
				if (MaximumAddress <= 0)
					MaximumAddress = MaximumAddressDefault;

				for (ushort i = 0; i <= MaximumAddress; i++)
					AddressSpace.Add(i);

				return;
				}
			else			//new edition
				{
				String[] lines = set.Split(';');

				foreach (String lineArchetype in lines)
					{
					String line = lineArchetype.Trim();
					if (line == "")
						continue;

					if (line.Contains('-'))			//interval definition
						{
						String[] parts = line.Split('-');
						ushort from = Convert.ToUInt16(parts[0], 16);
						ushort to = Convert.ToUInt16(parts[1], 16);

						// The counter is an int, so a range ending at FFFF still ends instead of
						// wrapping around.
						for (int i = from; i <= to; i++)
							AddressSpace.Add((ushort)i);
						}
					else				//single address
						{
						AddressSpace.Add(Convert.ToUInt16(line, 16));
						}
					}
				}



			}

		private void btnOpen_Click(object sender, RoutedEventArgs e)
			{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.DefaultExt = ".bin";
			dialog.Filter = DorneZa.Properties.Resources.binaryfilter;

			Boolean? result = dialog.ShowDialog();

			if (result == true && result.HasValue)
				{
				Path = dialog.FileName;
				}
            
			}

		private void btnUpload_Click(object sender, RoutedEventArgs e)
			{
			// With no path chosen yet, the open dialog is offered first. If the user cancels it,
			// the upload is abandoned.
			if (Path == null)
				btnOpen_Click(sender, e);
			if (Path == null)
				return;

			Changed = true;

			new Thread(DoUpload) { Name = "Upload thread" }.Start();
			}

		private void DoUpload(Object obj)
			{
			try
				{
                LoadAddress();
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
				    pgStatus.Visibility = System.Windows.Visibility.Visible;
				    pgStatus.Maximum = AddressSpace.Count;
				    pgStatus.Value = 0;
				    this.IsEnabled = false;
				}));

				Byte[] array;
				using(FileStream stream = new FileStream(Path, FileMode.Open))
				using (BinaryReader reader = new BinaryReader(stream))
					{
					// At most the expected number of bytes is read. Any extra bytes in a longer
					// file are ignored.
					array = reader.ReadBytes(AddressSpace.Count * 2 + 2);
					}

				UInt16 id = Device.Identification();

				// The file must come from the same device type and hold every address. Otherwise
				// the bit-copy error shows, and nothing is written.
				if (array.Length < AddressSpace.Count * 2 + 2)
					throw new ApplicationException("File too short");
				if (id != ((UInt16)((array[0] << 8) | array[1])))
					throw new ApplicationException("Type missmatch");

				int i = 0;
				foreach(ushort addr in AddressSpace)
					{
					// Address number i takes the big-endian word at file offset 2 + 2i, just after
					// the 2-byte identification.
					Device.Write(addr,(UInt16)((array[i*2+2] << 8) | array[i*2+3]));
					this.Dispatcher.BeginInvoke(new Action(() => {pgStatus.Value += 1; }));
					i += 1;
					}

				// After all words are written, the device is reset.
				Device.Reset();
				}
			catch (ApplicationException)
				{
				// Both the short-file and the type-mismatch errors end up here. Other failures,
				// such as an address list that won't parse, go to the general handler.
				MessageBox.Show(Properties.Resources.err_bitcopy, Properties.Resources.tit_bitcopy, MessageBoxButton.OK, MessageBoxImage.Error);
				}
			catch (Exception ex)
				{
				ExHandler.Handle(ex);
				}

			this.Dispatcher.BeginInvoke(new Action(() =>
			{
			    pgStatus.Visibility = System.Windows.Visibility.Hidden;
			    this.IsEnabled = true;
			}));
			}

		private void btnClose_Click(object sender, RoutedEventArgs e)
			{
			Close();
			}

		}
	}
