/*
 * Code-behind for the content editor pane. It loads its XAML and exposes its DataContext cast to
 * the content editor view model.
 */
using System.Windows.Controls;
using CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor.ViewModels;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor.Views
{
	public partial class ContentEditorView : UserControl
	{
		public ContentEditorView()
		{
			this.InitializeComponent();
		}

		private ContentEditorViewModel ViewModel
		{
			// This is a direct cast, so it throws InvalidCastException if the DataContext is of
			// another type.
			get { return (ContentEditorViewModel)this.DataContext; }
		}
	}
}
