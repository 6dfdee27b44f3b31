using System.Windows;
using System.Windows.Controls;

namespace Client.Modules._CeDi {
    /// <summary>
    /// Logica di interazione per CeDi.xaml
    /// </summary>
    public partial class CeDi : Window{
        /// <summary>
        /// An empty window that only loads its XAML.
        /// </summary>
        public CeDi() {
            InitializeComponent();
        }
    }
}
