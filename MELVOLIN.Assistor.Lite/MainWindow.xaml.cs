using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELVOLIN.Common.Framework;
using MELVOLIN.Common.WPF.Theme.Metro.Controls;

namespace MELVOLIN.Assistor.Lite
{
	/// <summary>
	/// Hosts one tool at a time: the visible, enabled tools of the tool context, in their order.
	/// </summary>
	public partial class MainWindow : MetroWindow
	{
		public MainWindow()
		{
			InitializeComponent();
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Properties, OnExecutePropertiesCommand));
			RefreshTools();
		}

		private void RefreshTools()
		{
			var tools = ContextManager.GetContextManager<AssistorLiteContextManager>().Tool.Tools;
			PART_Tools.ItemsSource = tools.Where(_ => _.Metadata.IsVisible && _.Metadata.IsEnabled).ToList();
			PART_Tools.SelectedIndex = 0;
		}

		/// <summary>
		/// The window takes the selected tool's size; the tool is created on its first selection.
		/// </summary>
		private void PART_Tools_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var tool = PART_Tools.SelectedItem as Lazy<ILiteTool, ILiteToolMetadata>;
			if (tool == null) return;
			PART_Tool.Content = tool.Value;
			PART_Tool.Width = tool.Metadata.Width;
			PART_Tool.Height = tool.Metadata.Height;
		}

		private void OnExecutePropertiesCommand(object sender, ExecutedRoutedEventArgs e)
		{
			if (ConfigurationsWindow.Open() == true)
			{
				RefreshTools();
			}
		}
	}
}
