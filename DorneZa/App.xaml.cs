/*
 * Starts the application. It first sets the UI culture from the saved language setting, asking the
 * user to choose one if needed. It then reads the first command-line argument. That argument can
 * run the update finder, copy a file next to the executable, re-ask for the language, or preselect
 * a protocol. After that it shows the main window. The selected protocol is exposed through static
 * properties, and the settings are saved on exit.
 */
using System;
using Devices;
using System.Windows;

namespace DorneZa
	{
	public partial class App : Application
		{
		/// <summary>
		/// IsSelected becomes true only when a protocol argument was given. Until then,
		/// SelectedProtocol holds its default value.
		/// </summary>
		static bool isSelected = false;

		static Protocols selectedProtocol;
		public static Protocols SelectedProtocol
			{
			get { return App.selectedProtocol; }
			}

		public static bool IsSelected
			{
			get { return App.isSelected; }
			}

		private void Application_Exit(object sender, ExitEventArgs e)
			{
			DorneZa.Properties.Settings.Default.Save();
			}

		private void Application_Startup(object sender, StartupEventArgs e)
			{
			// Explicit shutdown stops the app from ending when a startup dialog, such as the
			// language or update window, closes before the main window is shown.
			ShutdownMode = ShutdownMode.OnExplicitShutdown;
			try
				{
				IdentifyLanguage();
				this.MainWindow = new MainWindow();

				if (e.Args.Length >= 1)
					{
					switch (e.Args[0])
						{
						case "update":
							{
							this.MainWindow = new UpdateFinder();
							this.MainWindow.ShowDialog();
							Environment.Exit(0);
							return;
							}

						case "linear":
							// With exactly two arguments, the file named by the second argument is
							// copied into the executable's directory. The process then exits with
							// code 1 if the copy failed, or 0 if it succeeded. With any other
							// argument count, startup continues normally.
							if (e.Args.Length == 2){
								String currentDir = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
								String file = e.Args[1];
								try { 		
									System.IO.File.Copy(file, currentDir + "\\" + System.IO.Path.GetFileName(file)); 
								}	
								catch( Exception ) { 
									Environment.Exit(1);
								}
								Environment.Exit(0);
								return;
							}
							break;
						
						case "language":
							{
							SelectLanguage();
							IdentifyLanguage();
							break;
							}

						case "modbus":
							selectedProtocol = Protocols.Modbus;
							isSelected = true;
							break;

						case "analog":
							selectedProtocol = Protocols.Analog;
							isSelected = true;
							break;

						case "ascii":
							selectedProtocol = Protocols.ASCII;
							isSelected = true;
							break;
						}

					}

				}
			catch (Exception ex)
				{
				ExHandler.Handle(ex);
				}

			// The shutdown mode switches only now, so closing the main window ends the
			// application.
			ShutdownMode = ShutdownMode.OnMainWindowClose;
			this.MainWindow.Show();
			}

		/// <summary>
		/// Setting 1 selects en-US and setting 2 selects cs-CZ. The culture is also set as the
		/// default for new threads. Any other value shows the language dialog and calls this method
		/// again, repeating until the setting holds 1 or 2.
		/// </summary>
		private void IdentifyLanguage()
			{
			switch (DorneZa.Properties.Settings.Default.Language)
				{
				case 1:
					System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
					System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
					return;

				case 2:
					System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("cs-CZ");
					System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
					return;

				default:
					SelectLanguage();
					IdentifyLanguage();
					return;
				}
			}

		private void SelectLanguage()
			{
			Language dialog = new Language();
			dialog.ShowDialog();
			}
		}
	}
