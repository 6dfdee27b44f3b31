using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using NerpLabels._Labels;

namespace VisualApplicationFramework.Progress_Bar
{
    /// <summary>
    /// A small window with a progress bar that runs a job on a background worker: the page adds
    /// its DoWork and RunWorkerCompleted handlers and calls StartWorker, which shows the window and
    /// starts the job. DoWork moves the bar with Inc or Set and tells what it is doing through
    /// CurrentOperation (safe from the worker's thread). The window closes when the job ends,
    /// before RunWorkerCompleted runs.
    /// </summary>
    public class PopUpProgressBar : Window
    {
        #region Members

        private readonly BackgroundWorker _worker;
        private readonly ProgressBar _progressBar;
        private readonly TextBlock _txtPercentage;
        private readonly TextBlock _txtCurrentOperation;
        private readonly bool _showPercentage;

        #endregion Members

        #region Constructors

        /// <param name="title">The window's title.</param>
        /// <param name="image">The window's icon; null for none.</param>
        /// <param name="subscribeAction">Whether a Cancel button asks the job to stop (DoWork reads CancellationPending).</param>
        /// <param name="showPercentage">Whether the percentage reached is shown beside the bar.</param>
        /// <param name="isIndeterminate">A bar that only shows that the job is running, for a job that cannot tell how far it is.</param>
        /// <param name="currentOperation">The text shown under the bar at the start.</param>
        public PopUpProgressBar(string title, Bitmap image, bool subscribeAction = true, bool showPercentage = true,
            bool isIndeterminate = false, string currentOperation = "")
        {
            Title = title;
            Icon = ImageSourceFactory.FromBitmap(image);
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _showPercentage = showPercentage;

            _worker = new BackgroundWorker { WorkerSupportsCancellation = subscribeAction };
            _worker.DoWork += (sender, e) => DoWork?.Invoke(this, e);
            _worker.RunWorkerCompleted += (sender, e) =>
            {
                Close();
                RunWorkerCompleted?.Invoke(this, e);
            };

            StackPanel main = new StackPanel { Margin = new Thickness(10), Width = 400 };

            DockPanel bar = new DockPanel { LastChildFill = true };
            _txtPercentage = new TextBlock { Width = 45, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(_txtPercentage, Dock.Right);
            if (showPercentage && !isIndeterminate)
                bar.Children.Add(_txtPercentage);
            _progressBar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 20, IsIndeterminate = isIndeterminate };
            bar.Children.Add(_progressBar);
            main.Children.Add(bar);

            _txtCurrentOperation = new TextBlock { Text = currentOperation, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 5, 0, 0) };
            main.Children.Add(_txtCurrentOperation);

            if (subscribeAction)
            {
                Button btnCancel = new Button
                {
                    Content = Labels.Cancel,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0, 10, 0, 0),
                    MinWidth = 80
                };
                btnCancel.Click += (sender, e) =>
                {
                    btnCancel.IsEnabled = false;
                    _worker.CancelAsync();
                };
                main.Children.Add(btnCancel);
            }

            Content = main;
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// The job; runs on the worker's thread.
        /// </summary>
        public event DoWorkEventHandler DoWork;

        /// <summary>
        /// Runs when the job has ended (or was cancelled, or threw), after the window has closed.
        /// </summary>
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        #endregion Events

        #region Properties

        /// <summary>
        /// True once the user has pressed Cancel; the job stops when it reads it.
        /// </summary>
        public bool CancellationPending
        {
            get { return _worker.CancellationPending; }
        }

        /// <summary>
        /// The text under the bar, telling what the job is doing.
        /// </summary>
        public string CurrentOperation
        {
            get { return Dispatcher.Invoke(() => _txtCurrentOperation.Text); }
            set { Dispatcher.BeginInvoke(new Action(() => _txtCurrentOperation.Text = value)); }
        }

        #endregion Properties

        #region Public

        /// <summary>
        /// Shows the window and starts the job; argument reaches DoWork as e.Argument.
        /// </summary>
        public void StartWorker(object argument = null)
        {
            Show();
            _worker.RunWorkerAsync(argument);
        }

        /// <summary>
        /// Moves the bar on by step percent (never past 100); with currentOperation, also changes
        /// the text under it.
        /// </summary>
        public void Inc(double step, string currentOperation = null)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                setValue(_progressBar.Value + step);
                if (currentOperation != null)
                    _txtCurrentOperation.Text = currentOperation;
            }));
        }

        /// <summary>
        /// Puts the bar at percent; with currentOperation, also changes the text under it.
        /// </summary>
        public void Set(double percent, string currentOperation = null)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                setValue(percent);
                if (currentOperation != null)
                    _txtCurrentOperation.Text = currentOperation;
            }));
        }

        #endregion Public

        #region Private

        private void setValue(double percent)
        {
            _progressBar.Value = Math.Max(0, Math.Min(100, percent));
            if (_showPercentage)
                _txtPercentage.Text = ((int)_progressBar.Value) + " %";
        }

        #endregion Private
    }
}
