// Stands in for VirtualKeyboard.Wpf.VKeyboard of the VirtualKeyboard.Wpf on-screen keyboard (NuGet
// does not serve it for this target): a modal window with a text box and touch keys.

using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VirtualKeyboard.Wpf.Types;

namespace VirtualKeyboard.Wpf
{
    /// <summary>
    /// Opens an on-screen keyboard over the active window: a text box that starts with the value
    /// given, the keys of the keyboard type, and OK and Cancel. The task gives the text on OK and
    /// null on Cancel or when the window is closed.
    /// </summary>
    public static class VKeyboard
    {
        private const string Backspace = "\u2190";

        public static Task<string> OpenAsync(KeyboardType type, string initialValue)
        {
            Window window = new Window
            {
                Title = string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false,
            };
            Window owner = activeWindow();
            if (owner != null)
                window.Owner = owner;

            StackPanel root = new StackPanel { Margin = new Thickness(8) };
            TextBox text = new TextBox { Text = initialValue ?? string.Empty, FontSize = 24, Margin = new Thickness(0, 0, 0, 8) };
            root.Children.Add(text);

            UniformGrid keys = new UniformGrid { Columns = 3 };
            foreach (string key in keysOf(type))
            {
                Button button = new Button { Content = key, Width = 64, Height = 56, FontSize = 22, Margin = new Thickness(2) };
                button.Click += (sender, e) => press(text, key);
                keys.Children.Add(button);
            }
            root.Children.Add(keys);

            UniformGrid commands = new UniformGrid { Columns = 2, Margin = new Thickness(0, 8, 0, 0) };
            Button ok = new Button { Content = "OK", Height = 48, FontSize = 18, Margin = new Thickness(2), IsDefault = true };
            ok.Click += (sender, e) => window.DialogResult = true;
            Button cancel = new Button { Content = "Cancel", Height = 48, FontSize = 18, Margin = new Thickness(2), IsCancel = true };
            commands.Children.Add(ok);
            commands.Children.Add(cancel);
            root.Children.Add(commands);

            window.Content = root;
            window.Loaded += (sender, e) =>
            {
                text.Focus();
                text.SelectAll();
            };

            return Task.FromResult(window.ShowDialog() == true ? text.Text : null);
        }

        private static string[] keysOf(KeyboardType type)
        {
            // Numeric is the only type: digits, the decimal separators and backspace.
            return new[] { "7", "8", "9", "4", "5", "6", "1", "2", "3", ",", "0", ".", Backspace };
        }

        private static void press(TextBox text, string key)
        {
            int start = text.SelectionStart;
            string current = text.Text.Remove(start, text.SelectionLength);
            if (key == Backspace)
            {
                if (text.SelectionLength == 0 && start > 0)
                {
                    current = current.Remove(start - 1, 1);
                    start--;
                }
            }
            else
            {
                current = current.Insert(start, key);
                start += key.Length;
            }
            text.Text = current;
            text.SelectionStart = start;
            text.SelectionLength = 0;
            text.Focus();
        }

        private static Window activeWindow()
        {
            if (Application.Current == null)
                return null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window.IsActive)
                    return window;
            }
            return Application.Current.MainWindow;
        }
    }
}
