using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// Two lists side by side with buttons between them that move the selected entries (or all
    /// of them) from one to the other; a double click moves one entry. The lists the control is
    /// given are the ones it changes, so after the user has moved entries the caller reads its
    /// own lists (or GetLeftData/GetRightData). constrLine builds the row shown for an entry.
    /// </summary>
    public class DoubleList<T> : Grid
    {
        #region Members

        private readonly Func<T, ListViewItemExtended<T>> _constrLine;
        private readonly List<T> _left;
        private readonly List<T> _right;

        #endregion Members

        #region Constructors

        public DoubleList(Func<T, ListViewItemExtended<T>> constrLine, List<T> left, List<T> right, string leftTitle, string rightTitle)
        {
            _constrLine = constrLine;
            _left = left ?? new List<T>();
            _right = right ?? new List<T>();

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            LeftListView = addList(leftTitle, 0, _left);
            RightListView = addList(rightTitle, 2, _right);

            StackPanel buttons = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5) };
            SetColumn(buttons, 1);
            Children.Add(buttons);
            addButton(buttons, ">", () => move(LeftListView, _left, RightListView, _right, false));
            addButton(buttons, ">>", () => move(LeftListView, _left, RightListView, _right, true));
            addButton(buttons, "<", () => move(RightListView, _right, LeftListView, _left, false));
            addButton(buttons, "<<", () => move(RightListView, _right, LeftListView, _left, true));

            LeftListView.MouseDoubleClick += (sender, e) => move(LeftListView, _left, RightListView, _right, false);
            RightListView.MouseDoubleClick += (sender, e) => move(RightListView, _right, LeftListView, _left, false);
        }

        #endregion Constructors

        #region Properties

        public ListView LeftListView { get; }

        public ListView RightListView { get; }

        #endregion Properties

        #region Public

        /// <summary>
        /// The entries on the left, in the order shown.
        /// </summary>
        public List<T> GetLeftData()
        {
            return _left;
        }

        /// <summary>
        /// The entries on the right, in the order shown.
        /// </summary>
        public List<T> GetRightData()
        {
            return _right;
        }

        /// <summary>
        /// Sets the size of each of the two lists.
        /// </summary>
        public void SetWidthHeight(double width, double height)
        {
            LeftListView.Width = width;
            LeftListView.Height = height;
            RightListView.Width = width;
            RightListView.Height = height;
        }

        #endregion Public

        #region Private

        private ListView addList(string title, int column, List<T> data)
        {
            DockPanel panel = new DockPanel { Margin = new Thickness(5) };
            SetColumn(panel, column);
            Children.Add(panel);

            Label caption = CiD.AddLabel(null, title);
            DockPanel.SetDock(caption, Dock.Top);
            panel.Children.Add(caption);

            ListView listView = new ListView { SelectionMode = SelectionMode.Extended };
            foreach (T model in data)
                listView.Items.Add(_constrLine(model));
            panel.Children.Add(listView);
            return listView;
        }

        private static void addButton(Panel parent, string text, Action action)
        {
            Button button = new Button { Content = text, Margin = new Thickness(2), MinWidth = 40 };
            button.Click += (sender, e) => action();
            parent.Children.Add(button);
        }

        /// <summary>
        /// Moves the selected rows (or, with all, every row the list shows) and their entries from
        /// one side to the end of the other.
        /// </summary>
        private static void move(ListView fromView, List<T> fromData, ListView toView, List<T> toData, bool all)
        {
            List<ListViewItemExtended<T>> rows = (all ? fromView.Items.Cast<object>() : fromView.SelectedItems.Cast<object>())
                .OfType<ListViewItemExtended<T>>()
                .ToList();

            foreach (ListViewItemExtended<T> row in rows)
            {
                fromView.Items.Remove(row);
                fromData.Remove(row.Model);
                toView.Items.Add(row);
                toData.Add(row.Model);
            }
        }

        #endregion Private
    }
}
