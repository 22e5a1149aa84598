using System;
using System.Runtime.InteropServices;
using Utilities;

public partial class CFileUtilsPub
{
    /// <summary>
    /// Splits a path into sDir (with its trailing separator), sName and sExt (with its dot).
    /// </summary>
    public void SplitPath(ref string name, ref string dir, ref string file)
    {
        string sPath = name ?? "";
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
}
public partial class CFileOutput
{
    /// <summary>
    /// Writes one feature: a point (shape type 1), a polyline (3) or a polygon (5) given as x,y
    /// pairs, with its name, value and point count.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(string name, int shapeType, double[] adPoints, double dValue, int nCount)
    {
        throw new NotImplementedException();
    }

    public void close()
    {
        this.bOpened = false;
    }
}
public partial class CFileXBaseWrap
{
    public void AddField(string name, XB_FT type, int width, int decimals)
    {
        throw new NotImplementedException();
    }

    public void WriteIntegerAttribute(int nRecord, int nField, int nValue)
    {
        throw new NotImplementedException();
    }

    public void WriteDoubleAttribute(int nRecord, int nField, double dValue)
    {
        throw new NotImplementedException();
    }
}
