/*
 * Edits an analog output's working range and zero correction. The limits come from registers 0 and
 * 32, and all values are scaled by a divisor built from register 41 and the ACoef parameter.
 * Register 46 holds the low point as an offset from the range minimum, register 47 holds the width
 * above it, and register 43 holds a signed correction. GetDivideCoef is shared by Reload and Save
 * and also sets the display precision of both range fields. The two ValueChanged handlers keep the
 * low and high fields at least Histeresion apart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Devices;

namespace Controls.Output
{
    /// <summary>
    /// Interaction logic for oAnalog.xaml
    /// </summary>
    public partial class oAnalog : UserControl, IDeviceControl
    {
        IDevice device;
        DeviceIdentificator identificator;
        /// <summary>
        /// Reload sets this to 2.5% of the scaled span; for example, a span of 0 to 20 gives 0.5.
        /// </summary>
        double Histeresion = 10;

        public oAnalog()
        {
            InitializeComponent();
        }

        public void SetDevice(IDevice device)
        {
            this.device = device;
        }

        public void SetIdentificator(DeviceIdentificator identificator)
        {
            this.identificator = identificator;
        }

        public void Reload()
        {
            ushort outMin = device.Read(0x0000);
            ushort outMax = device.Read(0x0020);
            int outMinS = outMin;
            // Register 0 is read as signed only when it is not below register 32; for example,
            // 0xFFF6 against a maximum of 4000 is taken as -10.
            if (outMin >= outMax)
                outMinS = (short)outMin;

            ushort conf = device.Read(41);
            decimal divideCoef = GetDivideCoef(conf);

            decimal minIn = Convert.ToDecimal(outMinS) / divideCoef;
            decimal maxIn = Convert.ToDecimal(outMax) / divideCoef;
            Histeresion = Convert.ToDouble((maxIn-minIn)*0.025M);

            nmrLow.Minimum = Convert.ToDouble(minIn);
            nmrHight.Minimum = Convert.ToDouble(minIn);
            nmrLow.Maximum = Convert.ToDouble(maxIn);
            nmrHight.Maximum = Convert.ToDouble(maxIn);
            // Register 46 is added to the range minimum, while register 47 is a width that is
            // added to the low value further down.
            decimal low = Convert.ToDecimal(outMinS + device.Read(0x002e)) / divideCoef;  //46
            decimal hight = Convert.ToDecimal(device.Read(0x002F)) / divideCoef;          //47

            // High is first raised to the maximum so that setting low does not get clamped by
            // nmrLow_ValueChanged against a stale high value; only then is high set to low plus
            // width.
            nmrHight.Value = (double) (maxIn);
            nmrLow.Value = (double)(low);
            nmrHight.Value = (double)(hight + low);

            //нач. уставка Смещение в унифицированных единицах (46)   46[2E]   И

            //Диапазон токового выхода
            //нач. уст 0000 [00] Выходной диапазон тока или напряжения в НД
            //кон уст. 0020 [32] Выходной диапазон тока или напряжения в ВД

            //Коррекция нуля и диапазона   16 бит (47) 47[2F] И

            decimal shortVal = (short)device.Read(0x002B);  //43
            shortVal /= divideCoef;
            // The correction limits are the signed 16-bit range scaled by the same divisor.
            nmrCorrection.Minimum = (double)(-32768 / divideCoef);
            nmrCorrection.Maximum = (double)(32767 / divideCoef);
            nmrCorrection.Value = Convert.ToDouble(shortVal);
        }
        /// <summary>
        /// Besides returning the divisor, this sets the precision of nmrLow and nmrHight, so every
        /// Reload and Save reformats them.
        /// </summary>
        decimal GetDivideCoef(ushort conf)
        {
            int divDX = 1;
            int divInOut = 1;
            decimal ACoef = (decimal)identificator.GetParameterDouble("ACoef");
            // A zero coefficient is replaced by 1 so the divisor can never be zero.
            if(ACoef == 0M)
                ACoef = 1M;
            // Bits 15-14 select a power of ten and the matching precision; a value of 0 keeps
            // divisor 1 and whole numbers.
            var b = numericChange.DecimalPlaces.Place0;
            //Входной диапазон Dx
            switch ((conf & 0xC000) >> 14)
            {
                case 1:
                    divDX = 10;
                    b = numericChange.DecimalPlaces.Place0_0;
                    break;
                case 2:
                    divDX = 100;
                    b = numericChange.DecimalPlaces.Place0_00;
                    break;
                case 3:
                    divDX = 1000;
                    b = numericChange.DecimalPlaces.Place0_000;
                    break;
            }
            nmrLow.Places = b;
            nmrHight.Places = b;
            //Выходной диапазон тока или напряжения D
            if ((conf & 0x0010) == 0)
                divInOut = 2;

            // For example, conf 0x8000 (bits 15-14 = 2, bit 4 clear) with ACoef 1 gives 100 × 2 ×
            // 1 = 200, so a raw 4000 shows as 20.00.
            return divDX * divInOut * ACoef;
        }

        /// <summary>
        /// Reverses Reload's scaling; register 0 is always treated as signed here.
        /// </summary>
        public void Save()
        {
            short shortVal = (short)device.Read(0x0000);  //0
            ushort outMax = device.Read(0x0020);          //32

            ushort conf = device.Read(41);              //41
            
            decimal divideCoef = GetDivideCoef(conf);
            
            //Диапазон входного сигнала
            decimal low = Convert.ToDecimal(nmrLow.Value);
            // The cast truncates toward zero; with divisor 200, register 0 equal to 0 and low
            // 4.00, the offset is 800.
            int outLow = (int)(low * divideCoef) - shortVal;

            decimal hight = Convert.ToDecimal(nmrHight.Value) - low;
            // High is stored as the width above low; 20.00 - 4.00 = 16.00, which gives 3200.
            int outHigh = (int)(hight * divideCoef);

            device.Write(0x002E, (ushort)outLow);  //46
            device.Write(0x002F, (ushort)outHigh); //47

            // The correction is rounded rather than truncated before being stored as a signed
            // word.
            shortVal = (short)Math.Round(nmrCorrection.Value * (double)divideCoef);

            device.Write(0x002B, (ushort)shortVal);  //43
        }

        private void nmrLow_ValueChanged(object sender, EventArgs e)
        {
            // If low moves to within Histeresion of high, low is pushed back down; with high 20
            // and a gap of 0.5, low 19.8 becomes 19.5.
            if (nmrLow.Value + Histeresion > nmrHight.Value)
                nmrLow.Value = nmrHight.Value - Histeresion;
        }

        private void nmrHight_ValueChanged(object sender, EventArgs e)
        {
            // If high drops to within Histeresion of low, high is pushed back up to low plus the
            // gap.
            if (nmrLow.Value + Histeresion > nmrHight.Value)
                nmrHight.Value = nmrLow.Value + Histeresion;
        }
    }
}
