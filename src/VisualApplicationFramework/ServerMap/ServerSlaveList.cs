using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Model;
using NerpLabels._Labels;

namespace VisualApplicationFramework.ServerMap
{
    /// <summary>
    /// The slave servers of a master server, one check box each, in a scrolling list; the ticked
    /// ones are the servers a record is mapped or assigned to.
    /// </summary>
    public class ServerSlaveList : ScrollViewer
    {
        #region Members

        private readonly List<CheckBox> _checkBoxes = new List<CheckBox>();

        #endregion Members

        #region Constructors

        /// <param name="serverSlaves">The servers listed, by name.</param>
        /// <param name="checkedIds">The IDs of the servers ticked at first.</param>
        public ServerSlaveList(IEnumerable<ServerSlaveModel> serverSlaves, IEnumerable<long> checkedIds)
        {
            HashSet<long> ticked = new HashSet<long>(checkedIds ?? Enumerable.Empty<long>());
            StackPanel panel = new StackPanel { Margin = new Thickness(5) };

            foreach (ServerSlaveModel serverSlave in serverSlaves ?? Enumerable.Empty<ServerSlaveModel>())
            {
                CheckBox checkBox = new CheckBox
                {
                    Content = serverSlave.Name,
                    Tag = serverSlave.ID,
                    IsChecked = ticked.Contains(serverSlave.ID),
                    Margin = new Thickness(2),
                };
                _checkBoxes.Add(checkBox);
                panel.Children.Add(checkBox);
            }

            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Content = panel;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The IDs of the servers ticked now.
        /// </summary>
        public long[] CheckedIds
        {
            get { return _checkBoxes.Where(w => w.IsChecked == true).Select(s => (long)s.Tag).ToArray(); }
        }

        #endregion Properties

        #region Server map

        /// <summary>
        /// Adds to tabs a server map tab listing serverSlaves, each ticked when the edited model
        /// (isEdit) is mapped to it; a new model starts ticked on every server, or on none when
        /// uncheckedWhenNew is true. MapTo reads the ticks back.
        /// </summary>
        public static ServerSlaveList AddServerMapTab(ItemsControl tabs, IEnumerable<ServerSlaveModel> serverSlaves, Models model, bool isEdit, bool uncheckedWhenNew)
        {
            IEnumerable<long> checkedIds;
            if (isEdit)
                checkedIds = (model?.ServerMaps ?? new ServerMapModel[0]).Select(s => s.ServerID);
            else if (uncheckedWhenNew)
                checkedIds = Enumerable.Empty<long>();
            else
                checkedIds = (serverSlaves ?? Enumerable.Empty<ServerSlaveModel>()).Select(s => s.ID);

            ServerSlaveList serverSlaveList = new ServerSlaveList(serverSlaves, checkedIds);
            tabs.Items.Add(new TabItem { Header = Labels.ServerMap, Content = serverSlaveList });
            return serverSlaveList;
        }

        /// <summary>
        /// Maps model to the servers ticked now.
        /// </summary>
        public void MapTo(Models model)
        {
            if (model != null)
                model.ServerMaps = CheckedIds.Select(s => new ServerMapModel { ServerID = s }).ToArray();
        }

        #endregion Server map
    }
}
