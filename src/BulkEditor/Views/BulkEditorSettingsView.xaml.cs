/*
 * Code-behind for a WPF user control; its constructor only loads the layout defined in the
 * control's XAML.
 */
using System.Windows;
using System.Windows.Controls;
using CYVIVEX.WPF.Gemini.Framework.Services;
using Microsoft.Win32;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels;
using CYVIVEX.SmartModelling.UI.Services;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Views
{
	public partial class BulkEditorSettingsView : UserControl
	{
		public BulkEditorSettingsView()
		{
			// Generated from the XAML, this must run before any named element of the control is
			// used.
			this.InitializeComponent();
		}
	}
}
