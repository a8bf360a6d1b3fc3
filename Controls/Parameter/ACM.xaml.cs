/*
 * A WPF panel that shows and edits which measured quantities a device reports, stored as one bit
 * per checkbox in registers 712 and 713, plus two frequency bits in register 704. SetDevice and
 * SetIdentificator must be called before Reload or Save, because both use the stored device and
 * identificator directly. Reload reads the registers into the checkboxes and hides every box not
 * named in the identificator's "VisibleFields" parameter. Save packs the checkboxes back into the
 * same bit positions and writes them. The was_warning flag decides whether unchecking a box first
 * asks the user for confirmation.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Devices;
using Controls.Properties;

namespace Controls.Parameter
{
	/// <summary>
	/// ACM.xaml
	/// </summary>
	public partial class ACM : UserControl, IDeviceControl
	{
		DeviceIdentificator Identificator;
		IDevice Device;

		/// <summary>
		/// True while Reload fills the checkboxes, so unchecks made by code raise no prompt. It
		/// also becomes true once the user answers Yes to the warning, and stays so until the end
		/// of the next Reload.
		/// </summary>
		bool was_warning = false;

		public ACM()
		{
			InitializeComponent();
		}

		public void SetDevice(IDevice device)
		{
			Device = device;
		}

		public void SetIdentificator(DeviceIdentificator identificator)
		{
			Identificator = identificator;
		}

		static Visibility BitToVisibility(ushort data, int bit)
		{
			if ((data & (1 << bit)) > 0)
				return Visibility.Visible;
			return Visibility.Collapsed;
		}
		/// <summary>
		/// Example: data 0x0005 gives true for bit 2 (0x0005 &amp; 0x0004 = 4) and false for bit 1.
		/// The ushort is widened to int, so bit 15 (0x8000) is still positive and the &gt; 0 test
		/// holds.
		/// </summary>
		static bool TestBit(ushort data, int bit)
		{
			return (data & (1 << bit)) > 0;
		}

		public void Reload()
		{
			// Must be set before any IsChecked changes, or every box that Reload turns off would
			// show the confirmation dialog.
			was_warning = true;

			ushort data1 = Device.Read(712);
			ushort data2 = Device.Read(713);

			// Visibility only hides boxes. Every box still receives its register value, including
			// hidden ones.
			SetVisibleFields();

			cMeasU.IsChecked = TestBit(data1, 0);
			cMeasU1N.IsChecked = TestBit(data1, 1);
			cMeasU2N.IsChecked = TestBit(data1, 2);
			cMeasU3N.IsChecked = TestBit(data1, 3);
			cMeasU12.IsChecked = TestBit(data1, 4);
			cMeasU23.IsChecked = TestBit(data1, 5);

			cMeasI.IsChecked = TestBit(data1, 6);
			cMeasI1.IsChecked = TestBit(data1, 7);
			cMeasI2.IsChecked = TestBit(data1, 8);
			cMeasI3.IsChecked = TestBit(data1, 9);

			cMeasP.IsChecked = TestBit(data1, 10);
			cMeasP1.IsChecked = TestBit(data1, 11);
			cMeasP2.IsChecked = TestBit(data1, 12);
			cMeasP3.IsChecked = TestBit(data1, 13);

			cMeasQ.IsChecked = TestBit(data1, 14);
			// Q1 takes the last bit (15) of register 712 and Q2 continues at bit 0 of 713. The
			// flags form one sequence across both registers, and Save must use the same layout.
			cMeasQ1.IsChecked = TestBit(data1, 15);
			cMeasQ2.IsChecked = TestBit(data2, 0);
			cMeasQ3.IsChecked = TestBit(data2, 1);

			cMeasPH.IsChecked = TestBit(data2, 2);
			cMeasPH1.IsChecked = TestBit(data2, 3);
			cMeasPH2.IsChecked = TestBit(data2, 4);
			cMeasPH3.IsChecked = TestBit(data2, 5);

			cMeasPF.IsChecked = TestBit(data2, 6);
			cMeasPF1.IsChecked = TestBit(data2, 7);
			cMeasPF2.IsChecked = TestBit(data2, 8);
			cMeasPF3.IsChecked = TestBit(data2, 9);

			cMeasF.IsChecked = TestBit(data2, 10);

			// Only bits 6 and 7 of register 704 belong to this panel. They hold the 50 and 60
			// checkboxes.
			ushort data3 = Device.Read(704);
			cFreq50.IsChecked = TestBit(data3, 6);
			cFreq60.IsChecked = TestBit(data3, 7);

			// Cleared again so that later unchecks by the user are confirmed.
			was_warning = false;
		}

		void SetVisibleFields()
		{
			// Tokens are separated by single spaces and compared without case. An "x" token turns
			// on all three numbered boxes of its group. For example, "U ix pf" shows cMeasU,
			// cMeasI1 to cMeasI3 and cMeasPF. Unknown or empty tokens match no case and are
			// ignored.
			string visible_fields = Identificator.GetParameter("VisibleFields");

			// Every box starts Collapsed, so only the listed fields become visible.
			Visibility measU = Visibility.Collapsed;
			Visibility measU1N = Visibility.Collapsed;
			Visibility measU2N = Visibility.Collapsed;
			Visibility measU3N = Visibility.Collapsed;
			Visibility measU12 = Visibility.Collapsed;
			Visibility measU23 = Visibility.Collapsed;
			Visibility measI = Visibility.Collapsed;
			Visibility measI1 = Visibility.Collapsed;
			Visibility measI2 = Visibility.Collapsed;
			Visibility measI3 = Visibility.Collapsed;
			Visibility measP = Visibility.Collapsed;
			Visibility measP1 = Visibility.Collapsed;
			Visibility measP2 = Visibility.Collapsed;
			Visibility measP3 = Visibility.Collapsed;
			Visibility measQ = Visibility.Collapsed;
			Visibility measQ1 = Visibility.Collapsed;
			Visibility measQ2 = Visibility.Collapsed;
			Visibility measQ3 = Visibility.Collapsed;
			Visibility measPH = Visibility.Collapsed;
			Visibility measPH1 = Visibility.Collapsed;
			Visibility measPH2 = Visibility.Collapsed;
			Visibility measPH3 = Visibility.Collapsed;
			Visibility measPF = Visibility.Collapsed;
			Visibility measPF1 = Visibility.Collapsed;
			Visibility measPF2 = Visibility.Collapsed;
			Visibility measPF3 = Visibility.Collapsed;
			Visibility measF = Visibility.Collapsed;


			foreach (string field in visible_fields.Split(' '))
			{
				switch (field.ToLower())
				{
					case "u":
						measU = Visibility.Visible; break;
					case "u1n":
						measU1N = Visibility.Visible; break;
					case "u2n":
						measU2N = Visibility.Visible; break;
					case "u3n":
						measU3N = Visibility.Visible; break;
					case "uxn":
						measU1N = measU2N = measU3N = Visibility.Visible; break;
					case "u12":
						measU12 = Visibility.Visible; break;
					case "u23":
						measU23 = Visibility.Visible; break;
					case "uxx":
						measU12 = measU23 = Visibility.Visible; break;
					case "i":
						measI = Visibility.Visible; break;
					case "i1":
						measI1 = Visibility.Visible; break;
					case "i2":
						measI2 = Visibility.Visible; break;
					case "i3":
						measI3 = Visibility.Visible; break;
					case "ix":
						measI1 = measI2 = measI3 = Visibility.Visible; break;
					case "p":
						measP = Visibility.Visible; break;
					case "p1":
						measP1 = Visibility.Visible; break;
					case "p2":
						measP2 = Visibility.Visible; break;
					case "p3":
						measP3 = Visibility.Visible; break;
					case "px":
						measP1 = measP2 = measP3 = Visibility.Visible; break;
					case "ph":
						measPH = Visibility.Visible; break;
					case "ph1":
						measPH1 = Visibility.Visible; break;
					case "ph2":
						measPH2 = Visibility.Visible; break;
					case "ph3":
						measPH3 = Visibility.Visible; break;
					case "phx":
						measPH1 = measPH2 = measPH3 = Visibility.Visible; break;
					case "pf":
						measPF = Visibility.Visible; break;
					case "pf1":
						measPF1 = Visibility.Visible; break;
					case "pf2":
						measPF2 = Visibility.Visible; break;
					case "pf3":
						measPF3 = Visibility.Visible; break;
					case "pfx":
						measPF1 = measPF2 = measPF3 = Visibility.Visible; break;
					case "q":
						measQ = Visibility.Visible; break;
					case "q1":
						measQ1 = Visibility.Visible; break;
					case "q2":
						measQ2 = Visibility.Visible; break;
					case "q3":
						measQ3 = Visibility.Visible; break;
					case "qx":
						measQ1 = measQ2 = measQ3 = Visibility.Visible; break;
					case "f":
						measF = Visibility.Visible; break;
				}
			}

			// All boxes are assigned, so a reload with a shorter list hides boxes that were shown
			// before.
			cMeasU.Visibility = measU;
			cMeasU1N.Visibility = measU1N;
			cMeasU2N.Visibility = measU2N;
			cMeasU3N.Visibility = measU3N;
			cMeasU12.Visibility = measU12;
			cMeasU23.Visibility = measU23;

			cMeasI.Visibility = measI;
			cMeasI1.Visibility = measI1;
			cMeasI2.Visibility = measI2;
			cMeasI3.Visibility = measI3;

			cMeasP.Visibility = measP;
			cMeasP1.Visibility = measP1;
			cMeasP2.Visibility = measP2;
			cMeasP3.Visibility = measP3;

			cMeasQ.Visibility = measQ;
			cMeasQ1.Visibility = measQ1;
			cMeasQ2.Visibility = measQ2;
			cMeasQ3.Visibility = measQ3;

			cMeasPH.Visibility = measPH;
			cMeasPH1.Visibility = measPH1;
			cMeasPH2.Visibility = measPH2;
			cMeasPH3.Visibility = measPH3;

			cMeasPF.Visibility = measPF;
			cMeasPF1.Visibility = measPF1;
			cMeasPF2.Visibility = measPF2;
			cMeasPF3.Visibility = measPF3;

			cMeasF.Visibility = measF;
		}

		public void Save()
		{
			// Both words start at zero and SetBit only ever sets bits. Registers 712 and 713 are
			// therefore rebuilt entirely from the checkboxes. Hidden boxes write back whatever
			// Reload loaded into them.
			ushort data1 = 0;
			ushort data2 = 0;

			SetBit(ref data1, cMeasU.IsChecked, 0);
			SetBit(ref data1, cMeasU1N.IsChecked, 1);
			SetBit(ref data1, cMeasU2N.IsChecked, 2);
			SetBit(ref data1, cMeasU3N.IsChecked, 3);
			SetBit(ref data1, cMeasU12.IsChecked, 4);
			SetBit(ref data1, cMeasU23.IsChecked, 5);

			SetBit(ref data1, cMeasI.IsChecked, 6);
			SetBit(ref data1, cMeasI1.IsChecked, 7);
			SetBit(ref data1, cMeasI2.IsChecked, 8);
			SetBit(ref data1, cMeasI3.IsChecked, 9);

			SetBit(ref data1, cMeasP.IsChecked, 10);
			SetBit(ref data1, cMeasP1.IsChecked, 11);
			SetBit(ref data1, cMeasP2.IsChecked, 12);
			SetBit(ref data1, cMeasP3.IsChecked, 13);

			SetBit(ref data1, cMeasQ.IsChecked, 14);
			SetBit(ref data1, cMeasQ1.IsChecked, 15);

			SetBit(ref data2, cMeasQ2.IsChecked, 0);
			SetBit(ref data2, cMeasQ3.IsChecked, 1);

			SetBit(ref data2, cMeasPH.IsChecked, 2);
			SetBit(ref data2, cMeasPH1.IsChecked, 3);
			SetBit(ref data2, cMeasPH2.IsChecked, 4);
			SetBit(ref data2, cMeasPH3.IsChecked, 5);

			SetBit(ref data2, cMeasPF.IsChecked, 6);
			SetBit(ref data2, cMeasPF1.IsChecked, 7);
			SetBit(ref data2, cMeasPF2.IsChecked, 8);
			SetBit(ref data2, cMeasPF3.IsChecked, 9);

			SetBit(ref data2, cMeasF.IsChecked, 10);

			Device.Write(712, data1);
			Device.Write(713, data2);

			// This is a read-modify-write. 0xFF3F clears only bits 6 (0x40) and 7 (0x80) and keeps
			// the rest of register 704. For example, 0x00C5 & 0xFF3F = 0x0005; with only cFreq50
			// checked the written value is 0x0045.
			ushort data3 = Device.Read(704);
			data3 &= 0xFF3F;
			SetBit(ref data3, cFreq50.IsChecked, 6);
			SetBit(ref data3, cFreq60.IsChecked, 7);
			Device.Write(704, data3);
		}

		/// <summary>
		/// The method can only set bits, never clear them, so the caller must start with the bit
		/// cleared. A null (indeterminate) state counts as set. For example, bit 3 with true ORs in
		/// 0x0008.
		/// </summary>
		void SetBit(ref ushort def, bool? is_set, int bit)
		{
			if (is_set == true || is_set == null)
				def |= (ushort)(1 << bit);
		}

		/// <summary>
		/// Runs when a checkbox becomes unchecked. The first uncheck by the user shows a Yes/No
		/// warning. Yes silences further prompts until the next Reload. No puts the sender back to
		/// checked, which raises Checked rather than Unchecked, so this handler is not entered
		/// again.
		/// </summary>
		void Element_Unchecked(object sender, RoutedEventArgs e)
		{
			if (!was_warning)
			{
				MessageBoxResult answer = MessageBox.Show(global::Controls.Properties.Resources.uncheck_carefully, global::Controls.Properties.Resources.warning, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
				if (answer == MessageBoxResult.Yes)
				{
					was_warning = true;
				}
				else
				{
					(sender as CheckBox).IsChecked = true;
				}
			}
		}
	}
}
