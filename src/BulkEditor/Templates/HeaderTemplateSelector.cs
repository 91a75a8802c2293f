/*
 * Chooses a column header template from an SMMetaProperty's data type. Unlike the cell selectors
 * it accepts only SMMetaProperty items, ignores selective lists and has a separate
 * HeaderStringTemplate for String. Any other item, and Image, Context, Context_IdRef, Task or
 * unlisted types, get HeaderDefaultTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using CYVIVEX.SmartModelling.Common.Models;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Templates
{
    public class HeaderTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            // The switch is the only body of this if, so items that are not SMMetaProperty go
            // straight to the default.
            if (item is SMMetaProperty mProp)
                switch (mProp.DataType.CYVIVEXValue)
                {
                    case Kernel.PropertyTypes.Boolean:
                        return element.FindResource("HeaderBoolTemplate") as DataTemplate;

                    // String has its own header template here, whereas both cell selectors send
                    // String to their default.
                    case Kernel.PropertyTypes.String:
                        return element.FindResource("HeaderStringTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Int32:
                        return element.FindResource("HeaderIntTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Double:
                        return element.FindResource("HeaderDoubleTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.DateTime:
                        return element.FindResource("HeaderDateTimeTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Guid:
                        return element.FindResource("HeaderGuidTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Geometry:
                        return element.FindResource("HeaderGeoTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.ByteStream:
                        return element.FindResource("HeaderByteStreamTemplate") as DataTemplate;

                    // These types break out of the switch and get HeaderDefaultTemplate.
                    case Kernel.PropertyTypes.Image:
                        break;
                    case Kernel.PropertyTypes.Context:
                        break;
                    case Kernel.PropertyTypes.Context_IdRef:
                        break;
                    case Kernel.PropertyTypes.Task:
                        break;
                }

            // Resolved from the container like the other keys, so the default header template must
            // be in scope too.
            return element.FindResource("HeaderDefaultTemplate") as DataTemplate;
        }
    }
}
