// Stand-in for the RoundedPanel control library: a panel whose corners are cut round, each with
// its own radius (0 takes BorderRadius).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RoundedPanel
{
    public class RoundedPanel : Panel
    {
        public RoundedPanel(IContainer container) { container?.Add(this); }

        public int BorderRadius { get; set; }
        public int RadiusTopLeft { get; set; }
        public int RadiusTopRight { get; set; }
        public int RadiusButtonLeft { get; set; }
        public int RadiusButtonRight { get; set; }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Width <= 0 || Height <= 0) return;
            using (var path = new GraphicsPath())
            {
                Corner(path, RadiusTopLeft, 0, 0, 180);
                Corner(path, RadiusTopRight, Width, 0, 270);
                Corner(path, RadiusButtonRight, Width, Height, 0);
                Corner(path, RadiusButtonLeft, 0, Height, 90);
                path.CloseFigure();
                Region = new Region(path);
            }
        }

        void Corner(GraphicsPath path, int radius, int x, int y, float start)
        {
            int d = Math.Max(1, 2 * (radius > 0 ? radius : BorderRadius));
            d = Math.Min(d, Math.Min(Width, Height));
            path.AddArc(x == 0 ? 0 : x - d, y == 0 ? 0 : y - d, d, d, start, 90);
        }
    }
}
