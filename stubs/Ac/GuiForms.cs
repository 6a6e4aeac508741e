// Stand-in for the add-in maker's library Ac.Gui.Forms (progress window and error box),
// written from the callers in src/.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    /// <summary>
    /// A Windows Forms progress window with a status line, a comment line and a running
    /// (marquee) bar. The window runs its own message loop on its own thread, so Show does not
    /// block and the window keeps painting while the caller works synchronously. Every member
    /// may be called from any thread; SetStatus, SetComment and Hide do nothing when the window
    /// is not shown and never throw.
    /// </summary>
    public static class Progress
    {
        private static readonly object sync = new object();
        private static readonly object showSync = new object();
        private static ProgressForm form;

        public static bool IsShown
        {
            get
            {
                lock (sync)
                {
                    return form != null;
                }
            }
        }

        /// <summary>
        /// Shows the window with the given status. topMost keeps it above other windows (the
        /// callers hide it before showing a message box for that reason). When the window is
        /// already shown, only the status and topMost are updated. A window that cannot be made
        /// (for instance with no display) leaves IsShown false.
        /// </summary>
        public static void Show(string status, bool topMost)
        {
            lock (showSync)
            {
                ProgressForm existing;
                lock (sync)
                {
                    existing = form;
                }
                if (existing != null)
                {
                    Run(existing, f =>
                    {
                        f.TopMost = topMost;
                        f.StatusLabel.Text = status;
                    });
                    return;
                }

                ProgressForm created = null;
                // Not disposed: the window thread may still signal it after a timeout here.
                var ready = new ManualResetEvent(false);
                var thread = new Thread(() =>
                {
                    try
                    {
                        created = new ProgressForm(status, topMost);
                        created.Shown += (s, e) => ready.Set();
                        created.FormClosed += (s, e) =>
                        {
                            lock (sync)
                            {
                                if (ReferenceEquals(form, s))
                                {
                                    form = null;
                                }
                            }
                        };
                        Application.Run(created);
                    }
                    catch
                    {
                        created = null;
                    }
                    finally
                    {
                        ready.Set();
                    }
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.WaitOne(TimeSpan.FromSeconds(10));

                lock (sync)
                {
                    if (created != null && created.IsHandleCreated && !created.IsDisposed)
                    {
                        form = created;
                    }
                }
            }
        }

        public static void SetStatus(string status)
        {
            ProgressForm current;
            lock (sync)
            {
                current = form;
            }
            Run(current, f => f.StatusLabel.Text = status);
        }

        public static void SetComment(string comment)
        {
            ProgressForm current;
            lock (sync)
            {
                current = form;
            }
            Run(current, f => f.CommentLabel.Text = comment);
        }

        public static void Hide()
        {
            ProgressForm current;
            lock (sync)
            {
                current = form;
                form = null;
            }
            Run(current, f => f.Close());
        }

        /// <summary>
        /// Runs the action on the window's thread; errors (a window closing meanwhile) are
        /// ignored.
        /// </summary>
        private static void Run(ProgressForm target, Action<ProgressForm> action)
        {
            if (target == null)
            {
                return;
            }
            try
            {
                if (target.InvokeRequired)
                {
                    target.Invoke(new MethodInvoker(() => action(target)));
                }
                else
                {
                    action(target);
                }
            }
            catch
            {
            }
        }

        private class ProgressForm : Form
        {
            public readonly Label StatusLabel;
            public readonly Label CommentLabel;

            public ProgressForm(string status, bool topMost)
            {
                Text = "";
                ControlBox = false;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterScreen;
                ShowInTaskbar = false;
                TopMost = topMost;
                ClientSize = new Size(420, 110);

                StatusLabel = new Label();
                StatusLabel.Text = status;
                StatusLabel.Font = new Font(Font, FontStyle.Bold);
                StatusLabel.SetBounds(12, 12, 396, 20);

                CommentLabel = new Label();
                CommentLabel.SetBounds(12, 38, 396, 20);

                var bar = new ProgressBar();
                bar.Style = ProgressBarStyle.Marquee;
                bar.MarqueeAnimationSpeed = 30;
                bar.SetBounds(12, 70, 396, 22);

                Controls.Add(StatusLabel);
                Controls.Add(CommentLabel);
                Controls.Add(bar);
            }
        }
    }

    /// <summary>
    /// Shows an exception in a Windows Forms error box: the message on top, the full details
    /// (type and stack trace) in a scrollable box below. Blocks until the box is closed. When no
    /// window can be shown, the exception is written to the trace output instead.
    /// </summary>
    public static class ExceptionHandler
    {
        public static void Show(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            try
            {
                using (var box = new Form())
                {
                    box.Text = "Error";
                    box.FormBorderStyle = FormBorderStyle.Sizable;
                    box.StartPosition = FormStartPosition.CenterScreen;
                    box.MinimizeBox = false;
                    box.MaximizeBox = false;
                    box.ShowInTaskbar = false;
                    box.ClientSize = new Size(520, 300);

                    var message = new Label();
                    message.Text = exception.Message;
                    message.Dock = DockStyle.Top;
                    message.Height = 48;
                    message.Padding = new Padding(8);

                    var details = new TextBox();
                    details.Multiline = true;
                    details.ReadOnly = true;
                    details.ScrollBars = ScrollBars.Both;
                    details.WordWrap = false;
                    details.Dock = DockStyle.Fill;
                    details.Text = exception.ToString();

                    var ok = new Button();
                    ok.Text = "OK";
                    ok.DialogResult = DialogResult.OK;
                    ok.Dock = DockStyle.Bottom;

                    box.Controls.Add(details);
                    box.Controls.Add(message);
                    box.Controls.Add(ok);
                    box.AcceptButton = ok;
                    box.ShowDialog();
                }
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine(exception.ToString());
            }
        }
    }
}
