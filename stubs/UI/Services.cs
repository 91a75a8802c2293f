// Stand-in for the host application's services, interfaces, shared commands and menus.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.Common;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.Common.SmartModels;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Menus;

namespace CYVIVEX.SmartModelling.UI.Services
{
    public class NewObjectSetting
    {
        public NewObjectSetting(Type type)
        {
            NameResult = "New" + type.Name.Substring(2);
            DescrResult = string.Empty;
            NamespaceResult = string.Empty;
        }

        public string NameResult { get; private set; }

        public string DescrResult { get; private set; }

        public string NamespaceResult { get; private set; }
    }

    public static class SmartModelerObjectService
    {
        public static CYVIVEXEnvironment CYVIVEXEnvironment { get; set; }

        public static SMProject CurrentProject { get; set; }

        public static NewObjectSetting GetSettingForNewObject(Type type)
        {
            return new NewObjectSetting(type);
        }
    }

    public static class SmartModelerUIService
    {
        public enum SmartMessageItemType
        {
            Info,
            CriticalError
        }

        public static ViewModelBase SelectedObject { get; set; }

        public static List<ViewModelBase> SelectedObjects { get; set; }

        public static Document SelectedDocument { get; set; }

        public static Type SettingsPage { get; private set; }

        public static void PostSmartMessage(object sender, string message, SmartMessageItemType type = SmartMessageItemType.Info, string source = null)
        {
            Trace.WriteLine(string.Format("{0} [{1}] {2}", type, sender, message));
        }

        public static void NavigateToSettings(Type settingsPage)
        {
            SettingsPage = settingsPage;
        }
    }
}

namespace CYVIVEX.SmartModelling.UI.Interfaces
{
    public interface IEnvironmentDependency
    {
    }

    public interface ISmartModelCommand<T> where T : SMObject
    {
    }

    public interface IInstanceEditorModule : ITool
    {
        IInstanceViewModel SelectedObject { get; set; }
    }

    public interface IBulkEditorModule : IDocument
    {
    }

    public interface IInstancesViewModel
    {
        SMObject SmartModel { get; }

        SMMetaClass MetaClass { get; }

        Source Source { get; }

        bool IsBusy { get; set; }

        IEnumerable<InstanceViewModel> Instances { get; }

        Task LoadDetails(Action<SmartModelViewModel, bool, CancellationToken?> postLoadAction = null, CancellationToken? cancelToken = null, bool propagate = false);

        SmartModelChangeLog LoadInstances();

        void AddInstance(InstanceViewModel instance);

        void RemoveInstance(InstanceViewModel instance);
    }
}

namespace CYVIVEX.SmartModelling.UI.Common.DragDrop
{
    public interface IDragable
    {
        List<Type> DataType { get; }
    }

    public interface IDropable
    {
        Type DataType { get; }

        string DataFormat { get; }

        bool PostCheckData(object data);

        void TargetLeft();

        void Drop(object sender, object data, int index = -1, double x = 0, double y = 0);
    }
}

namespace CYVIVEX.SmartModelling.UI.Commands
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SelectedObjectCommandDefinitionAttribute : ExportAttribute
    {
        public SelectedObjectCommandDefinitionAttribute()
            : base(typeof(CommandDefinitionBase))
        {
        }
    }

    public abstract class SharedCommandDefinition : CommandDefinition
    {
        private readonly string _name;
        private readonly string _text;

        protected SharedCommandDefinition(string name, string text)
        {
            _name = name;
            _text = text;
        }

        public override string Name
        {
            get { return _name; }
        }

        public override string Text
        {
            get { return _text; }
        }

        public override string ToolTip
        {
            get { return _text; }
        }

        public override Uri IconSource
        {
            get { return null; }
        }
    }

    [CommandDefinition]
    public class ConfirmCommandDefinition : SharedCommandDefinition
    {
        public ConfirmCommandDefinition()
            : base("SmartModeler.Confirm", "Confirm")
        {
        }
    }

    [CommandDefinition]
    public class ClearCommandDefinition : SharedCommandDefinition
    {
        public ClearCommandDefinition()
            : base("SmartModeler.Clear", "Clear")
        {
        }
    }

    [CommandDefinition]
    public class DeleteSelectedCommandDefinition : SharedCommandDefinition
    {
        public DeleteSelectedCommandDefinition()
            : base("SmartModeler.DeleteSelected", "Delete Selected")
        {
        }
    }

    [CommandDefinition]
    public class RemoveSelectedCommandDefinition : SharedCommandDefinition
    {
        public RemoveSelectedCommandDefinition()
            : base("SmartModeler.RemoveSelected", "Remove Selected")
        {
        }
    }
}

namespace CYVIVEX.SmartModelling.UI.Modules
{
    public static class MenuDefinitions
    {
        [Export]
        public static MenuDefinition SMMenuProjectDefinition = new MenuDefinition("Project", 2);

        [Export]
        public static MenuDefinition DebugMenuDefinition = new MenuDefinition("Debug", 8);

        [Export]
        public static MenuItemGroupDefinition SMNonPickerGroup = new MenuItemGroupDefinition(new MenuDefinition("View", 3), 5);
    }
}
