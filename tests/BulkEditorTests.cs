/*
 * Tests the bulk editor: the two commands are enabled only when the static
 * SmartModelerObjectService.CurrentProject and SmartModelerUIService.SelectedObject allow it, and
 * the settings page stores a comma-separated text as the FixedColumns list.
 */
using System.Linq;
using CYVIVEX.SmartModelling.Common;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels;
using CYVIVEX.SmartModelling.UI.Content.Properties;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using Xunit;

namespace CYVIVEX.SmartModelling.UI.Content.Tests
{
    public class BulkEditorTests
    {
        [Fact]
        public void OpenBulkEditor_EnabledOnlyWithProject()
        {
            using (var host = new Host(typeof(OpenBulkEditorCommandHandler)))
            {
                var handler = host.Handler<OpenBulkEditorCommandHandler>();
                // The definition's key gesture is a WPF type, which Mono can't load.
                var command = new Command(null);

                handler.Update(command);
                Assert.False(command.Enabled);

                SmartModelerObjectService.CurrentProject = new SMProject();
                handler.Update(command);
                Assert.True(command.Enabled);
            }
        }

        /// <summary>
        /// The command needs both a current project and a selected MetaClassViewModel. With no
        /// project it is disabled, and selecting an InstanceViewModel disables it again.
        /// </summary>
        [Fact]
        public void EditInBulkEditor_EnabledOnlyWithProjectAndSelectedMetaClass()
        {
            using (var host = new Host(typeof(EditMetaClassCommandHandler)))
            {
                var handler = host.Handler<EditMetaClassCommandHandler>();
                var command = new Command(new EditMetaClassCommandDefinition());
                // A null worksheet is enough here, since only the type of the selection is
                // checked.
                var metaClass = new MetaClassViewModel(Source.Project, new SMMetaClass(), null);

                SmartModelerUIService.SelectedObject = metaClass;
                handler.Update(command);
                Assert.False(command.Enabled);

                SmartModelerObjectService.CurrentProject = new SMProject();
                handler.Update(command);
                Assert.True(command.Enabled);

                SmartModelerUIService.SelectedObject = new InstanceViewModel(Source.Project, metaClass, new SMInstance(), null);
                handler.Update(command);
                Assert.False(command.Enabled);
            }
        }

        [Fact]
        public void Settings_ApplyChangesSavesFixedColumns()
        {
            // The settings object is shared, so the finally block resets it; otherwise the saved
            // columns would carry over into later tests.
            var settings = BulkEditor.Default;
            try
            {
                var page = new BulkEditorSettingsViewModel();
                // Spaces around entries are trimmed: "NAME, DESCR,STATUS" becomes NAME, DESCR,
                // STATUS.
                page.FixedColumns = "NAME, DESCR,STATUS";

                page.ApplyChanges();
                // Reload reads the settings back, so the assertion checks what ApplyChanges
                // stored.
                settings.Reload();

                Assert.Equal(new[] { "NAME", "DESCR", "STATUS" }, settings.FixedColumns.Cast<string>());
            }
            finally
            {
                settings.Reset();
            }
        }
    }
}
