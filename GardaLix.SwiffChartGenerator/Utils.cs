/*
 * Converts colors to lowercase hex strings: ColorToHex joins the red, green and blue bytes as
 * #rrggbb and appends alpha only when the color is not fully opaque.
 */
using System.Drawing;

namespace GardaLix.SwiffChartGenerator
{
    class Utils
    {
        private const string hex_digits = "0123456789abcdef";

        public static string ByteToHex(byte b)
        {
            // High nibble then low nibble, for example 0xA5 gives "a5".
            return hex_digits[b >> 4].ToString() + hex_digits[b & 0xF].ToString();
        }
        public static string ColorToHex(Color color)
        {
            string result = "#" + ByteToHex(color.R) + ByteToHex(color.G) + ByteToHex(color.B);
            if (color.A != 255)
                result += ByteToHex(color.A);
            return result;
        }
    }
}
