/*
 * Reads and writes records and the fixed 100-byte header of a shapefile's main file, and keeps
 * each record's attributes for a DBF table. Record numbers, content lengths and the header's first
 * seven integers go through IPAddress byte-order conversion, so they are stored big-endian; shape
 * content and the rest of the header use BinaryReader/BinaryWriter's little-endian order. A record
 * is built by adding points, which widen its bounding box and mark where parts start, plus
 * attributes. It is then written as WriteHeader followed by WriteContent, and read back in the
 * same order. Every GetSizeInWords counts 16-bit words, the unit of FileLength and ContentLength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;

namespace ShapeFileLibrary
{
    public abstract class SHPRecord
    {
        public int RecordNumber;
        public int ContentLength;
        public double XMin, YMin, XMax, YMax, MMin, MMax, ZMin, ZMax;
        /// <summary>
        /// Holds the index into Points of the first point of each part.
        /// </summary>
        public List<int> Parts;
        public List<Point> Points;
        public Dictionary<string, string> Attributes;

        public abstract void ReadContent(BinaryReader br);
        public abstract void WriteContent(BinaryWriter bw);
        public abstract int GetSizeInWords();

        public SHPRecord()
        {
            // Minimums start at MaxValue and maximums at MinValue, so the first added point sets
            // both ends of each range.
            this.XMin = double.MaxValue;
            this.XMax = double.MinValue;
            this.YMin = double.MaxValue;
            this.YMax = double.MinValue;
            this.MMin = double.MaxValue;
            this.MMax = double.MinValue;
            this.ZMin = double.MaxValue;
            this.ZMax = double.MinValue;
            this.Parts = new List<int>();
            this.Points = new List<Point>();
            this.Attributes = new Dictionary<string, string>();
        }

        /// <summary>
        /// Widens the X/Y bounds and appends the point. When newPart is true, the new point's index
        /// is recorded as the start of a part; for example, the fifth point added gets index 4.
        /// </summary>
        public virtual void AddPoint(double X, double Y, bool newPart)
        {
            if (X < this.XMin) this.XMin = X;
            if (X > this.XMax) this.XMax = X;
            if (Y < this.YMin) this.YMin = Y;
            if (Y > this.YMax) this.YMax = Y;
            this.Points.Add(new Point(X, Y));
            if (newPart)
            {
                this.Parts.Add(this.Points.Count - 1);
            }
        }

        /// <summary>
        /// Same as AddPoint, but also widens the M range and stores a PointM.
        /// </summary>
        public virtual void AddPointM(double X, double Y, double M, bool newPart)
        {
            if (X < this.XMin) this.XMin = X;
            if (X > this.XMax) this.XMax = X;
            if (Y < this.YMin) this.YMin = Y;
            if (Y > this.YMax) this.YMax = Y;
            if (M < this.MMin) this.MMin = M;
            if (M > this.MMax) this.MMax = M;
            this.Points.Add(new PointM(X, Y, M));
            if (newPart)
            {
                this.Parts.Add(this.Points.Count - 1);
            }
        }

        /// <summary>
        /// Names are cut to 10 characters and values to ShapeFile.DBF_MAX_FIELD_WIDTH.
        /// Dictionary.Add throws ArgumentException on a repeated key, including two long names that
        /// become equal after cutting, e.g. "population_a" and "population_b" both become
        /// "population".
        /// </summary>
        public void AddAttribute(string name, string value)
        {
            string n = name;
            if (n.Length > 10)
            {
                n = n.Substring(0, 10);
            }
            string v = value;
            if (v.Length > ShapeFile.DBF_MAX_FIELD_WIDTH)
            {
                v = v.Substring(0, ShapeFile.DBF_MAX_FIELD_WIDTH);
            }
            this.Attributes.Add(n, v);
        }

        /// <summary>
        /// Reads the 8-byte record header; both integers are big-endian.
        /// </summary>
        public void ReadHeader(BinaryReader br)
        {
            this.RecordNumber = IPAddress.NetworkToHostOrder(br.ReadInt32());
            this.ContentLength = IPAddress.NetworkToHostOrder(br.ReadInt32());
        }

        public void WriteHeader(BinaryWriter bw)
        {
            bw.Write(IPAddress.HostToNetworkOrder(this.RecordNumber));
            bw.Write(IPAddress.HostToNetworkOrder(this.ContentLength));
        }
    }

    public class SHPPointRecord : SHPRecord
    {
        public SHPPointRecord()
        {
        }

        public SHPPointRecord(double X, double Y)
        {
            this.AddPoint(X, Y);
        }

        /// <summary>
        /// A point record holds exactly one point, so a second call throws
        /// ShapeDefinitionException.
        /// </summary>
        public void AddPoint(double X, double Y)
        {
            if (this.Points.Count > 0) throw new ShapeDefinitionException();
            base.AddPoint(X, Y, false);
        }

        public override void ReadContent(BinaryReader br)
        {
            // Skips the shape type integer at the start of the content.
            br.ReadInt32();
            double x = br.ReadDouble();
            double y = br.ReadDouble();
            AddPoint(x, y);
        }

        public override void WriteContent(BinaryWriter bw)
        {
            // Points[0] must exist; an empty record throws ArgumentOutOfRangeException here.
            bw.Write((int)ShapeFile.SHAPETYPE.SHAPETYPE_POINT);
            bw.Write(Points[0].X);
            bw.Write(Points[0].Y);
        }

        /// <summary>
        /// 4 bytes of shape type plus two 8-byte doubles make 20 bytes, which is 10 words.
        /// </summary>
        public override int GetSizeInWords()
        {
            int size = 0;
            size = 10 * 2;
            size /= 2;
            return size;
        }
    }

    public class SHPPolygonMRecord : SHPRecord
    {
        /// <summary>
        /// When a new part begins, the previous part must already hold at least four points. For
        /// example, with a part starting at index 0 and 3 points in it, 0 &gt;= 3 - 3 throws; with
        /// 4 points, 0 &gt;= 1 passes. The last part is only checked if another part follows it.
        /// </summary>
        public override void AddPointM(double X, double Y, double M, bool newPart)
        {
            if (newPart && this.Parts.Count > 0 && this.Points.Count > 0)
            {
                if (this.Parts[this.Parts.Count - 1] >= this.Points.Count - 3) throw new ShapeDefinitionException();
            }
            base.AddPointM(X, Y, M, newPart);
        }

        /// <summary>
        /// Loads the bounds and part starts straight from the stream without going through
        /// AddPointM, so the four-point part check is not applied to data that is read.
        /// </summary>
        public override void ReadContent(BinaryReader br)
        {
            br.ReadInt32();
            this.XMin = br.ReadDouble();
            this.YMin = br.ReadDouble();
            this.XMax = br.ReadDouble();
            this.YMax = br.ReadDouble();
            int numParts = br.ReadInt32();
            int numPoints = br.ReadInt32();
            while (numParts > 0)
            {
                int firstPointIndex = br.ReadInt32();
                this.Parts.Add(firstPointIndex);
                --numParts; 
            }
            while (numPoints > 0)
            {
                double X = br.ReadDouble();
                double Y = br.ReadDouble();
                // M is set to 0 for now; the real M values follow all the X/Y pairs in the stream.
                this.Points.Add(new PointM(X, Y, 0.0));
                --numPoints;
            }
            // The M range and the M values follow the points, as WriteContent puts them.
            this.MMin = br.ReadDouble();
            this.MMax = br.ReadDouble();
            foreach (PointM p in this.Points)
            {
                p.M = br.ReadDouble();
            }
        }

        /// <summary>
        /// Writes the layout that ReadContent expects: type, box, counts, part starts, X/Y pairs, M
        /// range, then one M per point.
        /// </summary>
        public override void WriteContent(BinaryWriter bw)
        {
            bw.Write((int)ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON_M);
            bw.Write(XMin);
            bw.Write(YMin);
            bw.Write(XMax);
            bw.Write(YMax);
            bw.Write(Parts.Count);
            bw.Write(Points.Count);
            foreach(int p in Parts)
            {
                bw.Write(p);
            }
            foreach(PointM p in Points)
            {
                bw.Write(p.X);
                bw.Write(p.Y);
            }
            bw.Write(MMin);
            bw.Write(MMax);
            foreach(PointM p in Points)
            {
                bw.Write(p.M);
            }
        }

        /// <summary>
        /// Works in bytes, then halves. 44 bytes cover the type, the four box doubles and the two
        /// counts; each part adds 4 bytes, each point adds 16 for X/Y and 8 for M, and the M range
        /// adds 16. One part with 4 points gives 44+4+64+16+32 = 160 bytes, which is 80 words.
        /// </summary>
        public override int GetSizeInWords()
        {
            int size = 0;
            size = 22 * 2;
            size += Parts.Count * 4;
            size += Points.Count * 2 * 8;
            size += 2 * 8;
            size += Points.Count * 8;
            size /= 2;
            return size;
        }
    }

    public class ShapeDefinitionException : Exception
    {
        public ShapeDefinitionException()
        {
        }
    }

    public class ShapeFileHeader
    {
        /// <summary>
        /// Must appear big-endian in the first four bytes of the file.
        /// </summary>
        private const int SHAPE_FILE_CODE = 9994;

        //
        // Constructors
        //
        public ShapeFileHeader(ShapeFile.SHAPETYPE type = ShapeFile.SHAPETYPE.SHAPETYPE_NULL)
        {
            this.FileCode = SHAPE_FILE_CODE;
            this.Unused1 = this.Unused2 = this.Unused3 = this.Unused4 = this.Unused5 = 0;
            // Starts at 50 words, the header alone; records added later must be counted in by the
            // caller.
            this.FileLength = this.GetSizeInWords();
            this.Version = 1000;
            this.ShapeType = (int)type;
            // The X/Y box keeps the field default of 0 until a caller sets it.
            this.BoundingBoxZmin = this.BoundingBoxZmax = 0.0;
            this.BoundingBoxMmin = this.BoundingBoxMmax = 0.0;
        }

        //
        // Data Members
        //
        public Int32 FileCode;
        public Int32 Unused1;
        public Int32 Unused2;
        public Int32 Unused3;
        public Int32 Unused4;
        public Int32 Unused5;
        public Int32 FileLength;
        public Int32 Version;
        public Int32 ShapeType;
        public double BoundingBoxXMin;
        public double BoundingBoxYMin;
        public double BoundingBoxXMax;
        public double BoundingBoxYMax;
        public double BoundingBoxZmin;
        public double BoundingBoxZmax;
        public double BoundingBoxMmin;
        public double BoundingBoxMmax;

        //
        // Public Methods
        //
        public int GetSizeInWords()
        {
            // 7 big-endian integers (28 bytes) + 2 little-endian integers (8) + 8 doubles (64) =
            // 100 bytes, which is 50 words.
            return 50;
        }

        /// <summary>
        /// The file code is read as it is and not checked against SHAPE_FILE_CODE.
        /// </summary>
        public void Read(BinaryReader br)
        {
            this.FileCode = IPAddress.NetworkToHostOrder(br.ReadInt32());
            this.Unused1 = IPAddress.NetworkToHostOrder(br.ReadInt32());
            this.Unused2 = IPAddress.NetworkToHostOrder(br.ReadInt32());
            this.Unused3 = IPAddress.NetworkToHostOrder(br.ReadInt32());
            this.Unused4 = IPAddress.NetworkToHostOrder(br.ReadInt32());
            this.Unused5 = IPAddress.NetworkToHostOrder(br.ReadInt32());
            this.FileLength = IPAddress.NetworkToHostOrder(br.ReadInt32());
            // From Version onward, the fields are little-endian and are read without conversion.
            this.Version = br.ReadInt32();
            this.ShapeType = br.ReadInt32();
            this.BoundingBoxXMin = br.ReadDouble();
            this.BoundingBoxYMin = br.ReadDouble();
            this.BoundingBoxXMax = br.ReadDouble();
            this.BoundingBoxYMax = br.ReadDouble();
            this.BoundingBoxZmin = br.ReadDouble();
            this.BoundingBoxZmax = br.ReadDouble();
            this.BoundingBoxMmin = br.ReadDouble();
            this.BoundingBoxMmax = br.ReadDouble();
        }

        public void Write(BinaryWriter bw)
        {
            bw.Write(IPAddress.HostToNetworkOrder(this.FileCode));
            bw.Write(IPAddress.HostToNetworkOrder(this.Unused1));
            bw.Write(IPAddress.HostToNetworkOrder(this.Unused2));
            bw.Write(IPAddress.HostToNetworkOrder(this.Unused3));
            bw.Write(IPAddress.HostToNetworkOrder(this.Unused4));
            bw.Write(IPAddress.HostToNetworkOrder(this.Unused5));
            bw.Write(IPAddress.HostToNetworkOrder(this.FileLength));
            bw.Write(this.Version);
            bw.Write(this.ShapeType);
            bw.Write(this.BoundingBoxXMin);
            bw.Write(this.BoundingBoxYMin);
            bw.Write(this.BoundingBoxXMax);
            bw.Write(this.BoundingBoxYMax);
            bw.Write(this.BoundingBoxZmin);
            bw.Write(this.BoundingBoxZmax);
            bw.Write(this.BoundingBoxMmin);
            bw.Write(this.BoundingBoxMmax);
        }
    }

    public class DBFRecord
    {
        public Dictionary<string, string> Attributes;

        /// <summary>
        /// Stores the given dictionary itself, so later changes through either reference are seen
        /// by both.
        /// </summary>
        public DBFRecord(Dictionary<string, string> att)
        {
            this.Attributes = att;
        }
    }
}
