/*
 * Identifies a connected device by reading its ID through an IIdentification, then finds the
 * matching Device element in devices.xml and executes its child elements as a small configuration
 * script. Set elements fill Parameters, Include and the "Special" routine run named Rutine blocks,
 * and the If* elements test cached device memory, linearization classes or the protocol before
 * recursing into their children. GetDevice must run first: it sets identificator, reads addresses
 * 0 and 32, loads doc and resets the caches that ParseElement, DoLinTest and ReadMemoryCache
 * depend on. Afterwards the device receives this object through IdentificationDone and reads
 * results through the typed parameter getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Buses;
using System.Reflection;
using System.IO;

namespace Devices
{
    public class DeviceIdentificator
    {
        /// <summary>
        /// A relative name, combined with StartupPath in GetDevice, so the file is looked up beside
        /// the entry assembly rather than in the working directory.
        /// </summary>
        const string ConfPath = "devices.xml";

        #region properties

        private IIdentification identificator;

        /// <summary>
        /// Written only by Set elements, and a repeated name keeps the last value written.
        /// GetDevice does not clear it between identifications.
        /// </summary>
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();

        /// <summary>
        /// Rebuilt by GetLinearization during GetDevice, and null before the first identification.
        /// </summary>
        private List<LinIdentificator> linearizations;

        /// <summary>
        /// Keyed by device address and cleared at the start of each GetDevice call.
        /// </summary>
        private Dictionary<ushort, ushort> MemoryCache = new Dictionary<ushort, ushort>();

        private XDocument doc;

        /// <summary>
        /// Turned off by the first DoLinTest call, after which a Set of "Class" throws.
        /// </summary>
        private bool CanClassesChange = true;

        /// <summary>
        /// Distinct class names gathered from LinIdentificator results; null means they have not
        /// been built yet.
        /// </summary>
        private string[] linearClass;

        /// <summary>
        /// Values at device addresses 0 and 32, read in GetDevice and passed to every
        /// LinIdentificator lookup.
        /// </summary>
        private ushort a_00;
        private ushort a_20;

        #endregion

        public const ushort DefaultLinearisation = 0x0000;

        public DeviceIdentificator()
        {
        }

        public static string StartupPath()
        {
            string startupPath = Assembly.GetEntryAssembly().Location;
            return Path.GetDirectoryName(startupPath);
        }
        /// <summary>
        /// Looks the device up in devices.xml by ID, applies its parameters and linearizations, and
        /// returns true; throws DeviceNotFoundException if no entry matches.
        /// </summary>
        public bool GetDevice(IDevice device, IIdentification ident)
        {
            identificator = ident;
            // Read once, and the same value is used for both the masked lookup and the 0x0080
            // test. For example, ID 0x1283 looks up Device 0x1203 and also runs "Special".
            var identValue = identificator.ID;
            // Bit 0x0080 is masked out for the lookup and, when set, runs the "Special" routine
            // instead.
            var id = identValue & 0xff7f;

            // State from a previous identification is cleared so cached memory and classes do not
            // leak into this device.
            MemoryCache.Clear();
            linearClass = null;
            CanClassesChange = true;
            try
            {
                // If address 0 reads but address 32 fails, the catch below resets both values, so
                // a_00 is discarded too.
                a_00 = identificator.MemoryRead(0);
                a_20 = identificator.MemoryRead(32);
            }
            catch (ReadException)
            {
                // Devices that cannot read these addresses are treated as 0 for linearization
                // lookup.
                a_00 = 0;
                a_20 = 0;
            }

            // The reader is disposed whether the method returns or throws.
            using (TextReader txr = new StreamReader(Path.Combine(StartupPath(), ConfPath)))
            {
                doc = XDocument.Load(txr);

                // ID attributes are parsed as hex during the search, so a non-hex ID on any Device
                // element checked before the match throws FormatException.
                foreach (XElement el in doc.Descendants("Device")
                    .Where(x => x.Attribute("ID") != null &&
                        Convert.ToUInt16(x.Attribute("ID").Value, 16) == id))
                {
                    // Only the first matching Device element is used.
                    ParseElement(el.Elements());
                    // Must follow ParseElement, because it uses IdentificationClass, which the Set
                    // elements just filled.
                    GetLinearization(a_00, a_20);
                    if ((identValue & 0x0080) == 0x0080)
                    {
                        // Runs after linearization, so Set elements in "Special" do not change the
                        // linearizations list.
                        RunRutine("Special");
                    }
                    device.IdentificationDone(this);
                    return true;
                }
                // Reached only when no Device element has a matching ID.
                throw new DeviceNotFoundException();
            }
        }

        /// <summary>
        /// No linearization for this device leaves an empty list, not an error.
        /// </summary>
        private void GetLinearization(ushort a_00, ushort a_20)
        {
            try
            {
                // Replaced before the lookup, so a KeyNotFoundException thrown partway through the
                // enumeration keeps the entries already added.
                linearizations = new List<LinIdentificator>();
                foreach (var lin in LinIdentificator.GetIdentificator(a_00, a_20,
                                                                    IdentificationClass))
                {
                    linearizations.Add(lin);
                }
            }
            catch (KeyNotFoundException)
            {
            }
        }

        /// <summary>
        /// Processes the configuration elements in document order, recursing into conditional
        /// blocks whose test passes.
        /// </summary>
        private void ParseElement(IEnumerable<XElement> elements)
        {
            foreach (XElement el in elements)
            {
                // Element names are lowercased, so tags match case-insensitively; attribute names
                // such as Name, Value and Mem must still match exactly. Unknown elements fall
                // through the switch and are ignored.
                string name = el.Name.ToString().ToLower();
                switch (name)
                {
                    case "set":
                        var attrName = el.Attribute("Name");
                        if (attrName == null || el.Attribute("Value") == null)
                        {
                            throw new ApplicationException("There is an error in XML file, Set element without Name or Value attribute");
                        }
                        // Once a linearization test has run, "Class" is frozen because the cached
                        // class list depends on it.
                        if (attrName.Value == "Class" && !CanClassesChange)
                        {
                            throw new ApplicationException("Cannot change Classes param after linearization condition");
                        }
                        if (attrName.Value == "IdentClass")
                        {
                            // Changing IdentClass invalidates the cached linearization classes.
                            linearClass = null;
                        }
                        Parameters[attrName.Value] = el.Attribute("Value").Value;
                        break;
                    case "include":
                        // The Name attribute is required here; without it, .Value throws
                        // NullReferenceException.
                        string rutine = el.Attribute("Name").Value;
                        RunRutine(rutine);
                        break;
                    case "ifand":
                    case "ifnand":
                    case "ifmem":
                    case "ifnmem":
                        {
                            // Mem and Value attributes are hex; the memory value is read once per
                            // address and cached.
                            ushort addr = Convert.ToUInt16(el.Attribute("Mem").Value, 16);
                            // The memory read happens before Value is parsed, so a bad Value still
                            // leaves the read cached.
                            ushort memData = ReadMemoryCache(addr);
                            ushort value = Convert.ToUInt16(el.Attribute("Value").Value, 16);
                            if (!DoTest(name, value, memData))
                            {
                                // Leaves only the switch: the children are skipped and the loop
                                // continues with the next sibling.
                                break;
                            }
                            ParseElement(el.Elements());
                        }
                        break;
                    case "iflin":
                        {
                            // Class holds a space-separated list, and a single match is enough.
                            if (!DoLinTest(el.Attribute("Class").Value))
                            {
                                break;
                            }
                            ParseElement(el.Elements());
                        }
                        break;
                    case "iflinnot":
                        {
                            if (DoLinTest(el.Attribute("Class").Value))
                            {
                                break;
                            }
                            ParseElement(el.Elements());
                        }
                        break;
                    case "ifprot":
                        {
                            var test = TestProtocol(el);
                            if (!test)
                            {
                                break;
                            }
                            ParseElement(el.Elements());
                        }
                        break;
                    case "allowprotocol":
                        {
                            var test = TestProtocol(el);
                            if (!test)
                            {
                                // Aborts the whole identification when the current protocol's
                                // attribute is missing or false.
                                throw new ProcolUnsupportedException();
                            }
                        }
                        break;
                    case "unsupported":
                        // Throws wherever it is reached, so inside a condition it rejects only
                        // devices that pass that condition.
                        throw new DeviceUnsupportedException("The device is not supported.");
                }
            }
        }

        /// <summary>
        /// Runs every Rutine with the given name in turn; an unknown name does nothing.
        /// </summary>
        private void RunRutine(string name)
        {
            // Searches the whole document, not just the current Device element.
            foreach (XElement rut in doc.Descendants("Rutine").Where(x => x.Attribute("Name") != null &&
                x.Attribute("Name").Value == name))
            {
                ParseElement(rut.Elements());
            }
        }

        /// <summary>
        /// Returns true when any space-separated class in the argument is among the linearization
        /// classes for this device.
        /// </summary>
        private bool DoLinTest(string classes)
        {
            try
            {
                // Set before any lookup, so classes stay locked even when the lookup below throws.
                CanClassesChange = false;
                if (linearClass == null)
                {
                    List<string> llist = new List<string>();
                    string identclass = IdentificationClass;
                    // Empty only when neither IdentClass nor Class has been set.
                    if (identclass == "")
                    {
                        throw new ApplicationException("Cannot do linearization condition before setting Class parameter");
                    }
                    foreach (var lin in LinIdentificator.GetIdentificator(a_00, a_20, identclass))
                    {
                        foreach (var cl in lin.Class.Split(' '))
                        {
                            if (cl.Length == 0)
                            {
                                continue;
                            }
                            if (!llist.Contains(cl))
                            {
                                llist.Add(cl);
                            }
                        }
                    }
                    // Built once and cached until IdentClass changes or a new identification
                    // starts.
                    linearClass = llist.ToArray();
                }

                // For example, classes "A B" against cached ["B", "C"] returns true when it
                // reaches "B".
                foreach (var cl in classes.Split(' '))
                {
                    if (cl.Length == 0)
                    {
                        continue;
                    }
                    if (linearClass.Contains(cl))
                    {
                        return true;
                    }
                }
            }
            catch (KeyNotFoundException)
            {
            }
            // Also the result of a KeyNotFoundException; in that case linearClass stays null and
            // the next call retries the lookup.
            return false;
        }

        /// <summary>
        /// Reads device memory at most once per address during an identification.
        /// </summary>
        private ushort ReadMemoryCache(ushort addr)
        {
            try
            {
                // A cache miss throws KeyNotFoundException and falls into the catch. A MemoryRead
                // failure there propagates, and nothing is cached for that address.
                return MemoryCache[addr];
            }
            catch (Exception)
            {
                var res = identificator.MemoryRead(addr);
                MemoryCache.Add(addr, res);
                return res;
            }
        }

        private bool TestProtocol(XElement elem)
        {
            // A missing attribute gives false. Convert.ToBoolean accepts "true" or "false" in any
            // case, and any other text throws FormatException.
            bool result = false;
            switch (identificator.Protocol)
            {
                case Protocols.Analog:
                    result = elem.Attribute("Analog") != null && Convert.ToBoolean(elem.Attribute("Analog").Value);
                    break;
                case Protocols.ASCII:
                    result = elem.Attribute("ASCII") != null && Convert.ToBoolean(elem.Attribute("ASCII").Value);
                    break;
                case Protocols.Modbus:
                    result = elem.Attribute("MB") != null && Convert.ToBoolean(elem.Attribute("MB").Value);
                    break;
                default:
                    throw new NotImplementedException("Protocol in IfProt in config");
            }
            return result;
        }
        private bool DoTest(string cmd, ushort value, ushort data)
        {
            // cmd is the lowercased element name from ParseElement.
            switch (cmd)
            {
                case "ifand":
                    // "ifand" passes when any masked bit is set; e.g. value 0x0004 and data 0x0006
                    // pass.
                    return ((value & data) != 0x00);
                case "ifnand":
                    // For example, value 0x0004 with data 0x0003 gives 0 and passes.
                    return ((value & data) == 0x00);
                case "ifmem":
                    return (value == data);
                case "ifnmem":
                    return (value != data);
            }
            throw new NotImplementedException();
        }

        /// <param name="parameter">Name of the parameter</param>
        /// <returns>value of the parameter, empty string if name doesn't exist</returns>
        public string GetParameter(string parameter)
        {
            // A missing name gives "" rather than throwing, which the Bool, Int and Double getters
            // rely on.
            if (!Parameters.ContainsKey(parameter))
            {
                return "";
            }
            try
            {
                return Parameters[parameter];
            }
            catch (KeyNotFoundException)
            {
                return "";
            }
        }

        public bool GetParameterBool(string parameter)
        {
            bool result = false;
            // Missing or non-boolean text such as "1" gives false.
            if (Boolean.TryParse(GetParameter(parameter), out result))
                return result;
            return false;
        }

        public int GetParameterInt(string parameter)
        {
            int result = 0;
            // Parsed as decimal under the current culture, so "12" gives 12, while "0x10" fails
            // and gives 0.
            if (Int32.TryParse(GetParameter(parameter), out result))
                return result;
            return 0;
        }

        public List<LinIdentificator> Linearizations
        {
            get { return linearizations; }
        }

        /// <summary>
        /// '.' is replaced by the culture's separator before parsing; unparsable values give 0.
        /// </summary>
        public double GetParameterDouble(string parameter)
        {
            string result = GetParameter(parameter);
            double d = 0;
            System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            // For example, "1.5" becomes "1,5" in a culture whose currency separator is a comma,
            // then parses as 1.5.
            result=result.Replace(".", currentCulture.NumberFormat.CurrencyDecimalSeparator);
            Double.TryParse(result, out d);
            return d;
        }

        /// <summary>
        /// Returns merged IdentClass and Class parameters
        /// </summary>
        public string IdentificationClass
        {
            get
            {
                string identClass = GetParameter("IdentClass");
                if (identClass != "")
                {
                    // For example, IdentClass "X" and Class "Y Z" give "X Y Z". A missing Class
                    // leaves "X " with a trailing space, which DoLinTest ignores as an empty part.
                    return identClass + " " + GetParameter("Class");
                }
                else
                {
                    return GetParameter("Class");
                }
            }
        }
    }
}
