/*
 * Picks the display template for a bulk editor cell from the meta property behind the bound item.
 * A PropertyViewModel, MetaPropertyViewModel, SMProperty or SMMetaProperty is each reduced to its
 * SMMetaProperty. A property with a selective list gets the list template whatever its type;
 * otherwise its data type selects a named resource. Anything unmatched falls back to
 * ContentDefaultTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Templates
{
    public class CellContentTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Templates are looked up from the container, so they must be reachable in the cell's
            // resource scope. A container that is not a FrameworkElement leaves element null, and
            // the FindResource calls would then throw.
            FrameworkElement element = container as FrameworkElement;

            SMMetaProperty mProp = null;

            // The type checks are independent, so only the item's actual type sets mProp. A
            // PropertyViewModel without a MetaProperty leaves mProp null and ends at the default
            // template.
            if (item is PropertyViewModel propVM) mProp = propVM.MetaProperty?.SmartModel;
            if (item is MetaPropertyViewModel metaVM) mProp = metaVM.SmartModel;

            if (item is SMProperty sProp) mProp = sProp.MetaProperty;
            if (item is SMMetaProperty sMProp) mProp = sMProp;

            // A null mProp, for example from an unrecognised item type, fails this test.
            if (mProp is SMMetaProperty metaProp)
            {
                // The selective list is checked before the data type, so an Int32 property with a
                // list gets ContentListTemplate, not ContentIntTemplate.
                if (metaProp.SelectiveList != null) return element.FindResource("ContentListTemplate") as DataTemplate;

                switch (metaProp.DataType.CYVIVEXValue)
                {
                    case Kernel.PropertyTypes.Boolean:
                        return element.FindResource("ContentBoolTemplate") as DataTemplate;

                    // String, Image, Context, Context_IdRef and Task break out of the switch, as
                    // do types with no case, and so get ContentDefaultTemplate.
                    case Kernel.PropertyTypes.String:
                        break;

                    case Kernel.PropertyTypes.Int32:
                        return element.FindResource("ContentIntTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Double:
                        return element.FindResource("ContentDoubleTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.DateTime:
                        return element.FindResource("ContentDateTimeTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Guid:
                        return element.FindResource("ContentGuidTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Geometry:
                        return element.FindResource("ContentGeoTemplate") as DataTemplate;

                    // ByteStream values are displayed with the image template.
                    case Kernel.PropertyTypes.ByteStream:
                        return element.FindResource("ContentImageTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Image:
                        break;

                    case Kernel.PropertyTypes.Context:
                        break;
                    case Kernel.PropertyTypes.Context_IdRef:
                        break;
                    case Kernel.PropertyTypes.Task:
                        break;
                }
            }

            // FindResource throws if no resource with this key is found in scope.
            return element.FindResource("ContentDefaultTemplate") as DataTemplate;
        }
    }
}
