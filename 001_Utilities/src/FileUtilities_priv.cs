using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Utilities;

public partial class CFileUtilsPub
{
    /// <summary>
    /// Splits a path into sDir (with its trailing separator), sName and sExt (with its dot).
    /// </summary>
    public void SplitPath(ref string name, ref string dir, ref string file)
    {
        string sPath = name;
        int nSlash = Math.Max(sPath.LastIndexOf('\\'), sPath.LastIndexOf('/'));
        this.sDir = sPath.Substring(0, nSlash + 1);
        string sFile = sPath.Substring(nSlash + 1);
        int nDot = sFile.LastIndexOf('.');
        if (nDot < 0)
        {
            nDot = sFile.Length;
        }
        this.sName = sFile.Substring(0, nDot);
        this.sExt = sFile.Substring(nDot);
        this.prefix_path = this.sDir + this.sName;
    }

    /// <summary>
    /// The path of SplitPath with the prefix put before the file name: C:\OUT\MAP.SHP with
    /// prefix NNH gives C:\OUT\NNHMAP.SHP.
    /// </summary>
    public string InsertPrefix(ref string name, ref string prefix)
    {
        return this.sDir + prefix + name + this.sExt;
    }

    /// <summary>
    /// A managed writer held by a native record: its handle, its object, and a number as the
    /// files write it.
    /// </summary>
    internal static IntPtr Handle(object o)
    {
        return GCHandle.ToIntPtr(GCHandle.Alloc(o));
    }
    internal static T Target<T>(IntPtr h)
    {
        return (T)GCHandle.FromIntPtr(h).Target;
    }
    internal static string Num(double d)
    {
        return d.ToString("R", CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// MapInfo interchange: the .mif holds the header and the objects, the .mid one line per object
/// with its columns Name, Value and Points.
/// </summary>
public partial class CFileMIFPub
{
    public unsafe void Open(string sBase, string sCoordSys)
    {
        this.m_pFileMif = (CFileMIF*)Module1.@new(sizeof(CFileMIF));
        StreamWriter pMif = new StreamWriter(sBase + ".mif");
        this.m_pFileMif->m_hObject = CFileUtilsPub.Handle(pMif);
        this.m_pFileMif->m_hMid = CFileUtilsPub.Handle(new StreamWriter(sBase + ".mid"));
        pMif.WriteLine("Version 300");
        pMif.WriteLine("Charset \"WindowsLatin1\"");
        pMif.WriteLine("Delimiter \",\"");
        pMif.WriteLine(sCoordSys);
        pMif.WriteLine("Columns 3");
        pMif.WriteLine("  Name Char(64)");
        pMif.WriteLine("  Value Float");
        pMif.WriteLine("  Points Integer");
        pMif.WriteLine("Data");
    }

    /// <summary>
    /// A point (shape type 1), a polyline (3) or a region (5) of the x,y pairs in adPoints.
    /// </summary>
    public unsafe bool Write(string name, int shapeType, double[] adPoints, double dValue, int nCount)
    {
        StreamWriter pMif = CFileUtilsPub.Target<StreamWriter>(this.m_pFileMif->m_hObject);
        int nPoints = adPoints.Length / 2;
        if (shapeType == 1)
        {
            pMif.WriteLine("Point {0} {1}", CFileUtilsPub.Num(adPoints[0]), CFileUtilsPub.Num(adPoints[1]));
        }
        else
        {
            pMif.WriteLine(shapeType == 5 ? "Region 1\n  {0}" : "Pline {0}", nPoints);
            for (int i = 0; i < nPoints; i++)
            {
                pMif.WriteLine("{0} {1}", CFileUtilsPub.Num(adPoints[2 * i]), CFileUtilsPub.Num(adPoints[2 * i + 1]));
            }
        }
        CFileUtilsPub.Target<StreamWriter>(this.m_pFileMif->m_hMid).WriteLine("\"{0}\",{1},{2}", name.Replace("\"", "'"), CFileUtilsPub.Num(dValue), nCount);
        return true;
    }

    public unsafe void Close()
    {
        Module1.CloseHandle((void*)this.m_pFileMif->m_hObject);
        Module1.CloseHandle((void*)this.m_pFileMif->m_hMid);
        Module1.delete(this.m_pFileMif);
        this.m_pFileMif = null;
    }
}

/// <summary>
/// Surfer boundary file: per object a line "vertices,1,"name"" and then one "x,y" line a vertex.
/// </summary>
public partial class CFileSurfer
{
    public unsafe void Open(string sBase)
    {
        this.m_File = (CStdioFile*)Module1.@new(sizeof(CStdioFile));
        this.m_File->m_hFile = CFileUtilsPub.Handle(new StreamWriter(sBase + ".bln"));
    }

    public unsafe bool Write(string name, int shapeType, double[] adPoints, double dValue, int nCount)
    {
        StreamWriter pFile = CFileUtilsPub.Target<StreamWriter>(this.m_File->m_hFile);
        int nPoints = adPoints.Length / 2;
        pFile.WriteLine("{0},1,\"{1}\"", nPoints, name.Replace("\"", "'"));
        for (int i = 0; i < nPoints; i++)
        {
            pFile.WriteLine("{0},{1}", CFileUtilsPub.Num(adPoints[2 * i]), CFileUtilsPub.Num(adPoints[2 * i + 1]));
        }
        return true;
    }

    public unsafe void Close()
    {
        Module1.CloseHandle((void*)this.m_File->m_hFile);
        Module1.delete(this.m_File);
        this.m_File = null;
    }
}

/// <summary>
/// Google Earth KML: one Placemark an object, its name, and Value and Points as extended data.
/// </summary>
public partial class CFileKMLPub
{
    public unsafe void Open(string sBase, string sDocument)
    {
        this.m_pFileKML = (CFileKML*)Module1.@new(sizeof(CFileKML));
        StreamWriter pFile = new StreamWriter(sBase + ".kml");
        this.m_pFileKML->m_hObject = CFileUtilsPub.Handle(pFile);
        pFile.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        pFile.WriteLine("<kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document><name>{0}</name>", SecurityElement.Escape(sDocument));
    }

    public unsafe bool Write(string name, int shapeType, double[] adPoints, double dValue, int nCount)
    {
        StreamWriter pFile = CFileUtilsPub.Target<StreamWriter>(this.m_pFileKML->m_hObject);
        string[] asOpen = { "<Point><coordinates>", "<LineString><coordinates>", "<Polygon><outerBoundaryIs><LinearRing><coordinates>" };
        string[] asClose = { "</coordinates></Point>", "</coordinates></LineString>", "</coordinates></LinearRing></outerBoundaryIs></Polygon>" };
        int nKind = shapeType == 1 ? 0 : (shapeType == 5 ? 2 : 1);
        pFile.WriteLine("<Placemark><name>{0}</name><ExtendedData><Data name=\"Value\"><value>{1}</value></Data><Data name=\"Points\"><value>{2}</value></Data></ExtendedData>",
            SecurityElement.Escape(name), CFileUtilsPub.Num(dValue), nCount);
        pFile.Write(asOpen[nKind]);
        for (int i = 0; i + 1 < adPoints.Length; i += 2)
        {
            pFile.Write("{0}{1},{2}", i == 0 ? "" : " ", CFileUtilsPub.Num(adPoints[i]), CFileUtilsPub.Num(adPoints[i + 1]));
        }
        pFile.WriteLine(asClose[nKind] + "</Placemark>");
        return true;
    }

    public unsafe void Close()
    {
        CFileUtilsPub.Target<StreamWriter>(this.m_pFileKML->m_hObject).WriteLine("</Document></kml>");
        Module1.CloseHandle((void*)this.m_pFileKML->m_hObject);
        Module1.delete(this.m_pFileKML);
        this.m_pFileKML = null;
    }
}

/// <summary>
/// ArcView shapefile (.shp, .shx and .dbf) of one shape type, written through
/// NetTopologySuite.IO.Esri.Shapefile; the .dbf holds NAME, VALUE and POINTS.
/// </summary>
public partial class CFileShape
{
    public unsafe void Open(string sBase, int shapeType)
    {
        ShapefileWriterOptions pOptions = new ShapefileWriterOptions((ShapeType)shapeType);
        pOptions.AddCharacterField("NAME", 64);
        pOptions.AddNumericDoubleField("VALUE");
        pOptions.AddNumericInt32Field("POINTS");
        this.m_pFileShp = (CFileShp*)Module1.@new(sizeof(CFileShp));
        this.m_pFileShp->m_hObject = CFileUtilsPub.Handle(Shapefile.OpenWrite(sBase + ".shp", pOptions));
        this.m_pFileShp->m_nShapeType = shapeType;
        this.m_pFileShp->m_nEntities = 0;
    }

    /// <summary>
    /// A polygon ring is closed, and padded with its last vertex up to the four a ring needs.
    /// </summary>
    public unsafe bool Write(string name, int shapeType, double[] adPoints, double dValue, int nCount)
    {
        ShapefileWriter pWriter = CFileUtilsPub.Target<ShapefileWriter>(this.m_pFileShp->m_hObject);
        List<Coordinate> aCoords = new List<Coordinate>();
        for (int i = 0; i + 1 < adPoints.Length; i += 2)
        {
            aCoords.Add(new Coordinate(adPoints[i], adPoints[i + 1]));
        }
        if (shapeType != this.m_pFileShp->m_nShapeType || aCoords.Count == 0)
        {
            return false;
        }
        if (shapeType == 1)
        {
            pWriter.Geometry = new Point(aCoords[0]);
        }
        else if (shapeType == 5)
        {
            if (!aCoords[0].Equals2D(aCoords[aCoords.Count - 1]))
            {
                aCoords.Add(aCoords[0]);
            }
            while (aCoords.Count < 4)
            {
                aCoords.Add(aCoords[aCoords.Count - 1]);
            }
            pWriter.Geometry = new Polygon(new LinearRing(aCoords.ToArray()));
        }
        else
        {
            pWriter.Geometry = new MultiLineString(new LineString[] { new LineString(aCoords.ToArray()) });
        }
        pWriter.Fields[0].Value = name;
        pWriter.Fields[1].Value = dValue;
        pWriter.Fields[2].Value = nCount;
        pWriter.Write();
        this.m_pFileShp->m_nEntities = this.m_pFileShp->m_nEntities + 1;
        return true;
    }

    public unsafe void Close()
    {
        Module1.CloseHandle((void*)this.m_pFileShp->m_hObject);
        Module1.delete(this.m_pFileShp);
        this.m_pFileShp = null;
    }
}

public partial class CFileOutput
{
    protected CFileSurfer m_pBLN;

    /// <summary>
    /// Writes one feature: a point (shape type 1), a polyline (3) or a polygon (5) given as x,y
    /// pairs, with its name, value and point count. The first write opens the file of the type,
    /// beside sPath with the type's extension; a shapefile then keeps that shape type.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(string name, int shapeType, double[] adPoints, double dValue, int nCount)
    {
        if (!this.bOpened)
        {
            this.open(shapeType);
        }
        switch (this.nFileType)
        {
            case 2:
                return this.m_pMIF.Write(name, shapeType, adPoints, dValue, nCount);
            case 4:
                return this.m_pBLN.Write(name, shapeType, adPoints, dValue, nCount);
            case 8:
                return this.m_pSHP.Write(name, shapeType, adPoints, dValue, nCount);
            case 10:
                return this.m_pKML.Write(name, shapeType, adPoints, dValue, nCount);
        }
        return false;
    }

    /// <summary>
    /// The MIF header's CoordSys line comes from setMifData; a header given to setMifHeader
    /// stands in its place as it is.
    /// </summary>
    protected void open(int shapeType)
    {
        CFileUtilsPub pUtil = new CFileUtilsPub();
        string sName = this.sPath;
        string sDir = null;
        string sFile = null;
        pUtil.SplitPath(ref sName, ref sDir, ref sFile);
        this.nShapeType = shapeType;
        switch (this.nFileType)
        {
            case 2:
                this.m_pMIF = new CFileMIFPub();
                this.m_pMIF.Open(pUtil.prefix_path, this.bSetMifHeader ? this.sHeader : String.Format("CoordSys {0} {1}, {2}", this.lpszMifProjectionName, this.nMifProjectionNum, this.nMifDatumNum));
                break;
            case 4:
                this.m_pBLN = new CFileSurfer();
                this.m_pBLN.Open(pUtil.prefix_path);
                break;
            case 8:
                this.m_pSHP = new CFileShape();
                this.m_pSHP.Open(pUtil.prefix_path, shapeType);
                break;
            case 10:
                this.m_pKML = new CFileKMLPub();
                this.m_pKML.Open(pUtil.prefix_path, this.m_sFeature);
                break;
            default:
                return;
        }
        this.bOpened = true;
    }

    public void close()
    {
        if (this.m_pMIF != null)
            this.m_pMIF.Close();
        if (this.m_pBLN != null)
            this.m_pBLN.Close();
        if (this.m_pSHP != null)
            this.m_pSHP.Close();
        if (this.m_pKML != null)
            this.m_pKML.Close();
        this.m_pMIF = null;
        this.m_pBLN = null;
        this.m_pSHP = null;
        this.m_pKML = null;
        this.bOpened = false;
    }
}

public partial class CFilePseudoGrid
{
    /// <summary>
    /// The cells are written to pOutput, which Close closes.
    /// </summary>
    public CFilePseudoGrid(CFileOutput pOutput)
    {
        this.m_pOutput = pOutput;
    }
}

/// <summary>
/// A plain ASCII grid of one value a point of a grid set (rows of GetColumnCount values, the set's
/// points row by row from the lowest y): output type 32 is a Surfer ASCII grid (.grd, "DSAA"), 128
/// an ArcInfo ASCII grid (.asc), whose cell size is the spacing of the x and y values.
/// </summary>
public partial class CFileGrid
{
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool Write(string sPath, CPointSet pGrid, double[] adValues)
    {
        uint nRows = pGrid.GetRowCount();
        uint nColumns = pGrid.GetColumnCount();
        double dMinZ = double.MaxValue;
        double dMaxZ = double.MinValue;
        string sName = sPath;
        string sDir = null;
        string sFile = null;

        if (this.m_nOutputType != 32U && this.m_nOutputType != 128U)
        {
            return false;
        }
        this.SplitPath(ref sName, ref sDir, ref sFile);
        StreamWriter pFile = new StreamWriter(this.prefix_path + (this.m_nOutputType == 32U ? ".grd" : ".asc"));
        this.m_File = (CStdioFile*)Module1.@new(sizeof(CStdioFile));
        this.m_File->m_hFile = CFileUtilsPub.Handle(pFile);
        for (uint i = 0U; i < nRows * nColumns; i++)
        {
            dMinZ = Math.Min(dMinZ, adValues[i]);
            dMaxZ = Math.Max(dMaxZ, adValues[i]);
        }
        if (this.m_nOutputType == 32U)
        {
            pFile.WriteLine("DSAA");
            pFile.WriteLine("{0} {1}", nColumns, nRows);
            pFile.WriteLine("{0} {1}", CFileUtilsPub.Num(pGrid.m_dMinX), CFileUtilsPub.Num(pGrid.m_dMaxX));
            pFile.WriteLine("{0} {1}", CFileUtilsPub.Num(pGrid.m_dMinY), CFileUtilsPub.Num(pGrid.m_dMaxY));
            pFile.WriteLine("{0} {1}", CFileUtilsPub.Num(dMinZ), CFileUtilsPub.Num(dMaxZ));
        }
        else
        {
            pFile.WriteLine("ncols {0}", nColumns);
            pFile.WriteLine("nrows {0}", nRows);
            pFile.WriteLine("xllcenter {0}", CFileUtilsPub.Num(pGrid.m_dMinX));
            pFile.WriteLine("yllcenter {0}", CFileUtilsPub.Num(pGrid.m_dMinY));
            // A single column or row takes the other direction's spacing; cells that are not
            // square give dx and dy in place of cellsize.
            string sDX = CFileUtilsPub.Num(nColumns > 1U ? (pGrid.m_dMaxX - pGrid.m_dMinX) / (nColumns - 1U) : (pGrid.m_dMaxY - pGrid.m_dMinY) / Math.Max(nRows - 1U, 1U));
            string sDY = nRows > 1U ? CFileUtilsPub.Num((pGrid.m_dMaxY - pGrid.m_dMinY) / (nRows - 1U)) : sDX;
            if (sDX == sDY)
            {
                pFile.WriteLine("cellsize {0}", sDX);
            }
            else
            {
                pFile.WriteLine("dx {0}", sDX);
                pFile.WriteLine("dy {0}", sDY);
            }
        }
        // Surfer's rows go up from the lowest y; ArcInfo's come down from the highest.
        for (uint nRow = 0U; nRow < nRows; nRow++)
        {
            uint nFrom = (this.m_nOutputType == 32U ? nRow : nRows - 1U - nRow) * nColumns;
            for (uint nColumn = 0U; nColumn < nColumns; nColumn++)
            {
                pFile.Write(nColumn == 0U ? "{0}" : " {0}", CFileUtilsPub.Num(adValues[nFrom + nColumn]));
            }
            pFile.WriteLine();
        }
        Module1.CloseHandle((void*)this.m_File->m_hFile);
        Module1.delete(this.m_File);
        this.m_File = null;
        return true;
    }
}

/// <summary>
/// The dBASE table behind a CFileXBase record: its fields and records in memory, read from the
/// file when it exists and written back to it on Dispose (Module1.CloseXBase).
/// </summary>
internal class CXBaseTable : IDisposable
{
    public string m_sPath;
    public List<DbfField> m_aFields = new List<DbfField>();
    public List<object[]> m_aRecords = new List<object[]>();

    public CXBaseTable(string sPath)
    {
        this.m_sPath = sPath;
        if (File.Exists(sPath))
        {
            using (DbfReader pReader = new DbfReader(sPath, null))
            {
                this.m_aFields.AddRange(pReader.Fields);
                foreach (NetTopologySuite.Features.IAttributesTable pRecord in pReader)
                {
                    this.m_aRecords.Add(pRecord.GetValues());
                }
            }
        }
    }

    public object[] GetRecord(int nRecord)
    {
        while (this.m_aRecords.Count <= nRecord)
        {
            this.m_aRecords.Add(new object[this.m_aFields.Count]);
        }
        object[] aRecord = this.m_aRecords[nRecord];
        if (aRecord.Length < this.m_aFields.Count)
        {
            Array.Resize(ref aRecord, this.m_aFields.Count);
            this.m_aRecords[nRecord] = aRecord;
        }
        return aRecord;
    }

    /// <summary>
    /// Stores a number in the type of its field: integer, or double.
    /// </summary>
    public void Set(int nRecord, int nField, double dValue)
    {
        DbfField pField = this.m_aFields[nField];
        object pValue = dValue;
        if (pField is DbfNumericInt32Field)
            pValue = (int)dValue;
        else if (pField is DbfNumericInt64Field)
            pValue = (long)dValue;
        this.GetRecord(nRecord)[nField] = pValue;
    }

    public void Dispose()
    {
        using (DbfWriter pWriter = new DbfWriter(this.m_sPath, this.m_aFields, null))
        {
            foreach (object[] aRecord in this.m_aRecords)
            {
                for (int i = 0; i < this.m_aFields.Count; i++)
                {
                    pWriter.Fields[i].Value = i < aRecord.Length ? aRecord[i] : null;
                }
                pWriter.Write();
            }
        }
    }
}

public partial class CFileXBaseWrap
{
    /// <summary>
    /// The dBASE table at sPath: its fields and records when the file exists, else an empty
    /// table. AddField appends a field; writing past the last record adds records. Close writes
    /// the table to sPath.
    /// </summary>
    public unsafe CFileXBaseWrap(string sPath)
    {
        CXBaseTable pTable = new CXBaseTable(sPath);
        this.xbase = (CFileXBase*)Module1.@new(sizeof(CFileXBase));
        this.xbase->m_hObject = CFileUtilsPub.Handle(pTable);
        this.xbase->m_nFieldCount = pTable.m_aFields.Count;
    }

    /// <summary>
    /// XB_FT_INT is a number of width digits; XB_FT_FLOATING one of width characters with decimals
    /// after the point.
    /// </summary>
    public unsafe void AddField(string name, XB_FT type, int width, int decimals)
    {
        CXBaseTable pTable = CFileUtilsPub.Target<CXBaseTable>(this.xbase->m_hObject);
        pTable.m_aFields.Add(type == XB_FT.XB_FT_INT ? (DbfField)new DbfNumericInt32Field(name, width) : new DbfNumericDoubleField(name, width, decimals));
        this.xbase->m_nFieldCount = pTable.m_aFields.Count;
    }

    public unsafe void WriteIntegerAttribute(int nRecord, int nField, int nValue)
    {
        CFileUtilsPub.Target<CXBaseTable>(this.xbase->m_hObject).Set(nRecord, nField, nValue);
    }

    public unsafe void WriteDoubleAttribute(int nRecord, int nField, double dValue)
    {
        CFileUtilsPub.Target<CXBaseTable>(this.xbase->m_hObject).Set(nRecord, nField, dValue);
    }
}
