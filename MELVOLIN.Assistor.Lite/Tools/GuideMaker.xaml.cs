/*
 * Lets the user enter grid margins, row and column counts, sizes and gutters, then asks a script
 * provider to create guides from them, as an ILiteTool exported through MEF. Each of the ten
 * inputs is a string dependency property, parsed to a nullable int only when guides are generated.
 * The generate, centre and clear commands each log, run a script method and then reactivate the
 * main window. Clear-all does no scripting; it only empties the ten inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELVOLIN.Common.Input;
using MELVOLIN.Common.Photoshop.Script;
using MELVOLIN.Common.Controls;
using MELVOLIN.Common.Framework.Service;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// Interaction logic for GuideMaker.xaml
    /// </summary>
    [System.ComponentModel.Composition.ExportMetadata("Height", 373d)]
	[System.ComponentModel.Composition.Export(typeof(ILiteTool))]
    [System.ComponentModel.Composition.ExportMetadata("MEF_ENVIRONMENT_METADATA_ORDER", 1)]
    [System.ComponentModel.Composition.ExportMetadata("Name", "Guide Maker")]
    [System.ComponentModel.Composition.ExportMetadata("IconNormal", "/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_guidemaker_nor.png")]
    [System.ComponentModel.Composition.ExportMetadata("IconSelected", "/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_guidemaker_sel.png")]
    public partial class GuideMaker : UserControl, ILiteTool
    {
        /// <summary>
        /// Commands are created before InitializeComponent because these properties raise no change
        /// notification, so anything reading them while the XAML loads must find them already set.
        /// </summary>
        public GuideMaker()
        {
			this.GenerateGuidelinesCommand = new RelayCommand(OnGenerateGuidelinesCommand);
			this.ClearGuidelinesCommand = new RelayCommand(OnClearGuidelinesCommand);
			this.ClearAllCommand = new RelayCommand(OnClearAllCommand);
			this.HCenterCommand = new RelayCommand(OnHCenterCommand);
			this.VCenterCommand = new RelayCommand(OnVCenterCommand);
            
			InitializeComponent();
        }

        #region Dependency Properties

        /// <summary>
        /// Kept as text so the field may be empty or invalid while typing; null by default, which
        /// ParseInt turns into a null argument.
        /// </summary>
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string Left
        {
            get { return (string)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string Top
        {
            get { return (string)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        public static readonly DependencyProperty RightProperty = DependencyProperty.Register("Right", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string Right
        {
            get { return (string)GetValue(RightProperty); }
            set { SetValue(RightProperty, value); }
        }


        public static readonly DependencyProperty BottomProperty = DependencyProperty.Register("Bottom", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string Bottom
        {
            get { return (string)GetValue(BottomProperty); }
            set { SetValue(BottomProperty, value); }
        }


        /// <summary>
        /// A count stays text too; a value such as "3.5" fails int parsing and is sent as null.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.Register("ColumnCount", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string ColumnCount
        {
            get { return (string)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }


        public static readonly DependencyProperty RowCountProperty = DependencyProperty.Register("RowCount", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string RowCount
        {
            get { return (string)GetValue(RowCountProperty); }
            set { SetValue(RowCountProperty, value); }
        }


        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register("ColumnWidth", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string ColumnWidth
        {
            get { return (string)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }


        public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register("RowHeight", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string RowHeight
        {
            get { return (string)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }


        public static readonly DependencyProperty ColumnGutterProperty = DependencyProperty.Register("ColumnGutter", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string ColumnGutter
        {
            get { return (string)GetValue(ColumnGutterProperty); }
            set { SetValue(ColumnGutterProperty, value); }
        }


        public static readonly DependencyProperty RowGutterProperty = DependencyProperty.Register("RowGutter", typeof(string), typeof(GuideMaker)
            , new UIPropertyMetadata(null));

        public string RowGutter
        {
            get { return (string)GetValue(RowGutterProperty); }
            set { SetValue(RowGutterProperty, value); }
        }
        #endregion

        public ICommand GenerateGuidelinesCommand { get; set; }

        public ICommand ClearGuidelinesCommand { get; set; }

        public ICommand ClearAllCommand { get; set; }

		public ICommand HCenterCommand { get; set; }

		public ICommand VCenterCommand { get; set; }

        /// <summary>
        /// Each field goes into the dictionary under a fixed key as an int or null, e.g. Left "40"
        /// gives gridleft = 40 and an empty Right gives gridright = null, and the script method
        /// receives all ten keys together.
        /// </summary>
        protected void OnGenerateGuidelinesCommand(object parameter)
        {
            this.AppendLog(LogType.MIPS, LogSubType.TOOL, AssistorLogType.GuideMaker_Create, "", "");
			var arguments = new Dictionary<string, object>();
			arguments["gridleft"] = ParseInt(Left);
			arguments["gridtop"] = ParseInt(Top);
			arguments["gridright"] = ParseInt(Right);
			arguments["gridbottom"] = ParseInt(Bottom);
			arguments["columnCount"] = ParseInt(ColumnCount);
			arguments["rowCount"] = ParseInt(RowCount);
			arguments["columnWidth"] = ParseInt(ColumnWidth);
			arguments["rowHeight"] = ParseInt(RowHeight);
			arguments["columnGutter"] = ParseInt(ColumnGutter);
			arguments["rowGutter"] = ParseInt(RowGutter);

			var result = MELVOLIN.Common.Photoshop.Script.ScriptProvider.Execute(ScriptMethodType.Guides, arguments);
			// A non-empty Exception string on the result marks failure and is shown to the user;
			// otherwise nothing is reported.
			if (string.IsNullOrEmpty(result.Exception) == false)
			{
				MELVOLIN.Common.Controls.MessageBox.Show(result.Exception, "Fail", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
            // Returns focus to the main window after the script has run.
            Application.Current.MainWindow.Activate();
		}

	   /// <summary>
	   /// Uses int.TryParse with default integer style: " 7 " gives 7, while "1,000", "12.5", null
	   /// or values beyond int range give null.
	   /// </summary>
	   static int? ParseInt(string value)
	   {
		   var result = 0;
		   if (int.TryParse(value, out result))
		   {
			   return result;
		   }
		   return null;
	   }

		protected void OnVCenterCommand(object parameter)
		{
			this.AppendLog(LogType.MIPS, LogSubType.TOOL, AssistorLogType.GuideMaker_VerticalCenter, "", "");
			// The centre and clear scripts take no arguments, so null is passed.
			MELVOLIN.Common.Photoshop.Script.ScriptProvider.Execute(ScriptMethodType.GuidesVCenter, null);
			Application.Current.MainWindow.Activate();
		}

	   protected void OnHCenterCommand(object parameter)
		{
            this.AppendLog(LogType.MIPS, LogSubType.TOOL, AssistorLogType.GuideMaker_HorizontalCenter, "", "");
			MELVOLIN.Common.Photoshop.Script.ScriptProvider.Execute(ScriptMethodType.GuidesHCenter, null);
			Application.Current.MainWindow.Activate();
		}

        protected void OnClearGuidelinesCommand(object parameter)
        {
            this.AppendLog(LogType.MIPS, LogSubType.TOOL, AssistorLogType.GuideMaker_Clear, "", "");
			MELVOLIN.Common.Photoshop.Script.ScriptProvider.Execute(ScriptMethodType.GuidesClear, null);

            Application.Current.MainWindow.Activate();
        }

        protected void OnClearAllCommand(object parameter)
        {
            // Takes every property descriptor of the runtime type, keeps those backed by a
            // dependency property, and of those only the ones registered by GuideMaker, so
            // inherited properties such as Width stay untouched and the command properties, being
            // plain CLR properties, are skipped.
            var grids = System.ComponentModel.TypeDescriptor.GetProperties(GetType())
                         .OfType<System.ComponentModel.PropertyDescriptor>()
                         .Select(System.ComponentModel.DependencyPropertyDescriptor.FromProperty)
                         .Where(p => p != null && p.DependencyProperty.OwnerType == typeof(GuideMaker));
            foreach (var grid in grids)
            {
                // Setting null puts every input back to its registered default of null; no guides
                // in the document are removed.
                SetValue(grid.DependencyProperty, null);
            }
        }
    }
}
