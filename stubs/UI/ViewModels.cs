// Stand-in for the host application's view models: elements, smart models, pickers, instances, properties and queries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using CYVIVEX.SmartModelling.Common;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.Common.SmartModels;
using CYVIVEX.SmartModelling.UI.Common.DragDrop;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.Modules.Worksheet.ViewModels;

namespace CYVIVEX.SmartModelling.UI.ViewModel
{
    public class ExtendedPropertyChangedBase : PropertyChangedBase
    {
    }

    public class ViewModelBase : ExtendedPropertyChangedBase
    {
    }

    public interface IInstanceViewModel
    {
        string DisplayText { get; }

        BindableCollection<PropertyViewModel> Properties { get; }
    }

    public class ElementViewModel : ViewModelBase
    {
        private bool _isSelected;

        public ElementViewModel(Source source, WorksheetViewModel worksheet)
        {
            Source = source;
            Worksheet = worksheet;
        }

        public Source Source { get; private set; }

        public WorksheetViewModel Worksheet { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }
    }

    public class SmartModelViewModel : ElementViewModel, IDragable
    {
        private SMObject _smartModel;
        private bool _isBusy;
        private bool _isChanged;
        private readonly BindableCollection<SmartModelViewModel> _children = new BindableCollection<SmartModelViewModel>();

        public SmartModelViewModel(Source source, SMObject smartModel, WorksheetViewModel worksheet)
            : base(source, worksheet)
        {
            _smartModel = smartModel;
        }

        public SMObject SmartModel
        {
            get { return _smartModel; }
            set
            {
                _smartModel = value;
                NotifyOfPropertyChange(() => SmartModel);
                NotifyOfPropertyChange(() => Name);
            }
        }

        public string Name
        {
            get { return _smartModel?.Name; }
        }

        public string DisplayText
        {
            get { return _smartModel?.DisplayText; }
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

        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                NotifyOfPropertyChange(() => IsChanged);
            }
        }

        public BindableCollection<SmartModelViewModel> Children
        {
            get { return _children; }
        }

        public List<Type> DataType
        {
            get { return new List<Type> { GetType() }; }
        }

        public Task LoadDetails(Action<SmartModelViewModel, bool, CancellationToken?> postLoadAction = null, CancellationToken? cancelToken = null, bool propagate = false)
        {
            cancelToken?.ThrowIfCancellationRequested();
            IsBusy = true;
            bool changed = !_smartModel.AreExtendedDetailsSpecified;
            _smartModel.AreDirectDependenciesSpecified = true;
            _smartModel.AreExtendedDetailsSpecified = true;
            postLoadAction?.Invoke(this, changed, cancelToken);
            return Task.FromResult(changed);
        }

        public void OnSavedToProject()
        {
            IsChanged = false;
        }
    }
}

namespace CYVIVEX.SmartModelling.UI.Modules.Pickers
{
    public class PickerItemViewModel : ViewModel.SmartModelViewModel
    {
        public PickerItemViewModel(SMObject smartModel)
            : base(Source.Project, smartModel, null)
        {
        }
    }
}

namespace CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements
{
    public class MetaPropertyViewModel : ViewModel.SmartModelViewModel
    {
        public MetaPropertyViewModel(Source source, SMMetaProperty smartModel, WorksheetViewModel worksheet)
            : base(source, smartModel, worksheet)
        {
        }

        public new SMMetaProperty SmartModel
        {
            get { return (SMMetaProperty)base.SmartModel; }
        }
    }

    public class PropertyViewModel : ViewModel.SmartModelViewModel
    {
        private readonly MetaPropertyViewModel _metaProperty;

        public PropertyViewModel(Source source, ViewModel.IInstanceViewModel owner, SMProperty smartModel, WorksheetViewModel worksheet)
            : base(source, smartModel, worksheet)
        {
            _metaProperty = new MetaPropertyViewModel(source, smartModel.MetaProperty, worksheet);
        }

        public new SMProperty SmartModel
        {
            get { return (SMProperty)base.SmartModel; }
        }

        public MetaPropertyViewModel MetaProperty
        {
            get { return _metaProperty; }
        }

        public virtual object PropertyValue
        {
            get { return SmartModel.PropertyValue; }
            set
            {
                SmartModel.PropertyValue = value;
                NotifyOfPropertyChange(() => PropertyValue);
            }
        }
    }

    public class InstanceViewModel : ViewModel.SmartModelViewModel, ViewModel.IInstanceViewModel
    {
        private readonly BindableCollection<PropertyViewModel> _properties = new BindableCollection<PropertyViewModel>();

        public InstanceViewModel(Source source, IInstancesViewModel parent, SMInstance smartModel, WorksheetViewModel worksheet)
            : base(source, smartModel, worksheet)
        {
            ParentViewModel = parent;
            _properties.AddRange(smartModel.Properties.Select(p => new PropertyViewModel(source, this, p, worksheet)));
        }

        public new SMInstance SmartModel
        {
            get { return (SMInstance)base.SmartModel; }
            set { base.SmartModel = value; }
        }

        public IInstancesViewModel ParentViewModel { get; private set; }

        public bool IsDeleted { get; set; }

        public BindableCollection<PropertyViewModel> Properties
        {
            get { return _properties; }
        }

        public PropertyViewModel this[string propertyName]
        {
            get { return _properties.FirstOrDefault(p => p.Name == propertyName); }
        }

        public InstancePropertyMap PropertyMap
        {
            get { return new InstancePropertyMap(this); }
        }
    }

    public class InstancePropertyMap
    {
        private readonly InstanceViewModel _instance;

        public InstancePropertyMap(InstanceViewModel instance)
        {
            _instance = instance;
        }

        public object this[string propertyName]
        {
            get { return _instance[propertyName]?.PropertyValue; }
            set { _instance[propertyName].PropertyValue = value; }
        }
    }

    public abstract class InstancesViewModel : ViewModel.SmartModelViewModel, IInstancesViewModel
    {
        private readonly BindableCollection<InstanceViewModel> _instances = new BindableCollection<InstanceViewModel>();

        protected InstancesViewModel(Source source, SMObject smartModel, WorksheetViewModel worksheet)
            : base(source, smartModel, worksheet)
        {
        }

        public abstract SMMetaClass MetaClass { get; }

        protected abstract IEnumerable<SMInstance> InstanceModels { get; }

        public IEnumerable<InstanceViewModel> Instances
        {
            get { return _instances; }
        }

        public SmartModelChangeLog LoadInstances()
        {
            var changes = new SmartModelChangeLog(true);
            _instances.Clear();
            foreach (var model in InstanceModels)
            {
                _instances.Add(new InstanceViewModel(Source, this, model, Worksheet));
                changes.Add(model);
            }
            return changes;
        }

        public void AddInstance(InstanceViewModel instance)
        {
            _instances.Add(instance);
        }

        public void RemoveInstance(InstanceViewModel instance)
        {
            _instances.Remove(instance);
        }
    }

    public class MetaClassViewModel : InstancesViewModel
    {
        public MetaClassViewModel(Source source, WorksheetViewModel worksheet)
            : base(source, null, worksheet)
        {
        }

        public MetaClassViewModel(Source source, SMMetaClass smartModel, WorksheetViewModel worksheet)
            : base(source, smartModel, worksheet)
        {
        }

        public new SMMetaClass SmartModel
        {
            get { return (SMMetaClass)base.SmartModel; }
            set { base.SmartModel = value; }
        }

        public override SMMetaClass MetaClass
        {
            get { return SmartModel; }
        }

        protected override IEnumerable<SMInstance> InstanceModels
        {
            get { return SmartModel.Instances; }
        }

        public IEnumerable<SMObject> LoadDerivates()
        {
            return SmartModel.Derivates;
        }
    }
}

namespace CYVIVEX.SmartModelling.UI.Modules.ApplicationGraph.ViewModels.Elements
{
    public class QueryViewModel : InheritanceGraph.ViewModels.Elements.InstancesViewModel
    {
        public QueryViewModel(Source source, WorksheetViewModel worksheet)
            : base(source, null, worksheet)
        {
        }

        public QueryViewModel(Source source, SMQuery smartModel, WorksheetViewModel worksheet)
            : base(source, smartModel, worksheet)
        {
        }

        public new SMQuery SmartModel
        {
            get { return (SMQuery)base.SmartModel; }
            set { base.SmartModel = value; }
        }

        public override SMMetaClass MetaClass
        {
            get { return SmartModel.FilterClass; }
        }

        protected override IEnumerable<SMInstance> InstanceModels
        {
            get { return SmartModel.Instances; }
        }
    }

    public class QueryItemViewModel : ViewModel.SmartModelViewModel
    {
        public QueryItemViewModel(SMQueryItem smartModel)
            : base(Source.Local, smartModel, null)
        {
        }

        public new SMQueryItem SmartModel
        {
            get { return (SMQueryItem)base.SmartModel; }
            set { base.SmartModel = value; }
        }
    }
}
