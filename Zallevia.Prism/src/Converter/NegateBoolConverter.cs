/*
 * Inverts a boolean in both binding directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zallevia.Prism.Converter
{
    public class NegateBoolConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter,  CultureInfo culture )
        {
            // The unboxing cast throws for null or non-bool input.
            return !(bool)value;
        }

        public object ConvertBack( object value, Type targetType, object parameter,  CultureInfo culture )
        {
            return !(bool)value;
        }
    }
}
