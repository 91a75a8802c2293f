/*
 * Backs a bulk editing document that lists the instances of one root, either a meta class or a
 * query, in a Syncfusion data grid, with the root's derived classes (sub roots) or query items
 * alongside. Assigning a root clears the document, then LoadRootStructure loads the root's
 * details, derivates, parent chain and instances, queues the resulting changes and builds grid
 * columns once the view is attached. Situation updates pass through MergeChanges and
 * InternalShowSituation, which re-bind the root and sub roots and reconcile Content against the
 * desired instances through the _instances index keyed by UBIKID. User removals and deletions are
 * handed to the active undo/redo manager as actions, and the paired methods
 * RemoveElement/UnRemoveElement and DeleteElement/UnDeleteElement apply and reverse them. Long
 * steps hold busy tokens, honour an optional cancellation token, and touch bound collections on
 * the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Caliburn.Micro;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.Common;
using CYVIVEX.SmartModelling.Common.CommonAccess;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.Common.SmartModels;
using CYVIVEX.SmartModelling.Common.SmartModels.Delta;
using CYVIVEX.SmartModelling.UI.Commands;
using CYVIVEX.SmartModelling.UI.Common.DragDrop;
using CYVIVEX.SmartModelling.UI.Components;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Actions;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Templates;
using CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.ViewModels;
using CYVIVEX.SmartModelling.UI.Content.Properties;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.Modules;
using CYVIVEX.SmartModelling.UI.Modules.ApplicationGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.Modules.Pickers;
using CYVIVEX.SmartModelling.UI.Modules.Worksheet;
using CYVIVEX.SmartModelling.UI.Modules.Worksheet.ViewModels;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.WPF.Gemini.Framework.Threading;
using CYVIVEX.WPF.Gemini.Modules.UndoRedo;
using Syncfusion.Data;
using Syncfusion.Licensing;
using Syncfusion.UI.Xaml.Grid;
using GridColumn = System.Windows.Controls.DataGridColumn;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels
{
    /// <summary>
    ///     Defines the BulkEditorViewModel class.
    /// </summary>
    [Export(typeof(IBulkEditorModule))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DataContract(IsReference = true)]
    public class BulkEditorViewModel : WorksheetViewModel,
        IBulkEditorModule,
        ICommandHandler<DeleteSelectedCommandDefinition>,
        ICommandHandler<RemoveSelectedCommandDefinition>,
        ICommandHandler<ConvertToQueryCommandDefinition>,
        IDropable
    {
        /// <summary>
        /// UBIKID of the row built by AddNewInstance that has not yet been committed;
        /// CommitNewInstance sets it back to null. While it is set, DeleteSelectedElements and
        /// RemoveSelectedElements skip the selected row with this id, so the pending row never
        /// becomes an undo action.
        /// </summary>
        private Guid? _newInstanceGuid;

        /// <summary>
        /// WPF DataGrid columns; Clear empties this collection on the dispatcher, but nothing here
        /// fills it.
        /// </summary>
        private ObservableCollection<GridColumn> _columns;

        /// <summary>
        /// Backing field of RootObject. Clear, SetElements and PrepareReleaseResult write it
        /// directly, which avoids the setter's background clear and reload.
        /// </summary>
        private IInstancesViewModel _rootObject;
        /// <summary>
        /// Created lazily by the Content getter, which also attaches OnContentCollectionChanged to
        /// it.
        /// </summary>
        private BindableCollection<InstanceViewModel> _content;

        /// <summary>
        /// Derived meta classes of the root shown for selection. Code that enumerates or rebuilds
        /// them off the UI thread holds _subContentLock.
        /// </summary>
        private BindableCollection<MetaClassViewModel> _subRootObjects;

        /// <summary>
        /// Index of the rows in Content by UBIKID, used to match incoming instances to existing
        /// rows. Dictionary.Add throws ArgumentException for a key already present, so
        /// AddOrGetInstance looks the id up before adding.
        /// </summary>
        private Dictionary<Guid, InstanceViewModel> _instances = new Dictionary<Guid, InstanceViewModel>();

        /// <summary>
        /// Guards SubRootObjects and, in the query overload of UpdateSubRoots, QueryItemObjects.
        /// </summary>
        private object _subContentLock = new object();
        /// <summary>
        /// Held while Content and _instances are cleared or reconciled, so the two stay in step.
        /// </summary>
        private object _instanceLock = new object();
        /// <summary>
        /// Set by OnViewAttached; UpdateColumns polls it from a background task, hence volatile.
        /// </summary>
        private volatile bool _viewAttached;
        /// <summary>
        /// True between OnContentLoading and OnContentLoaded. While it is set, rows leaving Content
        /// are reconciliation rather than user edits, so OnContentCollectionChanged records no undo
        /// action.
        /// </summary>
        private volatile bool _contentLoading;


        /// <summary>
        ///     Initializes a new instance of the BulkEditorViewModel class.
        /// </summary>
        [ImportingConstructor]
        public BulkEditorViewModel([ImportMany] ISmartModelCommand<SMInstance>[] externalCommands) : base(null,
            externalCommands)
        {
            SyncfusionLicenseProvider.RegisterLicense(
                "YOUR-SYNCFUSION-LICENSE-KEY");

        }

        /// <see cref="WorksheetViewModel.DefaultName" />
        protected override string DefaultName
        {
            get { return "Content"; }
        }

        /// <see cref="WorksheetViewModel.Extension" />
        protected override string Extension
        {
            get { return ".smcontent"; }
        }

        /// <see cref="WorksheetViewModel.IconSource" />
        public override Uri IconSource
        {
            get { return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Types/ContentBulk.png"); }
        }

        /// <summary>
        /// Raised by Clear on the dispatcher after the column collection has been emptied.
        /// </summary>
        public event ColumnsClearedEventHandler ColumnsCleared;
        public delegate void ColumnsClearedEventHandler(object sender);

        /// <summary>
        /// Raised by InternalUpdateColumns on the dispatcher after the Syncfusion columns are
        /// rebuilt and the fixed columns moved to the front.
        /// </summary>
        public event ColumnsLoadedEventHandler ColumnsLoaded;
        public delegate void ColumnsLoadedEventHandler(object sender);

        /// <summary>
        /// ContentLoading and ContentLoaded bracket each UpdateContent pass; their raisers also set
        /// and reset _contentLoading.
        /// </summary>
        public event ContentLoadedEventHandler ContentLoading;
        public event ContentLoadedEventHandler ContentLoaded;
        public delegate void ContentLoadedEventHandler(object sender);
        #region ISmartModelCommandTarget Implementation

        /// <see cref="WorksheetViewModel.UpdateSubContent" />
        public void UpdateSubContent()
        {
            // The token is taken on the calling thread. A background task then polls every 100 ms
            // until IsBusy is false, checking the token before and after each wait, and starts
            // LoadSubContent. The method itself returns at once.
            var cancelToken = FetchCancellationToken();

            Task.Run(async () =>
           {
               if (cancelToken != null) cancelToken.Value.ThrowIfCancellationRequested();
               while (IsBusy)
               {
                   await Task.Delay(100);
                   if (cancelToken != null) cancelToken.Value.ThrowIfCancellationRequested();
               }

               // The task returned by LoadSubContent is not awaited, so the background lambda ends
               // as soon as LoadSubContent first yields.
               this.LoadSubContent(cancelToken).ConfigureAwait(false);
           });


        }

        /// <see cref="WorksheetViewModel.LoadSubContent" />
        public async Task LoadSubContent(CancellationToken? cancelToken)
        {
            // The busy token keeps IsBusy true while sub content loads; the finally block removes
            // it even on cancellation or failure.
            Guid token = AddBusyToken("UpdateSubContent");


            try
            {

                List<MetaClassViewModel> subRoots = new List<MetaClassViewModel>();

                // The sub roots are copied under the lock and the loop runs over the copy. An
                // await cannot sit inside a lock block, and the collection may change while
                // details load.
                lock (_subContentLock)
                    subRoots.AddRange(SubRootObjects);

                foreach (var subRootObject in subRoots)
                {
                    if (cancelToken != null)
                        cancelToken.Value.ThrowIfCancellationRequested();

                    // Only selected sub roots load. Extended details are fetched once, when the
                    // model does not yet have them, with propagate set to true, and the token is
                    // checked again before instances load.
                    if (subRootObject.IsSelected)
                    {
                        if (!subRootObject.SmartModel.AreExtendedDetailsSpecified)
                            await subRootObject.LoadDetails(cancelToken: cancelToken, propagate: true);

                        if (cancelToken != null)
                            cancelToken.Value.ThrowIfCancellationRequested();

                        subRootObject.LoadInstances();
                    }
                }
            }
            finally
            {
                // A refresh is requested even after cancellation or an exception, so the grid
                // shows whatever had loaded by then.
                RequestRefresh();
                RemoveBusyToken(token);
            }
        }

        /// <see cref="WorksheetViewModel.SetDirty" />
        public void SetDirty()
        {
            IsDirty = true;
        }

        /// <summary>
        /// Set by SelectionChanged and null until the first selection; the command Update handlers
        /// read it with ?.Count, so null leaves the commands disabled.
        /// </summary>
        public List<IInstanceViewModel> SelectedObjects { get; set; }

        /// <see cref="WorksheetViewModel.SelectionChanged" />
        public void SelectionChanged(List<IInstanceViewModel> selection)
        {
            SelectedObjects = selection;

            // With exactly one selected object, the instance editor and the UI service receive
            // that object itself; the UI service gets null if it is not a ViewModelBase. With zero
            // or several, the editor receives a MultiInstanceViewModel wrapping the list and the
            // UI service the ViewModelBase members of the list.
            if (selection.Count == 1)
            {
                IoC.Get<IInstanceEditorModule>().SelectedObject = selection[0];
                SmartModelerUIService.SelectedObject = selection[0] as ViewModelBase;
            }
            else
            {
                IoC.Get<IInstanceEditorModule>().SelectedObject =
                    new MultiInstanceViewModel(selection);

                SmartModelerUIService.SelectedObjects = selection.OfType<ViewModelBase>().ToList();
            }
        }

        #endregion


        // ------------------------------------------------------------------------
        // Core Overridden Properties
        //

        #region Core Overridden Properties

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            // Setting the flag after the base call lets any UpdateColumns waiting in its polling
            // loop go on to build columns against the now attached view.
            _viewAttached = true;
        }

        /// <see cref="WorksheetViewModel.OnActivate" />
        protected override void OnActivate()
        {
            base.OnActivate();

            // The instance editor tool is shown each time this document becomes active, so
            // selections made in the grid have somewhere to appear.
            IoC.Get<IShell>().ShowTool<IInstanceEditorModule>();
        }

        /// <see cref="WorksheetViewModel.OnDeactivate" />
        protected override void OnDeactivate(bool close)
        {
            // The editor's selection is cleared on every deactivation, but running tasks are
            // cancelled only when the document closes.
            IoC.Get<IInstanceEditorModule>().SelectedObject = null;
            if (close)
            {
                CancelCurrentTasks();
            }
            base.OnDeactivate(close);
        }
        #endregion

        /// <summary>
        /// Builds a new instance of the root's class, or of the query's filter class in query mode,
        /// and fills its NAME, DESCR and NAMESPACE properties from the new-object settings. It is
        /// registered in _instances and marked pending, but is added to neither Content, the
        /// situation nor the root until CommitNewInstance.
        /// </summary>
        internal object AddNewInstance()
        {

            SMMetaClass mc = null;
            if (QueryMode)
            {
                mc = ((QueryViewModel)RootObject).SmartModel.FilterClass;
            }
            else
            {
                mc = RootObject.SmartModel as SMMetaClass;
            }
            
            // The instance starts with an empty name and description; the values from the settings
            // are written below through the property view models.
            var sm = SmartModelFactory.CreateInstanceSmartModelWithProperties(Guid.NewGuid(), "", "", mc);

            sm.Namespace = SmartModelerObjectService.GetSettingForNewObject(typeof(SMInstance)).NamespaceResult;
            sm.Icon = mc.Icon;
            var ivm = new InstanceViewModel(Source.None, RootObject, sm, this);

            // The indexer yields null when the class has no property of that name, and that
            // assignment is then skipped.
            var nameProperty = ivm["NAME"];
            if (nameProperty != null) nameProperty.PropertyValue = SmartModelerObjectService.GetSettingForNewObject(typeof(SMInstance)).NameResult;
            var descrProperty = ivm["DESCR"];
            if (descrProperty != null) descrProperty.PropertyValue = SmartModelerObjectService.GetSettingForNewObject(typeof(SMInstance)).DescrResult;
            var namespaceProperty = ivm["NAMESPACE"];
            if (namespaceProperty != null) namespaceProperty.PropertyValue = SmartModelerObjectService.GetSettingForNewObject(typeof(SMInstance)).NamespaceResult;


            // The id comes from Guid.NewGuid above, so this Add does not collide with existing
            // rows under normal use.
            _instances.Add(ivm.SmartModel.UBIKID, ivm);
            _newInstanceGuid = ivm.SmartModel.UBIKID;

            return ivm;
        }

        /// <summary>
        /// Clearing the pending id first makes the row eligible for delete and remove again; the
        /// model then joins the situation and the root's instance list.
        /// </summary>
        internal void CommitNewInstance(InstanceViewModel ivm)
        {
            _newInstanceGuid = null;
            Situation.AllModels.Add(ivm.SmartModel);
            RootObject.AddInstance(ivm);
        }

        #region Public Properties

        /// <summary>
        /// Cancels any running work, polls every 100 ms until IsBusy is false, then assigns the sub
        /// root as the new root, which clears and reloads the whole document. As async void,
        /// callers cannot await it.
        /// </summary>
        public async void MakeSubToRoot(MetaClassViewModel sub)
        {
            if (IsBusy)
            {
                CancelCurrentTasks();
            }
            while (IsBusy)
            {
                await Task.Delay(100);
            }

            RootObject = sub;
        }

        /// <summary>
        /// Row filter installed on ContentView. A null Filter shows every row. Otherwise a row
        /// passes when any property value's ToString contains Filter, compared in upper case; for
        /// example Filter "pump" matches the value "Main PUMP 1". Items that are not
        /// InstanceViewModel are hidden whenever a filter is set.
        /// </summary>
        public bool DoFilter(Object item)
        {
            if (Filter == null) return true;
            var i = item as InstanceViewModel;
            if (i != null)
            {
                foreach (var p in i.Properties)
                {
                    if (p.PropertyValue != null && p.PropertyValue.ToString().ToUpper().Contains(Filter.ToUpper())) return true;
                }
            }

            return false;
        }

        /// <see cref="WorksheetViewModel.LoadState" />
        public override void LoadState(BinaryReader reader)
        {
        }

        /// <see cref="WorksheetViewModel.SaveState" />
        public override void SaveState(BinaryWriter writer)
        {
        }

        #endregion

        #region IModale Implementation
        public override void TryClose(bool? dialogResult = default(bool?))
        {
            base.TryClose(dialogResult);
        }

        #endregion
        #region Content

        /// <summary>
        /// Notifies all subscribers that a new bulk editor column set has to be created
        /// new columns are generated and should be automatically updated
        /// </summary>
        /// <param name="sender">sender instance of tree view</param>
        private void OnColumnsCleared(object sender)
        {
            // execute event if any subscriptions are found in the EXTERNAL INTERFACE
            ColumnsCleared?.Invoke(sender);
        }

        /// <summary>
        /// Raised only after columns are rebuilt, which InternalUpdateColumns does on the
        /// dispatcher.
        /// </summary>
        private void OnColumnsLoaded(object sender)
        {
            // execute event if any subscriptions are found in the EXTERNAL INTERFACE
            ColumnsLoaded?.Invoke(sender);
        }

        /// <summary>
        /// The flag is set before subscribers run, so removals caused by their handlers are also
        /// not recorded as undo actions.
        /// </summary>
        private void OnContentLoading(object sender)
        {
            _contentLoading = true;
            ContentLoading?.Invoke(sender);
        }

        /// <summary>
        /// The flag is reset before subscribers run, so changes they make count as user edits
        /// again.
        /// </summary>
        private void OnContentLoaded(object sender)
        {
            _contentLoading = false;
            ContentLoaded?.Invoke(sender);
        }


        /// <summary>
        /// Only Remove notifications outside loading become undo actions; Add, Reset, Replace and
        /// Move are ignored. RemoveElement deletes the id from _instances before it removes the
        /// row, so a removal made through it fails the ContainsKey test below and does not record a
        /// second action.
        /// </summary>
        private void OnContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs ea)
        {
            //if content is loaded, then changes to the collection are done by the user
            // on undo we do not have to create undos
            if (!_contentLoading)
            {
                // if instances were removed we create an undo so the removal can be undone
                if (ea.Action == NotifyCollectionChangedAction.Remove)
                {
                    // The undo manager of the shell's active document receives the actions.
                    IUndoRedoManager undoRedoManager = IoC.Get<IShell>().ActiveItem.UndoRedoManager;

                    // Each removed item is cast to InstanceViewModel, and only ids still indexed
                    // produce a RemoveInstance action.
                    foreach (InstanceViewModel c in ea.OldItems)
                    {
                        if (_instances.ContainsKey(c.SmartModel.UBIKID))
                        {
                            undoRedoManager.ExecuteAction(new RemoveInstance(this, c));

                        }
                    }
                }
            }

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter returns at once and does all work on a background task: Clear drops the old
        /// root, rows, sub roots, query items, columns and situation, then a non-null value is
        /// stored and loaded through LoadRootStructure, while null only triggers Refresh. Until the
        /// task gets there, the getter returns the old root or null. IsDirty ends up true in both
        /// cases.
        /// </summary>
        public IInstancesViewModel RootObject
        {
            get { return _rootObject; }
            set
            {
                // The token is fetched on the calling thread before the task starts and is passed
                // to LoadRootStructure.
                var cancelToken = FetchCancellationToken();
                Task.Run(async () =>
                    {
                        await Clear();

                        if (value != null)
                        {
                            _rootObject = value;
                            // QueryMode is computed from RootObject and has no field of its own,
                            // so its change has to be announced by hand.
                            NotifyOfPropertyChange(() => QueryMode);
                            await LoadRootStructure(cancelToken);
                        }
                        else
                        {
                            Refresh();
                        }
                        IsDirty = true;
                    }
                );
            }
        }



        /// <summary>
        /// Created on first access, so callers never see null.
        /// </summary>
        public BindableCollection<MetaClassViewModel> SubRootObjects
        {
            get { return _subRootObjects ?? (_subRootObjects = new BindableCollection<MetaClassViewModel>()); }
        }

        /// <summary>
        /// A null root makes the document itself the selected item in the UI service; otherwise the
        /// root is selected, or null if it is not a SmartModelViewModel.
        /// </summary>
        public void RootSelectionChanged(IInstancesViewModel root)
        {
            if (root == null)
                SmartModelerUIService.SelectedDocument = this;
            else
                SmartModelerUIService.SelectedObject = root as SmartModelViewModel;
        }

        /// <summary>
        /// True only when the root is a QueryViewModel; a null root counts as meta class mode.
        /// </summary>
        public bool QueryMode
        {
            get { return RootObject is QueryViewModel; }
        }
        #endregion

        #region Query stuf
        /// <summary>
        /// Query items shown for a query root; the query overload of UpdateSubRoots rebuilds them
        /// and Clear empties them.
        /// </summary>
        private BindableCollection<QueryItemViewModel> _queryItemObjects;

        public BindableCollection<QueryItemViewModel> QueryItemObjects
        {
            get { return _queryItemObjects ?? (_queryItemObjects = new BindableCollection<QueryItemViewModel>()); }
        }

        /// <summary>
        /// Adding a query item is recorded as an AddQueryItem action on the active document's undo
        /// manager, so the user can undo it.
        /// </summary>
        public void AddQueryItem(SMQuery query, SMMetaProperty metaProperty)
        {
            IUndoRedoManager undoRedoManager = IoC.Get<IShell>().ActiveItem.UndoRedoManager;
            undoRedoManager.ExecuteAction(new AddQueryItem(this, query, metaProperty));
        }

        /// <summary>
        /// Removal is likewise an undoable RemoveQueryItem action, passed the current root as a
        /// query, or null when the root is not a query.
        /// </summary>
        public void RemoveQueryItem(QueryItemViewModel item)
        {
            IUndoRedoManager undoRedoManager = IoC.Get<IShell>().ActiveItem.UndoRedoManager;
            undoRedoManager.ExecuteAction(new RemoveQueryItem(this, RootObject as QueryViewModel, item));
        }
        #endregion

        #region RemoveSelected

        /// <see cref="ICommandHandler.Update" />
        /// <remarks>Overridden to set the <see cref="Command.Enabled" /> property.</remarks>
        void ICommandHandler<RemoveSelectedCommandDefinition>.Update(Command command)
        {
            // In query mode the command needs at least one selected query item. Otherwise it needs
            // at least one selected object; with SelectedObjects null the lifted comparison is
            // false, so the command is disabled.
            if (QueryMode)
                command.Enabled = QueryItemObjects.Count(a => a.IsSelected) > 0;
            else
                command.Enabled = SelectedObjects?.Count > 0;
        }

        /// <see cref="ICommandHandler.Run" />
        /// <remarks>Overridden to execute behaviour.</remarks>
        Task ICommandHandler<RemoveSelectedCommandDefinition>.Run(Command command)
        {
            if (QueryMode)
            {
                // A copy of the selected items is enumerated, so QueryItemObjects may change
                // during the loop without breaking the enumeration.
                foreach (var item in QueryItemObjects.Where(a => a.IsSelected).ToList())
                {
                    RemoveQueryItem(item);
                }
            }
            else
            {
                RemoveSelectedElements();
            }
            // The work is done synchronously, so an already completed task is returned.
            return TaskUtility.Completed;
        }

        /// <see cref="ICommandHandler.Update" />
        /// <remarks>Overridden to set the <see cref="Command.Enabled" /> property.</remarks>
        void ICommandHandler<DeleteSelectedCommandDefinition>.Update(Command command)
        {
            // Unlike Remove, Delete does not depend on query mode; only selected objects count.
            command.Enabled = SelectedObjects?.Count > 0;
        }

        /// <see cref="ICommandHandler.Run" />
        /// <remarks>Overridden to execute behaviour.</remarks>
        Task ICommandHandler<DeleteSelectedCommandDefinition>.Run(Command command)
        {
            // Deletion flags rows through DeleteInstance actions instead of taking them out of the
            // grid; see DeleteElement.
            DeleteSelectedElements();
            return TaskUtility.Completed;
        }

        /// <see cref="WorksheetViewModel.DeleteSelectedElements" />
        public virtual void DeleteSelectedElements()
        {
            // Each selected object except the pending new row becomes a DeleteInstance action on
            // the active document's undo manager.
            IUndoRedoManager undoRedoManager = IoC.Get<IShell>().ActiveItem.UndoRedoManager;

            // Locks on the Content collection object itself, not on _instanceLock.
            lock (Content)
            {
                foreach (var selectedObject in SelectedObjects)
                {
                    // Compares nullable Guids: when no row is pending, _newInstanceGuid is null
                    // and any instance with a model id passes; the pending row's own id compares
                    // equal and is skipped.
                    if (_newInstanceGuid != (selectedObject as InstanceViewModel)?.SmartModel?.UBIKID)
                    {
                        undoRedoManager.ExecuteAction(new DeleteInstance(this, selectedObject as InstanceViewModel));
                    }
                }
            }
        }

        /// <see cref="WorksheetViewModel.RemoveSelectedElements" />
        public virtual void RemoveSelectedElements()
        {
            // Same selection rules as DeleteSelectedElements, but each object becomes a
            // RemoveInstance action, which takes rows out of the document rather than flagging
            // them.
            IUndoRedoManager undoRedoManager = IoC.Get<IShell>().ActiveItem.UndoRedoManager;

            lock (Content)
            {
                foreach (var selectedObject in SelectedObjects)
                {
                    if (_newInstanceGuid != (selectedObject as InstanceViewModel)?.SmartModel?.UBIKID)
                    {
                        undoRedoManager.ExecuteAction(new RemoveInstance(this, selectedObject as InstanceViewModel));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Detaches the row from its parent view model, then from the index, then from Content.
        /// This order matters: OnContentCollectionChanged then finds no indexed id and records no
        /// second undo action. A row not in Content is only detached and unindexed.
        /// </summary>
        public void RemoveElement(InstanceViewModel element)
        {
            element.ParentViewModel?.RemoveInstance(element);
            _instances.Remove(element.SmartModel.UBIKID);
            if (Content.Contains(element))
            {
                Content.Remove(element);
            }
        }

        /// <summary>
        /// Reverses RemoveElement. The row is appended to the end of Content, not put back at its
        /// old position, and _instances.Add throws if a row with the same UBIKID is already
        /// indexed.
        /// </summary>
        public void UnRemoveElement(InstanceViewModel element)
        {
            element.ParentViewModel?.AddInstance(element);
            _instances.Add(element.SmartModel.UBIKID, element);
            Content.Add(element);
        }

        /// <summary>
        /// Deleting keeps the row in Content and in its parent and only sets IsDeleted, then
        /// reports the change as an instance property-value change through OnSmartModelChanged.
        /// </summary>
        public void DeleteElement(InstanceViewModel element)
        {
            element.IsDeleted = true;
            OnSmartModelChanged(element.SmartModel, PropertyValueSet.Instance);
        }

        /// <summary>
        /// Reverses DeleteElement by clearing the flag and reporting the same kind of change.
        /// </summary>
        public void UnDeleteElement(InstanceViewModel element)
        {
            element.IsDeleted = false;
            OnSmartModelChanged(element.SmartModel, PropertyValueSet.Instance);
        }

        #region ConvertToQuery

        /// <see cref="ICommandHandler.Update" />
        /// <remarks>Overridden to set the <see cref="Command.Enabled" /> property.</remarks>
        void ICommandHandler<ConvertToQueryCommandDefinition>.Update(Command command)
        {
            // Conversion is offered only for a loaded meta class root while no work is running.
            command.Enabled = !QueryMode && RootObject != null && !IsBusy;
        }

        /// <see cref="ICommandHandler.Run" />
        /// <remarks>Overridden to execute behaviour.</remarks>
        Task ICommandHandler<ConvertToQueryCommandDefinition>.Run(Command command)
        {
            // Runs the one-step confirmation coroutine and converts, without a dropped property,
            // unless that step reported cancellation.
            Coroutine.BeginExecute(CanConvertToQuery(RootObject as MetaClassViewModel)
                                       .GetEnumerator(),
                                   context: null,
                                   callback: (s, e) => ConvertToQuery(!e.WasCancelled, null));
            // Returns before the coroutine completes; the conversion happens in its callback.
            return TaskUtility.Completed;
        }
        #endregion

        #region Bulk Editor Stuff
        /// <summary>
        /// Gets or sets the SfDataGridColumns of the viewmodel
        /// </summary>
        public Columns SfDataGridColumns { get; set; }

        /// <summary>
        /// Gets or sets the Columns of the viewmodel.
        /// </summary>
        public ObservableCollection<GridColumn> Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }

        /// <summary>
        /// The setter takes the collection-changed handler off a replaced collection and attaches
        /// it to the new one, so user removals keep producing undo actions after a swap.
        /// </summary>
        public BindableCollection<InstanceViewModel> Content
        {
            get
            {
                if (_content == null)
                {
                    _content = new BindableCollection<InstanceViewModel>();

                    _content.CollectionChanged += OnContentCollectionChanged;
                }

                return _content;
            }
            set
            {
                if (_content != null &&
                    !ReferenceEquals(_content, value))
                {
                    _content.CollectionChanged -= OnContentCollectionChanged;
                }

                if (value != null)
                {
                    value.CollectionChanged += OnContentCollectionChanged;
                }

                _content = value;
            }
        }

        /// <summary>
        /// Returns the default collection view of Content and rebuilds it on every read: groups and
        /// sorts are cleared, DoFilter is set again, and each grouped property adds a group level
        /// plus an ascending sort in list order. For example, grouping by Type then Status groups
        /// and sorts by Type first, then Status.
        /// </summary>
        public ICollectionView ContentView
        {
            get
            {
                ICollectionView cv = CollectionViewSource.GetDefaultView(Content);

                cv.GroupDescriptions.Clear();
                cv.SortDescriptions.Clear();
                cv.Filter = DoFilter;

                foreach (var grouping in GroupedProperties)
                {
                    cv.GroupDescriptions.Add(new PropertyGroupDescription(grouping.Property));
                    cv.SortDescriptions.Add(new SortDescription(grouping.Property, ListSortDirection.Ascending));
                }

                return cv;
            }
        }

        /// <summary>
        /// Created empty on first access; the setter raises change notification so bindings pick up
        /// the new list.
        /// </summary>
        public virtual List<GroupablePropertyViewModel> GroupableProperties
        {
            get { return _groupableProperties ?? (_groupableProperties = new List<GroupablePropertyViewModel>()); }
            set
            {
                _groupableProperties = value;
                NotifyOfPropertyChange(() => GroupableProperties);
            }
        }

        private List<GroupablePropertyViewModel> m_groupedProperties;

        /// <summary>
        /// The setter applies the new grouping by reading ContentView, which rebuilds the groups,
        /// and then refreshing it.
        /// </summary>
        public List<GroupablePropertyViewModel> GroupedProperties
        {
            get { return m_groupedProperties ?? (m_groupedProperties = new List<GroupablePropertyViewModel>()); }
            set
            {
                m_groupedProperties = value;

                ContentView.Refresh();
            }
        }

        private List<GroupablePropertyViewModel> _groupableProperties;

        private string _filter;

        /// <summary>
        /// The setter refreshes ContentView, which re-runs DoFilter over every row.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                ContentView.Refresh();
            }
        }
        #endregion

        /// <summary>
        ///     Child classes have to overwrite this method if an update should only affect 
        ///     columns while instances remain the same.
        /// </summary>
        public override void Refresh()
        {
            // Only announces RootObject again so bindings re-read it; nothing is reloaded.
            NotifyOfPropertyChange(() => RootObject);
        }




        /// <summary>
        /// Empties rows first, then the dispatcher-bound state, then replaces the situation and
        /// drops the root under lock(this), the same lock that guards Situation in MergeChanges,
        /// ShowSituation and OnSituationUpdate. Bindings are told the root changed at the end.
        /// </summary>
        protected async Task Clear()
        {
            await ClearContent();

            // Grouping, query items, sub roots and columns are bound to the view, so they are
            // reset on the UI thread.
            await Application.Current.Dispatcher.InvokeAsync(() =>
           {
               // Assigning GroupedProperties refreshes ContentView, so the old grouping disappears
               // along with the rows.
               GroupedProperties = new List<GroupablePropertyViewModel>();
               GroupableProperties = new List<GroupablePropertyViewModel>();
               _queryItemObjects?.Clear();
               lock (_subContentLock)
                   _subRootObjects?.Clear();

               _columns?.Clear();
               // Raised after the column collection is emptied, so subscribers see no columns.
               OnColumnsCleared(this);
           });

            lock (this)
            {
                Situation = new Situation();
                _rootObject = null;
            }

            NotifyOfPropertyChange(() => RootObject);
        }

        protected async Task ClearContent()
        {
            // Rows and the index are cleared together on the UI thread under _instanceLock.
            // Clearing raises a Reset notification, which OnContentCollectionChanged ignores, so
            // no undo is recorded.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                lock (_instanceLock)
                {
                    _content?.Clear();
                    _instances.Clear();
                }
            });
        }

        /// <summary>
        /// Loads in a fixed order: root details, derivates, the parent chain, instances, columns,
        /// then a refresh. A null root returns at once. On cancellation the whole document is
        /// cleared and the exception rethrown; the finally block then resets the root's busy flag,
        /// checking for null because Clear may have dropped the root, and removes the busy token.
        /// </summary>
        protected async Task LoadRootStructure(CancellationToken? cancelToken)
        {
            NotifyOfPropertyChange(() => RootObject);

            if (RootObject == null)
                return;

            RootObject.IsBusy = true;

            Guid token = AddBusyToken("LoadRootStructure");

            // Cancellation is caught here and handled after the try block: the document is cleared
            // and the same exception thrown on.
            Exception oce = null;

            try
            {
                try
                {
                    IInstancesViewModel smv = RootObject;
                    ((ElementViewModel)smv).Worksheet = this;
                    await RootObject.LoadDetails(cancelToken: cancelToken, propagate: true);
                    if (cancelToken != null)
                        cancelToken.Value.ThrowIfCancellationRequested();

                    SmartModelChangeLog changes = new SmartModelChangeLog(true);

                    // Only a meta class root contributes derivates here; a query root adds nothing
                    // at this step.
                    if (RootObject is MetaClassViewModel)
                    {
                        changes.AddRange(((MetaClassViewModel)RootObject).LoadDerivates());
                    }
                    // The change log is queued rather than applied directly, with the flags asking
                    // for dispatcher use and queuing while busy.
                    QueueChanges(changes, useDispatcher: true, queueIfBusy: true);

                    if (cancelToken != null)
                        cancelToken.Value.ThrowIfCancellationRequested();

                    // The class whose parent chain is walked: the root class itself, or the filter
                    // class of a query root.
                    SMMetaClass derivate = null;
                    if (smv is MetaClassViewModel)
                    {   
                        derivate = smv.SmartModel as SMMetaClass;
                    }
                    else if( smv is QueryViewModel)
                    {
                        var q = ((QueryViewModel)smv).SmartModel as SMQuery;
                        derivate = q.FilterClass;
                    }

                    SMMetaClass parent = derivate.Parent;
                    // Walks up the ancestors. Each ancestor without direct dependencies is loaded
                    // through a temporary MetaClassViewModel, without propagation, and the loaded
                    // model replaces it in the child's Parent link. For example, a Pump class
                    // whose unloaded parent is Equipment gets the loaded Equipment as Parent, and
                    // the walk continues with that Equipment's parent.
                    while (parent != null)
                    {
                        if (cancelToken != null)
                            cancelToken.Value.ThrowIfCancellationRequested();

                        if (!parent.AreDirectDependenciesSpecified)
                        {
                            MetaClassViewModel vm = new MetaClassViewModel(RootObject.Source, parent, this);
                            await vm.LoadDetails(cancelToken: cancelToken, propagate: false);
                            parent = vm.SmartModel;
                        }

                        if (derivate != null)
                        {
                            derivate.Parent = parent;
                        }


                        derivate = parent;
                        parent = parent?.Parent;
                    }

                    if (cancelToken != null)
                        cancelToken.Value.ThrowIfCancellationRequested();

                    // The root's instances are loaded and queued the same way as the derivates.
                    changes = RootObject.LoadInstances();
                    QueueChanges(changes, useDispatcher: true, queueIfBusy: true);

                    if (cancelToken != null)
                        cancelToken.Value.ThrowIfCancellationRequested();

                    // Columns are built last; this call waits until the view is attached.
                    await UpdateColumns(cancelToken);

                    RequestRefresh();
                }
                catch (OperationCanceledException canceled)
                {
                    oce = canceled;
                }

                if (oce != null)
                {
                    await Clear();
                    throw oce;
                }
            }
            finally
            {
                if (RootObject != null)
                {
                    RootObject.IsBusy = false;
                }
                RemoveBusyToken(token);
            }

        }

        /// <summary>
        /// Reconciles SubRootObjects with the given derivates by SoftEquals. A match keeps its view
        /// model, and with it its selection, and only takes the new model; unmatched derivates get
        /// new view models using the root's source, or Local without a root; leftovers are removed.
        /// For example, sub roots {A, B} and derivates {B, C} give B updated, C added and A
        /// removed.
        /// </summary>
        protected void UpdateSubRoots(IEnumerable<SMMetaClass> derivates)
        {
            lock (_subContentLock)
            {
                List<MetaClassViewModel> remove = new List<MetaClassViewModel>(SubRootObjects);

                foreach (SMMetaClass item in derivates)
                {
                    MetaClassViewModel vm = SubRootObjects.FirstOrDefault(m => m.SmartModel.SoftEquals(item));

                    if (vm == null)
                    {
                        vm = new MetaClassViewModel(RootObject?.Source ?? Source.Local, item, this);
                        SubRootObjects.Add(vm);
                    }
                    else
                    {
                        remove.Remove(vm);
                        vm.SmartModel = item;
                    }
                }

                foreach (MetaClassViewModel x in remove)
                {
                    SubRootObjects.Remove(x);
                }
            }
        }

        /// <summary>
        /// The list is cleared first and then rebuilt from the query items, so the lookup below
        /// finds only entries added earlier in this same loop; a SoftEquals duplicate in the input
        /// updates that entry instead of adding a second.
        /// </summary>
        protected void UpdateSubRoots(IEnumerable<SMQueryItem> queryItems)
        {
            lock (_subContentLock)
            {
                QueryItemObjects.Clear();
                foreach (SMQueryItem item in queryItems)
                {
                    QueryItemViewModel vm = QueryItemObjects.FirstOrDefault(m => m.SmartModel.SoftEquals(item));

                    if (vm == null)
                    {
                        vm = new QueryItemViewModel( item);
                        QueryItemObjects.Add(vm);
                    }
                    else
                    {
                        vm.SmartModel = item;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh column set, one template column per meta property in list order, and
        /// replaces SfDataGridColumns with it.
        /// </summary>
        protected void UpdateSfDataGridColumns(List<SMMetaProperty> metaProperties)
        {
            Columns sfCols = new Columns();
            foreach (SMMetaProperty prop in metaProperties)
            {
                GridTemplateColumn col = CreateSfDataGridColumnFromProperty(prop);
                sfCols.Add(col);
            }
            SfDataGridColumns = sfCols;
        }

        /// <summary>
        /// Header is the property's Description, or its Name when the description is blank.
        /// MappingName binds to the row's PropertyMap indexer by name; for example, property TAG
        /// maps to "PropertyMap[TAG]". Read-only status sets both IsReadOnly and AllowEditing.
        /// Templates are chosen against the view, which is why column building waits for view
        /// attachment. Reference-typed properties cannot be filtered.
        /// </summary>
        private GridTemplateColumn CreateSfDataGridColumnFromProperty(SMMetaProperty property)
        {
            GridTemplateColumn col = new GridTemplateColumn();
            col.HeaderText = string.IsNullOrWhiteSpace(property.Description) ? property.Name : property.Description;
            col.MappingName = string.Format("PropertyMap[{0}]", property.Name);
            col.SortMode = DataReflectionMode.Value;
            col.IsReadOnly = property.ReadOnly;
            col.AllowEditing = !property.ReadOnly;
            col.HeaderTemplate = new HeaderTemplateSelector().SelectTemplate(property, this.GetView() as DependencyObject);

            col.CellTemplate = new CellContentTemplateSelector().SelectTemplate(property, this.GetView() as DependencyObject);

            col.EditTemplate = new CellEditorTemplateSelector().SelectTemplate(property, this.GetView() as DependencyObject);
            col.SetCellBoundValue = true;
            col.UseBindingValue = true;
            col.AllowFiltering = PropertyTypes.REFERENCE_PROPERTY_TYPE !=  property.DataType.CYVIVEXValue;
            col.ColumnFilter = ColumnFilter.DisplayText;
            col.GroupMode = DataReflectionMode.Value;
            return col;
        }

        /// <summary>
        /// Takes the meta properties of the root's meta class; with no meta class the list stays
        /// empty and an empty column set is built.
        /// </summary>
        protected async Task UpdateColumns(CancellationToken? cancelToken)
        {
            List<SMMetaProperty> allMetaproperties = new List<SMMetaProperty>();
            SMMetaClass smc = RootObject.MetaClass;

            if (smc != null)
            {
                allMetaproperties.AddRange(smc.AllMetaProperties()
                                                    .Select(m => m.MetaProperty));
            }

            await UpdateColumns(cancelToken, allMetaproperties);
        }

        /// <summary>
        /// Ends only once the columns have been rebuilt on the dispatcher.
        /// </summary>
        protected async Task UpdateColumns(CancellationToken? cancelToken, List<SMMetaProperty> metaProperties)
        {
            // Column templates are chosen against the view, so column building waits until the
            // view is attached, polling every 20 ms and checking the token after each wait.
            while (!_viewAttached)
            {
                await Task.Delay(20);
                if (cancelToken != null)
                    cancelToken.Value.ThrowIfCancellationRequested();
            }

            if (cancelToken != null)
                cancelToken.Value.ThrowIfCancellationRequested();

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                InternalUpdateColumns(cancelToken, metaProperties);
            });
        }
        /// <summary>
        /// Order matters: the fixed-column pass rearranges the column set just rebuilt, and
        /// ColumnsLoaded is raised only after both steps.
        /// </summary>
        private void InternalUpdateColumns(CancellationToken? cancelToken, List<SMMetaProperty> metaProperties)
        {
            UpdateSfDataGridColumns(metaProperties);
            UpdateFixedSfDataGridColumns(metaProperties);
            OnColumnsLoaded(this);
        }

        /// <summary>
        /// Columns moved to the front by the last UpdateFixedSfDataGridColumns run, in settings
        /// order.
        /// </summary>
        List<Syncfusion.UI.Xaml.Grid.GridColumn> _sfDataGridFixedColumns = new List<Syncfusion.UI.Xaml.Grid.GridColumn>();
        /// <summary>
        /// The number of fixed columns that UpdateFixedSfDataGridColumns placed at the front.
        /// </summary>
        public int FixedColumnCount { get { return _sfDataGridFixedColumns.Count; } }



        /// <summary>
        /// For each name in the FixedColumns setting, in order, a matching meta property's column
        /// is moved to, or created at, the next front position, and its header becomes the
        /// property's DisplayText. Names with no matching property are skipped and take no
        /// position. For example, settings [NAME, DESCR, X] with no X property put NAME at 0 and
        /// DESCR at 1, and FixedColumnCount becomes 2.
        /// </summary>
        private void UpdateFixedSfDataGridColumns(List<SMMetaProperty> metaProperties)
        {
            _sfDataGridFixedColumns.Clear();

            int cnt = 0;
            foreach (string p in CYVIVEX.SmartModelling.UI.Content.Properties.BulkEditor.Default.FixedColumns)
            {
                SMMetaProperty mp = metaProperties.FirstOrDefault(a => a.Name == p);
                if (mp != null)
                {
                    // Columns are matched by the same PropertyMap mapping name that
                    // CreateSfDataGridColumnFromProperty assigns.
                    Syncfusion.UI.Xaml.Grid.GridColumn existing = SfDataGridColumns.FirstOrDefault(c => c.MappingName == (string.Format("PropertyMap[{0}]", p)));
                    if (existing == null)
                    {
                        existing = CreateSfDataGridColumnFromProperty(mp);
                        SfDataGridColumns.Insert(cnt, existing);
                    }
                    else
                    {
                        // The fixed column's header is set from DisplayText, unlike the
                        // description-or-name header the other columns get.
                        existing.HeaderText = mp.DisplayText;
                        SfDataGridColumns.Remove(existing);
                        SfDataGridColumns.Insert(cnt, existing);
                    }
                    _sfDataGridFixedColumns.Add(existing);
                    cnt++;
                }
            }
        }

        /// <summary>
        /// Collects the desired instances, first the root's, then those of each selected sub root
        /// outside query mode, and reconciles Content with them; rows no pass wanted are then
        /// removed from Content and the index. The pass is bracketed by ContentLoading and
        /// ContentLoaded, so these removals create no undo actions. Any exception is held until the
        /// busy token is gone and ContentLoaded raised, then rethrown.
        /// </summary>
        protected void UpdateContent(CancellationToken? cancelToken)
        {

            Exception error = null;
            Guid token = AddBusyToken("UpdateContent");
            OnContentLoading(this);
            try
            {


                List<InstanceViewModel> desiredInstances = new List<InstanceViewModel>();

                if (RootObject != null)
                {
                    desiredInstances.AddRange(RootObject?.Instances);
                }
                // The first pass passes null, so the surplus starts as a copy of all current rows;
                // every desired row found removes itself from it.
                var surplus = UpdateContentAndSurplus(null, desiredInstances, cancelToken);

                if (!QueryMode)
                {

                    // The sub root passes share the same surplus list, so a row wanted by the root
                    // or by any selected sub root survives.
                    lock (_subContentLock)
                    {
                        foreach (MetaClassViewModel subRootObject in SubRootObjects)
                        {
                            if (subRootObject.IsSelected)
                            {
                                desiredInstances = new List<InstanceViewModel>(subRootObject.Instances);
                                UpdateContentAndSurplus(surplus, desiredInstances, cancelToken);
                            }
                        }
                    }
                }
                // Anything still in surplus was desired by no pass and is removed while
                // _contentLoading is still true.
                foreach (var item in surplus)
                {
                    Content.Remove(item);
                    _instances.Remove(item.SmartModel.UBIKID);
                }
                surplus.Clear();
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                RemoveBusyToken(token);
                OnContentLoaded(this);
            }
            if (error != null)
            {
                throw error;
            }
        }


        /// <summary>
        /// Under _instanceLock, merges desired instances into Content and returns the surplus,
        /// created from Content when null. When Content is empty, all desired rows are added and
        /// indexed at once. Otherwise a desired row whose UBIKID is indexed updates the existing
        /// row's SmartModel and leaves the surplus, and new rows are indexed and appended in one
        /// AddRange. For example, Content {A, B} with desired {B', C} gives B the model of B',
        /// appends C, and returns surplus {A}.
        /// </summary>
        protected List<InstanceViewModel> UpdateContentAndSurplus(
            List<InstanceViewModel> surplus,
            ICollection<InstanceViewModel> desired,
            CancellationToken? cancelToken = null)
        {
            List<InstanceViewModel> notPresent = new List<InstanceViewModel>();
            lock (_instanceLock)
            {

                if (surplus == null)
                {
                    surplus = new List<InstanceViewModel>(Content);
                }

                if (desired != null)
                {
                    if (Content.Count == 0)
                    {
                        Content.AddRange(desired);
                        desired.Apply(i => _instances.Add(i.SmartModel.UBIKID, i));
                    }
                    else
                    {
                        // In this path a UBIKID repeated within desired is indexed by its first
                        // occurrence; the second then finds that row and only updates its model.
                        foreach (InstanceViewModel item in desired)
                        {
                            if (cancelToken != null)
                                cancelToken.Value.ThrowIfCancellationRequested();

                            var existing = AddOrGetInstance(item);

                            if (existing != null)
                            {
                                existing.SmartModel = item.SmartModel;
                                surplus.Remove(existing);
                            }
                            else
                            {
                                notPresent.Add(item);
                            }
                        }

                        if (notPresent.Count > 0)
                        {
                            Content.AddRange(notPresent);
                        }
                    }
                }

            }

            return surplus;
        }

        /// <summary>
        /// Returns the indexed row with the item's UBIKID. If none exists it indexes the item and
        /// returns null, leaving the caller to add the item to Content.
        /// </summary>
        protected InstanceViewModel AddOrGetInstance(InstanceViewModel item)
        {
            InstanceViewModel ret = null;
            _instances.TryGetValue(item.SmartModel.UBIKID, out ret);
            if (ret == null)
            {
                _instances.Add(item.SmartModel.UBIKID, item);
            }
            return ret;
        }
        #region Equals and GetHashCode implementation

        /// <summary>
        /// Two bulk editors are equal when their DisplayName strings are equal, compared ordinally,
        /// whatever they show. GetHashCode hashes the same name, with 0 for null, so the two stay
        /// consistent.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as BulkEditorViewModel;

            return other != null && string.Equals(DisplayName, other.DisplayName);
        }


        public override int GetHashCode()
        {
            return DisplayName != null ? DisplayName.GetHashCode() : 0;
        }

        #endregion

        #region IDragable/IDropable implementation

        /// <summary>
        /// The drop target accepts IDragable payloads; PostCheckData below accepts any non-null
        /// one.
        /// </summary>
        public Type DataType
        {
            get { return typeof(IDragable); }
        }


        public string DataFormat
        {
            get { return null; }
        }

        public bool PostCheckData(object data)
        {
            return data != null;
        }

        public void TargetLeft()
        {

        }


        /// <summary>
        /// Handles a dropped smart model view model. A meta class or query makes the result of its
        /// Clone the new root, which starts a full reload through the RootObject setter. A property
        /// is first turned into its meta property, and a meta property either becomes a query item
        /// in query mode or offers conversion of the current class into a query with that property.
        /// </summary>
        public void Drop(object sender, object data, int index = -1, double x = 0, double y = 0)
        {
            var dataTypes = ((IDragable)data).DataType;
            // Acts only if one of the payload's declared types derives from SmartModelViewModel;
            // other drops are ignored.
            if (dataTypes.Exists(a => a.IsSubclassOf(typeof(SmartModelViewModel))))
            {
                SMObject sm = ((SmartModelViewModel)data).SmartModel;
                if (sm != null)
                {
                    if (sm is SMMetaClass)
                    {
                        var msm = sm.Clone() as SMMetaClass;
                        RootObject = new MetaClassViewModel(
                          ((SmartModelViewModel)data).Source,
                          msm,
                          this);
                    }

                    if (sm is SMQuery)
                    {
                        var msm = sm.Clone() as SMQuery;
                        RootObject = new QueryViewModel(
                          ((SmartModelViewModel)data).Source,
                          msm,
                          this);
                    }


                    // Turning a property into its meta property lets it follow the meta property
                    // path below.
                    if (sm is SMProperty)
                    {
                        sm = ((SMProperty)sm).MetaProperty;
                    }

                    if (sm is SMMetaProperty)
                    {
                        if (QueryMode)
                        {                          
                            AddQueryItem(RootObject.SmartModel as SMQuery, sm as SMMetaProperty);
                        }
                        else
                            Coroutine.BeginExecute(
                                CanConvertToQuery(RootObject as MetaClassViewModel).GetEnumerator(),
                                context: null,
                                callback: (s, e) => ConvertToQuery(!e.WasCancelled, sm as SMMetaProperty));

                    }
                }


            }
        }



        /// <summary>
        /// A one-step Caliburn coroutine; its completion callback sees WasCancelled set when the
        /// ConvertToQueryResult step is cancelled.
        /// </summary>
        private IEnumerable<IResult> CanConvertToQuery(MetaClassViewModel metaClass)
        {
            yield return new ConvertToQueryResult(metaClass);
        }

        /// <summary>
        /// Does nothing when convert is false.
        /// </summary>
        private void ConvertToQuery(bool convert, SMMetaProperty metaProperty)
        {
            if (convert)
            {
                // The new query filters on the current class and starts with all of that class's
                // instances. It opens in a new editor, and a dropped property, when one is given,
                // becomes the first query item.
                var query = SmartModelFactory.CreateQuerySmartModel(Guid.NewGuid(), SmartModelerObjectService.GetSettingForNewObject(typeof(SMQuery)).NamespaceResult, SmartModelerObjectService.GetSettingForNewObject(typeof(SMQuery)).NameResult, $"Query for {RootObject.SmartModel.Description}", RootObject.SmartModel as SMMetaClass);
                query.Instances.AddAll(query.FilterClass.Instances);
                var vm = new QueryViewModel(Source.Local, query, this);

                // The class is exported NonShared, so this IoC request yields a fresh editor
                // rather than this one.
                var vmBE = IoC.Get<IBulkEditorModule>() as WorksheetViewModel;
                // The new document takes the query view model's name as its worksheet name.
                vmBE.WorksheetName = vm.Name;

                IoC.Get<IShell>().OpenDocument(vmBE);

                var bevm = vmBE as BulkEditorViewModel;
                // Setting RootObject starts the new editor's background clear and load; when a
                // property was dropped, it is then added as the first query item.
                bevm.RootObject = vm;
                if (metaProperty != null)
                    bevm.AddQueryItem(query, metaProperty);
            }
        }
        #endregion
        #region Base Overrides to share methods with BulkEditor and ContentView

        /// <see cref="WorksheetViewModel.SetElements" />
        public override async Task SetElements(ICollection<ViewModelBase> value)
        {
            // Restores from a list whose first element is the root and whose remaining entries may
            // be its derivates. The root is set on the field directly, bypassing the setter's
            // clear. A meta class root then takes as sub roots the list entries equal to its
            // derivates, and the structure is loaded. A successful load leaves the document
            // unchanged; cancellation clears it. Anything other than a non-empty List is ignored.
            if (value is List<ViewModelBase> && value.Count > 0)
            {
                var list = (List<ViewModelBase>)value;
                var root = (IInstancesViewModel)list[0];
                _rootObject = root;

                if (root is MetaClassViewModel)
                {
                    foreach (var derivate in ((MetaClassViewModel)root).SmartModel.Derivates)
                    {
                        MetaClassViewModel dvm = (MetaClassViewModel)list.FirstOrDefault(vm => vm is MetaClassViewModel && ((MetaClassViewModel)vm).SmartModel.Equals(derivate));
                        if (dvm != null)
                        {
                            SubRootObjects.Add(dvm);
                        }

                    }
                }
                try
                {
                    var cancelToken = this.FetchCancellationToken();
                    await LoadRootStructure(cancelToken);
                    // set this document to unchanged
                    IsDirty = false;
                }
                catch (OperationCanceledException)
                {
                    await Clear();
                }
            }
        }

        /// <see cref="WorksheetViewModel.GetElements" />
        public override List<ViewModelBase> GetElements()
        {
            // Produces the same layout SetElements reads back: the root first, then the sub roots
            // in order. The first entry is null when there is no root.
            var list = new List<ViewModelBase>();
            list.Add(RootObject as ViewModelBase);
            list.AddRange(SubRootObjects);

            return list;
        }



        /// <see cref="WorksheetViewModel.GetNewWorksheetInstance" />
        protected override WorksheetViewModel GetNewWorksheetInstance(string title)
        {
            // The NonShared export gives a new editor each time; it gets the title and this
            // document's parent.
            WorksheetViewModel wsm = IoC.Get<IBulkEditorModule>() as WorksheetViewModel;
            wsm.WorksheetName = title;
            wsm.Parent = Parent;
            return wsm;
        }

        /// <summary>
        /// Re-binds the root view model to the situation's SoftEquals match of its model, rebuilds
        /// sub roots from the class's derivates (or query items from the query) and reconciles the
        /// rows. Cancellation clears the rows and is rethrown; any other exception is posted as a
        /// critical UI message instead of being thrown.
        /// </summary>
        protected async Task InternalShowSituation(Situation situation, CancellationToken? cancelToken)
        {
            try
            {
                if (RootObject != null)
                {
                    var root = situation.AllModels.FindSoftEquivalent(RootObject.SmartModel);
                    if (root is SMQuery)
                    {
                        var vm = (QueryViewModel)RootObject;
                        // The model is swapped only when the found model is a different object
                        // from the current one.
                        if (vm.SmartModel != root)
                        {
                            vm.SmartModel = (SMQuery)root;
                        }
                    }
                    if (root is SMMetaClass)
                    {
                        var vm = (MetaClassViewModel)RootObject;
                        if (vm.SmartModel != root)
                        {
                            vm.SmartModel = (SMMetaClass)root;
                        }
                    }

                    if (!QueryMode)
                    {
                        var smc = (SMMetaClass)(RootObject.SmartModel);
                        var subRoots = smc.Derivates;
                        UpdateSubRoots(subRoots);
                    }
                    else
                    {
                        var q = (SMQuery)(RootObject.SmartModel);
                        var subRoots = q.QueryItems;
                        UpdateSubRoots(subRoots);
                    }
                    this.UpdateContent(cancelToken);
                }
            }
            catch (Exception e)
            {
                if (e is OperationCanceledException)
                {
                    await ClearContent();
                    throw e;
                }

                SmartModelerUIService.PostSmartMessage(this, e.Message, SmartModelerUIService.SmartMessageItemType.CriticalError, e.Source);
            }
        }

        /// <see cref="WorksheetViewModel.ShowSituation" />
        public override async Task ShowSituation(Situation situation, Source primarySource, CancellationToken? token, string worksheetInfo = null)
        {
            // The situation is stored under the same lock that Clear and MergeChanges use, and the
            // root structure is then reloaded.
            lock (this)
            {
                Situation = situation;
            }
            await LoadRootStructure(token);
        }

        /// <see cref="WorksheetViewModel.CreateChangeQueue" />
        protected override SmartModelChangeLog CreateChangeQueue()
        {
            return new SmartModelChangeLog(false);
        }

        /// <see cref="WorksheetViewModel.MergeChanges" />
        protected override void MergeChanges(SmartModelChangeLog changed)
        {
            // Only instances, meta classes, meta properties, queries and query items that were not
            // also removed count as added.
            SMCollection<SMObject> removed = changed.RemovedModels;
            SMCollection<SMObject> added = changed.FindAll(m => (m is SMInstance
                                                                    || m is SMMetaClass
                                                                    || m is SMMetaProperty
                                                                    || m is SMQuery
                                                                    || m is SMQueryItem) && !removed.Contains(m));

            lock (this)
            {
                // When the situation is empty, the added models are inserted with soft-equality
                // matching switched off, and it is switched on afterwards. Otherwise removed
                // models are taken out before the added ones go in, using the collection's current
                // matching setting.
                if (Situation.AllModels.Count == 0)
                {
                    Situation.AllModels.UseSoftEqualsOnAddOrRemove = false;
                    Situation.AllModels.AddAll(added);
                    Situation.AllModels.UseSoftEqualsOnAddOrRemove = true;
                }
                else
                {
                    Situation.AllModels.RemoveAll(removed);
                    Situation.AllModels.AddAll(added);
                }
            }
        }

        /// <see cref="WorksheetViewModel.OnSituationUpdate" />
        public override async Task OnSituationUpdate(Document sender, Situation s, CancellationToken? cancelToken)
        {
            // The situation is replaced under lock(this) before it is shown, so readers holding
            // the lock see either the old or the new one.
            lock (this)
            {
                Situation = s;
            }


            await InternalShowSituation(s, cancelToken).ConfigureAwait(false);

        }


        /// <summary>
        /// Returns true for a meta class that is neither the root nor already a sub root, compared
        /// with SoftEquals, and for any model of none of the nine listed kinds. For example, the
        /// root's own class gives false, an unrelated meta class true, and an SMInstance false.
        /// </summary>
        public override Predicate<SMObject> GetFilterPredicate()
        {
            return model =>
                   (model != null
                    && model is SMMetaClass
                    && !model.SoftEquals(RootObject?.SmartModel)
                    && SubRootObjects.FirstOrDefault(element => model.SoftEquals((element)?.SmartModel)) == null)
                   || (model is SMClassification == false
                       && model is SMMetaClass == false
                       && model is SMInstance == false
                       && model is SMQuery == false
                       && model is SMMetaProperty == false
                       && model is SMSelectiveList == false
                       && model is SMSelectiveItem == false
                       && model is SMUnit == false
                       && model is SMUnitItem == false);
        }
        #endregion


        /// <see cref="WorksheetViewModel.OnConfirmed" />
        public override void OnConfirmed()
        {
            // After the base confirmation, every row, every sub root and the root, when present,
            // are marked as saved to the project.
            base.OnConfirmed();

            foreach (var instanceViewModel in Content)
            {
                instanceViewModel.OnSavedToProject();
            }

            foreach (var subRootObject in SubRootObjects)
            {
                subRootObject.OnSavedToProject();
            }

            ((SmartModelViewModel)RootObject)?.OnSavedToProject();
        }

        /// <see cref="WorksheetViewModel.PrepareReleaseResult" />
        protected override void PrepareReleaseResult(
            WorksheetViewModel newViewModel,
            Situation result,
            Source primarySource,
            CancellationToken? token)
        {
            // Gives the new document a fresh root view model of the same kind, bound to the result
            // model that SoftEquals the current root's model and using the primary source. It is
            // written to the field directly, so the setter's clear and background reload do not
            // run. With no match, the new root's model is null.
            base.PrepareReleaseResult(newViewModel, result, primarySource, token);

            if (_rootObject is MetaClassViewModel)
            {
                SMMetaClass rootMC = (SMMetaClass)result.AllModels
                    .FirstOrDefault(m => m.SoftEquals(_rootObject.SmartModel));


                var selectedMC = new MetaClassViewModel(primarySource, newViewModel);

                selectedMC.SmartModel = rootMC;

                ((BulkEditorViewModel)newViewModel)._rootObject = selectedMC;
            }
            else if (_rootObject is QueryViewModel)
            {
                SMQuery rootQuery = (SMQuery)result.AllModels
                    .FirstOrDefault(m => m.SoftEquals(_rootObject.SmartModel));

                var selectedQuery = new QueryViewModel(primarySource, newViewModel);

                selectedQuery.SmartModel = rootQuery;

                ((BulkEditorViewModel)newViewModel)._rootObject = selectedQuery;
            }
        }

        /// <see cref="WorksheetViewModel.OnSettingsRequested" />
        protected override void OnSettingsRequested()
        {
            // Opens the settings page of the bulk editor, which holds options such as the fixed
            // column list.
            SmartModelerUIService.NavigateToSettings(typeof(BulkEditorSettingsViewModel));
        }
    }
}
