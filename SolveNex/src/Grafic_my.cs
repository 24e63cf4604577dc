/*
 * Builds a GraphicsPath for a rectangle with rounded corners.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SolveNex
{
    public static class Grafic_my
    {
        /// <summary>
        /// Прямоугольник со скругленными углами радиуса radius
        /// </summary>
        public static GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            GraphicsPath path = new GraphicsPath();
            // A zero radius would give zero-size arc squares, so a plain rectangle is used
            // instead.
            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }
            // One diameter-sized square moves clockwise to each corner, and GDI+ joins consecutive
            // arcs with straight edges; bounds 0,0,100,50 with radius 10 put the squares at (0,0),
            // (80,0), (80,30) and (0,30).
            Rectangle arc = new Rectangle(bounds.Location, new Size(diameter, diameter));
            path.AddArc(arc, 180, 90);
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
