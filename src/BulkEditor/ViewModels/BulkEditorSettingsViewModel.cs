using System.ComponentModel.Composition;
using CYVIVEX.SmartModelling.UI.Content.Properties;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.WPF.Gemini.Modules.Settings;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels
{
   /// <summary>
   /// NonShared gives each settings editor its own instance.
   /// </summary>
   [Export(typeof(ISettingsEditor))]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   public class BulkEditorSettingsViewModel : ViewModelBase, ISettingsEditor
   {
      public void ApplyChanges()
      {
         // Saves the BulkEditor settings so they persist between sessions.
         Properties.BulkEditor.Default.Save();
      }

      public string SettingsPageName
      {
         get { return "Appearance"; }
      }

      public string SettingsPagePath
      {
         get { return "Bulk Editing"; }
      }
   }
}
