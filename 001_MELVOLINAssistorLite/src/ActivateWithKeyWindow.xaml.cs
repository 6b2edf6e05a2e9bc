using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;
using MELVOLIN.Common.WPF.Theme.Metro.Controls;
using System.Windows.Forms;

namespace MELVOLIN.Assistor.Lite
{
	public partial class ActivateWithKeyWindow : MetroWindow
	{
		/// <summary>
		/// One routed command instance is shared by every window of this type; each window binds
		/// its own handlers in the constructor.
		/// </summary>
		private static readonly ICommand _ActivateCommand = new RoutedCommand("ActivateCommand", typeof(ActivateWithKeyWindow));
		public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(ActivateWithKeyWindow), new UIPropertyMetadata(null));

		public ICommand ActivateCommand { get { return ActivateWithKeyWindow._ActivateCommand; ; } }
		public string FilePath { get { return (string)GetValue(FilePathProperty); } set { SetValue(FilePathProperty, value); } }

		public ActivateWithKeyWindow()
		{
			InitializeComponent();
			CommandBindings.Add(new CommandBinding(ActivateCommand, OnExecuteActivateCommand, OnCanExecuteActivateCommand));
		}

		private void OnExecuteActivateCommand(object sender, ExecutedRoutedEventArgs e)
		{
			// Setting DialogResult closes the window, which only works when it was opened with
			// ShowDialog.
			this.DialogResult = true;
		}

		private void OnCanExecuteActivateCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			// Activation stays disabled until a key file path is set. Cancelling the file dialog
			// clears the path and disables it again.
			e.CanExecute = !string.IsNullOrEmpty(FilePath);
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
				FilePath = string.Empty;
			}
		}
	}
}
