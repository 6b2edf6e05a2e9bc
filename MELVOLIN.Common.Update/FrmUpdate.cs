using System;
using System.Threading;
using System.Windows.Forms;

namespace MELVOLIN.Common.Update
{
    /// <summary>
    /// The updater's window: downloads the update information, runs the update off the UI thread
    /// and shows its state, progress and current file. On success it starts the product and
    /// closes; on failure the message stays on screen.
    /// </summary>
    public class FrmUpdate : Form
    {
        private readonly UpdateContext _context;
        private readonly Label _state = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly ProgressBar _progress = new ProgressBar { Dock = DockStyle.Top };
        private readonly Label _file = new Label { Dock = DockStyle.Top, Height = 24 };

        public FrmUpdate(UpdateContext context)
        {
            _context = context;
            Text = context.ProductName + " Update";
            ClientSize = new System.Drawing.Size(400, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Padding = new Padding(8);
            // Top-docked controls stack with the last one added on top, so the state is shown
            // first, then the progress bar, then the file.
            Controls.Add(_file);
            Controls.Add(_progress);
            Controls.Add(_state);

            // The context raises its events on a worker thread, so every handler goes through
            // OnUI.
            _context.StateChanged += message => OnUI(() => _state.Text = message);
            _context.ProgressChanged += (current, total, message) => OnUI(() =>
            {
                // Maximum stays at least 1 so that a total of zero still gives a valid range, and
                // Value is clamped to it.
                _progress.Maximum = Math.Max(total, 1);
                _progress.Value = Math.Min(current, _progress.Maximum);
                _file.Text = message;
            });
            _context.Success += (sender, e) => OnUI(() =>
            {
                // Starts the product before closing the window.
                _context.Startup();
                Close();
            });
            _context.Fail += (sender, e) => OnUI(() => _file.Text = "Update failed.");
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The download and the update run on a pool thread so the window stays responsive.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    _context.DownloadUpdateInformations();
                    _context.Start();
                }
                catch (Exception ex)
                {
                    // Errors thrown outside Start's own handling, such as a failed download of the
                    // update information, end up in the state label.
                    OnUI(() => _state.Text = ex.Message);
                }
            });
        }

        private void OnUI(Action action)
        {
            // Events that arrive after the form is disposed are dropped. BeginInvoke queues the
            // action without waiting for it.
            if (IsDisposed) return;
            BeginInvoke(action);
        }
    }
}
