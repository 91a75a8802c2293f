/*
 * Builds a MEF container from the given part types plus ShellViewModel, routes Caliburn's IoC
 * lookups into it, and clears the static environment, project and selection so each test starts
 * blank. Because IoC and those services are static, hosts must not overlap, which is why parallel
 * test runs are turned off.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using CYVIVEX.Kernel;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CYVIVEX.SmartModelling.UI.Content.Tests
{
    /// <summary>
    /// Composes the given exported parts with the shell stand-in, as the host's MEF catalog does,
    /// and points IoC at that container.
    /// </summary>
    public sealed class Host : IDisposable
    {
        private readonly CompositionContainer _container;

        public Host(params Type[] parts)
        {
            _container = new CompositionContainer(new TypeCatalog(parts.Concat(new[] { typeof(ShellViewModel) })));
            // A given key is used as the contract name, otherwise the type's; FirstOrDefault
            // yields null when nothing matches.
            IoC.GetInstance = (type, key) => _container.GetExportedValues<object>(key ?? AttributedModelServices.GetContractName(type)).FirstOrDefault();
            SmartModelerObjectService.CYVIVEXEnvironment = null;
            SmartModelerObjectService.CurrentProject = null;
            SmartModelerUIService.SelectedObject = null;
        }

        public ShellViewModel Shell
        {
            get { return (ShellViewModel)IoC.Get<WPF.Gemini.Framework.Services.IShell>(); }
        }

        public T Handler<T>() where T : ICommandHandler
        {
            // Single throws unless exactly one exported handler is of type T.
            return _container.GetExportedValues<ICommandHandler>().OfType<T>().Single();
        }

        public static void WaitFor(Func<bool> condition)
        {
            // At most 500 polls 10 ms apart, about five seconds; the final assert fails the test
            // on timeout.
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            _container.Dispose();
        }
    }
}
