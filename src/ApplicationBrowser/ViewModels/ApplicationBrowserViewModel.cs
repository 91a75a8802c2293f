/*
 * Browses the root objects of one SMContext as a tree of ContentViewModel nodes and saves or
 * discards the environment's unsaved objects through the Confirm and Clear commands. Setting
 * CurrentContext, in the constructor or by dropping a picker item that carries an SMContext,
 * starts LoadRootObjects. That method finds the matching Context on a worker thread, builds one
 * SMInstance per sorted root object, and then rebuilds RootObjects on the UI thread. Selecting a
 * node through the view loads its details and children and makes it the content editor's selected
 * object. AddChild creates a child under that editor selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CYVIVEX.Content;
using CYVIVEX.Content.ACM;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.Common.CommonAccess;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.Common.Provider;
using CYVIVEX.SmartModelling.UI.Common.DragDrop;
using CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor;
using CYVIVEX.SmartModelling.UI.Modules.Pickers;
using CYVIVEX.SmartModelling.UI.Content.ViewModel;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.Modules;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Menus;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.WPF.Gemini.Framework.Threading;
using Caliburn.Micro;
using CYVIVEX.SmartModelling.UI.Commands;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels
{
    /// <summary>
    /// NonShared gives every import its own instance, so each opened browser keeps its own context,
    /// busy flag and root list.
    /// </summary>
    [Export(typeof(ApplicationBrowserViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ApplicationBrowserViewModel : Document, IEnvironmentDependency,
                                               IDropable,
                                               ICommandHandler<ConfirmCommandDefinition>,
                                               ICommandHandler<ClearCommandDefinition>
    {
        #region membervariables
        /// <summary>
        /// _context is the smart model the user chose; _cyvivexContext is the Context resolved from
        /// it on the worker thread and handed to every root node.
        /// </summary>
        private SMContext _context = null;
        private bool _isBusy = false;
        private CYVIVEX.Content.ACM.Context _cyvivexContext = null;
        private BindableCollection<ContentViewModel> _rootObjects = new BindableCollection<ContentViewModel>();
        #endregion

        #region constructors
        /// <summary>
        /// MEF uses this constructor, so an imported browser starts with no context and an empty
        /// tree until a context is dropped on it.
        /// </summary>
        [ImportingConstructor]
        public ApplicationBrowserViewModel() { }

        public ApplicationBrowserViewModel(SMContext context)
        {
            CurrentContext = context;
        }
        #endregion

        #region properties
        public override string DisplayName
        {
            get { return "Application Browser"; }
        }

        private CYVIVEXEnvironment Environment
        {
            get { return SmartModelerObjectService.CYVIVEXEnvironment; }
        }

        /// <summary>
        /// Every assignment reloads the tree, even when the same context is set again.
        /// </summary>
        public SMContext CurrentContext
        {
            get { return _context; }
            set
            {
                // The field must be written before LoadRootObjects runs, because the loader reads
                // _context. Being async void, the loader returns at its first await, so the change
                // notification fires while loading is still under way.
                _context = value;
                LoadRootObjects(null);
                NotifyOfPropertyChange(() => CurrentContext);
            }
        }

        public BindableCollection<ContentViewModel> RootObjects
        {
            get { return _rootObjects; }
        }
        #endregion

        #region methods

        /// <summary>
        /// The token goes only to each node's LoadDetails. The CurrentContext setter always passes
        /// null, so loads it starts cannot be cancelled. With a null context the method does
        /// nothing and leaves the existing tree as it is.
        /// </summary>
        private async void LoadRootObjects(CancellationToken? ct)
        {
            if (_context != null)
            {
                IsBusy = true;
                // The lookup and smart model creation run on the thread pool, and the view models
                // are built afterwards on the UI thread because RootObjects is bound to the view.
                await Task<List<SMInstance>>.Factory.StartNew(() =>
                    {
                        var ret = new List<SMInstance>();
                        _cyvivexContext = new ContextSmartModelProvider().FindCYVIVEXObject(Environment, _context) as CYVIVEX.Content.ACM.Context;
                        // When no Context matches, an empty list is returned, so the tree is
                        // cleared and stays empty.
                        if (_cyvivexContext != null)
                        {
                            foreach (var item in _cyvivexContext.SortedRootObjects())
                            {
                                // Each root's content object is wrapped as an instance smart model
                                // built together with the smart model of its meta class.
                                var itemSMObject = SmartModelFactory.CreateInstanceSmartModel(item.ContentObject as ContentClass, SmartModelFactory.CreateMetaClassSmartModel(((IBaseClass)item.ContentObject).MetaClass as MetaClass));
                                ret.Add(itemSMObject);
                            }
                        }

                        return ret;
                    }).ContinueWith((ret) =>
                    {
                        // The continuation runs whether or not the worker succeeded. If the lookup
                        // threw, reading ret.Result rethrows here, so that failure is posted by
                        // the catch below as well.
                        Execute.OnUIThread(async () =>
                            {
                                try
                                {
                                    _rootObjects.Clear();
                                    foreach (var item in ret.Result)
                                    {
                                        var vm = new ContentViewModel(_cyvivexContext, item);
                                        // Nodes are added one at a time, each after its details
                                        // load, so the tree fills in SortedRootObjects order. The
                                        // callback clears each node's own busy flag.
                                        await vm.LoadDetails((a, changed, c) => a.IsBusy = false, ct, false);
                                        _rootObjects.Add(vm);
                                    }

                                    // The browser's busy flag is cleared only after every root
                                    // node has been added.
                                    IsBusy = false;
                                }
                                catch (Exception e)
                                {
                                    SmartModelerUIService.PostSmartMessage(this, e.Message);
                                }
                            });
                        });
            }
        }

        /// <summary>
        /// Runs on each tree selection change. A null item, such as when the selection is cleared,
        /// is ignored.
        /// </summary>
        public async void SetSelectedItem(ContentViewModel item)
        {
            if (item != null)
            {
                // Without a worksheet the token is null, and loading cannot be cancelled.
                var ct = item.Worksheet?.FetchCancellationToken();
                // Children and possible children load from inside the details callback, and that
                // load clears the node's busy flag. The editor selection is set once LoadDetails
                // completes.
                await item.LoadDetails(async (a, changed, c) => await item.LoadChildObjects(loaded => item.IsBusy = false, ct), ct, false);
                IoC.Get<IContentEditor>().SelectedObject = item;
            }
        }

        /// <summary>
        /// Adds the chosen meta class as a new child of the content editor's selected object, not
        /// of a node passed in. The child list is reloaded inside AddNewChild.
        /// </summary>
        public async void AddChild(PickerItemViewModel item)
        {
            if (item != null)
            {
                var ct = item.Worksheet?.FetchCancellationToken();
                IoC.Get<IContentEditor>().SelectedObject.AddNewChild(item, ct);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        /// <summary>
        /// Together with the empty LoadState and SaveState, this means the browser is not restored
        /// on start and persists nothing.
        /// </summary>
        public override bool ShouldReopenOnStart
        {
            get { return false; }
        }

        public override void LoadState(BinaryReader reader)
        {
        }

        public override void SaveState(BinaryWriter writer)
        {
        }

        public override void TryClose(bool? dialogResult = null)
        {
            base.TryClose(dialogResult);
        }

        /// <summary>
        /// Saves every unsaved object of the environment, not only those under this browser's
        /// context. Without an environment it does nothing.
        /// </summary>
        private void SaveAllData()
        {
            var unsavedObjects = SmartModelerObjectService.CYVIVEXEnvironment?.UnsavedObjects();
            if (unsavedObjects != null)
            {
                unsavedObjects.ShallowSaveAllItems();
            }
        }

        #endregion
        #region interface implementation

        //# ICommandHandler
        Task ICommandHandler<ConfirmCommandDefinition>.Run(Command command)
        {
            // The command is disabled first. Update enables it again while unsaved objects remain.
            command.Enabled = false;
            SaveAllData();
            return TaskUtility.Completed;
        }

        void ICommandHandler<ConfirmCommandDefinition>.Update(Command command)
        {
            // Enabled only while the environment reports unsaved objects; without an environment,
            // or when it returns null, the enabled state is left as it was.
            if (SmartModelerObjectService.CYVIVEXEnvironment?.UnsavedObjects() != null)
                command.Enabled = SmartModelerObjectService.CYVIVEXEnvironment.UnsavedObjects().Count > 0;
        }

        Task ICommandHandler<ClearCommandDefinition>.Run(Command command)
        {
            // Discarding follows the same pattern as Confirm: disable, then drop all unsaved
            // changes.
            command.Enabled = false;
            ClearAllChanges();
            return TaskUtility.Completed;
        }

        /// <summary>
        /// Uses the same enabling rule as the Confirm command.
        /// </summary>
        void ICommandHandler<ClearCommandDefinition>.Update(Command command)
        {
            if (SmartModelerObjectService.CYVIVEXEnvironment?.UnsavedObjects() != null)
                command.Enabled = SmartModelerObjectService.CYVIVEXEnvironment.UnsavedObjects().Count > 0;
        }

        /// <summary>
        /// Discards every unsaved object in the environment. Without an environment it does
        /// nothing.
        /// </summary>
        void ClearAllChanges()
        {
            var unsavedObjects = SmartModelerObjectService.CYVIVEXEnvironment?.UnsavedObjects();
            if (unsavedObjects != null)
            {
                unsavedObjects.ShallowDiscardAllItems();
            }
        }

        //# IDropable
        public Type DataType { get { return typeof(IDragable); } }
        public string DataFormat { get { return null; } }

        public bool CloseWithoutAsking
        {
            get;
            set;
        }

        /// <summary>
        /// Accepts any non-null data, and Drop then decides whether the data is used.
        /// </summary>
        public bool PostCheckData(object data)
        {
            return data != null;
        }

        public void TargetLeft()
        {
        }

        public void Drop(object sender, object data, int index = -1, double x = 0, double y = 0)
        {
            // The dropped object lists the types it can be seen as. Only a PickerItemViewModel is
            // acted on.
            List<Type> dataTypes = (data as IDragable).DataType;
            if (dataTypes.Contains(typeof(PickerItemViewModel)))
            {
                var item = data as PickerItemViewModel;
                if (item != null)
                {
                    // Only a picker item that wraps an SMContext switches the browser. Setting
                    // CurrentContext reloads the whole tree, and every other drop is ignored.
                    if (item.SmartModel is SMContext)
                    {
                        this.CurrentContext = item.SmartModel as SMContext;
                    }
                }
            }
        }
        #endregion
    }
}
