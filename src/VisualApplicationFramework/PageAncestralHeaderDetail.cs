using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using NerpLabels._Labels;
using ServiceStack.Text;
using VisualApplicationFramework.ServerMap;

namespace VisualApplicationFramework
{
    /// <summary>
    /// A page that edits one record with its lines: a button bar, the header tabs (_tabHeader)
    /// and below them the detail tabs (_tabDetail) that hold the lines. The tab controls exist
    /// from the constructor on, so a page may draw its header and detail there or in AfterLoad;
    /// the buttons are added in AfterLoad (CreateButton), once the page holds its model. The page
    /// can keep a draft of its model on disk while it is edited (StartAutosaveAndCheckPending),
    /// ask before it closes with unsaved changes (ClosedConfirm) and map the record to the slave
    /// servers (DrawingTabServerMap, SetServerMap).
    /// </summary>
    public abstract class PageAncestralHeaderDetail : PageAncestral
    {
        #region Controls

        protected Button _btnSave;
        protected Button _btnDelete;
        protected Button _btnReport;
        protected Button _btnClose;

        /// <summary>
        /// The tabs of the record's own fields.
        /// </summary>
        protected TabControl _tabHeader;

        /// <summary>
        /// The tabs of the record's lines; it takes the rest of the page.
        /// </summary>
        protected TabControl _tabDetail;

        private WrapPanel _wrapButtons;
        private ServerSlaveList _serverSlaveList;

        #endregion Controls

        #region Members

        /// <summary>
        /// How often the draft of the model is written while the page is open.
        /// </summary>
        private static readonly TimeSpan AutosaveInterval = TimeSpan.FromMinutes(1);

        private DispatcherTimer _autosaveTimer;
        private Func<object> _autosaveModel;

        #endregion Members

        #region Constructors

        /// <param name="title">The page's title, also the window's.</param>
        /// <param name="logo">The page's image; may be null.</param>
        /// <param name="namePage">The name the page is opened under.</param>
        protected PageAncestralHeaderDetail(string title, System.Drawing.Bitmap logo, string namePage)
            : base(namePage)
        {
            SuperMain(this, title, logo.ToPngBytes());

            _wrapButtons = new WrapPanel { Margin = new Thickness(0, 0, 0, 5) };
            DockPanel.SetDock(_wrapButtons, Dock.Top);
            DetailBlock.Children.Add(_wrapButtons);

            _tabHeader = new TabControl { Margin = new Thickness(0, 0, 0, 5) };
            DockPanel.SetDock(_tabHeader, Dock.Top);
            DetailBlock.Children.Add(_tabHeader);

            // Added last, so the lines take what the buttons and the header leave.
            _tabDetail = new TabControl();
            DetailBlock.Children.Add(_tabDetail);

            Closing += pageClosing;
            Closed += pageClosed;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The record the page edits; the close check reads its IsChanged. A page without one
        /// keeps null.
        /// </summary>
        protected virtual Models CurrentModel
        {
            get { return null; }
        }

        /// <summary>
        /// When true, closing the page while CurrentModel or a row of its grids has unsaved changes
        /// asks the user first.
        /// </summary>
        public bool ClosedConfirm { get; set; }

        #endregion Properties

        #region Page building

        /// <summary>
        /// Adds the buttons; an override calls this first.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            CreateButton(_wrapButtons);
        }

        /// <summary>
        /// Adds the page's buttons to the button bar and assigns the _btn fields.
        /// </summary>
        protected abstract void CreateButton(WrapPanel wrapPanel);

        /// <summary>
        /// Draws the record's fields in _tabHeader.
        /// </summary>
        protected abstract void DrawingHeader();

        /// <summary>
        /// Draws the record's lines in _tabDetail.
        /// </summary>
        protected abstract void DrawingDetail();

        #endregion Page building

        #region Server map

        /// <summary>
        /// Adds to _tabHeader a tab listing serverSlaves, each ticked when model is mapped to it.
        /// A new model (ID 0) starts ticked on every server, or on none when uncheckedWhenNew is
        /// true. SetServerMap reads the ticks back.
        /// </summary>
        protected void DrawingTabServerMap(IEnumerable<ServerSlaveModel> serverSlaves, Models model, bool uncheckedWhenNew = false)
        {
            _serverSlaveList = ServerSlaveList.AddServerMapTab(_tabHeader, serverSlaves, model, model != null && model.ID != 0, uncheckedWhenNew);
        }

        /// <summary>
        /// Maps model to the servers ticked on the server map tab; without that tab model keeps
        /// its maps.
        /// </summary>
        protected void SetServerMap(Models model)
        {
            _serverSlaveList?.MapTo(model);
        }

        #endregion Server map

        #region Autosave

        /// <summary>
        /// Offers the draft a previous session of this page left behind (it was not saved nor
        /// closed normally) and starts writing a draft of getModel's model every minute while it
        /// has unsaved changes. Returns the draft when the user takes it, else getModel's model.
        /// </summary>
        protected T StartAutosaveAndCheckPending<T>(GetCurrModel<T> getModel) where T : Models
        {
            T model = getModel();
            string path = autosavePath();
            try
            {
                if (File.Exists(path))
                {
                    PopUp popUp = new PopUp(TypePopUp.YesNo, Labels.RestorePendingAutosave, this);
                    popUp.ShowEx();
                    if (popUp.DialogResult == true)
                    {
                        T pending = JsonSerializer.DeserializeFromString<T>(File.ReadAllText(path));
                        if (pending != null)
                        {
                            pending.IsChanged = true;
                            model = pending;
                        }
                    }
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            _autosaveModel = () => getModel();
            _autosaveTimer = new DispatcherTimer { Interval = AutosaveInterval };
            _autosaveTimer.Tick += (sender, e) => writeAutosave();
            _autosaveTimer.Start();
            return model;
        }

        /// <summary>
        /// Marks CurrentModel changed and tells the controls bound to it that its values changed.
        /// </summary>
        protected void DataChanged()
        {
            CurrentModel?.DataChanged();
        }

        /// <summary>
        /// Drops the draft, after the record was saved.
        /// </summary>
        protected void ClearAutosave()
        {
            try
            {
                string path = autosavePath();
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #endregion Autosave

        #region Private

        private void writeAutosave()
        {
            try
            {
                object model = _autosaveModel?.Invoke();
                if (!(model is Models current) || !current.IsChanged)
                    return;

                string path = autosavePath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.SerializeToString(model, model.GetType()));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// The draft's file: one per user and page name, in the client's Autosave folder.
        /// </summary>
        private string autosavePath()
        {
            string basePath = GlobalProperty.Instance().ClientBasePath ?? AppContext.BaseDirectory;
            string name = $"{GlobalProperty.Instance().User}_{NamePage}";
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(basePath, "Autosave", name + ".json");
        }

        private void pageClosing(object sender, CancelEventArgs e)
        {
            if (!ClosedConfirm || CurrentModel == null || !(CurrentModel.IsChanged || rowsChanged(this)))
                return;

            PopUp popUp = new PopUp(TypePopUp.YesNo, Labels.CloseWithoutSaving, this);
            popUp.ShowEx();
            if (popUp.DialogResult != true)
                e.Cancel = true;
        }

        /// <summary>
        /// True when a row of one of the page's grids (a line of the record) is marked changed.
        /// </summary>
        private static bool rowsChanged(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DataGrid grid ? grid.Items.OfType<Models>().Any(row => row.IsChanged) : child is DependencyObject element && rowsChanged(element))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A page closed by the user leaves no draft: the draft is only for a session that ended
        /// without closing.
        /// </summary>
        private void pageClosed(object sender, EventArgs e)
        {
            Closing -= pageClosing;
            Closed -= pageClosed;

            if (_autosaveTimer != null)
            {
                _autosaveTimer.Stop();
                _autosaveTimer = null;
                ClearAutosave();
            }
        }

        #endregion Private
    }
}
