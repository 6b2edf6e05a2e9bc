/*
 * Modal settings dialog for choosing which tools are shown and whether the device viewer is used.
 * The constructor copies the device viewer settings into dependency properties for binding, so
 * edits touch only the window until Save runs. The PART_Tools selection handler keeps between one
 * and six tools selected. Save writes the selection back to the metadata of each enabled tool,
 * persists it through SaveVisibleTools, copies the device viewer fields back to the settings and
 * closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELVOLIN.Common.WPF.Theme.Metro.Controls;
using MELVOLIN.Common.Framework;
using System.Xml.Serialization;

namespace MELVOLIN.Assistor.Lite
{
	/// <summary>
	/// ConfigurationsWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class ConfigurationsWindow : MetroWindow
	{
		/// <summary>
		/// The tool list is looked up from the context manager on every access rather than cached.
		/// </summary>
		public IEnumerable<Lazy<ILiteTool, ILiteToolMetadata>> Tools { get { return AssistorLiteContextManager.GetContextManager<AssistorLiteContextManager>().Tool.Tools; } }

		public static readonly DependencyProperty IsUseDeviceViewerProperty = DependencyProperty.Register("IsUseDeviceViewer", typeof(bool), typeof(ConfigurationsWindow), new UIPropertyMetadata(false));
		public bool IsUseDeviceViewer
		{
			get { return (bool)GetValue(IsUseDeviceViewerProperty); }
			set { SetValue(IsUseDeviceViewerProperty, value); }
		}

		public static readonly DependencyProperty DeviceViewerNameProperty = DependencyProperty.Register("DeviceViewerName", typeof(string), typeof(ConfigurationsWindow), new UIPropertyMetadata(null));
		public string DeviceViewerName
		{
			get { return (string)GetValue(DeviceViewerNameProperty); }
			set { SetValue(DeviceViewerNameProperty, value); }
		}

		public ConfigurationsWindow()
		{
			InitializeComponent();

			var manager = ContextManager.GetContextManager<AssistorLiteContextManager>();

			this.IsUseDeviceViewer = manager.Settings.IsUseDeviceViewer;
			this.DeviceViewerName = manager.Settings.DeviceViewerName;

			// Save is bound without a CanExecute handler, so the command is always enabled.
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, OnExecuteActivateCommand));
			PART_Tools.SelectionChanged += new SelectionChangedEventHandler(PART_Tools_SelectionChanged);
		}

		public static bool? Open()
		{
			// Centers the dialog over the application's main window, which is also its owner, and
			// returns the nullable result of ShowDialog.
			var configurationsWindow = new ConfigurationsWindow() { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
			return configurationsWindow.ShowDialog();
		}

		private void PART_Tools_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems != null && e.AddedItems.Count > 0)
			{
				// Selection is capped at six: with six selected, adding a seventh gives a count of
				// 7, and the newly added item is removed again. That removal raises
				// SelectionChanged with the item in RemovedItems, but the count is then 6, so the
				// re-add branch below does nothing.
				if (PART_Tools.SelectedItems.Count > 6)
				{
					PART_Tools.SelectedItems.Remove(e.AddedItems[0]);
				}
			}

			if (e.RemovedItems != null && e.RemovedItems.Count > 0)
			{
				// If the user deselects the last tool, it is selected again, so at least one tool
				// always stays selected.
				if (PART_Tools.SelectedItems.Count == 0)
				{
					PART_Tools.SelectedItems.Add(e.RemovedItems[0]);
				}
			}
		}

		protected void OnExecuteActivateCommand(object sender, ExecutedRoutedEventArgs e)
		{
			foreach (var item in this.Tools)
			{
				// Metadata that is not a ToolContext.ToolMetadata is skipped, and disabled tools
				// keep their current IsVisible value instead of following the list selection.
				var metadata = item.Metadata as ToolContext.ToolMetadata;
				if (metadata == null) continue;
				if (metadata.IsEnabled == false) continue;
				metadata.IsVisible = PART_Tools.SelectedItems.Contains(item);
			}

			var manager = AssistorLiteContextManager.GetContextManager<AssistorLiteContextManager>();
			// Visible tools are saved after the loop so that the persisted state includes the
			// visibility just assigned.
			manager.Tool.SaveVisibleTools();
			manager.Settings.DeviceViewerName = this.DeviceViewerName;
			manager.Settings.IsUseDeviceViewer = this.IsUseDeviceViewer;

			DialogResult = true;
		}

	}
}
