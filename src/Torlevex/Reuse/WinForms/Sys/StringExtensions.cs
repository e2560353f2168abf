using System;
using System.Drawing;
using System.Globalization;

namespace Torlevex.Reuse.WinForms.Sys
{
    public static class StringExtensions
    {
        /// <summary>
        /// Calls action with the color that text names in HTML form, such as #FF8000 or Red; otherwise,
        /// when it is not null, for any other text.
        /// </summary>
        public static void IfHtmlColor(this string text, Action<Color> action, Action otherwise)
        {
            Color color = Color.Empty;

            try
            {
                color = ColorTranslator.FromHtml(text);
            }
            catch (Exception)
            {
                // FromHtml throws plain Exception as well as FormatException and ArgumentException for
                // text that is no color.
            }
            if (!color.IsEmpty)
            {
                action(color);
            }
            else if (otherwise != null)
            {
                otherwise();
            }
        }

        /// <summary>
        /// Calls action with the number that text holds in the invariant culture; otherwise, when it is
        /// not null, for any other text.
        /// </summary>
        public static void IfDouble(this string text, Action<double> action, Action otherwise)
        {
            double value;

            if (Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                action(value);
            }
            else if (otherwise != null)
            {
                otherwise();
            }
        }
    }
}
