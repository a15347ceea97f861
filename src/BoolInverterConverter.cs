/*
 * WPF binding converter that negates a bool both ways, so a bound target shows, and writes back,
 * the opposite of its source.
 */
using System;
using System.Windows.Data;


namespace VelvoTra
{
    public class BoolInverterConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value);
            }
            // Anything that isn't a bool, null included, passes through unchanged.
            return value;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value);
            }
            return value;
        }
    }
}
