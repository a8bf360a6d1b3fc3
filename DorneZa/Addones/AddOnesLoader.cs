using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Buses;
using Devices;

namespace DorneZa.Addones
{
    /// <summary>
    /// Finds the add-ons in the assemblies of the Addones folder beside the program.
    /// </summary>
    public class AddOnesLoader
    {
        private const string Folder = "Addones";

        private Protocols protocol;
        private DeviceIdentificator ident;
        private IBus bus;
        private IDevice device;

        public AddOnesLoader(Protocols protocol, DeviceIdentificator ident, IBus bus, IDevice device)
        {
            this.protocol = protocol;
            this.ident = ident;
            this.bus = bus;
            this.device = device;
        }

        /// <summary>
        /// Creates every non-abstract AddOne class found. It never throws: a missing folder gives
        /// nothing, and an assembly or class that fails to load is skipped.
        /// </summary>
        public IEnumerable<AddOne> GetAddones()
        {
            List<AddOne> result = new List<AddOne>();
            try
            {
                string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Folder);
                if (!Directory.Exists(path))
                    return result;
                foreach (string file in Directory.GetFiles(path, "*.dll"))
                {
                    try
                    {
                        foreach (Type type in Assembly.LoadFrom(file).GetTypes()
                            .Where(t => t.IsSubclassOf(typeof(AddOne)) && !t.IsAbstract))
                        {
                            AddOne addone = (AddOne)Activator.CreateInstance(type);
                            addone.Protocol = protocol;
                            addone.Identificator = ident;
                            addone.Bus = bus;
                            addone.Device = device;
                            result.Add(addone);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
