/*
 * Tests the commands that show the content editor and instance editor tools, and
 * MultiInstanceViewModel, which merges several instances into one view. The assertions fix how
 * values merge: equal values show as they are, differing strings show "...", differing integers
 * show 0, a null counts as no difference, and an instance without the property is skipped. Setting
 * a merged value writes to every instance that has the property, and a single Undo on the active
 * document's UndoRedoManager reverts them all together. The Instance and MetaProperty helpers
 * build the data, and each multi-instance test first opens a browser document so that an active
 * document exists.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.Common;
using CYVIVEX.SmartModelling.Common.CommonAccess;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels;
using CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor;
using CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.ViewModels;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using Xunit;

namespace CYVIVEX.SmartModelling.UI.Content.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Writes name, count and kind by index 0, 1 and 2, so the meta class needs at least three
        /// meta properties. The tests add NAME, COUNT and KIND in that order, so index 1 is the
        /// value that ["COUNT"] finds. The owner and the worksheet are null.
        /// </summary>
        private static InstanceViewModel Instance(SMMetaClass metaClass, string name, int count, string kind)
        {
            var model = SmartModelFactory.CreateInstanceSmartModelWithProperties(System.Guid.NewGuid(), name, "", metaClass);
            model.Properties[0].PropertyValue = name;
            model.Properties[1].PropertyValue = count;
            model.Properties[2].PropertyValue = kind;
            return new InstanceViewModel(Source.Local, null, model, null);
        }

        private static SMMetaProperty MetaProperty(string name, PropertyTypes type)
        {
            return new SMMetaProperty { Name = name, DataType = new SMDataType(type) };
        }

        /// <summary>
        /// The command is enabled only when an environment exists and a browser document is open.
        /// Run still shows the tool after the environment is cleared and the command is disabled
        /// again.
        /// </summary>
        [Fact]
        public void OpenContentEditor_EnabledWithEnvironmentAndOpenBrowser_ShowsTool()
        {
            using (var host = new Host(typeof(OpenContentEditorCommandHandler), typeof(ApplicationBrowserViewModel), typeof(ContentEditorStandIn)))
            {
                var handler = host.Handler<OpenContentEditorCommandHandler>();
                var command = new Command(new OpenContentEditorCommandDefinition());

                SmartModelerObjectService.CYVIVEXEnvironment = new CYVIVEXEnvironment();
                handler.Update(command);
                Assert.False(command.Enabled);

                host.Shell.OpenDocument(IoC.Get<ApplicationBrowserViewModel>());
                handler.Update(command);
                Assert.True(command.Enabled);

                SmartModelerObjectService.CYVIVEXEnvironment = null;
                handler.Update(command);
                Assert.False(command.Enabled);

                handler.Run(command);
                Assert.True(IoC.Get<IContentEditor>().IsVisible);
            }
        }

        [Fact]
        public void OpenInstanceEditor_ShowsInstanceEditorTool()
        {
            using (var host = new Host(typeof(OpenInstanceEditorCommandHandler), typeof(InstanceEditorViewModel)))
            {
                host.Handler<OpenInstanceEditorCommandHandler>().Run(new Command(new OpenInstanceEditorCommandDefinition()));

                Assert.True(IoC.Get<IInstanceEditorModule>().IsVisible);
            }
        }

        [Fact]
        public void MultiInstance_MergesValues_AndSetsThemAsOneUndoableAction()
        {
            using (var host = new Host(typeof(ApplicationBrowserViewModel)))
            {
                // An open document gives host.Shell.ActiveItem, whose UndoRedoManager receives the
                // merged edits.
                host.Shell.OpenDocument(IoC.Get<ApplicationBrowserViewModel>());
                var metaClass = new SMMetaClass { Name = "Pump" };
                metaClass.MetaProperties.Add(MetaProperty("NAME", PropertyTypes.String));
                metaClass.MetaProperties.Add(MetaProperty("COUNT", PropertyTypes.Int32));
                metaClass.MetaProperties.Add(MetaProperty("KIND", PropertyTypes.String));
                var first = Instance(metaClass, "P1", 1, "centrifugal");
                var second = Instance(metaClass, "P2", 2, "centrifugal");

                var merged = new MultiInstanceViewModel(new List<IInstanceViewModel> { first, second });

                Assert.Equal("2 instances", merged.DisplayText);
                // Worked case: NAME P1 and P2 differ, so the result is "..."; COUNT 1 and 2
                // differ, so the result is 0; KIND is "centrifugal" for both, so it stays.
                Assert.Equal(new object[] { "...", 0, "centrifugal" }, merged.Properties.Select(p => p.PropertyValue));

                // One write to the merged COUNT sets 5 on both instances.
                merged.Properties[1].PropertyValue = 5;
                Assert.Equal(5, first["COUNT"].PropertyValue);
                Assert.Equal(5, second["COUNT"].PropertyValue);

                // A single Undo restores both 1 and 2, which shows the two writes were recorded as
                // one action.
                host.Shell.ActiveItem.UndoRedoManager.Undo();
                Assert.Equal(1, first["COUNT"].PropertyValue);
                Assert.Equal(2, second["COUNT"].PropertyValue);
            }
        }

        [Fact]
        public void MultiInstance_NullIsNoDifference_AndInstancesWithoutThePropertyAreSkipped()
        {
            using (var host = new Host(typeof(ApplicationBrowserViewModel)))
            {
                host.Shell.OpenDocument(IoC.Get<ApplicationBrowserViewModel>());
                var pump = new SMMetaClass { Name = "Pump" };
                pump.MetaProperties.Add(MetaProperty("NAME", PropertyTypes.String));
                pump.MetaProperties.Add(MetaProperty("COUNT", PropertyTypes.Int32));
                pump.MetaProperties.Add(MetaProperty("KIND", PropertyTypes.String));
                var valve = new SMMetaClass { Name = "Valve" };
                valve.MetaProperties.Add(MetaProperty("NAME", PropertyTypes.String));
                var first = Instance(pump, "P1", 3, "centrifugal");
                // This instance has a null kind, and its COUNT starts at 0 and is then set to null
                // on the next line.
                var second = Instance(pump, "P2", 0, null);
                second["COUNT"].PropertyValue = null;
                // A Valve instance with only NAME and no values set, so it has no COUNT at all.
                var other = new InstanceViewModel(Source.Local, null, SmartModelFactory.CreateInstanceSmartModelWithProperties(System.Guid.NewGuid(), "V1", "", valve), null);

                var merged = new MultiInstanceViewModel(new List<IInstanceViewModel> { first, second, other });
                var count = merged.Properties.Single(p => p.Name == "COUNT");

                Assert.Equal("3 instances", merged.DisplayText);
                // With values 3, null and no COUNT, the merge gives 3, while the display text
                // still counts all three instances.
                Assert.Equal(3, count.PropertyValue);

                count.PropertyValue = 7;
                Assert.Equal(new object[] { 7, 7 }, new[] { first["COUNT"].PropertyValue, second["COUNT"].PropertyValue });
                // The Valve instance has no COUNT, so the write skipped it and the lookup finds
                // nothing.
                Assert.Null(other["COUNT"]);

                // Undo restores the value 3 and the null.
                host.Shell.ActiveItem.UndoRedoManager.Undo();
                Assert.Equal(3, first["COUNT"].PropertyValue);
                Assert.Null(second["COUNT"].PropertyValue);
            }
        }
    }
}
