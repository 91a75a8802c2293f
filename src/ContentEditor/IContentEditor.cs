/*
 * Tool contract exposing the content view model currently selected in a content editor, which can
 * be read and set.
 */
using CYVIVEX.SmartModelling.UI.Content.ViewModel;
using CYVIVEX.WPF.Gemini.Framework;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor
{
    public interface IContentEditor : ITool
    {
        ContentViewModel SelectedObject { get; set; }
    }
}
