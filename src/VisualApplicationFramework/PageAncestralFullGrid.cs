using System;
using System.Windows.Controls;

namespace VisualApplicationFramework
{
    /// <summary>
    /// A page that lays out its own working area: a button bar and, below it, a panel the page
    /// fills as it likes (grids, tables, panels). When the window is loaded the page's overrides
    /// build it in this order: createButton, then createFullGrid.
    /// </summary>
    public abstract class PageAncestralFullGrid : PageAncestral
    {
        #region Constructors

        /// <param name="title">The page's title, also the window's.</param>
        /// <param name="image">The page's image (the bytes of an image file).</param>
        /// <param name="namePage">The name Home opens the page under.</param>
        protected PageAncestralFullGrid(string title, byte[] image, string namePage)
            : base(namePage)
        {
            SuperMain(this, title, image);
        }

        #endregion Constructors

        #region Page building

        /// <summary>
        /// Builds the page; an override that needs its controls calls this first.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            createFullGrid(AddButtonBarAndArea(createButton));
        }

        /// <summary>
        /// Adds the page's buttons to the button bar.
        /// </summary>
        protected abstract void createButton(WrapPanel wrapPanel);

        /// <summary>
        /// Fills the page's working area below the button bar.
        /// </summary>
        protected abstract void createFullGrid(DockPanel dockPanel);

        #endregion Page building
    }
}
