// Stand-in for the maker's GroupAndSearch control: a text box that reports its filter text.
using System.Windows.Controls;
using System.Windows.Input;

namespace CYVIVEX.SmartModelling.UI.Components
{
    public delegate void FilterEventHandler(string filterText);

    public class GroupAndSearch : TextBox
    {
        public event FilterEventHandler FilterChanged;
        public event FilterEventHandler FilterCommitted;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            FilterChanged?.Invoke(Text);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                FilterCommitted?.Invoke(Text);
            }
        }
    }
}
