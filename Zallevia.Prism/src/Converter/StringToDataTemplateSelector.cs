/*
 * Picks the data template whose resource key is the item string itself, looked up through the
 * container's resources.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zallevia.Prism.Converter
{
    public class StringToDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = null;
            var element = container as FrameworkElement;

            // Non-string items give null, and so do containers that are not FrameworkElements or
            // keys that resolve to something other than a DataTemplate.
            var dataTemplateName = item as string;
            if (dataTemplateName == null)
            {
                return null;
            }

            if (element != null)
                template = element.TryFindResource(dataTemplateName) as DataTemplate;

            return template;
        }
    }
}
