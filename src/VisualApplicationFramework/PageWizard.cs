using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Helper.Extention;
using NerpLabels._Labels;
using VisualApplicationFramework.Wizard;

namespace VisualApplicationFramework
{
    /// <summary>
    /// The modal window that shows the steps of a wizard: a title bar with the logo, the step, and
    /// the Back, Next, Save and Cancel buttons the step's StepType asks for. Next and Save run the
    /// step's Validate first and go on only when it is true. ShowDialog is true when the user
    /// saved; TryGetModel then gives the model the step left in ModelResult.
    /// </summary>
    public class PageWizard : Window
    {
        #region Members

        private readonly CanSave _canSave;
        private readonly bool _readOnly;
        private readonly Stack<AncestralStepWizard> _previousSteps = new Stack<AncestralStepWizard>();

        private readonly ContentControl _stepHost;
        private readonly TextBlock _txtStepTitle;
        private readonly Button _btnBack;
        private readonly Button _btnNext;
        private readonly Button _btnSave;

        private AncestralStepWizard _currentStep;

        #endregion Members

        #region Constructors

        /// <param name="owner">The window the wizard opens over.</param>
        /// <param name="stepWizard">The first step.</param>
        /// <param name="title">The wizard's title.</param>
        /// <param name="logo">The image beside the title; may be null.</param>
        /// <param name="canSave">Whether a step of a given type may save; null allows every step.
        /// A step that may not save keeps the save button disabled.</param>
        /// <param name="readOnly">True shows the steps without the save button.</param>
        /// <param name="windowsDictionary">The window's style.</param>
        /// <summary>
        /// The same, with the logo as the bytes of an image file.
        /// </summary>
        public PageWizard(Window owner, AncestralStepWizard stepWizard, string title, byte[] logo, CanSave canSave, bool readOnly = false, WindowsDictionary windowsDictionary = default)
            : this(owner, stepWizard, title, logo == null || logo.Length == 0 ? null : logo.ToBitmap(), canSave, readOnly, windowsDictionary)
        {
        }

        public PageWizard(Window owner, AncestralStepWizard stepWizard, string title, Bitmap logo, CanSave canSave, bool readOnly = false, WindowsDictionary windowsDictionary = default)
        {
            _canSave = canSave;
            _readOnly = readOnly;

            Title = title;
            Width = 800;
            Height = 600;
            ShowInTaskbar = false;
            WindowPlacement.CenterOn(this, owner);

            Style style = CiD.GetStyle(windowsDictionary);
            if (style != null)
                Style = style;

            ImageSource logoSource = ImageSourceFactory.FromBitmap(logo);
            if (logoSource != null)
                Icon = logoSource;

            DockPanel main = new DockPanel { Margin = new Thickness(8), LastChildFill = true };

            #region Title bar

            DockPanel titleBar = new DockPanel { LastChildFill = true, Margin = new Thickness(0, 0, 0, 8) };
            DockPanel.SetDock(titleBar, Dock.Top);
            if (logoSource != null)
            {
                System.Windows.Controls.Image imgLogo = new System.Windows.Controls.Image { Source = logoSource, Width = 32, Height = 32, Margin = new Thickness(0, 0, 8, 0) };
                DockPanel.SetDock(imgLogo, Dock.Left);
                titleBar.Children.Add(imgLogo);
            }
            _txtStepTitle = new TextBlock { FontSize = 16, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center };
            titleBar.Children.Add(_txtStepTitle);
            main.Children.Add(titleBar);

            #endregion Title bar

            #region Buttons

            StackPanel buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 8, 0, 0),
            };
            DockPanel.SetDock(buttons, Dock.Bottom);
            main.Children.Add(buttons);

            _btnBack = addButton(buttons, Labels.Back, btnBackClick);
            _btnNext = addButton(buttons, Labels.Next, btnNextClick);
            _btnSave = addButton(buttons, Labels.Save, btnSaveClick);
            Button btnCancel = addButton(buttons, Labels.Cancel, btnCancelClick);
            btnCancel.IsCancel = true;

            #endregion Buttons

            _stepHost = new ContentControl();
            main.Children.Add(_stepHost);

            Content = main;

            showStep(stepWizard);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Set by a step when what it saves changes what the opening page shows, so that page
        /// knows to load its view again.
        /// </summary>
        public bool RefreshView { get; set; }

        /// <summary>
        /// The window a step asked to open once the wizard has closed: its type and the
        /// parameters of its constructor after the page name; null for none.
        /// </summary>
        public (Type Window, object[] Parameters)? WindowAfterClose { get; set; }

        #endregion Properties

        #region Public

        /// <summary>
        /// The model the step shown last left in ModelResult, if it is a T.
        /// </summary>
        public bool TryGetModel<T>(out T model)
        {
            if (_currentStep?.ModelResult is T result)
            {
                model = result;
                return true;
            }

            model = default(T);
            return false;
        }

        #endregion Public

        #region Private

        private Button addButton(Panel panel, string text, RoutedEventHandler click)
        {
            Button button = new Button
            {
                Content = text,
                MinWidth = 90,
                Margin = new Thickness(6, 0, 0, 0),
                Padding = new Thickness(8, 3, 8, 3),
            };
            button.Click += click;
            panel.Children.Add(button);
            return button;
        }

        /// <summary>
        /// Shows step and sets the buttons from its StepType; the save button is enabled only
        /// when CanSave allows the step's type.
        /// </summary>
        private void showStep(AncestralStepWizard step)
        {
            _currentStep = step;
            step.PageWizard = this;

            _txtStepTitle.Text = step.Title;
            _stepHost.Content = step;

            _btnBack.Visibility = step.StepType.HasFlag(StepType.PREVIOUS) ? Visibility.Visible : Visibility.Collapsed;
            _btnNext.Visibility = step.StepType.HasFlag(StepType.NEXT) ? Visibility.Visible : Visibility.Collapsed;
            _btnSave.Visibility = step.StepType.HasFlag(StepType.SAVE) && !_readOnly ? Visibility.Visible : Visibility.Collapsed;
            _btnSave.IsEnabled = _canSave == null || _canSave(step.GetType());
        }

        private void btnBackClick(object sender, RoutedEventArgs e)
        {
            AncestralStepWizard previous = _currentStep.GetPreviousStepPage();
            if (previous == null && _previousSteps.Count > 0)
                previous = _previousSteps.Pop();

            if (previous != null)
                showStep(previous);
        }

        private void btnNextClick(object sender, RoutedEventArgs e)
        {
            if (!_currentStep.Validate())
                return;

            AncestralStepWizard next = _currentStep.GetNextStepPage();
            if (next != null)
            {
                _previousSteps.Push(_currentStep);
                showStep(next);
            }
        }

        private void btnSaveClick(object sender, RoutedEventArgs e)
        {
            if (!_currentStep.Validate())
                return;

            DialogResult = true;
        }

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = false;
            }
            catch (InvalidOperationException)
            {
                // Shown with Show() (Items' info) the wizard has no dialog result: it only closes.
                Close();
            }
        }

        #endregion Private
    }
}
