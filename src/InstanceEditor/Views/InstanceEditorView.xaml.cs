/*
 * Code-behind for the instance editor pane. It loads its XAML and exposes its DataContext cast to
 * the instance editor view model.
 */
using System.Windows.Controls;
using CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.ViewModels;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.Views
{
	public partial class InstanceEditorView : UserControl
	{
		public InstanceEditorView()
		{
			this.InitializeComponent();
		}

		private InstanceEditorViewModel ViewModel
		{
			// This is a direct cast, so it throws InvalidCastException if the DataContext is of
			// another type.
			get { return (InstanceEditorViewModel)this.DataContext; }
		}
	}
}
