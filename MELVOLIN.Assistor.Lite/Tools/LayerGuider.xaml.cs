/*
 * A MEF-exported tool panel wraps one LayerGuiderTool and drives it from global Alt hotkeys and an
 * options dialog. Alt+1 to Alt+4 and Alt+Q, W and E are registered once on the main window's
 * handle when the control first loads. Each key press runs one of the tool's Execute methods on
 * the UI thread, but only while this application or Photoshop owns the foreground window. The tool
 * reports back through events: results reactivate the main window or show an error, and layer
 * descriptions fill the PART_ text fields. Those fields are then copied as plain lines to the
 * clipboard on request.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELVOLIN.Common;
using MELVOLIN.Common.Controls;
using MELVOLIN.Common.Framework.Service;
using MELVOLIN.Common.Input;
using MELVOLIN.Common.Photoshop;
using MELVOLIN.Common.Photoshop.Script;
using MELVOLIN.Common.Settings;
using MELVOLIN.Common.WPF.Theme.Metro.Controls;

namespace MELVOLIN.Assistor.Lite.Tools
{
    [Export(typeof(ILiteTool))]
    [ExportMetadata("IconNormal", "/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_measure_nor.png")]
    [ExportMetadata("Name", "Layer Guider")]
    [ExportMetadata("IconSelected", "/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_measure_sel.png")]
    [ExportMetadata("Height", 485d)]
    [ExportMetadata("MEF_ENVIRONMENT_METADATA_ORDER", 0)]
    public partial class LayerGuider : UserControl, ILiteTool
    {
        /// <summary>
        /// Only the constructor assigns this, so every handler below talks to the same tool
        /// instance.
        /// </summary>
        public LayerGuiderTool Tool { get; private set; }
        /// <summary>
        /// This is read through Tool on each access, so it always reflects the tool's current
        /// options object.
        /// </summary>
        public LayerGuiderOptions Options { get { return Tool.Options; } }

        public ICommand ShowOptionsCommand { get; set; }

        public LayerGuider()
        {            
            this.Tool = new LayerGuiderTool();

            // The handlers are attached in the constructor, before Loaded registers any hotkey, so
            // no execution can finish unobserved.
            this.Tool.ExecuteSuccess += new ScriptExecuteHandler(Tool_ExecuteSuccess);
            this.Tool.ExecuteFail += new ScriptExecuteHandler(Tool_ExecuteFail);

            this.Tool.LayerDescriptionReceived += new LayerDescriptionReceivedHandler(Tool_LayerDescriptionReceived);

            ShowOptionsCommand = new RelayCommand(OnShowOptionsExecuteCommand);

            InitializeComponent();

            this.Loaded += new RoutedEventHandler(LayerGuider_Loaded);
        }

        private void OnShowOptionsExecuteCommand(object obj)
        {
           // The scope is opened before the dialog is shown, so edits made through the bound
           // dialog fall inside it.
           var scope = this.Options.OpenScope();

            var result = new LayerGuiderOptionsView(this.Options) { Owner = Application.Current.MainWindow }.ShowDialog();

           // ShowDialog returns bool?, and only true (the Save command) keeps the edits. Null or
           // false, for example closing the window, cancels the scope.
           if( result == null || result==false)
           {
               scope.Cancel();
           }
           scope.Dispose();
        }

        void LayerGuider_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag serves as a once-only marker, because Loaded can fire again when the control
            // re-enters the visual tree and the hotkeys must not be registered twice.
            if (Tag != null) return;

            // The hotkeys are bound to the main window's native handle, not to this control, so
            // they keep working while other windows have focus.
            var hwndSource = PresentationSource.FromVisual(Application.Current.MainWindow) as System.Windows.Interop.HwndSource;

            // With no handle yet, Tag stays null and the next Loaded event tries again.
            if (hwndSource == null) return;
            GlobalHotKey.Register(hwndSource.Handle, ModifierKeys.Alt, GlobalHotKey.Keys.D1).Pressed += new HotKeyHandler(OnHotKeyPressed);
            GlobalHotKey.Register(hwndSource.Handle, ModifierKeys.Alt, GlobalHotKey.Keys.D2).Pressed += new HotKeyHandler(OnHotKeyPressed);
            GlobalHotKey.Register(hwndSource.Handle, ModifierKeys.Alt, GlobalHotKey.Keys.D3).Pressed += new HotKeyHandler(OnHotKeyPressed);
            GlobalHotKey.Register(hwndSource.Handle, ModifierKeys.Alt, GlobalHotKey.Keys.D4).Pressed += new HotKeyHandler(OnHotKeyPressed);
            GlobalHotKey.Register(hwndSource.Handle, ModifierKeys.Alt, GlobalHotKey.Keys.Q).Pressed += new HotKeyHandler(OnHotKeyPressed);
            GlobalHotKey.Register(hwndSource.Handle, ModifierKeys.Alt, GlobalHotKey.Keys.W).Pressed += new HotKeyHandler(OnHotKeyPressed);
            GlobalHotKey.Register(hwndSource.Handle, ModifierKeys.Alt, GlobalHotKey.Keys.E).Pressed += new HotKeyHandler(OnHotKeyPressed);
                        
            Tag = new object();
        }

        void OnHotKeyPressed(object sender, HotKeyEventArgs e)
        {
            // Combinations with any modifier other than Alt alone are ignored.
            if (e.Modifier != ModifierKeys.Alt) return;

            // These calls find the process that owns the window currently in front, whichever
            // application that is.
            var hwnd = Native.GetForegroundWindow();
            uint pid;
            Native.GetWindowThreadProcessId(hwnd, out pid);

            using (var proc = System.Diagnostics.Process.GetProcessById((int)pid))
            using (var current = System.Diagnostics.Process.GetCurrentProcess())
            {
                // Keys are acted on only when the foreground process is this one or is named
                // photoshop in any letter case. In any other case the method returns without
                // marking the event handled.
                if (proc.ProcessName != current.ProcessName
                    && proc.ProcessName.ToLower() != "photoshop")

                    return;
            }

            // The work is queued on this control's dispatcher, so Tool calls and logging run on
            // the UI thread after this handler has returned.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.Key)
                {
                    case GlobalHotKey.Keys.D1:
                        this.Tool.ExecutePosition();
                        break;

                    case GlobalHotKey.Keys.D2:
                        this.Tool.ExecuteSize();
                        break;

                    case GlobalHotKey.Keys.D3:
                        this.Tool.ExecuteDistance();
                        break;

                    case GlobalHotKey.Keys.D4:
                        this.Tool.ExecuteText();
                        break;

                    case GlobalHotKey.Keys.Q:
                        this.Tool.ExecuteGuideBox();
                        break;

                    case GlobalHotKey.Keys.W:
                        this.Tool.ExecuteSnips();
                        break;

                    case GlobalHotKey.Keys.E:
                        this.Tool.ExecuteDescription();
                        break;

                    // This returns from the queued lambda only, so unknown keys skip the log line.
                    default:
                        return;
                }

                // The log text is built from the key name, for example "ALT +Q".
                this.AppendLog(MELVOLIN.Common.Framework.Service.LogType.Tool, MELVOLIN.Common.Framework.Service.LogSubType.Action_Application, Assistor.Lite.AssistorLogType.None, "ALT +" + e.Key);
            }));

            // This is set as soon as the foreground check passes, even for keys the queued switch
            // will ignore, because the switch has not run yet.
            e.Handled = true;
        }

  
        void Tool_ExecuteFail(object sender, ScriptResult e)
        {
            // An empty or null exception text counts as a silent failure: no dialog is shown and
            // the main window is not reactivated.
            if (string.IsNullOrEmpty(e.Exception)) return;
            
            MELVOLIN.Common.Controls.MessageBox.Show(e.Exception, "Exception", MessageBoxButton.OK, MessageBoxImage.Warning);
            Application.Current.MainWindow.Activate();
        }

        /// <summary>
        /// A null description means nothing to show, and every text field falls back to the "-"
        /// placeholder.
        /// </summary>
        void Tool_LayerDescriptionReceived(object sender, Description description)
        {
            if (description != null)
            {
                // The layer count is put in Tag, not in Text, for the XAML to display.
                PART_Description.Tag = string.Format("{0} Layers", description.SelectedLayerCount);

                PART_Position.Text = string.Format("X : {0}, Y : {1}", description.X, description.Y);
                PART_Size.Text = string.Format("Width : {0}, Height : {1}", description.Width, description.Height);

                PART_FontName.Text = description.FontName;

                // FontSize and LineHeight are combined as available. "14" and "20" gives "14 /
                // 20", one alone is shown as it is, and neither gives an empty field.
                if (!string.IsNullOrEmpty(description.FontSize) && string.IsNullOrEmpty(description.LineHeight))
                {
                    PART_FontSize.Text = description.FontSize;
                }
                else if (string.IsNullOrEmpty(description.FontSize) && !string.IsNullOrEmpty(description.LineHeight))
                {
                    PART_FontSize.Text = description.LineHeight;
                }
                else if (!string.IsNullOrEmpty(description.FontSize) && !string.IsNullOrEmpty(description.LineHeight))
                {
                    PART_FontSize.Text = description.FontSize + " / " + description.LineHeight;
                }
                else
                {
                    PART_FontSize.Text = "";
                }

                PART_FontColor.Text = description.FontColor;
                PART_Effect.Text = description.Effect;
            }
            else
            {
                PART_Description.Tag = "";
                PART_Position.Text = "-";
                PART_Size.Text = "-";
                PART_FontName.Text = "-";
                PART_FontSize.Text = "-";
                PART_FontColor.Text = "-";
                PART_Effect.Text = "-";
            }
        }

        void Tool_ExecuteSuccess(object sender, ScriptResult e)
        {
            // Focus is handed back to the main window after each successful script run.
            Application.Current.MainWindow.Activate();
        }

        private void OnCopyClick(object sender, RoutedEventArgs e)
        {
            ExecuteDescriptionCopy();
        }

        /// <summary>
        /// The text is copied from the displayed fields, not from the last Description, so it
        /// always matches what the panel shows.
        /// </summary>
        public void ExecuteDescriptionCopy()
        {
            var sb = new StringBuilder();

            // The position and size lines are always included, even when they hold "-".
            sb.AppendLine(PART_Position.Text);
            sb.AppendLine(PART_Size.Text);

            // The remaining fields are skipped when they are empty or hold the "-" placeholder.
            if (!string.IsNullOrEmpty(PART_FontName.Text) && PART_FontName.Text != "-")
            {
                sb.AppendLine(PART_FontName.Text);
            }
            if (!string.IsNullOrEmpty(PART_FontSize.Text) && PART_FontSize.Text != "-")
            {
                sb.AppendLine(PART_FontSize.Text);
            }
            if (!string.IsNullOrEmpty(PART_FontColor.Text) && PART_FontColor.Text != "-")
            {
                sb.AppendLine(PART_FontColor.Text);
            }

            if (!string.IsNullOrEmpty(PART_Effect.Text) && PART_Effect.Text != "-")
            {
                sb.AppendLine(PART_Effect.Text);
            }


            Clipboard.SetText(sb.ToString());
        }
    }
}
