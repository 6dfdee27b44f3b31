using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace VisualApplicationFramework
{
    /// <summary>
    /// A tree page: a button bar above a tree of records that the page builds itself. When the
    /// window is loaded the page's overrides build it in this order: createButton, then
    /// createTreeView, which adds the tree to the panel that fills what the bar leaves. The page
    /// raises PropertyChanged through FirePropertyChanged for what its controls bind to it.
    /// </summary>
    public abstract class PageAncestralTreeView : PageAncestral, INotifyPropertyChanged
    {
        #region Controls

        protected Button _btnSearch;
        protected Button _btnClear;
        protected Button _btnExport;
        protected Button _btnClose;

        #endregion Controls

        #region Constructors

        /// <param name="title">The page's title, also the window's.</param>
        /// <param name="image">The page's image (the bytes of an image file).</param>
        /// <param name="namePage">The name Home opens the page under.</param>
        protected PageAncestralTreeView(string title, byte[] image, string namePage)
            : base(namePage)
        {
            SuperMain(this, title, image);
        }

        #endregion Constructors

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Page building

        /// <summary>
        /// Builds the page; an override calls this first.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            createTreeView(AddButtonBarAndArea(createButton));
        }

        /// <summary>
        /// Adds the page's buttons to the button bar and assigns the _btn fields.
        /// </summary>
        protected abstract void createButton(WrapPanel wrapPanel);

        /// <summary>
        /// Creates the page's tree and adds it to mainObject.
        /// </summary>
        protected abstract void createTreeView(DockPanel mainObject);

        #endregion Page building

        #region Protected

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Protected
    }
}
