/*
 * Chooses the editing template for a bulk editor cell the same way the content selector does. The
 * bound item is reduced to its SMMetaProperty, a selective list wins over the data type, and
 * unmatched types fall back to a default. Every key is a prefix plus an Editor…Template name; the
 * prefix is "Extended" when UseExtendedContent is set and empty otherwise. This lets one class
 * serve two sets of templates.
 */
using System.Windows;
using System.Windows.Controls;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Templates
{
    public class CellEditorTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Set before use, for example from XAML; setting it to true turns EditorIntTemplate into
        /// ExtendedEditorIntTemplate.
        /// </summary>
        public bool UseExtendedContent { get; set; } = false;

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // With an empty prefix the keys stay plain, for example EditorBoolTemplate.
            string result = "";
            if (UseExtendedContent) result = "Extended";

            FrameworkElement element = container as FrameworkElement;

            SMMetaProperty mProp = null;

            // The same reduction to an SMMetaProperty as in the content selector; unrecognised
            // items leave mProp null.
            if (item is PropertyViewModel propVM) mProp = propVM.MetaProperty?.SmartModel;
            if (item is MetaPropertyViewModel metaVM) mProp = metaVM.SmartModel;

            if (item is SMProperty sProp) mProp = sProp.MetaProperty;
            if (item is SMMetaProperty sMProp) mProp = sMProp;

            if (mProp is SMMetaProperty metaProp)
            {
                // The list check comes first, so a property with a selective list never reaches
                // the type switch.
                if (metaProp.SelectiveList != null) return element.FindResource($"{result}EditorListTemplate") as DataTemplate;

                switch (metaProp.DataType.CYVIVEXValue)
                {
                    case Kernel.PropertyTypes.Boolean:
                        return element.FindResource($"{result}EditorBoolTemplate") as DataTemplate;

                    // String, Image, Context, Context_IdRef and Task break out, as do types with
                    // no case, and so reach the default editor.
                    case Kernel.PropertyTypes.String:
                        break;

                    case Kernel.PropertyTypes.Int32:
                        return element.FindResource($"{result}EditorIntTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Double:
                        return element.FindResource($"{result}EditorDoubleTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.DateTime:
                        return element.FindResource($"{result}EditorDateTimeTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Guid:
                        return element.FindResource($"{result}EditorGuidTemplate") as DataTemplate;

                    case Kernel.PropertyTypes.Geometry:
                        return element.FindResource($"{result}EditorGeoTemplate") as DataTemplate;

                    // ByteStream gets its own editor template here, while the content selector
                    // displays it with the image template.
                    case Kernel.PropertyTypes.ByteStream:
                        return element.FindResource($"{result}EditorByteStreamTemplate") as DataTemplate;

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

            // The fallback key is EditorDefaultTemplate or ExtendedEditorDefaultTemplate. Each key
            // set must exist in resources wherever its setting is used, or FindResource throws.
            return element.FindResource($"{result}EditorDefaultTemplate") as DataTemplate;
        }
    }
}
