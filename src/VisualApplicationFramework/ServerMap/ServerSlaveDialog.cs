/*
 * Shows slave servers as check boxes in a modal window with OK and Cancel buttons. ShowDialog
 * returns true on OK and false on Cancel or Esc. CheckedIds then reads the ticks from the list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Common.Model;
using NerpLabels._Labels;

namespace VisualApplicationFramework.ServerMap
{
    /// <summary>
    /// Modal window in which the user ticks slave servers; ShowDialog is true when the user
    /// confirms, and CheckedIds then holds the ticked servers.
    /// </summary>
    public class ServerSlaveDialog : Window
    {
        #region Members

        private readonly ServerSlaveList _list;

        #endregion Members

        #region Constructors

        public ServerSlaveDialog(Window owner, string title, IEnumerable<ServerSlaveModel> serverSlaves)
        {
            Title = title;
            Width = 350;
            Height = 400;
            ShowInTaskbar = false;
            WindowPlacement.CenterOn(this, owner);

            DockPanel main = new DockPanel { Margin = new Thickness(10), LastChildFill = true };

            StackPanel buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 10, 0, 0),
            };
            DockPanel.SetDock(buttons, Dock.Bottom);
            // The buttons go in before the list, so with LastChildFill the list, as the last
            // child, fills the space above them.
            main.Children.Add(buttons);

            Button btnOk = new Button { Content = Labels.Ok, MinWidth = 80, Margin = new Thickness(6, 0, 0, 0), IsDefault = true };
            // Setting DialogResult closes the window. Cancel needs no handler because IsCancel
            // makes WPF close it with false.
            btnOk.Click += (sender, e) => DialogResult = true;
            buttons.Children.Add(btnOk);

            Button btnCancel = new Button { Content = Labels.Cancel, MinWidth = 80, Margin = new Thickness(6, 0, 0, 0), IsCancel = true };
            buttons.Children.Add(btnCancel);

            // Null checked IDs start every server unticked, since ServerSlaveList treats null as
            // no IDs.
            _list = new ServerSlaveList(serverSlaves, null);
            main.Children.Add(_list);

            Content = main;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The IDs of the servers ticked.
        /// </summary>
        public long[] CheckedIds
        {
            get { return _list.CheckedIds; }
        }

        #endregion Properties
    }
}
