// Stand-in for the two Windows Forms members the game uses; Windows Forms does not exist for
// .NET on Linux. They hand on to .NET's current culture and to MonoGame's display mode.
using System.Drawing;
using System.Globalization;
using Microsoft.Xna.Framework.Graphics;

namespace System.Windows.Forms
{
    public static class Application
    {
        public static CultureInfo CurrentCulture
        {
            get { return CultureInfo.CurrentCulture; }
            set { CultureInfo.CurrentCulture = value; }
        }
    }

    public static class SystemInformation
    {
        public static Size PrimaryMonitorSize
        {
            get
            {
                DisplayMode mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                return new Size(mode.Width, mode.Height);
            }
        }
    }
}
