/*
 * Maps a fixed set of upper-case color names to WPF SolidColorBrush objects and returns a new
 * brush on every call, so callers never share one brush instance.
 */
using System.Windows.Media;

namespace JallaLin.Helpers
{
    /// <summary>
    /// Converts a string to a SolidColorBrush.
    /// </summary>
    public static class ColorConverter
    {
        /// <summary>
        /// Converts a string to a SolidColorBrush.
        /// </summary>
        /// <param name="inputString">String that shoul be converted.</param>
        /// <returns>Resulting SolidColorBrush</returns>
        public static SolidColorBrush ToSolidColorBrush(string inputString)
        {
            // Matching is exact and case-sensitive: "red", " RED" or a null input match no case
            // and fall through to the White default.
            switch (inputString)
            {
                case "RED": return new SolidColorBrush(Colors.Red);
                case "BLUE": return new SolidColorBrush(Colors.Blue);
                case "TEAL": return new SolidColorBrush(Colors.Teal);
                case "OLIVE": return new SolidColorBrush(Colors.Olive);
                case "ORANGE": return new SolidColorBrush(Colors.Orange);
                case "FUCHSIA": return new SolidColorBrush(Colors.Fuchsia);
                case "PURPLE": return new SolidColorBrush(Colors.Purple);
                // The input spelling is GREY, but it maps to the WPF color named Gray.
                case "GREY": return new SolidColorBrush(Colors.Gray);
                case "GOLD": return new SolidColorBrush(Colors.Gold);
                case "HOTPINK": return new SolidColorBrush(Colors.HotPink);
                default: return new SolidColorBrush(Colors.White);
            }
        }
    }
}
