/*
 * Runs the application's startup: a splash window shows progress messages while an update check,
 * imported initializers and a licence check run in order on the startup thread, and then the main
 * App is created and run. Main drives the sequence and stops early if any step returns false or
 * throws. A static rendering hook closes the splash once frames start arriving quickly after the
 * main window is running. When App.Run returns, a close entry is logged and the context manager is
 * disposed.
 */
namespace MELVOLIN.Assistor.Lite
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.ComponentModel.Composition;
    using System.Windows.Media;
    using MELVOLIN.Common;
    using MELVOLIN.Common.Framework;
    using MELVOLIN.Common.Framework.Service;
    using MELVOLIN.Common.Threading;
    using System.Threading.Tasks;

    public partial class SplashScreen : Window
    {
        /// <summary>
        /// Backs Message with a default of null; changes to it are caught in OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
           DependencyProperty.Register("Message", typeof(string), typeof(SplashScreen), new UIPropertyMetadata(null, null));

        /// <summary>
        /// Filled by MEFEnvironment.ComposeParts in OnInitializeStart, so it stays null until
        /// composition has run.
        /// </summary>
        [ImportMany(typeof(IApplicationInitializer))]
        private List<IApplicationInitializer> ApplicationInitializers { get; set; }

        public string Message
        {
            get { return (string)this.GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Private, so Main is the only place a SplashScreen is created.
        /// </summary>
        private SplashScreen()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns true only when no update is required, every initializer finished and a licence
        /// is ensured; any other path returns false.
        /// </summary>
        private bool OnInitializeStart()
        {
            try
            {
                var sw = System.Diagnostics.Stopwatch.StartNew();

                Initializer.AutoUpdateInitializer applicationUpdater = new Initializer.AutoUpdateInitializer();
                // The handler is attached only for the duration of Initialize so that update
                // progress shows up as the splash message.
                applicationUpdater.UpdateInitializingStates += this.UpdateMessage;
                applicationUpdater.Initialize();
                applicationUpdater.UpdateInitializingStates -= this.UpdateMessage;

                if (applicationUpdater.RequiredUpdate)
                {
                    return false;
                }

                // Composition depends on the assemblies that Main registered before calling this
                // method.
                MEFEnvironment.ComposeParts(this, null);

                // If nothing was composed, the initializer loop and the final message are skipped,
                // but the licence check still runs.
                if (this.ApplicationInitializers != null)
                {
                    foreach (var initializer in this.ApplicationInitializers)
                    {
                        initializer.UpdateInitializingStates += this.UpdateMessage;
                        initializer.Initialize();
                        initializer.UpdateInitializingStates -= this.UpdateMessage;
                    }

                    this.Message = "Initialize User Interface.";
                }

                // Without a valid licence, stored or newly activated, the program ends here.
                if (!ActivateWithKeyWindow.EnsureLicense())
                {
                    return false;
                }

                // The elapsed startup time is logged only on the success path.
                sw.Stop();
                ContextManager.GetContextManager<AssistorLiteContextManager>()
                    .LogContext.Append(LogType.AssistorLite,
                    LogSubType.SplashScreen,
                    AssistorLogType.None,
                    sw.Elapsed.ToString(),
                    "");
            }
            catch (Exception e)
            {
                // Any failure is shown and yields false, and Main then returns without running the
                // application.
                ShowMessageBox(e.ToString(), "Exceptions", MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Messages change while startup work runs synchronously on this thread before app.Run,
            // so DoEvents is called on each change.
            if (e.Property == MessageProperty)
            {
                DispatcherHelper.DoEvents();
            }
        }

        private void UpdateMessage(string message)
        {
            this.Message = message;
        }

        /// <summary>
        /// WPF windows need a single-threaded apartment on the startup thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            try
            {
                //.Net Framework 4 가 설치 되었는지 검사한다.
                if (!MELVOLIN.Common.Diagnostics.CLRVersionUtil.IsInstalled(Common.Diagnostics.CLRVersion.V4))
                {
                    ShowMessageBox("Microsoft .NET Framework 4.0 is not installed.\nPlease try again after installing Microsoft .Net Framework 4.0.\n\nPress OK to go to the download site.", ".Net Framework 4 not installed error", MessageBoxImage.Error);
                    System.Diagnostics.Process.Start("http://www.microsoft.com/download/details.aspx?id=17718");
                    return;
                }

                MEFEnvironment.RegisterAssembly(typeof(App).Assembly);
                MEFEnvironment.RegisterAssembly(typeof(AssistorLiteContextManager).Assembly);

                // The splash is shown before initialization and stays open through app.Run until
                // CompositionTarget_Rendering closes it.
                _instance = new SplashScreen();
                _instance.Show();

                if (!_instance.OnInitializeStart())
                {
                    return;
                }

                CompositionTarget.Rendering += CompositionTarget_Rendering;

                App app = new App();
                app.InitializeComponent();
                Common.Controls.Theme.ApplyTheme(App.Current, typeof(Common.WPF.Theme.Metro.Controls.MetroWindow).Assembly);
                // Run blocks until the application exits; the logging and disposal below happen
                // only after a normal return.
                app.Run();

                var contextManager =
                    ContextManager.GetContextManager<AssistorLiteContextManager>();
                ContextManager.GetContextManager<AssistorLiteContextManager>()
                   .LogContext.Append(LogType.AssistorLite,
                   LogSubType.SplashClose,
                   AssistorLogType.None,
                   "",
                   "");

                ((ContextManager)contextManager).Dispose();
            }
            catch (Exception e)
            {
                ShowMessageBox(e.ToString(), "Exceptions", MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Start followed by Wait blocks the caller until the user dismisses the box.
        /// </summary>
        private static void ShowMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxImage icon)
        {
            //MessageBox.Show 실행시 실행파일을 정상적으로 설치하지 않고 단순히 압축파일만 풀어서 응용프로그램을 실행하게 되면
            //WPF Command 바인딩에 오류가 발생 하면서 GUI 라이브러리가 종료하지 않는 오류가 발생한다.
            //이런 오류를 방지하기 위해 Task 를 이용하여 별도의 스레드로 실행한다.
            Task msgBox = new Task(() => 
            {
                MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, icon);
            });

            msgBox.Start();
            msgBox.Wait();
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first rendering event never closes the splash.
        /// </summary>
        private static DateTime _lastRenderingTime;
        private static SplashScreen _instance;

        private static void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Two frames less than 33 ms apart count as steady rendering: frames at 0 ms and 20 ms
            // close the splash, while frames 100 ms apart only update the timestamp.
            if ((DateTime.Now - _lastRenderingTime).TotalMilliseconds < 33)
            {
                // Detaching first means the splash is closed exactly once.
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                _instance.Close();
            }

            _lastRenderingTime = DateTime.Now;
        }
    }
}
