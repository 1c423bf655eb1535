/*
 * Color math and a stable seed hash: linear range mapping, RGB interpolation, and a string hash
 * that gives the same result on every run.
 */
namespace Distle.Logic;

public static class Util
{
    public class Color
    {
        public int R;
        public int G;
        public int B;

        public string ToCssRGB()
        {
            return $"rgb({R},{G},{B})";
        }
    }

    // https://stackoverflow.com/a/3451423
    public static double Map(double s, double a1, double a2, double b1, double b2)
    {
        // Maps s from a1..a2 onto b1..b2; e.g. 12 in 0..24 onto 0..6 gives 3. a1 and a2 must
        // differ.
        return b1 + (s - a1) * (b2 - b1) / (a2 - a1);
    }

    public static int MapInt(double s, double a1, double a2, double b1, double b2)
    {
        // Like Map, but the result is truncated toward zero.
        return (int)(b1 + (s - a1) * (b2 - b1) / (a2 - a1));
    }

    // https://stackoverflow.com/a/9948123
    public static Color LerpRGB(Color color1, Color color2, double t)
    {
        // t=0 gives color1 and t=1 gives color2; channels truncate, so halfway between 57 and 172
        // gives 114.
        return new Color
        {
            R = (int)(color1.R + (color2.R - color1.R) * t),
            G = (int)(color1.G + (color2.G - color1.G) * t),
            B = (int)(color1.B + (color2.B - color1.B) * t),
        };
    }

    // Copied from stack overflow.
    // Just a simple hash function we can define ourself
    // to keep the hash stable across program start ups.
    public static int StableStringHashCode(string str)
    {
        int hash1 = 6563;
        int hash2 = hash1;

        // Even and odd characters feed two separate accumulators, stopping at the end or at a null
        // character.
        for (int i = 0; i < str.Length && str[i] != '\0'; i += 2)
        {
            hash1 = ((hash1 << 5) + hash1) ^ str[i];
            if (i == str.Length - 1 || str[i + 1] == '\0')
                break;
            hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
        }

        return hash1 + (hash2 * 1566083941);
    }
}
