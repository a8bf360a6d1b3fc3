namespace Controls.Parameter {
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// Interakční logika pro ASCII.xaml
    /// </summary>
    public partial class ASCII : UserControl, Controls.IDeviceControl {
        
        /// <summary>
        /// Supplied through SetDevice; Reload and Save use it without a null check, so it must be
        /// set before either is called.
        /// </summary>
        private Devices.IDevice device;
        
        private Devices.DeviceIdentificator identificator;
        
        /// <summary>
        /// Konstruktor ASCII
        /// </summary>
        public ASCII() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Metoda SetDevice
        /// </summary>
        public void SetDevice(Devices.IDevice device) {
            this.device = device;
        }
        
        /// <summary>
        /// Metoda SetIdentificator
        /// </summary>
        public void SetIdentificator(Devices.DeviceIdentificator identificator) {
            this.identificator = identificator;
        }
        
        /// <summary>
        /// Metoda Reload
        /// </summary>
        public void Reload() {
            // The whole note text comes from the device, and Save writes back exactly what is in
            // the box.
            this.txtNote.Text = device.NoteGet();
        }
        
        /// <summary>
        /// Metoda Save
        /// </summary>
        public void Save() {
            device.NoteSet(txtNote.Text);
        }
    }
}
