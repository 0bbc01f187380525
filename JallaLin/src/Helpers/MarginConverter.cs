using System;
using System.Windows;
using System.Windows.Data;

namespace JallaLin.Helpers
{
    /// <summary>
    /// Sets the margin of the text.
    /// </summary>
    public class MarginConverter : IValueConverter
    {
        /// <summary>
        /// Sets the margin of the text.
        /// </summary>
        /// <param name="value">Value that will be used to generate the margin.</param>
        /// <param name="targetType">Target type of the element.</param>
        /// <param name="parameter">Additonal parameter.</param>
        /// <param name="culture">Information of the culture.</param>
        /// <returns>A margin.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Top equals value plus the integer parameter, and left/right stay 10. Example: value
            // 25 with parameter "5" gives (10, 30, 10, 0). A null parameter throws, and "2.5"
            // fails int.Parse.
            return new Thickness(10, System.Convert.ToDouble(value) + int.Parse(parameter.ToString()), 10, 0);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
