/*
 * Wraps one content object of a Context as a tree node. The node tracks that object's changed and
 * saved state through its events. On request it loads its child objects and the meta classes that
 * may be added as children. The constructor resolves the ContentClass behind the smart model and
 * hooks its events. LoadChildObjects collects child and meta class smart models on a worker
 * thread. It then rebuilds Children and PossibleChildren on the UI thread, releasing the replaced
 * nodes first. AddNewChild creates an instance of a chosen meta class under this object and
 * reloads both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using CYVIVEX.Content;
using CYVIVEX.Content.ACM;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.Common;
using CYVIVEX.SmartModelling.Common.CommonAccess;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.Common.Provider;
using CYVIVEX.SmartModelling.UI.Modules.Pickers;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.SmartModelling.UI.ViewModel;

namespace CYVIVEX.SmartModelling.UI.Content.ViewModel
{
    public class ContentViewModel : PickerItemViewModel
    {
        private Context _context = null;
        private ContentClass _content = null;
        private BindableCollection<PickerItemViewModel> _possibleChildren = new BindableCollection<PickerItemViewModel>();

        public ContentViewModel(Context context, SMInstance instance)
            : base(instance)
        {
            _context = context;
            InstanceSmartModelProvider provider = new InstanceSmartModelProvider();
            // When no ContentClass matches, no events are hooked, and LoadChildObjects does
            // nothing for this node.
            _content = provider.FindCYVIVEXObject(_context.Environment, SmartModel) as ContentClass;
            if (_content != null)
            {
                _content.ObjectChanged += _content_ObjectChanged;
                _content.Saved += _content_Saved;
            }
        }

        private void _content_Saved(BaseClass sender)
        {
            // After a save, the smart model is rebuilt from the saved object so the node shows its
            // stored values, and the changed mark is cleared.
            SmartModel = SmartModelFactory.CreateInstanceSmartModel((ContentClass)sender, SmartModelFactory.CreateMetaClassSmartModel(sender.MetaClass));
            IsChanged = false;
        }

        private void _content_ObjectChanged(BaseClass sender)
        {
            // The node stays marked as changed until the content object reports itself saved.
            IsChanged = !sender.IsSaved();
        }

        /// <summary>
        /// Unhooks the content events, so a node dropped by a reload no longer handles them.
        /// </summary>
        private void ReleaseContent()
        {
            if (_content != null)
            {
                _content.ObjectChanged -= _content_ObjectChanged;
                _content.Saved -= _content_Saved;
            }
        }

        /// <summary>
        /// postLoadAction runs only after both lists are rebuilt, and never when loading fails.
        /// </summary>
        public async Task LoadChildObjects(Action<SmartModelViewModel> postLoadAction, CancellationToken? cancelToken)
        {
            if (_context != null && _content != null)
            {
                await Task<Tuple<List<SMInstance>, List<SMMetaClass>>>.Factory.StartNew(() =>
                {
                    var ret = new Tuple<List<SMInstance>, List<SMMetaClass>>(new List<SMInstance>(), new List<SMMetaClass>());

                    foreach (var item in _context.View.SortedChildren(_content))
                    {
                        // The token is checked once per item. Cancelling faults the worker task,
                        // and ret.Result then rethrows in the UI step, where the catch posts the
                        // message.
                        cancelToken?.ThrowIfCancellationRequested();

                        var model = SmartModelFactory.CreateInstanceSmartModel((ContentClass)item.ContentObject, SmartModelFactory.CreateMetaClassSmartModel(((ContentClass)item.ContentObject).MetaClass));
                        ret.Item1.Add(model);
                    }

                    // The second list holds the meta classes the context view allows as children
                    // of this object's meta class, which are the candidates for AddNewChild.
                    foreach (var metaClass in _context.View.PossibleChildMetaClasses(_content.MetaClass))
                    {
                        cancelToken?.ThrowIfCancellationRequested();

                        var mcModel = SmartModelFactory.CreateMetaClassSmartModel(metaClass);
                        ret.Item2.Add(mcModel);
                    }

                    return ret;
                }).ContinueWith((ret) =>
                {
                    Execute.OnUIThread(async () =>
                        {
                            try
                            {
                                // Replaced child nodes are released before clearing, so their
                                // handlers no longer fire on content events.
                                foreach (var child in Children.OfType<ContentViewModel>())
                                    child.ReleaseContent();
                                Children.Clear();
                                foreach (var item in ret.Result.Item1)
                                {
                                    var vm = new ContentViewModel(_context, item);
                                    // Each child node's details load before the node is added, so
                                    // children appear in SortedChildren order.
                                    await vm.LoadDetails((a, changed, c) => a.IsBusy = false, cancelToken, false);
                                    Children.Add(vm);
                                }

                                PossibleChildren.Clear();
                                foreach (var item in ret.Result.Item2)
                                {
                                    var vm = new PickerItemViewModel(item);
                                    await vm.LoadDetails((a, changed, c) => a.IsBusy = false, cancelToken, false);
                                    PossibleChildren.Add(vm);
                                }

                                postLoadAction?.Invoke(this);
                            }
                            catch (Exception e)
                            {
                                SmartModelerUIService.PostSmartMessage(this, e.Message);
                            }
                        });
                });
            }
        }

        public BindableCollection<PickerItemViewModel> PossibleChildren
        {
            get { return _possibleChildren; }
        }

        public async void AddNewChild(PickerItemViewModel metaClass, CancellationToken? cancelToken)
        {
            // The meta class is looked up in the global environment, not in _context.Environment.
            MetaClass mc = new MetaClassSmartModelProvider().FindCYVIVEXObject(SmartModelerObjectService.CYVIVEXEnvironment, metaClass.SmartModel) as MetaClass;
            if (mc != null)
            {
                // The new instance gets fixed placeholder values for its name and description
                // before the context view attaches it under this object's content.
                RelationalObject child = mc.CreateNewInstance() as RelationalObject;
                child.Name = "Name";
                child.Description = "Description";
                _context.View.AddElement(_content, child as ContentClass);
            }
            // The reload runs even when no meta class was found. Its callback clears this node's
            // busy flag.
            await LoadChildObjects((a => IsBusy = false), cancelToken);
        }
    }
}
