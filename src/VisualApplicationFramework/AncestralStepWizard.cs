using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Common.Model;
using VisualApplicationFramework.ServerMap;
using VisualApplicationFramework.Wizard;

namespace VisualApplicationFramework
{
    /// <summary>
    /// One page of a PageWizard, editing one model. When the step is first shown it builds its
    /// controls (Drawing) and then runs AfterLoad. Validate checks the controls and, if they are
    /// right, writes them into the model and sets ModelResult, which the wizard hands back to the
    /// page that opened it. The StepType flags choose the wizard's buttons for the step.
    /// </summary>
    public abstract class AncestralStepWizard : UserControl
    {
        #region Members

        /// <summary>
        /// The step's tab control, built by Drawing; the server map tab is added to it.
        /// </summary>
        protected TabControl _tab;

        private ServerSlaveList _serverSlaveList;
        private bool _loaded;

        #endregion Members

        #region Constructors

        /// <param name="model">The model the step edits.</param>
        /// <param name="title">The step's title, shown by the wizard.</param>
        /// <param name="stepType">The buttons the step offers, and EDIT for a stored model.</param>
        protected AncestralStepWizard(object model, string title, StepType stepType = StepType.SAVE)
        {
            Model = model;
            Title = title;
            StepType = stepType;

            Loaded += stepLoaded;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The model the step edits.
        /// </summary>
        public object Model { get; private set; }

        public string Title { get; private set; }

        public StepType StepType { get; private set; }

        /// <summary>
        /// True when the step edits a stored record (StepType has EDIT), false for a new one (a
        /// model whose ID is 0, whatever the flags).
        /// </summary>
        public bool IsEdit
        {
            get { return StepType.HasFlag(StepType.EDIT) && (Model as Models)?.ID != 0; }
        }

        /// <summary>
        /// The model as Validate left it; null until a Validate has succeeded.
        /// </summary>
        public object ModelResult { get; set; }

        /// <summary>
        /// The PageWizard showing the step; set by the wizard when it shows the step.
        /// </summary>
        public Window PageWizard { get; internal set; }

        #endregion Properties

        #region Overridable

        /// <summary>
        /// Builds the step's controls; runs once, when the step is first shown.
        /// </summary>
        protected abstract void Drawing();

        /// <summary>
        /// Runs once, after Drawing.
        /// </summary>
        protected virtual void AfterLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Checks the controls; when they are right, writes them into the model, sets ModelResult
        /// and returns true. The wizard saves or moves on only after a true.
        /// </summary>
        public abstract bool Validate();

        /// <summary>
        /// The step that Next opens, or null for none.
        /// </summary>
        public abstract AncestralStepWizard GetNextStepPage();

        /// <summary>
        /// The step that Back opens, or null to go back to the step shown before this one.
        /// </summary>
        public abstract AncestralStepWizard GetPreviousStepPage();

        #endregion Overridable

        #region Windows

        /// <summary>
        /// Closes the wizard without saving and asks the page that opened it to open the window
        /// of type window, with parameters for its constructor after the page name (the page does
        /// it in OpenAfterWizard).
        /// </summary>
        protected void OpenWindowsAfterClose(Type window, object[] parameters)
        {
            if (PageWizard is PageWizard pageWizard)
            {
                pageWizard.WindowAfterClose = (window, parameters);
                pageWizard.DialogResult = false;
            }
        }

        #endregion Windows

        #region Server map

        /// <summary>
        /// Adds to _tab (built by Drawing first) a tab listing serverSlaves, the slave servers of
        /// a master server, each ticked when model is mapped to it. A new model starts ticked on
        /// every server, or on none when uncheckedWhenNew is true. SetServerMap reads the ticks back.
        /// </summary>
        protected void DrawingTabServerMap(IEnumerable<ServerSlaveModel> serverSlaves, Models model, bool uncheckedWhenNew = false)
        {
            _serverSlaveList = ServerSlaveList.AddServerMapTab(_tab, serverSlaves, model, IsEdit, uncheckedWhenNew);
        }

        /// <summary>
        /// Maps model to the servers ticked on the server map tab; without that tab (not a master
        /// server) model keeps its maps.
        /// </summary>
        protected void SetServerMap(Models model)
        {
            _serverSlaveList?.MapTo(model);
        }

        #endregion Server map

        #region Private

        private void stepLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again each time the wizard shows the step; it is built only once.
            if (_loaded)
                return;

            _loaded = true;
            Drawing();
            AfterLoad(sender, e);
        }

        #endregion Private
    }
}
