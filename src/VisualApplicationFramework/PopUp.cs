using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NerpLabels._Labels;

namespace VisualApplicationFramework
{
    /// <summary>
    /// The framework's message box: a modal window with a message, a caption and sign that follow
    /// its <see cref="TypePopUp"/>, and OK (or Yes and No) buttons. A caller may add its own
    /// controls (a choice to make) to <see cref="ControlWrapPanel"/>, shown above the buttons.
    /// </summary>
    public class PopUp : Window
    {
        #region Constructors

        /// <summary>
        /// A warning that tells the user what to correct: <paramref name="caption"/> is the
        /// message, styled by <paramref name="label"/> and <paramref name="windowStyle"/>.
        /// </summary>
        public PopUp(LabelDictionary label, string caption, WindowsDictionary windowStyle)
            : this(TypePopUp.Warning, caption, null, default, label, windowStyle)
        {
        }

        /// <summary>
        /// The popup centred on <paramref name="window"/>, styled by <paramref name="owner"/>.
        /// </summary>
        public PopUp(TypePopUp typePopUp, string message, Window window, WindowsDictionary owner)
            : this(typePopUp, message, window, default, default, owner)
        {
        }

        /// <summary>
        /// Builds the popup; nothing is shown until <see cref="ShowEx"/> or ShowDialog. With an
        /// owner the popup opens centred on it, otherwise centred on the screen. The dictionaries
        /// style the message, the caption and the window; default keeps the plain look. An
        /// <paramref name="img"/> (the bytes of an image file) is shown beside the message in place
        /// of the sign.
        /// </summary>
        public PopUp(TypePopUp typePopUp, string message, Window owner = null,
            TextBlockDictionary textBlockDictionary = default,
            LabelDictionary LabelDictionary = default,
            WindowsDictionary windowsDictionary = default,
            byte[] img = null)
        {
            Title = caption(typePopUp);
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            MinWidth = 300;

            WindowPlacement.CenterOn(this, owner);

            Style style = CiD.GetStyle(windowsDictionary);
            if (style != null)
                Style = style;

            DockPanel main = new DockPanel { Margin = new Thickness(10), LastChildFill = true };

            StackPanel buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 10, 0, 0)
            };
            DockPanel.SetDock(buttons, Dock.Bottom);
            main.Children.Add(buttons);
            ButtonStackPanel = buttons;

            ControlWrapPanel = new WrapPanel { Margin = new Thickness(0, 10, 0, 0) };
            DockPanel.SetDock(ControlWrapPanel, Dock.Bottom);
            main.Children.Add(ControlWrapPanel);

            if (typePopUp == TypePopUp.YesNo)
            {
                Button_Yes = button(Labels.Yes, isYes: true);
                buttons.Children.Add(Button_Yes);
                buttons.Children.Add(button(Labels.No, isYes: false));
            }
            else
            {
                Button_Yes = button(Labels.Ok, isYes: true);
                buttons.Children.Add(Button_Yes);
            }

            if (Title.Length > 0)
            {
                Label lblCaption = CiD.AddLabel(null, Title, LabelDictionary);
                lblCaption.FontWeight = FontWeights.Bold;
                DockPanel.SetDock(lblCaption, Dock.Top);
                main.Children.Add(lblCaption);
            }

            string mark = sign(typePopUp);
            if (img != null)
            {
                Image image = new Image { Source = ImageSourceFactory.FromBytes(img), Width = 48, Height = 48, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
                DockPanel.SetDock(image, Dock.Left);
                main.Children.Add(image);
            }
            else if (mark != null)
            {
                TextBlock txtSign = new TextBlock
                {
                    Text = mark,
                    FontSize = 28,
                    Foreground = signBrush(typePopUp),
                    Margin = new Thickness(0, 0, 12, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };
                DockPanel.SetDock(txtSign, Dock.Left);
                main.Children.Add(txtSign);
            }

            TextBlock txtMessage = new TextBlock
            {
                Text = message,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 500,
                VerticalAlignment = VerticalAlignment.Center
            };
            Style messageStyle = CiD.GetStyle(textBlockDictionary);
            if (messageStyle != null)
                txtMessage.Style = messageStyle;
            main.Children.Add(txtMessage);

            Content = main;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The panel above the buttons where a caller adds its own controls; empty otherwise.
        /// </summary>
        public WrapPanel ControlWrapPanel { get; private set; }

        /// <summary>
        /// The Yes button (OK on a popup without a choice), which closes it with result true.
        /// </summary>
        public Button Button_Yes { get; private set; }

        /// <summary>
        /// The row of the popup's buttons, where a page adds buttons of its own.
        /// </summary>
        public StackPanel ButtonStackPanel { get; private set; }

        /// <summary>
        /// Whether <see cref="ControlWrapPanel"/> shows.
        /// </summary>
        public Visibility ControlWrapPanelVisibility
        {
            get { return ControlWrapPanel.Visibility; }
            set { ControlWrapPanel.Visibility = value; }
        }

        #endregion Properties

        #region Public

        /// <summary>
        /// Asks the user to confirm the delete of <paramref name="count"/> items; true when the
        /// answer is Yes.
        /// </summary>
        public static bool ShowConfirmDelete(int count = 1)
        {
            return new PopUp(TypePopUp.YesNo, string.Format(Labels.ConfirmDeleteItems, count)).ShowDialog() == true;
        }

        /// <summary>
        /// Asks the user to confirm <paramref name="message"/>; true when the answer is Yes.
        /// </summary>
        public static bool ShowConfirm(string message)
        {
            return new PopUp(TypePopUp.YesNo, message).ShowDialog() == true;
        }

        /// <summary>
        /// Shows the popup modally and returns when the user closes it: true when the answer was
        /// OK or Yes (the callers that only show a message leave it unread).
        /// </summary>
        public bool ShowEx()
        {
            return ShowDialog() == true;
        }

        #endregion Public

        #region Private

        /// <summary>
        /// OK and Yes close the popup with result true (Enter presses them); No is the cancel
        /// button, which WPF itself closes with result false (so does Esc).
        /// </summary>
        private Button button(string text, bool isYes)
        {
            Button btn = new Button
            {
                Content = text,
                MinWidth = 80,
                Margin = new Thickness(6, 0, 0, 0),
                Padding = new Thickness(8, 3, 8, 3),
                IsDefault = isYes,
                IsCancel = !isYes
            };
            if (isYes)
                btn.Click += (sender, e) => DialogResult = true;
            return btn;
        }

        private static string caption(TypePopUp typePopUp)
        {
            switch (typePopUp)
            {
                case TypePopUp.Error:
                    return Labels.Error;
                case TypePopUp.Warning:
                    return Labels.Warning;
                case TypePopUp.Information:
                    return Labels.Information;
                case TypePopUp.YesNo:
                    return Labels.Question;
                default:
                    return "";
            }
        }

        private static string sign(TypePopUp typePopUp)
        {
            switch (typePopUp)
            {
                case TypePopUp.Error:
                    return "\u2716";
                case TypePopUp.Warning:
                    return "\u26A0";
                case TypePopUp.Information:
                    return "\u2139";
                case TypePopUp.YesNo:
                    return "?";
                default:
                    return null;
            }
        }

        private static Brush signBrush(TypePopUp typePopUp)
        {
            switch (typePopUp)
            {
                case TypePopUp.Error:
                    return Brushes.Firebrick;
                case TypePopUp.Warning:
                    return Brushes.DarkOrange;
                default:
                    return Brushes.SteelBlue;
            }
        }

        #endregion Private
    }
}
