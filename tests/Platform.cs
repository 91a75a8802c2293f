using CYVIVEX.Content;
using CYVIVEX.Content.ACM;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Services;

namespace CYVIVEX.SmartModelling.UI.Content.Tests
{
    /// <summary>
    /// A saved environment in the platform replacement: a context with the roots B and A (in
    /// that order of creation), a child A1 under A, and Document as a possible child of Folder.
    /// </summary>
    public class Platform
    {
        public Platform()
        {
            Environment = new CYVIVEXEnvironment();
            var folder = new MetaClass(Environment, "Folder");
            var document = new MetaClass(Environment, "Document");
            folder.ChildMetaClasses.Add(document);
            Context = new Context(Environment, "Application");
            RootB = new ContentClass(Environment, folder, "B");
            RootA = new ContentClass(Environment, folder, "A");
            Context.View.AddElement(null, RootB);
            Context.View.AddElement(null, RootA);
            Context.View.AddElement(RootA, new ContentClass(Environment, document, "A1"));
            Environment.UnsavedObjects().ShallowSaveAllItems();
            SmartModelerObjectService.CYVIVEXEnvironment = Environment;
        }

        public CYVIVEXEnvironment Environment { get; private set; }

        public Context Context { get; private set; }

        public ContentClass RootA { get; private set; }

        public ContentClass RootB { get; private set; }

        public SMContext SmartModel
        {
            get { return new SMContext { UBIKID = Context.UID, Name = Context.Name }; }
        }
    }
}
