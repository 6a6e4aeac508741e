using System.Drawing;
using System.IO;

namespace Ixvira.SmartRevit.Properties
{
    /// <summary>
    /// The ribbon's icons, read from the PNG files in Properties\ that the project embeds
    /// (manifest names "Ixvira.SmartRevit.Properties.&lt;name&gt;.png"). Written by hand instead of
    /// generated from a .resx. Each read gives a new Bitmap; a missing image gives null.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap not_show__32x32_
        {
            get { return LoadBitmap("not_show__32x32_"); }
        }

        internal static Bitmap show__32x32_
        {
            get { return LoadBitmap("show__32x32_"); }
        }

        internal static Bitmap Options_32x32_
        {
            get { return LoadBitmap("Options_32x32_"); }
        }

        internal static Bitmap About_32x32_
        {
            get { return LoadBitmap("About_32x32_"); }
        }

        private static Bitmap LoadBitmap(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Ixvira.SmartRevit.Properties." + name + ".png"))
            {
                if (stream == null)
                {
                    return null;
                }
                // GDI+ reads a bitmap's stream lazily, so the image is copied before the stream
                // is closed.
                using (Bitmap bitmap = new Bitmap(stream))
                {
                    return new Bitmap(bitmap);
                }
            }
        }
    }
}
