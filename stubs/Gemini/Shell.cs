// Stand-in for the host's shell: it opens documents and shows the tools that MEF exports.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using CYVIVEX.WPF.Gemini.Framework.Services;

namespace CYVIVEX.WPF.Gemini.Framework
{
    [Export(typeof(IShell))]
    public class ShellViewModel : IShell
    {
        private readonly List<IDocument> _documents = new List<IDocument>();

        public IDocument ActiveItem { get; private set; }

        public IList<IDocument> Documents
        {
            get { return _documents; }
        }

        /// <summary>
        /// Only records the document; Gemini's shell also activates it through Caliburn's
        /// conductor.
        /// </summary>
        public void OpenDocument(IDocument document)
        {
            if (!_documents.Contains(document))
            {
                _documents.Add(document);
            }
            ActiveItem = document;
        }

        public void ShowTool<TTool>() where TTool : ITool
        {
            IoC.Get<TTool>().IsVisible = true;
        }
    }
}
