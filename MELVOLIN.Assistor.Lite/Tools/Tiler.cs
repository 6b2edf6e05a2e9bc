/*
 * Provides a tool panel that collects a column count, a row count and the margins between them,
 * then hands the four values to a Photoshop script when Apply runs. The values live in dependency
 * properties, the counts are coerced into 1 to 15, and emptied text fields are refilled with a
 * default. Clear All resets every value, and Apply logs the action, runs the script and shows any
 * exception text the script returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MELVOLIN.Common.Input;
using MELVOLIN.Common.Photoshop.Script;

namespace MELVOLIN.Assistor.Lite.Tools
{
	[Export(typeof(ILiteTool))]
	[ExportMetadata("Name", "Tiler")]
	[ExportMetadata("IconNormal", @"/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_tiler_nor.png")]
	[ExportMetadata("IconSelected", @"/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_tiler_sel.png")]
	[ExportMetadata("IsEnabled", true)]
	[ExportMetadata("MEF_ENVIRONMENT_METADATA_ORDER", 4)]
	[ExportMetadata("Height", 213d)]
	public partial class Tiler : UserControl, ILiteTool
	{
		/// <summary>
		/// Columns and Rows default to 1 and share one coercion callback; the margins default to 0
		/// and accept any int, negative ones included.
		/// </summary>
		public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(Tiler), new UIPropertyMetadata(1, null, CountCoerceValueCallback));
		public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(Tiler), new UIPropertyMetadata(1, null, CountCoerceValueCallback));
		public static readonly DependencyProperty ColumnMarginProperty = DependencyProperty.Register("ColumnMargin", typeof(int), typeof(Tiler), new UIPropertyMetadata(0));
		public static readonly DependencyProperty RowMarginProperty = DependencyProperty.Register("RowMargin", typeof(int), typeof(Tiler), new UIPropertyMetadata(0));

		#region Static Methods
		/// <summary>
		/// Clamps a count into 1 to 15, so 20 becomes 15 and 0 or -3 becomes 1; a value that is not
		/// an int passes through unchanged.
		/// </summary>
		private static object CountCoerceValueCallback(DependencyObject sender, object value)
		{
			if (value is int)
			{
				return Math.Max(1, Math.Min((int)value, 15));
			}
			return value;
		}
		#endregion


		#region Properties
		public int Columns
		{
			get { return (int)GetValue(ColumnsProperty); }
			set { SetValue(ColumnsProperty, value); }
		}

		public int Rows
		{
			get { return (int)GetValue(RowsProperty); }
			set { SetValue(RowsProperty, value); }
		}

		public int ColumnMargin
		{
			get { return (int)GetValue(ColumnMarginProperty); }
			set { SetValue(ColumnMarginProperty, value); }
		}

		public int RowMargin
		{
			get { return (int)GetValue(RowMarginProperty); }
			set { SetValue(RowMarginProperty, value); }
		}

		public ICommand ClearAllCommand { get; set; }

		public ICommand ApplyCommand { get; set; }

		#endregion

		#region Constructors
		public Tiler()
		{
			// The commands are assigned before InitializeComponent because these properties raise
			// no change notification, so XAML bindings must find them already set.
			ClearAllCommand = new RelayCommand(OnClearAllCommand);
			ApplyCommand = new RelayCommand(OnApplyCommand);

			InitializeComponent();

			// TextChanged is a routed event, so AddHandler on each part also catches changes from
			// a text box nested inside it; margins fall back to 0 and counts to 1.
			PART_ColumnMargin.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(ZeroProperty_TextChanged));
			PART_RowMargin.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(ZeroProperty_TextChanged));
			PART_Columns.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OneProperty_TextChanged));
			PART_Rows.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OneProperty_TextChanged));
		}
		#endregion

		#region Event Handlers
		private void OneProperty_TextChanged(object sender, TextChangedEventArgs e)
		{
			// OriginalSource is the text box whose text changed; writing the default raises
			// TextChanged again, but the text is no longer empty, so nothing more happens.
			var textbox = e.OriginalSource as TextBox;
			if (textbox.Text.Length == 0)
				textbox.Text = "1";
		}

		private void ZeroProperty_TextChanged(object sender, TextChangedEventArgs e)
		{
			var textbox = e.OriginalSource as TextBox;
			if (textbox.Text.Length == 0)
				textbox.Text = "0";
		}
		#endregion

		#region Command Handlers
		private void OnClearAllCommand(object parameter)
		{
			Columns = Rows = 1;
			ColumnMargin = RowMargin = 0;
		}

		private void OnApplyCommand(object parameter)
		{
			var parameters = new Dictionary<string, object>();
			parameters["columnCount"] = Columns;
			parameters["rowCount"] = Rows;
			parameters["columnMargin"] = ColumnMargin;
			parameters["rowMargin"] = RowMargin;
			this.AppendLog(MELVOLIN.Common.Framework.Service.LogType.Normal, MELVOLIN.Common.Framework.Service.LogSubType.Stretched, AssistorLogType.Tiler);
			// The script runs before this method returns; a non-empty Exception string in its
			// result means it failed, and that text is shown to the user.
			var result = ScriptProvider.Execute(ScriptMethodType.Tiler, parameters);
			if (!string.IsNullOrEmpty(result.Exception))
				MELVOLIN.Common.Controls.MessageBox.Show(result.Exception, "Fail", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}
		#endregion
	}
}
