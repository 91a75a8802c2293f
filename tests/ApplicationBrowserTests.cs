using System.Linq;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using Xunit;

namespace CYVIVEX.SmartModelling.UI.Content.Tests
{
    public class ApplicationBrowserTests
    {
        [Fact]
        public void OpenApplicationBrowser_EnabledOnlyWithEnvironment_OpensNewDocumentEachRun()
        {
            using (var host = new Host(typeof(OpenApplicationBrowserCommandHandler), typeof(ApplicationBrowserViewModel)))
            {
                var handler = host.Handler<OpenApplicationBrowserCommandHandler>();
                var command = new Command(new OpenApplicationBrowserCommandDefinition());

                handler.Update(command);
                Assert.False(command.Enabled);

                SmartModelerObjectService.CYVIVEXEnvironment = new CYVIVEXEnvironment();
                handler.Update(command);
                Assert.True(command.Enabled);

                handler.Run(command);
                handler.Run(command);
                var browsers = host.Shell.Documents.OfType<ApplicationBrowserViewModel>().ToList();
                Assert.Equal(2, browsers.Count);
                Assert.NotSame(browsers[0], browsers[1]);
                Assert.Same(browsers[1], host.Shell.ActiveItem);
            }
        }
    }
}
