// Stand-in for the maker's property value editor control.
using System.Windows.Controls;
using CYVIVEX.Kernel;

namespace CYVIVEX.WPF.Controls
{
    public class CmpPropertyValueEditor : Control
    {
        public BaseClass CYVIVEXObject { get; set; }
    }
}
