// Stand-in for the Microsoft MapPoint COM map control (a renderer, which has no COM under Mono).
// It keeps the pushpins and shapes that SPIDER puts on the map, and paints them plainly on a
// lon/lat plane scaled to fit them: pins as dots with their names, rectangles and radius shapes
// as outlines, lines as segments. Shape sizes are in miles.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MapPoint
{
    public enum GeoShapeType { geoAutoShape, geoLine }

    public enum GeoAutoShapeType { geoShapeRectangle, geoShapeRadius }

    public class Location
    {
        public double Latitude;
        public double Longitude;

        /// <summary>
        /// In this stub a Location is made directly from latitude and longitude; in MapPoint a
        /// Location is not created this way but obtained from the map, for instance through
        /// Map.GetLocation.
        /// </summary>
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public class Pushpin
    {
        public string Name;
        public Location Location;
    }

    public class Shape
    {
        public string Name = "";
        public string Text = "";
        public GeoShapeType Type;
        public GeoAutoShapeType AutoShapeType;
        /// <summary>The centre of an auto shape.</summary>
        public Location Location;
        /// <summary>Miles, east-west and north-south.</summary>
        public double Width;
        public double Height;
        /// <summary>A line's ends.</summary>
        public Location[] Vertices;
    }

    public class Shapes : List<Shape>
    {
        public Shape AddShape(GeoAutoShapeType type, Location center, double width, double height)
        {
            Shape s = new Shape { Type = GeoShapeType.geoAutoShape, AutoShapeType = type, Location = center, Width = width, Height = height };
            Add(s);
            return s;
        }

        public Shape AddLine(Location begin, Location end)
        {
            Shape s = new Shape { Type = GeoShapeType.geoLine, Location = begin, Vertices = new Location[] { begin, end } };
            Add(s);
            return s;
        }
    }

    public class Map : Control
    {
        private const double MILES_PER_DEGREE = 69.05;

        public readonly Shapes Shapes = new Shapes();
        public readonly List<Pushpin> Pushpins = new List<Pushpin>();

        public Map()
        {
            BackColor = Color.FromArgb(236, 232, 220);
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public Pushpin AddPushpin(Location location, string name)
        {
            Pushpin p = new Pushpin { Location = location, Name = name };
            Pushpins.Add(p);
            return p;
        }

        // Half the north-south and east-west extent of an auto shape, in degrees.
        private static void HalfSpan(Shape s, out double dLat, out double dLon)
        {
            dLat = s.Height / 2.0 / MILES_PER_DEGREE;
            dLon = s.Width / 2.0 / (MILES_PER_DEGREE * Math.Max(0.01, Math.Cos(s.Location.Latitude * Math.PI / 180.0)));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            List<Location> extent = new List<Location>();
            foreach (Pushpin p in Pushpins) extent.Add(p.Location);
            foreach (Shape s in Shapes)
            {
                if (s.Type == GeoShapeType.geoLine) { extent.AddRange(s.Vertices); continue; }
                double dLat, dLon;
                HalfSpan(s, out dLat, out dLon);
                extent.Add(new Location(s.Location.Latitude - dLat, s.Location.Longitude - dLon));
                extent.Add(new Location(s.Location.Latitude + dLat, s.Location.Longitude + dLon));
            }
            if (extent.Count == 0) return;
            double minLat = double.MaxValue, maxLat = double.MinValue, minLon = double.MaxValue, maxLon = double.MinValue;
            foreach (Location l in extent)
            {
                minLat = Math.Min(minLat, l.Latitude); maxLat = Math.Max(maxLat, l.Latitude);
                minLon = Math.Min(minLon, l.Longitude); maxLon = Math.Max(maxLon, l.Longitude);
            }
            // One scale for both axes, a degree of longitude shrunk by the cosine of the middle
            // latitude, so that shapes keep their proportions.
            double cosLat = Math.Max(0.01, Math.Cos((minLat + maxLat) / 2.0 * Math.PI / 180.0));
            double spanX = Math.Max((maxLon - minLon) * cosLat, 1e-6), spanY = Math.Max(maxLat - minLat, 1e-6);
            double scale = Math.Min((ClientSize.Width - 40) / spanX, (ClientSize.Height - 40) / spanY);
            float ox = (float)(ClientSize.Width - spanX * scale) / 2f, oy = (float)(ClientSize.Height - spanY * scale) / 2f;
            Func<double, double, PointF> toScreen = (lat, lon) => new PointF(ox + (float)((lon - minLon) * cosLat * scale), oy + (float)((maxLat - lat) * scale));
            Graphics g = e.Graphics;
            using (Pen pen = new Pen(Color.DarkBlue, 1.5f))
            {
                foreach (Shape s in Shapes)
                {
                    if (s.Type == GeoShapeType.geoLine)
                    {
                        Location[] v = s.Vertices;
                        g.DrawLine(pen, toScreen(v[0].Latitude, v[0].Longitude), toScreen(v[1].Latitude, v[1].Longitude));
                        continue;
                    }
                    double dLat, dLon;
                    HalfSpan(s, out dLat, out dLon);
                    PointF nw = toScreen(s.Location.Latitude + dLat, s.Location.Longitude - dLon);
                    PointF se = toScreen(s.Location.Latitude - dLat, s.Location.Longitude + dLon);
                    RectangleF r = new RectangleF(nw.X, nw.Y, Math.Max(1f, se.X - nw.X), Math.Max(1f, se.Y - nw.Y));
                    if (s.AutoShapeType == GeoAutoShapeType.geoShapeRadius) g.DrawEllipse(pen, r);
                    else g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
                }
            }
            foreach (Pushpin p in Pushpins)
            {
                PointF c = toScreen(p.Location.Latitude, p.Location.Longitude);
                g.FillEllipse(Brushes.Red, c.X - 4, c.Y - 4, 8, 8);
                g.DrawString(p.Name, Font, Brushes.Black, c.X + 5, c.Y - 6);
            }
        }
    }
}
