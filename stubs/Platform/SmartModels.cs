// Stand-in for the host's smart-model library: the SM* models, their collections, change logs, factory and providers.
using System;
using System.Collections.Generic;
using System.Linq;
using CYVIVEX.Content;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.Common.SmartModels;

namespace CYVIVEX.SmartModelling.Common
{
    public enum Source
    {
        None,
        Local,
        Project,
        MultiObject
    }
}

namespace CYVIVEX.SmartModelling.Common.Models
{
    public class SMObject
    {
        public Guid UBIKID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Namespace { get; set; }

        public object Icon { get; set; }

        public bool AreDirectDependenciesSpecified { get; set; }

        public bool AreExtendedDetailsSpecified { get; set; }

        public string DisplayText
        {
            get { return string.IsNullOrWhiteSpace(Description) ? Name : Description; }
        }

        public virtual SMObject Clone()
        {
            return (SMObject)MemberwiseClone();
        }

        public bool SoftEquals(SMObject other)
        {
            return other != null && other.GetType() == GetType() && other.UBIKID == UBIKID;
        }
    }

    public class SMProject : SMObject
    {
    }

    public class SMContext : SMObject
    {
    }

    public class SMClassification : SMObject
    {
    }

    public class SMSelectiveList : SMObject
    {
    }

    public class SMSelectiveItem : SMObject
    {
    }

    public class SMUnit : SMObject
    {
    }

    public class SMUnitItem : SMObject
    {
    }

    public class SMDataType
    {
        public SMDataType(PropertyTypes value)
        {
            CYVIVEXValue = value;
        }

        public PropertyTypes CYVIVEXValue { get; private set; }
    }

    public class SMMetaProperty : SMObject
    {
        public SMDataType DataType { get; set; }

        public SMSelectiveList SelectiveList { get; set; }

        public bool ReadOnly { get; set; }
    }

    public class SMProperty : SMObject
    {
        public SMProperty(SMMetaProperty metaProperty)
        {
            MetaProperty = metaProperty;
            Name = metaProperty.Name;
        }

        public SMMetaProperty MetaProperty { get; private set; }

        public object PropertyValue { get; set; }
    }

    public class SMMetaClass : SMObject
    {
        public SMMetaClass Parent { get; set; }

        public List<SMMetaClass> Derivates { get; private set; } = new List<SMMetaClass>();

        public List<SMMetaProperty> MetaProperties { get; private set; } = new List<SMMetaProperty>();

        public SMCollection<SMInstance> Instances { get; private set; } = new SMCollection<SMInstance>();

        public override SMObject Clone()
        {
            var clone = (SMMetaClass)base.Clone();
            clone.Derivates = new List<SMMetaClass>(Derivates);
            clone.MetaProperties = new List<SMMetaProperty>(MetaProperties);
            clone.Instances = new SMCollection<SMInstance>();
            clone.Instances.AddRange(Instances);
            return clone;
        }

        public IEnumerable<SMProperty> AllMetaProperties()
        {
            var inherited = Parent != null ? Parent.AllMetaProperties() : Enumerable.Empty<SMProperty>();
            return inherited.Concat(MetaProperties.Select(m => new SMProperty(m)));
        }
    }

    public class SMInstance : SMObject
    {
        public SMMetaClass MetaClass { get; set; }

        public List<SMProperty> Properties { get; } = new List<SMProperty>();
    }

    public class SMQuery : SMObject
    {
        public SMMetaClass FilterClass { get; set; }

        public SMCollection<SMQueryItem> QueryItems { get; private set; } = new SMCollection<SMQueryItem>();

        public SMCollection<SMInstance> Instances { get; private set; } = new SMCollection<SMInstance>();

        public override SMObject Clone()
        {
            var clone = (SMQuery)base.Clone();
            clone.QueryItems = new SMCollection<SMQueryItem>();
            clone.QueryItems.AddRange(QueryItems);
            clone.Instances = new SMCollection<SMInstance>();
            clone.Instances.AddRange(Instances);
            return clone;
        }
    }

    public class SMQueryItem : SMObject
    {
        public SMQuery Query { get; set; }

        public string Operator { get; set; }
    }
}

namespace CYVIVEX.SmartModelling.Common.SmartModels
{
    public class SMCollection<T> : List<T> where T : SMObject
    {
        public SMCollection()
        {
            UseSoftEqualsOnAddOrRemove = true;
        }

        public bool UseSoftEqualsOnAddOrRemove { get; set; }

        public T FindSoftEquivalent(SMObject model)
        {
            return this.FirstOrDefault(m => m.SoftEquals(model));
        }

        public new void Add(T item)
        {
            if (UseSoftEqualsOnAddOrRemove)
            {
                Remove(item);
            }
            base.Add(item);
        }

        public new bool Remove(T item)
        {
            return base.Remove(UseSoftEqualsOnAddOrRemove ? FindSoftEquivalent(item) : item);
        }

        public void AddAll(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                Add(item);
            }
        }

        public void RemoveAll(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                Remove(item);
            }
        }

        public new SMCollection<T> FindAll(Predicate<T> match)
        {
            var found = new SMCollection<T> { UseSoftEqualsOnAddOrRemove = false };
            found.AddAll(this.Where(m => match(m)));
            return found;
        }
    }

    public class SmartModelChangeLog : SMCollection<SMObject>
    {
        public SmartModelChangeLog(bool useSoftEqualsOnAddOrRemove)
        {
            UseSoftEqualsOnAddOrRemove = useSoftEqualsOnAddOrRemove;
        }

        public SMCollection<SMObject> RemovedModels { get; } = new SMCollection<SMObject>();
    }
}

namespace CYVIVEX.SmartModelling.Common.SmartModels.Delta
{
    public abstract class SmartModelDelta
    {
    }

    public class DependencyAdded : SmartModelDelta
    {
        public static readonly DependencyAdded Instance = new DependencyAdded();
    }

    public class DependencyRemoved : SmartModelDelta
    {
        public static readonly DependencyRemoved Instance = new DependencyRemoved();
    }

    public class PropertyValueSet : SmartModelDelta
    {
        public static readonly PropertyValueSet Instance = new PropertyValueSet();
    }
}

namespace CYVIVEX.SmartModelling.Common.CommonAccess
{
    public static class SmartModelFactory
    {
        public static SMMetaClass CreateMetaClassSmartModel(MetaClass metaClass)
        {
            return new SMMetaClass { UBIKID = metaClass.UID, Name = metaClass.Name, Description = metaClass.Description };
        }

        public static SMInstance CreateInstanceSmartModel(ContentClass content, SMMetaClass metaClass)
        {
            return new SMInstance { UBIKID = content.UID, Name = content.Name, Description = content.Description, MetaClass = metaClass };
        }

        public static SMInstance CreateInstanceSmartModelWithProperties(Guid id, string name, string description, SMMetaClass metaClass)
        {
            var instance = new SMInstance { UBIKID = id, Name = name, Description = description, MetaClass = metaClass };
            instance.Properties.AddRange(metaClass.AllMetaProperties());
            return instance;
        }

        public static SMQuery CreateQuerySmartModel(Guid id, string nameSpace, string name, string description, SMMetaClass filterClass)
        {
            return new SMQuery { UBIKID = id, Namespace = nameSpace, Name = name, Description = description, FilterClass = filterClass };
        }

        public static SMQueryItem CreateQueryItemSmartModel(Guid id, string nameSpace, string name, string description, string queryOperator, bool isActive, object value, object unit, SMQuery query)
        {
            return new SMQueryItem { UBIKID = id, Namespace = nameSpace, Name = name, Description = description, Operator = queryOperator, Query = query };
        }
    }
}

namespace CYVIVEX.SmartModelling.Common.Provider
{
    public abstract class SmartModelProvider<T> where T : BaseClass
    {
        public object FindCYVIVEXObject(CYVIVEXEnvironment environment, SMObject model)
        {
            return environment?.Find(model.UBIKID) as T;
        }
    }

    public class ContextSmartModelProvider : SmartModelProvider<Content.ACM.Context>
    {
    }

    public class InstanceSmartModelProvider : SmartModelProvider<ContentClass>
    {
    }

    public class MetaClassSmartModelProvider : SmartModelProvider<MetaClass>
    {
    }
}
