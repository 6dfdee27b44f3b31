using System;
using System.ComponentModel;

namespace Common.Model
{
    /// <summary>
    /// The base of every record the server sends and takes back: its key, the audit fields, the
    /// slave servers it is mapped to, and the two flags the client's grids and wizards keep on it.
    /// </summary>
    public class Models : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The record's key; 0 for a record that the server has not stored yet.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Ticked in the grid's check box column; the multi-row delete and the slave assignment
        /// read the ticked rows.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Set when the user changes the record in a wizard.
        /// </summary>
        public bool IsChanged { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreationDate { get; set; }

        public string UpdateBy { get; set; }

        public DateTime? UpdateDate { get; set; }

        /// <summary>
        /// The slave servers the record is sent to (edited on a master server's server map tab).
        /// </summary>
        public ServerMapModel[] ServerMaps { get; set; }

        /// <summary>
        /// Set on a record built from an imported file, so the server stores it as an import.
        /// </summary>
        public bool _IsImport { get; set; }

        /// <summary>
        /// Marks the record changed and tells the controls bound to it that its values changed,
        /// so a grid row shows them again.
        /// </summary>
        public void DataChanged()
        {
            DataChanged(true);
        }

        /// <summary>
        /// Tells the bound controls that the named properties changed (all of them when none is
        /// named); isChanged true also marks the record changed, false leaves its mark as it is.
        /// </summary>
        public void DataChanged(bool isChanged, params string[] propertyNames)
        {
            if (isChanged)
            {
                IsChanged = true;
            }
            if (propertyNames == null || propertyNames.Length == 0)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                return;
            }
            foreach (string name in propertyNames)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
