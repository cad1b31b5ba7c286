/*
 * Turns several bound booleans into Visible when all are true and Hidden otherwise, for one-way
 * multi-bindings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Zallevia.Prism.Converter
{
    public class MultiBooleanToVisibilityConverter : IMultiValueConverter
    {
        public object Convert( object[] values, Type targetType, object parameter,CultureInfo culture )
        {
            // OfType drops non-bool entries, so {true, null} gives Visible. Hidden keeps the
            // element's layout space.
            bool visibility = values.OfType<bool>().Aggregate(true, ( current, value ) => current & value);
            return visibility ? Visibility.Visible : Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
