/*
 * Reads and writes shapefile records through BinaryReader and BinaryWriter, with sizes counted in
 * 16-bit words. An index entry holds an offset and a content length, both stored big-endian. A
 * polyline record's content is little-endian: a bounding box, the start index of each part, then
 * the point coordinates. PointM extends Point with an extra M value.
 */
using System;
using System.IO;

namespace ShapeFileLibrary
{
    public class SHXRecord
    {
        public int Offset;
        public int ContentLength;

        /// <summary>
        /// This is a fixed size, because two 32-bit ints take 8 bytes, which is 4 words.
        /// </summary>
        public int GetSizeInWords()
        {
            return 4;
        }

        public void Read(BinaryReader br)
        {
            // The file stores these ints big-endian, so they are swapped to host order here; Write
            // swaps them back.
            Offset = System.Net.IPAddress.NetworkToHostOrder(br.ReadInt32());
            ContentLength = System.Net.IPAddress.NetworkToHostOrder(br.ReadInt32());
        }

        public void Write(BinaryWriter bw)
        {
            bw.Write(System.Net.IPAddress.HostToNetworkOrder(Offset));
            bw.Write(System.Net.IPAddress.HostToNetworkOrder(ContentLength));
        }
    };

    public class SHPPolyLineRecord : SHPRecord
    {
        public override void AddPoint(double X, double Y, bool newPart)
        {
            if (newPart && Parts.Count > 0 && Points.Count > 0)
            {
                // Parts holds start indices into Points. For example, with Parts [0, 3] and 4
                // points, 3 >= 3 leaves the last part only one point, so the call throws.
                if (Parts[Parts.Count - 1] >= Points.Count - 1) // The last part must contain at least 2 points.
                {
                    throw new ShapeDefinitionException();
                }
            }
            base.AddPoint(X, Y, newPart);
        }

        public override void ReadContent(BinaryReader br)
        {
            br.ReadInt32();  // type is irrelevant here since we use polylines anyway
            XMin = br.ReadDouble();
            YMin = br.ReadDouble();
            XMax = br.ReadDouble();
            YMax = br.ReadDouble();
            int numParts = br.ReadInt32();
            int numPoints = br.ReadInt32();

            // Parts and Points are appended to and not cleared, so the record should be empty
            // before it is read.
            for (; numParts > 0; numParts--)
            {
                int Part = br.ReadInt32();
                Parts.Add(Part);
            }

            for (; numPoints > 0; numPoints--)
            {
                double X = br.ReadDouble();
                double Y = br.ReadDouble();
                Points.Add(new Point(X, Y));
            }
        }

        public override void WriteContent(BinaryWriter bw)
        {
            bw.Write((int)ShapeFile.SHAPETYPE.SHAPETYPE_POLYLINE);
            bw.Write(XMin);
            bw.Write(YMin);
            bw.Write(XMax);
            bw.Write(YMax);
            bw.Write(Parts.Count);
            bw.Write(Points.Count);

            foreach (int Part in Parts)
            {
                bw.Write(Part);
            }

            foreach (Point P in Points)
            {
                bw.Write(P.X);
                bw.Write(P.Y);
            }
        }

        public override int GetSizeInWords()
        {
            int Size = 0;
            // This is 44 bytes: four 8-byte doubles plus three 4-byte ints. For example, 2 parts
            // and 5 points give 44 + 8 + 80 = 132 bytes, which is 66 words.
            Size = 4 * 3 + 8 * 4; // BoundingBox + Type + NumParts + NumPoints

            Size = Size + Parts.Count * 4;
            Size = Size + Points.Count * 16;

            // Bytes become 16-bit words here; every term is a multiple of 4, so the division never
            // drops a remainder.
            Size = Size / 2;
            return Size;
        }
    }

    public class Point
    {
        public double X;
        public double Y;

        public Point(double newx, double newy)
        {
            X = newx;
            Y = newy;
        }
    }

    public class PointM : Point
    {
        public double M;

        public PointM(double newx, double newy, double newm) : base(newx, newy)
        {
            M = newm;
        }
    }
}
