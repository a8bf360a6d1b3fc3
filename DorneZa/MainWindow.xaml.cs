/*
 * Drives the main ribbon window of a tool that configures a device over a serial-style bus. The
 * user first picks Modbus, Analog or ASCII on a selector panel. SelectProtocol then builds a
 * matching bus and device pair from stored settings, opens the bus and reloads the device. A
 * reload reads the device into a DeviceIdentificator, which ControlParser turns into control
 * groups for ControlPanel; ReloadInfo then brings the ribbon buttons and add-ons in line with the
 * bus state. Long steps run through DoWithLoading, which shows a wait window on its own thread
 * while the work runs on the caller's thread.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using System.Text;
using System.Reflection;
using Controls;
using Buses;
using System.Threading;
using DorneZa.SearchWindow;
using System.Diagnostics;
using DorneZa.Controls;
using Devices;

namespace DorneZa
{
    /// <summary>
    /// Реализует интерфейс главного окна.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Текущая шина, по которой идет обмен.
        /// </summary>
        public Buses.IBus Bus;
        /// <summary>
        /// Текущее устройство, с которым идет обмен.
        /// </summary>
        public Devices.IDevice Device;
        /// <summary>
        /// Set in SelectProtocol to the same object as Device. It is passed to DevIdent.GetDevice
        /// on each reload.
        /// </summary>
        public Devices.IIdentification DeviceIdentificator;
        /// <summary>
        /// Текущий протокол обмена.
        /// </summary>
        public Devices.Protocols Protocol;
        /// <summary>
        /// Служит для обработки закрытия окна ожиания.
        /// </summary>
        public event EventHandler ClosePercent; 
        /// <summary>
        /// Идентификатор устройства, используется для генерации контролов по которым можно отредактировать параметры устройства.
        /// </summary>
        private DeviceIdentificator DevIdent = new DeviceIdentificator();
        /// <summary>
        /// Панель контролов с основными настройками устройства.
        /// </summary>
        private ControlPanel ControlPanel;
        /// <summary>
        /// Картинка к аддонам.
        /// </summary>
        private BitmapImage addoneImage = new BitmapImage();
        /// <summary>
        /// Указатель текущего экземпляр формы.
        /// </summary>
        public static MainWindow LastInstance;

        /// <summary>
        /// Инициализация окна начального запуска.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // InitializeComponent must run first, because the expanders passed to ControlPanel
                // and the panels toggled by setStart are created by it.
                InitializeComponent();
                LastInstance = this;



                ControlPanel = new ControlPanel(InfoExpander, InputExpander, OutputExpander, ParametersExpander);

                // Starts on the protocol selector with the home tab disabled. This lasts until
                // SelectProtocol calls setStart(false).
                setStart(true);
                // ExHandler.Parent points at this window only during startup; RibbonWindow_Loaded
                // sets it back to null.
                ExHandler.Parent = this;

                addoneImage.BeginInit();
                // Relative URI, so the add-on image is resolved against the application rather
                // than an absolute path; every add-on button shares this one image.
                addoneImage.UriSource = new Uri(@"Images\addone.png", UriKind.Relative);
                addoneImage.EndInit();
            }
            catch (Exception ex)
            {
                // Whatever failed during construction, the selector screen is shown again before
                // the error is reported.
                setStart(true);
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Сохранение текущих настроек, закрытие порта.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The bus is closed before its settings are copied out, then Settings.Default.Save
            // persists what SaveSettings wrote.
            if (Bus != null && Bus.isOpen) Bus.Close();
            SaveSettings();
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Определяет, выбран ли уже протокол обмена.
        /// </summary>
        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the protocol is already chosen at startup, it is applied straight away,
                // without the wait window used by the selector buttons.
                if (App.IsSelected) SelectProtocol(App.SelectedProtocol);
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
            ExHandler.Parent = null;

            // NewVersionFound is passed as the callback and is called only when a newer version is
            // reported.
            if (Properties.Settings.Default.CheckUpdates) UpdateChecker.CheckVersion(NewVersionFound);
        }
        /// <summary>
        /// Отображение информации, что доступна новая версия программы.
        /// </summary>
        private void NewVersionFound(Version current, Version internet) // show message about new version
        {
            // BeginInvoke queues the window creation on this window's UI thread, so the callback
            // can safely be invoked from any thread.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    VersionReminder formVersion = new VersionReminder(current, internet);
                    formVersion.Show();
                }));
        }
        /// <summary>
        /// Метод вызывает окно настроек шины обмена.
        /// </summary>
        public void btnPortSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Bus state is captured before closing so the bus can be reopened afterwards. For
                // example, if the bus was closed and the user changes the port, it stays closed
                // and no reload runs; if it was open and settings changed, it is reopened and the
                // device reloaded.
                bool oldBusState = Bus.isOpen; // save old state
                Bus.Close();
                // EditElement returns true when the user changed the bus settings.
                bool changed = new BusesWindow.BusIdentificator().EditElement(Bus);
                if (oldBusState) Bus.Open();
                if (changed && oldBusState) btnReload_Click(sender, e);
                ReloadInfo();
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Осуществляет актуализацию визиальных компонентов в соответствии с текущими настройками.
        /// </summary>
        private void ReloadInfo()
        {
            // With no bus (before any protocol has been chosen) nothing is updated.
            if (Bus != null)
            {
                lGlobal.Content = Bus.ToString() + ", " + Device.Specification;
                lDescription.Content = Bus.Description;

                
                // Start and Stop are shown as exact opposites, so exactly one of them is visible
                // for a given bus state.
                btnStart.Visibility = BoolToVisibility(!Bus.isOpen);
                btnStop.Visibility = BoolToVisibility(Bus.isOpen);

                if (DevIdent != null)
                    btnLinear.Visibility = BoolToVisibility(!DevIdent.GetParameterBool("DisableLin"));
                btnSearch.Visibility = BoolToVisibility(SearchIdentificator.IsEditable(SearchIdentificator.GenerateProgramData(Bus, Device)));
                if (Device != null)
                {
                    btnAddress.Visibility = BoolToVisibility(AddrWindow.AddrIdentificator.IsEditable(Device));
                    btnDevCom.Visibility = BoolToVisibility(CommWindow.CommIdentificator.IsEditable(Device));
                }
                // The add-on list is emptied on every call and rebuilt only while the bus is open.
                rbAddones.Items.Clear();
                if (Bus.isOpen)
                {
                    // add-ons
                    Addones.AddOnesLoader loader = new Addones.AddOnesLoader(Protocol, DevIdent, Bus, Device);
                    bool visible = false;
                    foreach (Addones.AddOne addone in loader.GetAddones())
                    {
                        visible = true;

                        RibbonButton rb = new RibbonButton();
                        rb.Label = addone.Label;
                        rb.LargeImageSource = addoneImage;
                        rb.Click += new RoutedEventHandler(btnAddone_Click);
                        // The add-on object travels in Tag so btnAddone_Click can get it back from
                        // the clicked button.
                        rb.Tag = addone;
                        rbAddones.Items.Add(rb);
                    }
                    // The add-on group is collapsed when the loader returned no add-ons.
                    rbAddones.Visibility = (visible) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        
        static internal Visibility BoolToVisibility(bool b)
        {
            // Collapsed rather than Hidden, so a hidden ribbon control takes no layout space.
            return (b) ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Отрабатывает нажатие на кнопку аддона.
        /// </summary>
        private void btnAddone_Click(object sender, RoutedEventArgs e)
        {
            RibbonButton button = (sender) as RibbonButton;
            Addones.AddOne add = (button.Tag as Addones.AddOne);
            add.OnClick();
        }
        /// <summary>
        /// Определяет, какой экран показывать при первом запуске (выбор протокола или настройки главного меню)
        /// </summary>
        private void setStart(bool start)
        {
            // true shows the protocol selector and disables the home tab; false shows the device
            // content. Hidden keeps both panels' layout space.
            HomeTab.IsEnabled = !start;
            spSelector.Visibility = (start) ? Visibility.Visible : Visibility.Hidden;
            scrContent.Visibility = (start) ? Visibility.Hidden : Visibility.Visible;
        }

        private void SelectProtocolAsync(Devices.Protocols protocol)
        {
            try
            {
                // SelectProtocol runs on the calling thread here; only the wait window gets its
                // own thread. Errors are reported through ExHandler instead of escaping the click
                // handler.
                DoWithLoading(DorneZa.Properties.Resources.loaddata, () => SelectProtocol(protocol));
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Обертка для вызова потенциально длительного процесса с окном ожидания.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="action"></param>
        public void DoWithLoading(string message, Action action)
        {
            // The wait window runs ShowDialog on a separate thread so it stays responsive while
            // action blocks the calling thread.
            Thread thr = new Thread(() =>
                {
                    new LoadingWindow(this, message) {ShowActivated = true}.ShowDialog();
                });
            // WPF windows need a single-threaded apartment, so the thread is set to STA before it
            // starts.
            thr.SetApartmentState(ApartmentState.STA);
            thr.Name = "Loading window";
            thr.Start();
            try
            {
                // action runs on the caller's thread, so it can touch this window's controls
                // directly.
                action();
                // The wait window subscribes to ClosePercent only once it has started, so a fast
                // action may finish first; this waits in steps of 100 ms until it has subscribed,
                // or until its thread has ended.
                while (ClosePercent == null && thr.IsAlive) Thread.Sleep(100);
                // Raising ClosePercent tells the wait window to close; without it the dialog and
                // its thread would stay open.
                if (ClosePercent != null) ClosePercent(this, new EventArgs());
            }
            catch (Exception)
            {
                while (ClosePercent == null && thr.IsAlive) Thread.Sleep(100);
                // On failure the wait window is closed the same way before the exception is
                // rethrown to the caller.
                if (ClosePercent != null) ClosePercent(this, new EventArgs());
                throw;
            }
            // Blocks until the wait window's thread has ended, so the next DoWithLoading starts
            // with no leftover window.
            thr.Join();
        }

        /// <summary>
        /// Выбор протокола обмена.
        /// </summary>
        private void SelectProtocol(Devices.Protocols protocol)
        {
            try
            {
                // The main screen is shown before anything can fail, so the catch below refreshes
                // buttons on a visible home tab.
                setStart(false);

                // The old bus is closed before it is replaced, so the old connection does not stay
                // open once nothing refers to it.
                if (Bus != null && Bus.isOpen) Bus.Close();
                // Protocol is set before the switch; SaveSettings later picks its cast by this
                // value, so it must match the bus and device types created below.
                Protocol = protocol;
                switch (protocol)
                {
                    case Protocols.Modbus:
                        // Modbus takes parity, baud rate, port, stop bits and address all from
                        // saved settings.
                        Bus = new Buses.Modbus();
                        Buses.Modbus mbBus = Bus as Buses.Modbus;
                        Devices.DeviceModbus mbDevice = new DeviceModbus();
                        Device = mbDevice;
                        // The device object also serves as the identification source, so Device
                        // and DeviceIdentificator refer to one instance.
                        DeviceIdentificator = mbDevice;

                        mbBus.Parity = Properties.Settings.Default.Parity;
                        mbBus.BaudRate = Properties.Settings.Default.BaudRate;
                        mbBus.PortName = Properties.Settings.Default.Port;
                        mbBus.StopBits = Properties.Settings.Default.StopBits;
                        mbDevice.Address = Properties.Settings.Default.AddressMB;
                        break;
                    case Protocols.Analog:
                        Buses.ASCIIbus anBus = new Buses.ASCIIbus();
                        Bus = anBus;
                        Devices.DeviceAnalog anDevice = new DeviceAnalog();
                        Device = anDevice;
                        DeviceIdentificator = anDevice;
                        
                        // Analog uses fixed line settings (no parity, 19200 baud, one stop bit);
                        // only the port comes from settings, and no address is set.
                        anBus.Parity = Parity.None;
                        anBus.BaudRate = 19200;
                        anBus.PortName = Properties.Settings.Default.Port;
                        anBus.StopBits = StopBits.One;
                        break;
                    case Protocols.ASCII:
                        Buses.ASCIIbus acBus = new Buses.ASCIIbus();
                        Bus = acBus;
                        Devices.DeviceASCII acDevice = new DeviceASCII();
                        Device = acDevice;
                        DeviceIdentificator = acDevice;

                        // ASCII fixes parity and stop bits but reads baud rate, port and its own
                        // address from settings.
                        acBus.Parity = Parity.None;
                        acBus.BaudRate = Properties.Settings.Default.BaudRate;
                        acBus.PortName = Properties.Settings.Default.Port;
                        acBus.StopBits = StopBits.One;
                        acDevice.Address = Properties.Settings.Default.AddressASCII;
                        break;
                    default:
                        // Any other protocol value is rejected, and the catch below refreshes the
                        // screen before rethrowing.
                        throw new NotSupportedException();
                }

                // The device must know its bus before Refresh in the reload can talk to it.
                Device.Bus = Bus;

                Bus.Open();
                // Reloads device data right after opening; the null event args are not used by the
                // handler.
                btnReload_Click(this, null);
            }
            catch (Exception)
            {
                // Refreshes the ribbon to the current bus state before the error goes up to the
                // caller.
                ReloadInfo();
                throw;
            }
        }
        /// <summary>
        /// Сохранение текущих настроек.
        /// </summary>
        private void SaveSettings()
        {
            // Nothing is saved until a protocol has been selected and both objects exist.
            if (Bus == null) return;
            if (Device == null) return;
            switch (Protocol)
            {
                case Protocols.Modbus:
                    Buses.Modbus mbBus = Bus as Buses.Modbus;
                    // These as-casts rely on Protocol matching the types that SelectProtocol
                    // created for it.
                    Devices.DeviceModbus mbDevice = Device as DeviceModbus;

                    // Modbus and ASCII write the same Parity, BaudRate, Port and StopBits keys, so
                    // the last saved protocol's line settings are what the other one loads. Only
                    // the addresses have separate keys.
                    Properties.Settings.Default.Parity = mbBus.Parity;
                    Properties.Settings.Default.BaudRate = mbBus.BaudRate;
                    Properties.Settings.Default.Port = mbBus.PortName;
                    Properties.Settings.Default.StopBits = mbBus.StopBits;
                    Properties.Settings.Default.AddressMB = mbDevice.Address;
                    break;
                case Protocols.ASCII:
                    Buses.ASCIIbus acBus = Bus as Buses.ASCIIbus;
                    Devices.DeviceASCII acDevice = Device as DeviceASCII;

                    Properties.Settings.Default.Parity = acBus.Parity;
                    Properties.Settings.Default.BaudRate = acBus.BaudRate;
                    Properties.Settings.Default.Port = acBus.PortName;
                    Properties.Settings.Default.StopBits = acBus.StopBits;
                    Properties.Settings.Default.AddressASCII = acDevice.Address;
                    break;
                case Protocols.Analog:
                    Buses.ASCIIbus anBus = Bus as Buses.ASCIIbus;
                    Devices.DeviceAnalog anDevice = Device as DeviceAnalog;

                    // Analog saves only the port, since its other line settings are fixed in
                    // SelectProtocol.
                    Properties.Settings.Default.Port = anBus.PortName;
                    break;
            }
        }
        /// <summary>
        /// Выбор Modbus-протокола обмена.
        /// </summary>
        private void btnModbus_Click(object sender, RoutedEventArgs e)
        {
            // Same path as the Analog and ASCII buttons, differing only in the protocol value.
            SelectProtocolAsync(Protocols.Modbus);
        }
        /// <summary>
        /// Метод смены выбранного протокола обмена.
        /// </summary>
        private void btnProtocol_Click(object sender, RoutedEventArgs e)
        {
            // Any answer other than Yes leaves everything unchanged.
            if (MessageBox.Show(Properties.Resources.protocol_reselect, "Solronor Studio", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            // Closes and saves just as window closing does, then returns to the selector. Bus and
            // Device stay assigned until the next protocol is chosen.
            if (Bus != null && Bus.isOpen) Bus.Close();
            SaveSettings();
            Properties.Settings.Default.Save();
            setStart(true);
        }
        /// <summary>
        /// Перезагружает информацию об устройстве из памяти контроллера.
        /// </summary>
        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DoWithLoading(Properties.Resources.loaddata, () =>
            {
                // Disables the content while the device is read, and enables it again only after
                // every step below has finished.
                scrContent.IsEnabled = false;
                // Refresh reads the device first; the identificator, parser and panel all build on
                // what it read.
                Device.Refresh();

                // A fresh identificator is built on each reload, so parameters from an earlier
                // device do not carry over.
                DevIdent = new DeviceIdentificator();
                DevIdent.GetDevice(Device, DeviceIdentificator);
                ControlParser parser = new ControlParser(DevIdent);
                // The parser splits the device description into the four groups shown by
                // ControlPanel's expanders.
                ControlPanel.Input = parser.GetInput();
                ControlPanel.Info = parser.GetInfo();
                ControlPanel.Output = parser.GetOutput();
                ControlPanel.Parameters = parser.GetParam();


                // The panel needs the device and identificator before Reload can fill its
                // controls.
                ControlPanel.SetDevice(Device);
                ControlPanel.SetIdentificator(DevIdent);
                ControlPanel.Reload();

                ReloadInfo();

                scrContent.IsEnabled = true;
            });
            }
            catch (ReadException)
            {
                // A read failure gets its own dialog instead of the general error handler.
                ReloadInfo();
                DeviceNFwarning nfForm = new DeviceNFwarning(this);
                var result = nfForm.ShowDialog();
                // OK or closing the dialog without a choice (null) both retry by calling this
                // handler again, so retries continue until the user answers false.
                if (result == true || result == null)
                    btnReload_Click(sender, e);
            }
            catch (Exception ex)
            {
                ReloadInfo();
                ExHandler.Handle(ex);
            }
            // Runs on every path, so the ribbon always reflects the final bus state.
            ReloadInfo();
        }
        /// <summary>
        /// Метод пытается сохранить данные в устройство.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DoWithLoading(Properties.Resources.savedata, () =>
                    {
                        // Save writes the panel values to the device. Reload and ReloadInfo then
                        // refresh the panel and ribbon, still under the wait window.
                        ControlPanel.Save();
                        ControlPanel.Reload();
                        ReloadInfo();
                    });
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Метод отправляет команду закрытия шины обмена
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Content is disabled before the bus closes, so no edits are made against a closed
                // bus.
                scrContent.IsEnabled = false;
                Bus.Close();
                ReloadInfo();
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Метод открывает шину обмена с настройками, заданными пользователем.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Bus.Open();
                // Content is enabled only if the bus really opened.
                scrContent.IsEnabled = Bus.isOpen;
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
            // Reloads only after a successful open. ReloadInfo then runs either way, to show the
            // right Start or Stop button.
            if (Bus.isOpen)
                btnReload_Click(sender, e);
            ReloadInfo();
        }
        /// <summary>
        /// Метод открывает окно смены адреса устройства.
        /// </summary>
        public void btnAddress_Click(object sender, RoutedEventArgs e)
        {
            // EditElement returns true when the address changed; only then is the device reloaded.
            bool changed = new AddrWindow.AddrIdentificator().EditElement(Device);
            if (changed) btnReload_Click(sender, e);
            ReloadInfo();
        }
        /// <summary>
        /// Открывает окно линеаризаци устройства.
        /// </summary>
        internal void btnLinear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Linearization lin = new Linearization(Device, DevIdent);
                var result = lin.ShowDialog();
                // Only an explicit true result triggers a reload; cancelling or closing does not.
                if (result == true)
                    btnReload_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Отображает окно с командами.
        /// </summary>
        private void btnCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CommandWindow comForm = new CommandWindow(Bus, Device, DevIdent);
                comForm.ShowDialog();
                // Changed is read after the modal dialog closes, to decide whether device data
                // must be reloaded.
                if (comForm.Changed) btnReload_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Открывает диалоговое окно смены расширенных параметров устройства.
        /// </summary>
        private void btnDevCom_Click(object sender, RoutedEventArgs e)
        {
            // Reloads only when the dialog reports a change, then refreshes the ribbon in any
            // case.
            if (new CommWindow.CommIdentificator().EditElement(Device)) btnReload_Click(sender, e);
            ReloadInfo();
        }
        /// <summary>
        /// Открывает окно развертывания параметров.
        /// </summary>
        private void btnBitCopy_Click(object sender, RoutedEventArgs e)
        {
            BitCopyWindow bitForm = new BitCopyWindow(Device, DevIdent);
            bitForm.ShowDialog();
            // Reloads device data only if the dialog reports a change.
            if (bitForm.Changed) btnReload_Click(sender, e);
        }
        /// <summary>
        /// Метод открывает окно поиска устройства по шине обмена.
        /// </summary>
        public void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GenerateProgramData bundles the current bus and device for the search dialog; a
                // true result means they were changed, so the device is reloaded.
                if (new SearchIdentificator().EditElement(SearchIdentificator.GenerateProgramData(Bus, Device))) btnReload_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Метод обрабатывает нажатии на ссылку.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the link's target through the shell's default handler.
            Process.Start(((Hyperlink)sender).NavigateUri.ToString());
        }
        /// <summary>
        /// Метод обрабатывает кнопку обновления программы.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts this executable elevated with the update argument and waits for it to
                // finish. Its exit code is not checked here before reloading.
                RunAsAdmin("update");
                btnReload_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Метод запускает процесс с правами админа.
        /// </summary>
        internal static int RunAsAdmin(string argument)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            // Relaunches the running executable itself, so the argument selects what the elevated
            // copy does.
            info.FileName = Process.GetCurrentProcess().MainModule.FileName;
            info.Arguments = argument;
            // The runas verb makes the shell ask for elevation; if the user declines, Start throws
            // and the caller's handler reports it.
            info.Verb = "runas";
            using (Process runProc = new Process())
            {
                runProc.StartInfo = info;
                runProc.Start();
                // Blocks the calling thread until the elevated process exits, so ExitCode is valid
                // when returned.
                runProc.WaitForExit();
                return runProc.ExitCode;
            }
        }
        /// <summary>
        /// Метод обрабатывает кнопку выхода из программы.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Close raises the Closing event, so settings are saved on this path too.
            Close();
        }
        /// <summary>
        /// Методом выводит информацию о программе.
        /// </summary>
        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            // "null" is shown when no protocol has been chosen yet.
            string bus = "null";
            string device = "null";
            if (Bus != null) bus = Bus.FullDescription;
            if (Device != null) device = Device.FullDescription;

            StringBuilder pars = new StringBuilder();

            if (DevIdent != null)
            {
                foreach (string str in DevIdent.Parameters.Keys)
                    pars.AppendLine(string.Format("  {0} = \"{1}\"", str, DevIdent.Parameters[str]));
            }

            Assembly assm = Assembly.GetExecutingAssembly();
            Version v = assm.GetName().Version;
            // Placeholders in about_box: 0 is the assembly version, 1 the device, 2 the bus, 3 the
            // parameter list.
            MessageBox.Show(string.Format(Properties.Resources.about_box, v.ToString(), device, bus, pars.ToString()), "Solronor Studio", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Обработчик нажатия кнопки импорта параметров из xml.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = ".lin.xml";
                dlg.Filter = Properties.Resources.linearfilter;
                var result = dlg.ShowDialog();
                if (result == true)
                {
                    // The path is wrapped in quotes so one containing spaces reaches the elevated
                    // copy as a single argument. Exit code 0 counts as success.
                    int res = RunAsAdmin("linear \"" + dlg.FileName + "\"");
                    // Any nonzero exit code is turned into an exception, so the success message is
                    // skipped and ExHandler reports the error.
                    if (res != 0) throw new LinearImportException();
                    MessageBox.Show(Properties.Resources.linear_imported, "Solronor Studio", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
        /// <summary>
        /// Возвращает папку исполняемого файла Solronor Studio 2
        /// </summary>
        static string GetPath()
        {
            // Uses the running executable's folder rather than the current working directory, so
            // the help file is found wherever the program was started from.
            return System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }
        /// <summary>
        /// Метод выбирает протокол Analog
        /// </summary>
        private void btnAnalog_Click(object sender, RoutedEventArgs e)
        {
            // Analog starts with the fixed line settings set in SelectProtocol.
            SelectProtocolAsync(Protocols.Analog);
        }
        /// <summary>
        /// Метод выбирает протокол ASCII
        /// </summary>
        private void btnASCII_Click(object sender, RoutedEventArgs e)
        {
            // ASCII reads its baud rate, port and address from settings in SelectProtocol.
            SelectProtocolAsync(Protocols.ASCII);
        }

        private void RibbonWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                // The null event args are fine here, since btnHelp_Click does not use them.
                btnHelp_Click(sender, null);
            }
            // F1 works on the protocol selector too; F5 and Ctrl+S only work while the home tab is enabled.
            if (!HomeTab.IsEnabled) return;
            // F5 reloads the device, the same as the reload button.
            if (e.Key == System.Windows.Input.Key.F5)
            {
                btnReload_Click(sender, null);
                return;
            }
            if (e.Key == System.Windows.Input.Key.S)
            {
                // Ctrl+S is detected by checking either Ctrl key when S goes down.
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) 
                    || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
                    btnSave_Click(sender, null);
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The help file is expected beside the executable; a missing file or other launch
                // failure is reported through ExHandler.
                Process.Start(GetPath() + "\\" + Properties.Resources.help_file);
            }
            catch(Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }

        private void btnPreference_Click(object sender, RoutedEventArgs e)
        {
            // The settings window is shown modeless, so this method does not wait for it to close.
            wSettings settings = new wSettings();
            settings.Show();
            // When update checks are enabled, every press of this button starts another check.
            if (Properties.Settings.Default.CheckUpdates) UpdateChecker.CheckVersion(NewVersionFound);
        }

       
    }

}
