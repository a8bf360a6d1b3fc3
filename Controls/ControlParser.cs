/*
 * Turns the text parameters of a device identificator into matching control objects, with one
 * factory method per panel kind: input, output, info and parameters. Each call reads its parameter
 * afresh and builds a new control, so repeated calls never share an instance.
 */
using System.Windows.Controls;
using Devices;

namespace Controls
{
    public class ControlParser
    {
        public ControlParser( DeviceIdentificator ident )
        {
            identificator = ident;
        }

        /// <summary>
        /// An unknown or missing "Input" value gives null, so callers must check the result before
        /// using the control; GetOutput and GetParam behave the same way.
        /// </summary>
        public IDeviceControl GetInput()
        {
            switch( identificator.GetParameter( "Input" ) )
            {
                case "Digital":
                    return new Input.iDigital();
                case "Analog":
                    return new Input.iAnalog();
                case "ISOL":
                    return new Input.iISOL();
            case "ACM":
                return new Input.iACM();
                default:
                    return null;
            }
        }

        public IDeviceControl GetOutput()
        {
            switch( identificator.GetParameter( "Output" ) )
            {
                case "Digital":
                    return new Output.oDigital();
                case "ASCII":
                    return new Output.oASCII();
                case "Analog":
                    return new Output.oAnalog();
                case "ISOL":
                    return new Output.oISOL();
                case "Switch":
                    return new Output.oSwitch();
            case "ACM":
                return new Output.oACM();
            case "TSwitch":
                return new Output.oTSwitch();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike the other factories, any value except "None" yields a control. "ACM" gets its own
        /// info panel and every other value falls back to the generic iInfo.
        /// </summary>
        public IDeviceControl GetInfo()
        {
            switch( identificator.GetParameter( "Info" ) )
            {
                case "None":
                    return null;
                case "ACM":
                return new Info.iACM();
                default:
                    return new Info.iInfo();
            }
        }

        public IDeviceControl GetParam()
        {
            switch( identificator.GetParameter( "Parameters" ) )
            {
                case "ASCII":
                return new Parameter.ASCII();
            case "ACM":
                return new Parameter.ACM();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Set once in the constructor and read by every Get method; the parser never changes it.
        /// </summary>
        DeviceIdentificator identificator;
    }
}
