/*
 * Combines a slider with a text box for editing a number. The slider holds the value, and the text
 * box shows it formatted to the chosen number of decimal places. Text typed into the box is
 * committed on Enter or when the box loses focus: a parseable number moves the slider, and
 * anything else restores the shown text. Every refresh of the text also raises ValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Controls
{
    public partial class numericChange : UserControl
    {
        /// <summary>
        /// Each member selects a format in GetStringDouble: three, two, one or zero decimal places.
        /// </summary>
        public enum DecimalPlaces
        {
            Place0_000,Place0_00,Place0_0,Place0
        }
        DecimalPlaces places = DecimalPlaces.Place0_00;


        public numericChange()
        {
            InitializeComponent();
            // Called directly with null arguments so the text box shows the initial slider value
            // before any slider event fires.
            mySlider_ValueChanged(this, null);
            lMin.Content = GetStringDouble(mySlider.Minimum);
            lMax.Content = GetStringDouble(mySlider.Maximum);
        }
       
        public double Value
        {
            get { return mySlider.Value; }
            set
            {
                mySlider.Value = value;
            }
        }
        public double Maximum
        {
            get { return mySlider.Maximum; }
            set
            {
                // Value is lowered before the new maximum is applied; for example, Value 80 with
                // Maximum set to 50 becomes 50.
                if (Value > value)
                    Value = value;
                mySlider.Maximum = value;
                lMax.Content = GetStringDouble(mySlider.Maximum);
            }
        }
        public double Minimum
        {
            get { return mySlider.Minimum; }
            set
            {
                mySlider.Minimum = value;
                lMin.Content = GetStringDouble(mySlider.Minimum);
            }
        }

        /// <summary>
        /// Also raised when Places changes or typed text is rejected, so a subscriber can receive
        /// it while the number stays the same.
        /// </summary>
        public event EventHandler ValueChanged;
        public DecimalPlaces Places
        {
            get { return places; }
            set { 
                places = value;
                // Refreshes the text and both range labels with the new precision.
                mySlider_ValueChanged(this, null);
                lMin.Content = GetStringDouble(mySlider.Minimum);
                lMax.Content = GetStringDouble(mySlider.Maximum);
            }
        }
        private void myTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter commits the text the same way as leaving the box.
                myTextBox_LostFocus(sender, null);
            }
        }
        private void mySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            myTextBox.Text = GetStringDouble(mySlider.Value);
            if (ValueChanged != null)
                ValueChanged(this, new EventArgs());
        }
        private string GetStringDouble(double val)
        {
            string outs = "0";
            switch (places)
            {
                case DecimalPlaces.Place0_0:
                    outs = "0.0";
                    break;
                case DecimalPlaces.Place0_00:
                    outs = "0.00";
                    break;
                case DecimalPlaces.Place0_000:
                    outs = "0.000";
                    break;
                case DecimalPlaces.Place0:   
                    break;
            }
            // Formats with the current culture; for example, 3.14159 with Place0_0 gives "3.1".
            return val.ToString(outs);
        }
        private void myTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            double val;
            // Parsing also uses the current culture, and the slider limits any parsed value to its
            // own range.
            if (double.TryParse(myTextBox.Text, out val))
                mySlider.Value = val;
            else
            {
                // Unparseable text is overwritten with the current slider value.
                mySlider_ValueChanged(sender, null);
            }
        }
    }
}
