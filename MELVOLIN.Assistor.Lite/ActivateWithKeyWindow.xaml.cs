/*
 * Gates startup on a valid licence. EnsureLicense first checks the key data already held in the
 * shared settings and shows this window as a modal dialog only when that check fails. In the
 * dialog the user browses for a .key file, and the Activate command stays disabled until FilePath
 * is non-empty. Executing the command closes the dialog with a true result, after which
 * EnsureLicense reads, validates and stores the file's text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;
using MELVOLIN.Common.Framework;
using MELVOLIN.Common.WPF.Theme.Metro.Controls;
using System.Windows.Forms;

namespace MELVOLIN.Assistor.Lite
{
	public partial class ActivateWithKeyWindow : MetroWindow
	{
		/// <summary>
		/// One static RoutedCommand is shared by every instance, and each instance attaches its own
		/// handlers through the binding added in the constructor.
		/// </summary>
		private static readonly ICommand _ActivateCommand = new RoutedCommand("ActivateCommand", typeof(ActivateWithKeyWindow));
		public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(ActivateWithKeyWindow), new UIPropertyMetadata(null));

		public ICommand ActivateCommand { get { return ActivateWithKeyWindow._ActivateCommand; ; } }
		public string FilePath { get { return (string)GetValue(FilePathProperty); } set { SetValue(FilePathProperty, value); } }

		public ActivateWithKeyWindow()
		{
			InitializeComponent();
			// WPF re-queries the CanExecute handler, so a button bound to this command becomes
			// enabled as soon as FilePath gets a value.
			CommandBindings.Add(new CommandBinding(ActivateCommand, OnExecuteActivateCommand, OnCanExecuteActivateCommand));
		}

		private void OnExecuteActivateCommand(object sender, ExecutedRoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void OnCanExecuteActivateCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			// An empty path, which OnExecuteOpenCommand sets when the file dialog is cancelled,
			// keeps the command disabled.
			e.CanExecute = !string.IsNullOrEmpty(FilePath);
		}

		private void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			OnExecuteOpenCommand();
		}

		/// <summary>
		/// The stored licence must be valid now. Otherwise the user picks a key file, whose content
		/// is checked the same way and stored when valid. False means the program must end.
		/// </summary>
		public static bool EnsureLicense()
		{
			var settings = ContextManager.GetContextManager<AssistorLiteContextManager>().Settings;
			if (IsValidLicense(settings.LicenseKeyData)) return true;

			var window = new ActivateWithKeyWindow();
			// ShowDialog returns a nullable bool, so closing the window without activating gives
			// false or null, and both end startup with false.
			if (window.ShowDialog() != true) return false;

			// Trim drops surrounding whitespace, such as a trailing newline in the key file, so
			// validation and storage see only the key text.
			var licenseKeyData = System.IO.File.ReadAllText(window.FilePath).Trim();
			if (!IsValidLicense(licenseKeyData))
			{
				MELVOLIN.Common.Controls.MessageBox.Show("The license key is not valid.", "Activate", MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}
			// Settings are written only after the new data has passed validation, so a rejected
			// file never replaces the stored key.
			settings.LicenseKeyData = licenseKeyData;
			return true;
		}

		private static bool IsValidLicense(string licenseKeyData)
		{
			// Null or empty data short-circuits to null without calling the parser, and the key
			// passes only if parsing returns an object that is valid at the current local time.
			var userInfo = string.IsNullOrEmpty(licenseKeyData) ? null : UserInfo.CreateFromlicenseKeyData(licenseKeyData);
			return userInfo != null && userInfo.IsValid(System.DateTime.Now);
		}

		public void OnExecuteOpenCommand()
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "License Key File|*.key";
			if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				FilePath = fileDialog.FileName;
			}
			else
			{
				// Cancelling the dialog clears any earlier choice, which disables the Activate
				// command again.
				FilePath = string.Empty;
			}
		}
	}
}
