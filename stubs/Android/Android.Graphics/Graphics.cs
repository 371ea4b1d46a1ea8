// Stand-in for the Android.Graphics types the app's renderers and dialogs use (nothing is painted on the stand-in).
namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    /// <summary>A decoded image; here the encoded bytes of the file or stream it came from.</summary>
    public sealed class Bitmap
    {
        internal Bitmap(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }
    }

    public sealed class Canvas
    {
    }

    public class Typeface
    {
    }

    public class Shader
    {
        public enum TileMode
        {
            Repeat = 1,
        }
    }

    public class PorterDuff
    {
        public enum Mode
        {
            SrcIn = 5,
        }
    }
}
