/*
 * Topmost progress window that a long-running loop drives by calling Update. The constructor does
 * not show the window. Update shows it and pumps pending Windows Forms messages at most about once
 * per 500 ms, timed by a background delay task, and it returns IsClosed so the loop can stop after
 * Cancel or a close. Dispose closes the window if it is still open.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Forms;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for ProgressBarView.xaml
    /// </summary>
    public partial class ProgressBarView : Window, IDisposable
    {
        public bool IsClosed { get; private set; }

        public ProgressBarView(string title = "", int maximum = 100)
        {
            this.InitializeComponent();
            this.InitializeSize();
            this.TitleTxt.Text = title;
            this.Width = 320;
            this.progressBar.Maximum = maximum;
            _maximum = maximum;
            // The Closed handler is the only place IsClosed becomes true; Update and Dispose both
            // read it.
            this.Closed += (s, e) =>
            {
                this.IsClosed = true;
            };
        }

        int _maximum;
        public void Dispose()
        {
            if (!this.IsClosed)
            {
                this.Close();
            }
        }
        /// <summary>
        /// Writes the bar value and a text such as "37 of 100" on every call, but pumps messages
        /// only when the delay task has finished.
        /// </summary>
        public bool Update(double value = 1)
        {
            UpdateTaskDoEvent();
            progressBar.Value = value;
            tbEvent.Text = progressBar.Value.ToString() + " of " + _maximum.ToString();
            return IsClosed;
        }

        /// <summary>
        /// The first call starts a 500 ms Task.Delay, and later calls do nothing until it
        /// completes. Once it completes, the window is shown, DoEvents runs and the task is
        /// cleared, so the next call starts a new wait.
        /// </summary>
        private void UpdateTaskDoEvent()
        {
            if (this.taskDoEvent == null)
            {
                this.taskDoEvent = GetTaskUpdateEvent();
            }
            if (this.taskDoEvent.IsCompleted)
            {
                Show();
                DoEvents();
                this.taskDoEvent = null;
            }
        }


        private Task taskDoEvent { get; set; }
        private Task GetTaskUpdateEvent()
        {
            Task task = Task.Run(async () =>
            {
                await Task.Delay(500);
            });
            return task;
        }
        /// <summary>
        /// Processes queued messages so the bar repaints and a Cancel click can be handled, then
        /// sets the wait cursor.
        /// </summary>
        private void DoEvents()
        {
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }
        private void InitializeSize()
        {
            this.Topmost = true;
            this.ShowInTaskbar = false;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Closing raises Closed, so the next Update returns true.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
