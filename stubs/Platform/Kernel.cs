// Stand-in for the host's data platform: an in-memory environment of content objects, meta classes and contexts.
using System;
using System.Collections.Generic;
using System.Linq;
using CYVIVEX.Content;
using CYVIVEX.Content.ACM;

namespace CYVIVEX.Kernel
{
    public enum PropertyTypes
    {
        Boolean,
        String,
        Int32,
        Double,
        DateTime,
        Guid,
        Geometry,
        ByteStream,
        Image,
        Context,
        Context_IdRef,
        Task,
        REFERENCE_PROPERTY_TYPE = Context_IdRef
    }

    public interface IBaseClass
    {
        MetaClass MetaClass { get; }
    }

    public class BaseClass : IBaseClass
    {
        public delegate void BaseClassEventHandler(BaseClass sender);

        private Dictionary<string, string> _values = new Dictionary<string, string>();
        private Dictionary<string, string> _savedValues;

        public BaseClass(CYVIVEXEnvironment environment, MetaClass metaClass, string name)
        {
            UID = Guid.NewGuid();
            Environment = environment;
            MetaClass = metaClass;
            _values["NAME"] = name;
            environment.Objects.Add(this);
        }

        public event BaseClassEventHandler ObjectChanged;
        public event BaseClassEventHandler Saved;

        public Guid UID { get; private set; }

        public CYVIVEXEnvironment Environment { get; private set; }

        public MetaClass MetaClass { get; private set; }

        public string Name
        {
            get { return GetValue("NAME"); }
            set { SetValue("NAME", value); }
        }

        public string Description
        {
            get { return GetValue("DESCR"); }
            set { SetValue("DESCR", value); }
        }

        private string GetValue(string name)
        {
            string value;
            _values.TryGetValue(name, out value);
            return value;
        }

        private void SetValue(string name, string value)
        {
            _values[name] = value;
            ObjectChanged?.Invoke(this);
        }

        public bool IsSaved()
        {
            return _savedValues != null && _savedValues.Count == _values.Count && !_values.Except(_savedValues).Any();
        }

        public void Save()
        {
            _savedValues = new Dictionary<string, string>(_values);
            Saved?.Invoke(this);
        }

        public void Discard()
        {
            if (_savedValues == null)
            {
                Environment.Objects.Remove(this);
            }
            else
            {
                _values = new Dictionary<string, string>(_savedValues);
            }
            ObjectChanged?.Invoke(this);
        }
    }

    public class RelationalObject : BaseClass
    {
        public RelationalObject(CYVIVEXEnvironment environment, MetaClass metaClass, string name)
            : base(environment, metaClass, name)
        {
        }
    }

    public class MetaClass : BaseClass
    {
        private readonly List<MetaClass> _childMetaClasses = new List<MetaClass>();

        public MetaClass(CYVIVEXEnvironment environment, string name)
            : base(environment, null, name)
        {
        }

        public List<MetaClass> ChildMetaClasses
        {
            get { return _childMetaClasses; }
        }

        public BaseClass CreateNewInstance()
        {
            return new ContentClass(Environment, this, null);
        }
    }

    public class BaseClassList : List<BaseClass>
    {
        public BaseClassList(IEnumerable<BaseClass> items)
            : base(items)
        {
        }

        public void ShallowSaveAllItems()
        {
            ForEach(item => item.Save());
        }

        public void ShallowDiscardAllItems()
        {
            ForEach(item => item.Discard());
        }
    }

    public class CYVIVEXEnvironment
    {
        private readonly List<BaseClass> _objects = new List<BaseClass>();

        public List<BaseClass> Objects
        {
            get { return _objects; }
        }

        public BaseClass Find(Guid uid)
        {
            return _objects.FirstOrDefault(o => o.UID == uid);
        }

        public BaseClassList UnsavedObjects()
        {
            return new BaseClassList(_objects.Where(o => !o.IsSaved()));
        }
    }
}

namespace CYVIVEX.Content
{
    public class ContentClass : Kernel.RelationalObject
    {
        public ContentClass(Kernel.CYVIVEXEnvironment environment, Kernel.MetaClass metaClass, string name)
            : base(environment, metaClass, name)
        {
        }

        internal Context Context { get; set; }

        internal ContentClass Parent { get; set; }
    }
}

namespace CYVIVEX.Content.ACM
{
    public class ViewItem
    {
        public ViewItem(ContentClass contentObject)
        {
            ContentObject = contentObject;
        }

        public object ContentObject { get; private set; }
    }

    public class View
    {
        private readonly Context _context;

        public View(Context context)
        {
            _context = context;
        }

        public IEnumerable<ViewItem> SortedChildren(ContentClass parent)
        {
            return _context.Environment.Objects.OfType<ContentClass>()
                .Where(c => c.Context == _context && c.Parent == parent)
                .OrderBy(c => c.Name, StringComparer.Ordinal)
                .Select(c => new ViewItem(c));
        }

        public IEnumerable<Kernel.MetaClass> PossibleChildMetaClasses(Kernel.MetaClass metaClass)
        {
            return metaClass.ChildMetaClasses;
        }

        public void AddElement(ContentClass parent, ContentClass child)
        {
            child.Context = _context;
            child.Parent = parent;
        }
    }

    public class Context : Kernel.BaseClass
    {
        public Context(Kernel.CYVIVEXEnvironment environment, string name)
            : base(environment, null, name)
        {
            View = new View(this);
        }

        public View View { get; private set; }

        public IEnumerable<ViewItem> SortedRootObjects()
        {
            return View.SortedChildren(null);
        }
    }
}
