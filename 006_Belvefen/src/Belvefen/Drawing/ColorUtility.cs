/*
 * Blends, reweights and stores System.Drawing colors. Channel blending uses two lookup tables: one
 * maps an 8-bit value through a 2.2 power curve onto 0 to 65280, and the other maps that range
 * back with the inverse power. Mixing therefore happens on the linear scale and the result returns
 * to 8 bits. BlendArgb also weights each input's color by its alpha, and the alpha helpers convert
 * between bytes and 0–1 fractions and scale pairs of alphas together. WriteColor and ReadColor
 * store only red, green and blue, in that order, so alpha is lost.
 */
using Belvefen.Serialization;
using System;
using System.Drawing;
namespace Belvefen.Drawing {
    public sealed class ColorUtility
    {

        private ColorUtility()
        {
        }

        /// <summary>
        /// Entry 0 stays zero because the loop starts at 1. Value 255 maps to 65280, and 128 maps
        /// to about 14330.
        /// </summary>
        private static readonly ushort[] gammaToLinear = CreateLinearTable();
        /// <summary>
        /// The 65281 entries cover every index from 0 to 65280 that ColorCombineInternal can form.
        /// </summary>
        private static readonly byte[] linearToGamma = CreateGammaTable();

        private static ushort[] CreateLinearTable()
        {
            ushort[] array = new ushort[256];
            for (int i = 1; i < array.Length; i++) {
                array[i] = (ushort)(Math.Pow((i / 255d), 2.2d) * 65280d + 0.5d);
            }

            return array;
        }

        private static byte[] CreateGammaTable()
        {
            byte[] array = new byte[65281];
            for (int i = 1; i < array.Length; i++) {
                array[i] = (byte)(Math.Pow((i / 65280d), (10d / 22d)) * 255d + 0.5d);
            }

            return array;
        }

        /// <summary>
        /// A known source color whose alpha equals the target's replaces the target whole, which
        /// keeps its known-color identity. Otherwise the target takes the source's red, green and
        /// blue under its own alpha. The return value says whether target changed.
        /// </summary>
        internal static bool TryUpdateColor(Color source, ref Color target)
        {
            uint argb = (uint)target.ToArgb();
            uint sourceArgb = (uint)source.ToArgb();
            uint alpha = (uint)(argb & 4278190080u);
            if ((source.IsKnownColor && ((sourceArgb & 4278190080u) == alpha)))
            {
                if ((source == target))
                {
                    return false;
                }

                target = source;
                return true;
            }

            uint combined = ((sourceArgb & 16777215u) | alpha);
            if ((combined == argb))
            {
                return false;
            }

            target = Color.FromArgb(((int)(combined)));
            return true;
        }

        internal static bool HasSameRgb(Color first, Color second)
        {
            return ((((long)(first.ToArgb())) & 16777215L) == (((long)(second.ToArgb())) & 16777215L));
        }

        private static int AlphaToByte(float alpha)
        {
            // Rounds half up and clamps to 0–255: 0.5 gives 128, 1.2 gives 255 and -0.1 gives 0.
            int value = (int)(alpha * 255f + 0.5);
            if (value < 0)
            {
                value = 0;
            }
            else if (value > 255)
            {
                value = 255;
            }

            return value;
        }

        internal static Color WithOpaqueAlpha(Color color)
        {
            return Color.FromArgb(((int)(((long)(color.ToArgb())) | -16777216L)));
        }

        internal static float GetAlphaFraction(Color color)
        {
            return (((float)(color.A)) / 255f);
        }

        internal static bool TrySetAlpha(ref Color color, float alpha)
        {
            int value = AlphaToByte(alpha);
            if (((int)(color.A)) == value)
            {
                return false;
            }

            color = Color.FromArgb(value, color);
            return true;
        }

        internal static float MaxAlphaFraction(Color first, Color second)
        {
            if ((((int)(first.A)) <= ((int)(second.A))))
            {
                return GetAlphaFraction(second);
            }

            return GetAlphaFraction(first);
        }

        /// <summary>
        /// Scales the pair so the larger alpha becomes alpha and the smaller keeps its ratio to it.
        /// With first.A 200, second.A 100 and alpha 0.5, second becomes 0.392 × (0.5 / 0.784) =
        /// 0.25, stored as 64, and first becomes 128. Returns true whenever alpha differs from the
        /// current larger fraction.
        /// </summary>
        internal static bool TryBalanceAlpha(ref Color first, ref Color second, float alpha)
        {
            if (alpha == MaxAlphaFraction(first, second))
            {
                return false;
            }

            if (((int)(first.A)) == ((int)(second.A)))
            {
                TrySetAlpha(ref first, alpha);
                TrySetAlpha(ref second, alpha);
            }
            else if (((int)(first.A)) > ((int)(second.A)))
            {
                float firstAlpha = GetAlphaFraction(first);
                TrySetAlpha(ref second, (GetAlphaFraction(second) * (alpha / firstAlpha)));
                TrySetAlpha(ref first, alpha);
            }
            else
            {
                float secondAlpha = GetAlphaFraction(second);
                TrySetAlpha(ref first, (GetAlphaFraction(first) * (alpha / secondAlpha)));
                TrySetAlpha(ref second, alpha);
            }

            return true;
        }

        internal static void WriteColor(Writer writer, Color color)
        {
            int argb = color.ToArgb();
            // One byte each for red, green and blue. ReadColor must read them back in this same
            // order.
            byte value = (byte)(((argb & 16711680) >> 16));
            byte value2 = (byte)(((argb & 65280) >> 8));
            byte value3 = (byte)(argb);
            writer.Write(value);
            writer.Write(value2);
            writer.Write(value3);
        }

        internal static Color ReadColor(Reader reader)
        {
            byte red = reader.ReadByte();
            byte green = reader.ReadByte();
            byte blue = reader.ReadByte();
            // The three-argument FromArgb gives a fully opaque color.
            return Color.FromArgb(((int)(red)), ((int)(green)), ((int)(blue)));
        }

        /// <summary>
        /// color2's alpha serves as the blend fraction toward color2, and color1's alpha is
        /// ignored. The result is opaque.
        /// </summary>
        public static Color ColorCombine(Color color1, Color color2)
        {
            int rv = color1.ToArgb();
            uint argb = (uint)(color2.ToArgb());
            double fraction = ((((argb & 4278190080u) >> 24) / 255d));
            if (fraction > 1d)
            {
                fraction = 1d;
            }
            else if (fraction < 0d)
            {
                fraction = 0d;
            }

            uint red1 = ((uint)(((rv & 16711680) >> 16)));
            uint green1 = ((uint)(((rv & 65280) >> 8)));
            uint blue1 = ((uint)((rv & 255)));
            uint red2 = ((argb & 16711680u) >> 16);
            uint green2 = ((argb & 65280u) >> 8);
            uint blue2 = ((uint)((argb & 255u)));
            return Color.FromArgb(ColorCombineInternal(red1, red2, fraction), ColorCombineInternal(green1, green2, fraction), ColorCombineInternal(blue1, blue2, fraction));
        }

        public static Color ColorCombine(Color color1, Color color2, double fraction)
        {
            return BlendArgb(((uint)(color1.ToArgb())), ((uint)(color2.ToArgb())), fraction);
        }

        internal static Color BlendArgb(uint first, uint second, double fraction)
        {
            if (fraction < 0d)
            {
                fraction = 0d;
            }
            else if (fraction > 1d)
            {
                fraction = 1d;
            }

            double weight;
            uint alpha1 = ((first & 4278190080u) >> 24);
            uint alpha2 = ((second & 4278190080u) >> 24);
            // Two fully transparent inputs return early. Below, weight1 + weight2 is still zero
            // when the fraction gives all weight to a transparent side; the fraction is the
            // weight then.
            if (alpha1 == 0u && alpha2 == 0u)
            {
                return Color.Transparent;
            }

            // The output alpha is a straight mix of the two alphas, but the color weight counts
            // each side by its alpha. Opaque red blended with fully transparent blue at 0.5 gives
            // alpha 127 and weight 0, so the color stays pure red instead of drifting toward blue.
            double alpha = (((double)(alpha1)) * (1d - fraction) + ((double)(alpha2)) * fraction);
            double weight1 = ((((double)(alpha1)) * (1d - fraction)) / 255d);
            double weight2 = ((((double)(alpha2)) * fraction) / 255d);
            weight = ((weight1 + weight2) > 0d) ? (weight2 / (weight1 + weight2)) : fraction;
            if (weight > 1d)
            {
                weight = 1d;
            }
            else if (weight < 0d)
            {
                weight = 0d;
            }

            uint red1 = ((first & 16711680u) >> 16);
            uint green1 = ((first & 65280u) >> 8);
            uint blue1 = ((uint)((first & 255u)));
            uint red2 = ((second & 16711680u) >> 16);
            uint green2 = ((second & 65280u) >> 8);
            uint blue2 = ((uint)((second & 255u)));
            return Color.FromArgb(((int)(alpha)), ColorCombineInternal(red1, red2, weight), ColorCombineInternal(green1, green2, weight), ColorCombineInternal(blue1, blue2, weight));
        }

        private static int ColorCombineInternal(uint first, uint second, double fraction)
        {
            // Both channels go onto the linear scale, are mixed and rounded there, and come back
            // through the inverse table. Mixing 0 and 255 at 0.5 gives 32640, which maps back to
            // 186 rather than 128.
            return ((int)(linearToGamma[(((int)(((uint)(((gammaToLinear[((int)(first))]) * (1d - fraction) + (gammaToLinear[((int)(second))]) * fraction + 0.5d))))))]));
        }
    }
}
