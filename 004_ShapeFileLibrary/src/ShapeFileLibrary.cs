/*
 * Builds, reads and writes a shapefile set: the .SHP geometry file, the .SHX index and the .DBF
 * attribute table, all in one directory and sharing one base name. ShapeFile keeps two headers,
 * three record lists and an attribute schema. AddRecord appends a geometry record, derives its
 * index entry from the running file length and widens the bounding box. Write copies that box into
 * both headers and then writes SHP, SHX and DBF in turn. Read takes the type and box from the SHP
 * header and then fills the lists from the three files. Lengths and offsets are counted in 16-bit
 * words, and most failures are reported in a message box rather than thrown.
 */
#pragma warning disable 109
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic;
using System.Data;
using System.Data.OleDb;

namespace ShapeFileLibrary
{
    public class ShapeFile
    {
        /// <summary>
        /// Byte sizes of the main file header and of one index entry, as the shapefile layout
        /// defines them.
        /// </summary>
        private const int MAIN_HEADER_SIZE = 100;
        private const int INDEX_REC_SIZE = 8;
        /// <summary>
        /// Equals the most negative double, so it serves as the starting value for every maximum:
        /// any real coordinate is larger and replaces it.
        /// </summary>
        public const double SHP_NO_DATA_VALUE = -1.7976931348623157E+308;
        /// <summary>
        /// Width given to every character column that ReadDBF registers, so each one is declared as
        /// CHAR(100).
        /// </summary>
        public const int DBF_MAX_FIELD_WIDTH = 100;
        /// <summary>
        /// The numbers are the shape type codes stored in file headers and record contents; Read
        /// casts the stored int straight to this enum and ReadSHP switches on it.
        /// </summary>
        public enum SHAPETYPE
        {
            SHAPETYPE_NULL = 0,
            SHAPETYPE_POINT = 1,
            SHAPETYPE_POLYLINE = 3,
            SHAPETYPE_POLYGON = 5,
            SHAPETYPE_MULTIPOINT = 8,
            SHAPETYPE_POINT_Z = 11,
            SHAPETYPE_POLYLINE_Z = 13,
            SHAPETYPE_POLYGON_Z = 15,
            SHAPETYPE_MULTIPOINT_Z = 18,
            SHAPETYPE_POINT_M = 21,
            SHAPETYPE_POLYLINE_M = 23,
            SHAPETYPE_POLYGON_M = 25,
            SHAPETYPE_MULTIPOINT_M = 28,
            SHAPETYPE_MULTIPATCH = 31
        }
        private string SHPPath;
        private string theDirectory;
        private string theFileName;
        private string theFileNameWithoutExtension;
        public SHAPETYPE FileShapeType;
        public ShapeFileHeader SHPFileHeader;
        public ShapeFileHeader SHXFileHeader;
        public List<SHPRecord> SHPRecords;
        public List<SHXRecord> SHXRecords;
        public List<DBFRecord> DBFRecords;
        /// <summary>
        /// Maps each column name, cut to at most 10 characters, to the SQL type text that WriteDBF
        /// puts into CREATE TABLE.
        /// </summary>
        public Dictionary<string, string> Attributes;

        /// <summary>
        /// The extent starts inverted, with each min at double.MaxValue and each max at
        /// SHP_NO_DATA_VALUE, so the first AddRecord sets both ends of every range.
        /// </summary>
        protected double Xmin;
        protected double Xmax;
        protected double Ymin;
        protected double Ymax;
        protected double Zmin;
        protected double Zmax;
        protected double Mmin;
        protected double Mmax;

        /// <summary>
        /// The path is upper-cased and split at the last backslash: "c:\data\roads.shp" gives
        /// directory "C:\DATA\", name "ROADS.SHP" and base "ROADS". A name without a dot makes
        /// Substring throw before the extension check runs.
        /// </summary>
        public ShapeFile(SHAPETYPE type, string path)
        {
            int pos = 0;
            string ext = null;

            //ensure that the path is in upper case
            path = path.ToUpper();

            pos = path.LastIndexOf(@"\");
            theDirectory = path.Substring(0, pos + 1);
            theFileName = path.Substring(pos + 1);
            theFileNameWithoutExtension = theFileName.Substring(0, theFileName.LastIndexOf("."));

            //ensure that it is a shp file
            ext = theFileName.Substring(theFileName.LastIndexOf("."));
            if (ext.ToUpper() != ".SHP")
            {
                throw new SHPFileBadExtensionException();
            }
            SHPPath = path;

            SHPFileHeader = new ShapeFileHeader(type);
            SHXFileHeader = new ShapeFileHeader(type);

            FileShapeType = type;

            SHPRecords = new List<SHPRecord>();
            SHXRecords = new List<SHXRecord>();
            DBFRecords = new List<DBFRecord>();
            Attributes = new Dictionary<string, string>();
            Xmin = double.MaxValue;
            Xmax = SHP_NO_DATA_VALUE;
            Ymin = double.MaxValue;
            Ymax = SHP_NO_DATA_VALUE;
            Zmin = double.MaxValue;
            Zmax = SHP_NO_DATA_VALUE;
            Mmin = double.MaxValue;
            Mmax = SHP_NO_DATA_VALUE;

            // Each FileLength starts at the header's own size, so the first record's index offset
            // points just past the header.
            SHPFileHeader.FileLength = SHPFileHeader.GetSizeInWords();
            SHXFileHeader.FileLength = SHXFileHeader.GetSizeInWords();
        }

        /// <summary>
        /// Numbers records from 1 and gives each index entry the SHP length before the record is
        /// added as its offset. For example, with a 50-word header, a polygon with 1 part and 4
        /// points has (44+4+64)/2 = 56 content words. It gets offset 50, and the SHP length becomes
        /// 50+4+56 = 110, where the 4 words are the 8-byte record header.
        /// </summary>
        public void AddRecord(SHPRecord newrecord)
        {
            newrecord.RecordNumber = SHPRecords.Count + 1;
            newrecord.ContentLength = newrecord.GetSizeInWords();

            SHXRecord indexRecord = new SHXRecord();
            indexRecord.Offset = SHPFileHeader.FileLength;
            indexRecord.ContentLength = newrecord.GetSizeInWords();
            SHXRecords.Add(indexRecord);

            // The index file grows by one fixed-size entry per record.
            SHXFileHeader.FileLength = SHXFileHeader.FileLength + indexRecord.GetSizeInWords();

            SHPRecords.Add(newrecord);
            SHPFileHeader.FileLength = SHPFileHeader.FileLength + 4 + newrecord.ContentLength;

            // Keeps DBFRecords parallel to SHPRecords by position; WriteDBF writes one table row
            // for each entry.
            DBFRecords.Add(new DBFRecord(newrecord.Attributes));

            if (newrecord.XMin < Xmin) { Xmin = newrecord.XMin; }
            if (newrecord.XMax > Xmax) { Xmax = newrecord.XMax; }
            if (newrecord.YMin < Ymin) { Ymin = newrecord.YMin; }
            if (newrecord.YMax > Ymax) { Ymax = newrecord.YMax; }
            if (newrecord.ZMin < Zmin) { Zmin = newrecord.ZMin; }
            if (newrecord.ZMax > Zmax) { Zmax = newrecord.ZMax; }
            if (newrecord.MMin < Mmin) { Mmin = newrecord.MMin; }
            if (newrecord.MMax > Mmax) { Mmax = newrecord.MMax; }
        }

        /// <summary>
        /// Names are cut to the first 10 characters, so "DESCRIPTION_LONG" becomes "DESCRIPTIO".
        /// When two names collide after cutting, the first type stays and the later call does
        /// nothing.
        /// </summary>
        public void AddAttribute(string attName, string attType)
        {
            string name = null;
            if (attName.Length > 10)
            {
                name = attName.Substring(0, 10);
            }
            else
            {
                name = attName;
            }
            if (!Attributes.ContainsKey(name))
            {
                Attributes.Add(name, attType);
            }
        }

        public int RecordCount()
        {
            return SHPRecords.Count;
        }

        /// <summary>
        /// The header is read once into a temporary object only to check the type and load the
        /// extent. A NULL type on this object means the file's own type is adopted. Any exception,
        /// including an unsupported shape type from ReadSHP, ends in a message box and a false
        /// result.
        /// </summary>
        public bool Read()
        {
            bool ok = false;
            ShapeFileHeader header;
            BinaryReader br = null;

            try
            {
                header = new ShapeFileHeader(SHAPETYPE.SHAPETYPE_NULL);
                br = new BinaryReader(File.OpenRead(SHPPath));
                header.Read(br);

                if (FileShapeType == SHAPETYPE.SHAPETYPE_NULL)
                {
                    FileShapeType = (SHAPETYPE)header.ShapeType;
                }
                else if (header.ShapeType != (int)FileShapeType)
                {
                    // On a type mismatch the reader is closed here, because returning early skips
                    // the close further down.
                    br.Close();
                    Interaction.MsgBox("Shape file type doesn't match expected type", MsgBoxStyle.Critical, null);
                    return false;
                }

                Xmin = header.BoundingBoxXMin;
                Ymin = header.BoundingBoxYMin;
                Xmax = header.BoundingBoxXMax;
                Ymax = header.BoundingBoxYMax;
                Zmin = header.BoundingBoxZmin;
                Zmax = header.BoundingBoxZmax;
                Mmin = header.BoundingBoxMmin;
                Mmax = header.BoundingBoxMmax;

                // Closed before ReadSHP reopens the same file and reads the header again from the
                // start.
                br.Close();

                ReadSHP();
                ReadSHX();
                ReadDBF();

                ok = true;
            }
            catch (Exception ex)
            {
                if (br != null) br.Close();
                Interaction.MsgBox("Error reading SHP file:  " + SHPPath + "\r\n" + ex.Message, MsgBoxStyle.OkOnly, null);
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Reads records until BinaryReader hits the end of the stream; that EndOfStreamException
        /// is how the loop stops. The record class comes from the header type, and only point,
        /// polyline, polygon, multipoint and polygon-M are handled. Records are added directly
        /// rather than through AddRecord, so the extent and file lengths are not recomputed.
        /// </summary>
        private void ReadSHP()
        {
            BinaryReader br;

            br = new BinaryReader(File.OpenRead(SHPPath));
            SHPFileHeader.Read(br);

            try
            {
                while (true)
                {
                    SHPRecord r = null;

                    switch ((SHAPETYPE)SHPFileHeader.ShapeType)
                    {
                        case SHAPETYPE.SHAPETYPE_POINT:
                            r = new SHPPointRecord();
                            break;
                        case SHAPETYPE.SHAPETYPE_POLYLINE:
                            r = new SHPPolyLineRecord();
                            break;
                        case SHAPETYPE.SHAPETYPE_POLYGON:
                            r = new SHPPolygonRecord();
                            break;
                        case SHAPETYPE.SHAPETYPE_MULTIPOINT:
                            r = new SHPMultiPointRecord();
                            break;
                        case SHAPETYPE.SHAPETYPE_POLYGON_M:
                            r = new SHPPolygonMRecord();
                            break;

                        default:
                            throw new SHPFileShapeTypeException();
                    }

                    r.ReadHeader(br);
                    r.ReadContent(br);

                    SHPRecords.Add(r);
                    DBFRecords.Add(new DBFRecord(r.Attributes));
                }
            }
            catch (System.IO.EndOfStreamException)
            {
            }
            finally
            {
                br.Close();
            }
        }

        /// <summary>
        /// The index path is rebuilt from the directory and base name. Entries are read one after
        /// another until the end of the stream.
        /// </summary>
        private void ReadSHX()
        {
            string fname = theDirectory + theFileNameWithoutExtension + ".SHX";
            BinaryReader br = new BinaryReader(File.OpenRead(fname));

            SHXFileHeader.Read(br);
            try
            {
                while (true)
                {
                    SHXRecord s = new SHXRecord();
                    s.Read(br);
                    SHXRecords.Add(s);
                }
            }
            catch (System.IO.EndOfStreamException)
            {
            }
            finally
            {
                br.Close();
            }
        }

        /// <summary>
        /// Copies the .DBF to ~SPDRTMP.DBF in the same directory and reads that copy through the
        /// Jet dBASE IV provider. The provider treats the directory as the data source and the file
        /// name as the table. Each column is registered as CHAR(100). Its values are then handed to
        /// SHPRecords by row position, which requires the DBF rows to follow the same order as the
        /// SHP records and to be no more numerous than they are.
        /// </summary>
        private void ReadDBF()
        {
            OleDbConnection conn = new OleDbConnection();
            OleDbCommand cmd = null;
            OleDbDataAdapter adapter = null;
            DataTable dt = null;

            // The path must contain a backslash; otherwise LastIndexOf returns -1 and Substring
            // throws.
            string dataDir = SHPPath.Substring(0, SHPPath.LastIndexOf(@"\"));
            // The extension is cut first and the folder second, so "C:\DATA\ROADS.SHP" yields
            // "ROADS.DBF".
            string dataFile = SHPPath.Substring(0, SHPPath.LastIndexOf(".")).Substring(SHPPath.LastIndexOf(@"\") + 1) + ".DBF";
            string tempFile = "~SPDRTMP.DBF";
            File.Delete(dataDir + @"\" + tempFile);

            File.Copy(dataDir + @"\" + dataFile, dataDir + @"\" + tempFile);

            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + dataDir + ";Extended Properties=\"dBASE IV;User ID=;Password=\"";
            conn.Open();
            cmd = new OleDbCommand("select * from [" + tempFile + "]", conn);
            adapter = new OleDbDataAdapter(cmd);

            dt = new DataTable();
            adapter.Fill(dt);
            conn.Close();
            File.Delete(dataDir + @"\" + tempFile);

            foreach (DataColumn col in dt.Columns)
            {
                AddAttribute(col.ColumnName, "CHAR(" + DBF_MAX_FIELD_WIDTH.ToString() + ")");//setting max at 100 characters

                int pos = 0;
                foreach (DataRow cellRow in dt.Rows)
                {
                    // A null cell is stored as a single space rather than as an empty value.
                    SHPRecords[pos].AddAttribute(col.ColumnName, cellRow.IsNull(col.ColumnName) ? " " : cellRow[col.ColumnName].ToString());
                    pos += 1;
                }
            }
        }

        /// <summary>
        /// Both headers receive the same extent: either what AddRecord accumulated or what Read
        /// loaded. With no records, each min stays at double.MaxValue and each max at
        /// SHP_NO_DATA_VALUE.
        /// </summary>
        public void Write()
        {
            SHPFileHeader.BoundingBoxXMin = Xmin;
            SHPFileHeader.BoundingBoxYMin = Ymin;
            SHPFileHeader.BoundingBoxXMax = Xmax;
            SHPFileHeader.BoundingBoxYMax = Ymax;
            SHPFileHeader.BoundingBoxZmin = Zmin;
            SHPFileHeader.BoundingBoxZmax = Zmax;
            SHPFileHeader.BoundingBoxMmin = Mmin;
            SHPFileHeader.BoundingBoxMmax = Mmax;
            SHXFileHeader.BoundingBoxXMin = Xmin;
            SHXFileHeader.BoundingBoxYMin = Ymin;
            SHXFileHeader.BoundingBoxXMax = Xmax;
            SHXFileHeader.BoundingBoxYMax = Ymax;
            SHXFileHeader.BoundingBoxZmin = Zmin;
            SHXFileHeader.BoundingBoxZmax = Zmax;
            SHXFileHeader.BoundingBoxMmin = Mmin;
            SHXFileHeader.BoundingBoxMmax = Mmax;

            WriteSHP();
            WriteSHX();
            WriteDBF();
        }

        /// <summary>
        /// Creates or overwrites the .SHP file and writes each record as its header followed by its
        /// content. An error only shows a message, so Write still goes on to the SHX and DBF steps.
        /// </summary>
        protected virtual void WriteSHP()
        {
            try
            {
                BinaryWriter bw = new BinaryWriter(File.Create(SHPPath));


                SHPFileHeader.Write(bw);

                foreach (SHPRecord s in SHPRecords)
                {
                    s.WriteHeader(bw);
                    s.WriteContent(bw);
                }
                bw.Close();
            }
            catch (Exception ex)
            {
                Interaction.MsgBox("Error creating SHP file:  " + SHPPath + "\r\n" + ex.Message, MsgBoxStyle.OkOnly, null);
            }
        }

        /// <summary>
        /// Writes the index entries in list order, so they line up with the SHP records built by
        /// AddRecord.
        /// </summary>
        protected virtual void WriteSHX()
        {
            try
            {
                string fname = theDirectory + theFileNameWithoutExtension + ".SHX";
                BinaryWriter bw = new BinaryWriter(File.Create(fname));

                SHXFileHeader.Write(bw);

                foreach (SHXRecord s in SHXRecords)
                {
                    s.Write(bw);
                }

                bw.Close();
            }
            catch (Exception ex)
            {
                Interaction.MsgBox("Error creating SHX file:  " + SHPPath + "\r\n" + ex.Message, MsgBoxStyle.OkOnly, null);
            }
        }

        /// <summary>
        /// Deletes any old temp and target files and creates the table under the temp name, with
        /// one column per Attributes entry. It inserts one row per DBFRecord using positional "?"
        /// parameters, then renames the temp file to the .DBF name. Parameters are added in the
        /// same loop that builds the column list, so values stay matched to their columns.
        /// </summary>
        protected virtual void WriteDBF()
        {
            OleDbConnection conn = new OleDbConnection();
            OleDbCommand cmd = null;
            string Fields = "";
            string Values = "";

            string dataDir = SHPPath.Substring(0, SHPPath.LastIndexOf(@"\"));
            string dataFile = SHPPath.Substring(0, SHPPath.LastIndexOf(".")).Substring(SHPPath.LastIndexOf(@"\") + 1) + ".DBF";
            string tempFile = "~SPDRTMP.DBF";

            try
            {
                File.Delete(dataDir + @"\" + tempFile);
                File.Delete(dataDir + @"\" + dataFile);

                conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + dataDir + ";Extended Properties=dBASE IV;User ID=;Password=\"\";";
                conn.Open();

                // With columns NAME and ID, the statement becomes "CREATE TABLE [~SPDRTMP.DBF]
                // ([NAME] CHAR(100), [ID] CHAR(100) )".
                string cmdStr = "CREATE TABLE [" + tempFile + "] (";

                bool firstField = true;
                foreach (string attName in Attributes.Keys)
                {
                    if (firstField)
                    {
                        firstField = false;
                    }
                    else
                    {
                        cmdStr = cmdStr + ", ";
                    }

                    cmdStr = cmdStr + "[" + attName + "] " + Attributes[attName];
                }

                cmdStr = cmdStr + " )";

                cmd = new OleDbCommand(cmdStr, conn);
                cmd.ExecuteNonQuery();

                foreach (DBFRecord r in DBFRecords)
                {
                    Fields = "";
                    Values = "";
                    List<string> paramValues = new List<string>();
                    foreach (string attName in Attributes.Keys)
                    {
                        string attVal = null;

                        try
                        {
                            // When the record has no value for a column and the lookup throws, a
                            // single space is written instead; a null value becomes an empty
                            // string.
                            attVal = r.Attributes[attName];

                        }
                        catch (Exception)
                        {
                            attVal = " ";
                        }

                        Fields = Fields + ",[" + attName + "]";
                        Values = Values + ",?";
                        paramValues.Add(attVal ?? "");

                    }
                    // Drops the leading comma that the loop puts before every entry; with no
                    // attributes the string is empty and Substring throws into the outer catch.
                    Fields = Fields.Substring(1);
                    Values = Values.Substring(1);

                    cmd = new OleDbCommand("INSERT INTO [" + tempFile + "] (" + Fields + ") values (" + Values + ")", conn);
                    foreach (string paramValue in paramValues)
                    {
                        cmd.Parameters.AddWithValue("?", paramValue);
                    }
                    cmd.ExecuteNonQuery();
                }

                conn.Close();
                // The rename happens only after the connection is closed, so the final .DBF
                // appears only once every insert has succeeded.
                File.Move(dataDir + @"\" + tempFile, dataDir + @"\" + dataFile);




            }
            catch (Exception ex)
            {
                Interaction.MsgBox("Error creating DBF file:  " + SHPPath + "\r\n" + ex.Message, MsgBoxStyle.OkOnly, null);
            }
        }

    }



	//=================================================================
	// SHPFileBadExtensionException
	//=================================================================
    public class SHPFileBadExtensionException : Exception
	{
		/// <summary>
		/// Thrown by the ShapeFile constructor when the file extension is not .SHP.
		/// </summary>
		public SHPFileBadExtensionException()
		{
		}
	}

	//=================================================================
	// SHPFileShapeTypeException
	//=================================================================
    public class SHPFileShapeTypeException : Exception
	{
		/// <summary>
		/// Thrown by ReadSHP for shape types it has no record class for; Read catches it and
		/// reports it in a message box.
		/// </summary>
		public SHPFileShapeTypeException()
		{
		}
	}

    public class SHPPolygonRecord : SHPRecord
    {
        /// <summary>
        /// Parts holds the starting point index of each part. A new part is refused while the
        /// current last part has fewer than four points. With the last part starting at 0 and 3
        /// points, 0 &gt;= 0 throws; with 4 points, 0 &gt;= 1 passes. The check is skipped while
        /// Parts or Points is still empty.
        /// </summary>
        public override void AddPoint(double X, double Y, bool newPart)
        {
            //Don't allow a newPart on the last 3 points

            if (newPart &&
                Parts.Count > 0 &&
                Points.Count > 0 &&
                Parts[Parts.Count - 1] >= Points.Count - 3)
            {
                throw new ShapeDefinitionException();
            }

            base.AddPoint(X, Y, newPart);
        }

        /// <summary>
        /// Content layout: shape type, then the box as Xmin, Ymin, Xmax, Ymax, then the part and
        /// point counts, the part start indices and the X,Y pairs. Only 2D data is read.
        /// </summary>
        public override void ReadContent(System.IO.BinaryReader br)
        {
            // The stored shape type is read only to move past it. Its value is discarded.
            br.ReadInt32();
            XMin = br.ReadDouble();
            YMin = br.ReadDouble();
            XMax = br.ReadDouble();
            YMax = br.ReadDouble();
            int numParts = br.ReadInt32();
            int numPoints = br.ReadInt32();

            for (; numParts > 0; numParts--)
            {
                int part = br.ReadInt32();
                Parts.Add(part);
            }

            for (; numPoints > 0; numPoints--)
            {
                double pointX = br.ReadDouble();
                double pointY = br.ReadDouble();

                Points.Add(new Point(pointX, pointY));
            }
        }

        public override void WriteContent(System.IO.BinaryWriter bw)
        {
            // Always writes type code 5 (polygon), whatever type the file header declares.
            bw.Write((int)ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON);
            bw.Write(XMin);
            bw.Write(YMin);
            bw.Write(XMax);
            bw.Write(YMax);
            bw.Write(Parts.Count);
            bw.Write(Points.Count);

            foreach (int part in Parts)
            {
                bw.Write(part);
            }

            foreach (Point point in Points)
            {
                bw.Write(point.X);
                bw.Write(point.Y);
            }
        }

        /// <summary>
        /// The 44 bytes are the 4-byte type, the 32-byte box and the two 4-byte counts. For
        /// example, 1 part with 5 points gives 44+4+80 = 128 bytes, or 64 words. The 8-byte record
        /// header is not included; AddRecord adds it as 4 words.
        /// </summary>
        public override int GetSizeInWords()
        {
            int size = 0;

            size = 44; //Bytes of header information
            size += Parts.Count * 4; //Offsets for the start of each part
            size += Points.Count * 16; //16 bytes for each point

            size /= 2;

            return size;
        }
    }
    /// <summary>
    /// A multipoint has a single part, so the two-argument overload always passes false and asking
    /// for a new part throws.
    /// </summary>
    public class SHPMultiPointRecord : SHPRecord
    {
        public void AddPoint(double X, double Y)
        {
            base.AddPoint(X, Y, false);
        }

        public override void AddPoint(double X, double Y, bool newPart)
        {
            if (newPart)
            {
                throw new ShapeDefinitionException();
            }

            base.AddPoint(X, Y, newPart);
        }

        /// <summary>
        /// Same layout as a polygon but without a part count or part indices: type, box, point
        /// count, then the X,Y pairs.
        /// </summary>
        public override void ReadContent(System.IO.BinaryReader br)
        {
            br.ReadInt32();
            XMin = br.ReadDouble();
            YMin = br.ReadDouble();
            XMax = br.ReadDouble();
            YMax = br.ReadDouble();
            int numPoints = br.ReadInt32();

            for (; numPoints > 0; numPoints--)
            {
                double pointX = br.ReadDouble();
                double pointY = br.ReadDouble();

                Points.Add(new Point(pointX, pointY));
            }
        }

        public override void WriteContent(System.IO.BinaryWriter bw)
        {
            bw.Write((int)ShapeFile.SHAPETYPE.SHAPETYPE_MULTIPOINT);
            bw.Write(XMin);
            bw.Write(YMin);
            bw.Write(XMax);
            bw.Write(YMax);
            bw.Write(Points.Count);

            foreach (Point point in Points)
            {
                bw.Write(point.X);
                bw.Write(point.Y);
            }
        }

        /// <summary>
        /// The 40 bytes are the type, the box and the point count. For example, 3 points give 40+48
        /// = 88 bytes, or 44 words.
        /// </summary>
        public override int GetSizeInWords()
        {
            int size = 0;

            size = 40; //Bytes of header information
            size += Points.Count * 16; //16 bytes for each point

            size /= 2;

            return size;
        }
    }
}
