/*
 * Combines the values of a multi-binding into a one-way logical AND.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zallevia.Prism.Converter
{
    public class BooleanAndConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert( object[] values, Type targetType,
                               object parameter, CultureInfo culture )
        {
            // Only an actual boolean false yields false. Nulls, non-bool values and an empty array
            // all count as true, so {true, null, "x"} gives true.
            foreach (object value in values)
                if ((value is bool) && ((bool)value == false))
                    return false;
            return true;
        }

        public object[] ConvertBack( object value, Type[] targetTypes,
                                     object parameter, CultureInfo culture )
        {
            throw new NotSupportedException("BooleanAndConverter is a OneWay converter.");
        }

        #endregion
    }
}
