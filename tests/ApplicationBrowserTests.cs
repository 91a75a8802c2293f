/*
 * Tests the application browser document: the command that opens it, filling its root list from a
 * dropped context, handing a selected node to the content editor, adding children, and the Confirm
 * and Clear commands that follow change tracking. ContentEditorStandIn is exported through MEF as
 * IContentEditor, so a test can see which node the browser handed over by reading its
 * SelectedObject. Each test wraps its work in a disposable Host, given the types it needs, and
 * builds its data from a fresh Platform. BrowseContext and then SelectRootA chain the asynchronous
 * steps, and each passes Host.WaitFor the state that its step should reach before the test goes
 * on. The static SmartModelerObjectService.CYVIVEXEnvironment is set or cleared inside tests to
 * switch command availability.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels;
using CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor;
using CYVIVEX.SmartModelling.UI.Content.ViewModel;
using CYVIVEX.SmartModelling.UI.Modules.Pickers;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Services;
using Xunit;

namespace CYVIVEX.SmartModelling.UI.Content.Tests
{
    /// <summary>
    /// Stands in for ContentEditorViewModel, which holds a WPF element that Mono can't load.
    /// </summary>
    [Export(typeof(IContentEditor))]
    public class ContentEditorStandIn : IContentEditor
    {
        /// <summary>
        /// SelectRootA waits for this to be the node it just selected, so the handover from the
        /// browser is read here.
        /// </summary>
        public ContentViewModel SelectedObject { get; set; }

        public PaneLocation PreferredLocation
        {
            get { return PaneLocation.Right; }
        }

        /// <summary>
        /// Settable so that the open command can show the tool; the content editor test asserts it
        /// is true after Run.
        /// </summary>
        public bool IsVisible { get; set; }
    }

    public class ApplicationBrowserTests
    {
        /// <summary>
        /// The browser is resolved from IoC and gets a picker item that wraps the platform's model,
        /// passed as the drop target's data with a null first argument. Its roots fill
        /// asynchronously, so the method waits before returning.
        /// </summary>
        private static ApplicationBrowserViewModel BrowseContext(Platform platform)
        {
            var browser = IoC.Get<ApplicationBrowserViewModel>();
            browser.Drop(null, new PickerItemViewModel(platform.SmartModel));
            // Both parts are needed: the count can reach 2 while the browser still reports busy,
            // so waiting on the count alone could return early.
            Host.WaitFor(() => browser.RootObjects.Count == 2 && !browser.IsBusy);
            return browser;
        }

        /// <summary>
        /// Single throws unless exactly one root is named "A". The wait requires both that the
        /// content editor holds this node and that its possible children have loaded, which here is
        /// exactly one.
        /// </summary>
        private static ContentViewModel SelectRootA(ApplicationBrowserViewModel browser)
        {
            var node = browser.RootObjects.Single(n => n.Name == "A");
            browser.SetSelectedItem(node);
            Host.WaitFor(() => IoC.Get<IContentEditor>().SelectedObject == node && node.PossibleChildren.Count == 1);
            return node;
        }

        /// <summary>
        /// The command stays disabled until an environment exists, and every Run opens a new
        /// browser document rather than reusing one; the last one opened becomes active.
        /// </summary>
        [Fact]
        public void OpenApplicationBrowser_EnabledOnlyWithEnvironment_OpensNewDocumentEachRun()
        {
            using (var host = new Host(typeof(OpenApplicationBrowserCommandHandler), typeof(ApplicationBrowserViewModel)))
            {
                var handler = host.Handler<OpenApplicationBrowserCommandHandler>();
                var command = new Command(new OpenApplicationBrowserCommandDefinition());

                handler.Update(command);
                Assert.False(command.Enabled);

                // Static state: setting the environment is what enables the command.
                SmartModelerObjectService.CYVIVEXEnvironment = new CYVIVEXEnvironment();
                handler.Update(command);
                Assert.True(command.Enabled);

                // Run twice so that two documents must exist and differ; with one run, reuse could
                // not be told apart.
                handler.Run(command);
                handler.Run(command);
                var browsers = host.Shell.Documents.OfType<ApplicationBrowserViewModel>().ToList();
                Assert.Equal(2, browsers.Count);
                Assert.NotSame(browsers[0], browsers[1]);
                Assert.Same(browsers[1], host.Shell.ActiveItem);
            }
        }

        /// <summary>
        /// A context drop yields the roots sorted as A, B. A later drop of a picker item for a meta
        /// class, which carries only RootA's meta class UID as its UBIKID, leaves both the current
        /// context and the root list as they were.
        /// </summary>
        [Fact]
        public void Drop_ContextFillsSortedRoots_OtherDropsAreIgnored()
        {
            using (new Host(typeof(ApplicationBrowserViewModel)))
            {
                var platform = new Platform();
                var browser = BrowseContext(platform);
                Assert.Equal(new[] { "A", "B" }, browser.RootObjects.Select(n => n.Name));
                // ToList takes a snapshot of the current root references, so the later
                // Assert.Equal checks that the same items remain in the same order.
                var roots = browser.RootObjects.ToList();

                browser.Drop(null, new PickerItemViewModel(new SMMetaClass { UBIKID = platform.RootA.MetaClass.UID }));
                Assert.Equal(platform.Context.UID, browser.CurrentContext.UBIKID);
                Assert.Equal(roots, browser.RootObjects);
            }
        }

        /// <summary>
        /// Passing the context model to the constructor, with no drop and no IoC, fills the same
        /// two roots in the same order.
        /// </summary>
        [Fact]
        public void NewOnContext_ShowsContextRootsInOrder()
        {
            using (new Host())
            {
                var browser = new ApplicationBrowserViewModel(new Platform().SmartModel);
                Host.WaitFor(() => browser.RootObjects.Count == 2 && !browser.IsBusy);
                Assert.Equal(new[] { "A", "B" }, browser.RootObjects.Select(n => n.Name));
            }
        }

        [Fact]
        public void SetSelectedItem_LoadsChildrenAndPossibleChildren_AndHandsNodeToContentEditor()
        {
            using (new Host(typeof(ApplicationBrowserViewModel), typeof(ContentEditorStandIn)))
            {
                // Besides the loaded child A1, the single possible child is the type named
                // "Document".
                var node = SelectRootA(BrowseContext(new Platform()));

                Assert.Equal(new[] { "A1" }, node.Children.Select(c => ((ContentViewModel)c).Name));
                Assert.Equal("Document", node.PossibleChildren.Single().Name);
            }
        }

        /// <summary>
        /// Adding the selected node's sole possible child appends a child named "Name" after A1. It
        /// also leaves exactly one unsaved object in the platform's environment, which is the
        /// object that Confirm would save.
        /// </summary>
        [Fact]
        public void AddChild_CreatesNamedChildUnderSelectedObject()
        {
            using (new Host(typeof(ApplicationBrowserViewModel), typeof(ContentEditorStandIn)))
            {
                var platform = new Platform();
                var browser = BrowseContext(platform);
                var node = SelectRootA(browser);

                browser.AddChild(node.PossibleChildren.Single());

                Host.WaitFor(() => node.Children.Count == 2);
                Assert.Equal(new[] { "A1", "Name" }, node.Children.Select(c => ((ContentViewModel)c).Name));
                Assert.Single(platform.Environment.UnsavedObjects());
            }
        }

        /// <summary>
        /// Renaming A marks the node changed and enables Confirm. Running it clears IsChanged,
        /// keeps the new name and disables the command. Once the environment is cleared, Run no
        /// longer saves a later change.
        /// </summary>
        [Fact]
        public void Confirm_SavesUnsavedObjects_ClearsIsChanged_AndDisablesItself()
        {
            using (new Host(typeof(ApplicationBrowserViewModel)))
            {
                var platform = new Platform();
                var browser = BrowseContext(platform);
                var node = browser.RootObjects.Single(n => n.Name == "A");
                ICommandHandler<ConfirmCommandDefinition> confirm = browser;
                var command = new Command(new ConfirmCommandDefinition());

                platform.RootA.Name = "A2";
                Assert.True(node.IsChanged);
                confirm.Update(command);
                Assert.True(command.Enabled);

                confirm.Run(command);
                Assert.False(node.IsChanged);
                Assert.Equal("A2", node.Name);
                confirm.Update(command);
                Assert.False(command.Enabled);

                // After the environment is set to null, the rename to A3 stays unsaved, so the
                // node is still changed after Run.
                platform.RootA.Name = "A3";
                confirm.Update(command);
                SmartModelerObjectService.CYVIVEXEnvironment = null;
                confirm.Update(command);
                confirm.Run(command);
                Assert.True(node.IsChanged);
            }
        }

        /// <summary>
        /// Clear puts back the saved value, so Description is null again rather than "changed";
        /// IsChanged then turns false and the command is disabled.
        /// </summary>
        [Fact]
        public void Clear_PutsChangedValuesBack_ClearsIsChanged_AndDisablesItself()
        {
            using (new Host(typeof(ApplicationBrowserViewModel)))
            {
                var platform = new Platform();
                var browser = BrowseContext(platform);
                var node = browser.RootObjects.Single(n => n.Name == "A");
                ICommandHandler<ClearCommandDefinition> clear = browser;
                var command = new Command(new ClearCommandDefinition());

                platform.RootA.Description = "changed";
                Assert.True(node.IsChanged);
                clear.Update(command);
                Assert.True(command.Enabled);

                clear.Run(command);
                Assert.Null(platform.RootA.Description);
                Assert.False(node.IsChanged);
                clear.Update(command);
                Assert.False(command.Enabled);
            }
        }

        /// <summary>
        /// IsChanged compares against the saved value, not against whether any edit happened: B to
        /// B2 and back to B ends unchanged.
        /// </summary>
        [Fact]
        public void EditingBackToTheSavedValue_ClearsIsChanged()
        {
            using (new Host(typeof(ApplicationBrowserViewModel)))
            {
                var platform = new Platform();
                var node = BrowseContext(platform).RootObjects.Single(n => n.Name == "B");

                platform.RootB.Name = "B2";
                Assert.True(node.IsChanged);
                platform.RootB.Name = "B";
                Assert.False(node.IsChanged);
            }
        }
    }
}
