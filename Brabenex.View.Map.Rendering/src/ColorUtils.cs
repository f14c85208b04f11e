/*
 * Builds System.Drawing colors from packed RGB integers or existing colors, setting alpha or
 * scaling channels.
 */
using System.Drawing;

namespace Brabenex.View.Map.Rendering
{
    public static class ColorUtils
    {

        public static Color RGB(int rgb)  {

            return  Color.FromArgb(unchecked((int) 0xff000000) | rgb);
        }

        public static Color Opacitied(int rgb, double opacity)  {
        
            
            // Opacity 0.5 gives alpha 127 in the top byte, ORed with rgb.
            return Color.FromArgb((int)(opacity * 255) << 24 | rgb);
        }

        public static Color Opacitied(Color input, double opacity)  {
            return Color.FromArgb((int)(opacity * 255), input);
        }

        public static Color Faded(Color input, double fadeCoeff)
        {
            // Three-channel FromArgb makes the result fully opaque, whatever the input's alpha
            // was.
            return Color.FromArgb((int) (input.R * fadeCoeff), (int) (input.G * fadeCoeff), (int) (input.B * fadeCoeff));
        }
    }
}
