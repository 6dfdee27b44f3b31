/*
 * Keeps the Address dependency property and the box's Text in step: each text change copies Text
 * into Address, which binds two-way by default, and a new Address is written to Text only when it
 * differs, so neither update sets the other again.
 */
using System.Windows;
using System.Windows.Controls;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A text box for an IP address: Address is the text typed, and setting Address shows it.
    /// </summary>
    public class IpTextBox : TextBox
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(IpTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onAddressChanged));

        public IpTextBox()
        {
            TextChanged += (sender, e) => Address = Text;
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        private static void onAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IpTextBox ipTextBox = (IpTextBox)d;
            // A null Address shows as an empty box.
            string address = (string)e.NewValue ?? string.Empty;
            if (ipTextBox.Text != address)
                ipTextBox.Text = address;
        }
    }
}
