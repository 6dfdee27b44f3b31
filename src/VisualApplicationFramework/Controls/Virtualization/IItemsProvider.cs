using System.Collections.Generic;
using Common.Model.Filter;

namespace VisualApplicationFramework.Controls.Virtualization
{
    /// <summary>
    /// Source of the rows a VirtualRepeater shows: the number of rows that match the current
    /// filter, and one page of them. The repeater calls both off the UI thread.
    /// </summary>
    public interface IItemsProvider<T>
    {
        /// <summary>
        /// Number of rows that match the current filter.
        /// </summary>
        int FetchCount();

        /// <summary>
        /// The rows from startIndex (0 is the first), at most count of them.
        /// </summary>
        IList<T> FetchRange(int startIndex, int count);

        /// <summary>
        /// The filter the last fetch was made with; null when the provider has none or has not
        /// fetched yet.
        /// </summary>
        GenericFilter Filter
        {
            get { return null; }
        }
    }
}
