/*
 * Wraps native file readers and writers for grid, MIF, shape, KML and xBase files. Most wrappers
 * hold a pointer to a native object and reach some of its fields at fixed byte offsets.
 * CFileOutput holds the target path, file type and MIF projection settings, along with references
 * for each format writer. CFilePseudoGrid turns each cell of a point set into a closed five-vertex
 * polygon and passes it, with the cell's value, to CFileOutput. CUtilities keeps a native object
 * array, created on first use, that holds registered static objects such as mutexes for the life
 * of the process.
 */
using System;
using System.Runtime.InteropServices;
using Utilities;

public partial class CFileUtilsPub
{
    public string sDir;
    public string sName;
    public string sExt;
    public string prefix_path;
    protected unsafe CFileUtils* m_pFileutils;
}
public partial class CFileGrid : CFileUtilsPub, IDisposable
{
    protected unsafe CStdioFile* m_File;
    protected uint m_nOutputType;

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetOutputType(uint nOutputType)
    {
        // Only output types 32 and 128 are accepted. Any other value leaves the current type
        // unchanged and returns false.
        switch (nOutputType)
        {
            case 32:
            case 128:
                m_nOutputType = nOutputType;
                return true;
        }
        return false;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public partial class CFileKMLPub : IDisposable
{
    protected unsafe CFileKML* m_pFileKML;

    public CFileKMLPub()
    {
    }

    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.m_pFileKML = null;
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public class CFileMIF2Pub : IDisposable
{
    protected unsafe CFileMIF2* m_pFileMif;

    public CFileMIF2Pub()
    {
    }

    /// <summary>
    /// Writes 1 or 0 as a 32-bit int at byte offset 36 of the native MIF object, so that offset
    /// must match the native layout.
    /// </summary>
    public unsafe void setSegLoad([MarshalAs(UnmanagedType.U1)] bool isSegload)
    {
        *(int*)((byte*)this.m_pFileMif + 36) = ((isSegload) ? 1 : 0);
    }

    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.m_pFileMif = null;
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public partial class CFileMIFPub : IDisposable
{
    protected unsafe CFileMIF* m_pFileMif;

    public CFileMIFPub()
    {
    }

    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.m_pFileMif = null;
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public partial class CFileShape
{
    protected unsafe CFileShp* m_pFileShp;

    public unsafe void GetInfo(int* nEntities, int* nShapeType)
    {
        // Entity count and shape type are read from byte offsets 24 and 16 of the native shape
        // object into the caller's locations, so both pointers must be valid.
        CFileShp* pFileShp = this.m_pFileShp;
        *nEntities = *(int*)((byte*)pFileShp + 24);
        *nShapeType = *(int*)((byte*)pFileShp + 16);
    }
}
public class CFileShape2
{
    public unsafe CFileShp2* m_pFileShp2;

    /// <summary>
    /// Works like the MIF flag, but at byte offset 84 of the native shape object.
    /// </summary>
    public unsafe void setSegLoad([MarshalAs(UnmanagedType.U1)] bool isSegload)
    {
        *(int*)((byte*)this.m_pFileShp2 + 84) = ((isSegload) ? 1 : 0);
    }
}
public partial class CFileOutput : IDisposable
{
    public string lpszMifProjectionName;
    public int nMifProjectionNum;
    public int nMifDatumNum;
    public string sPath;
    public int nFileType;
    public int nShapeType;
    public string sHeader;
    public bool bSetMifHeader;
    protected CFileMIFPub m_pMIF;
    protected CFileMIF2Pub m_pMIF2;
    protected CFileShape m_pSHP;
    protected CFileShape2 m_pSHP2;
    protected CFileKMLPub m_pKML;
    protected string m_sFeature;
    protected bool m_bHasZ;
    protected bool bOpened;

    /// <summary>
    /// All writer references start null and bOpened starts false. The MIF projection name, number
    /// and datum get defaults that setMifData can replace.
    /// </summary>
    public CFileOutput(string feature, string path, int filetype)
    {
        this.m_pMIF = null;
        this.m_pMIF2 = null;
        this.m_pSHP = null;
        this.m_pSHP2 = null;
        this.m_pKML = null;
        this.m_sFeature = feature;
        this.sPath = path;
        this.nFileType = filetype;
        this.bOpened = false;
        this.bSetMifHeader = false;
        this.lpszMifProjectionName = "Earth Projection";
        this.nMifProjectionNum = 1;
        this.nMifDatumNum = 33;
    }

    public void setMifData(string projname, int projnum, int datum)
    {
        this.lpszMifProjectionName = projname;
        this.nMifProjectionNum = projnum;
        this.nMifDatumNum = datum;
    }

    public void setMifHeader(string header)
    {
        // bSetMifHeader records that a header was supplied, so even an empty header counts as set.
        this.sHeader = header;
        this.bSetMifHeader = true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOpened()
    {
        return this.bOpened;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.close();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public class CUtilities : IDisposable
{
    private static unsafe CObArray* pStaticObjects;

    public CUtilities()
    {
    }

    public static unsafe void quickNumericSort(double* l, uint num)
    {
        Module1.SortAscending(l, 0u, num - 1U);
    }

    public static unsafe CMutex* createStaticMutex(char* lpszPartialName)
    {
        // The mutex, holding its handle, is recorded in the static object list so it is kept for
        // the life of the process.
        CMutex* pMutex = (CMutex*)Module1.@new(sizeof(CMutex));
        // Only the handle field of the raw-allocated CMutex is filled. CreateMutexW is called with
        // no security attributes, initial ownership requested and the given name.
        pMutex->m_hObject = (IntPtr)Module1.CreateMutexW(null, 1, lpszPartialName);
        return (CMutex*)registerStaticObject((CObject*)pMutex);
    }

    public static unsafe CObject* registerStaticObject(CObject* o)
    {
        // The array is created on first use: 20 bytes are allocated and a CObArray is constructed
        // in place. If the allocation returns null, the list stays null.
        if (null == CUtilities.pStaticObjects)
        {
            CObArray* pAllocated = (CObArray*)Module1.@new(20U);
            CObArray* pArray;
            if (pAllocated != null)
            {
                pArray = Module1.CObArrayConstruct(pAllocated);
            }
            else
            {
                pArray = null;
            }
            CUtilities.pStaticObjects = pArray;
        }
        CObArray* pObjects = CUtilities.pStaticObjects;
        // o is stored at the index held in the int at byte offset 8 of the array. SetAtGrow
        // enlarges the array when that index lies past its end.
        Module1.CObArraySetAtGrow(pObjects, *(int*)((byte*)pObjects + 8), o);
        return o;
    }

    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public partial class CFilePseudoGrid : CFileUtilsPub, IDisposable
{
    protected CFileOutput m_pOutput;

    public void Close()
    {
        // m_pOutput is dropped after closing, so a later Dispose skips a second close.
        this.m_pOutput.close();
        this.m_pOutput = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(CPointSet pPointSet, double[] adValues)
    {
        double[] adPolygon;
        CSpatialPoint spatialPoint;
        int nPoint;
        // The cell set from getCells is disposed after the loop, including when a write fails.
        CPointSet set = pPointSet.getCells();
        uint nColumns = set.GetColumnCount();
        string name;
        int nPointCount = (int)set.m_nPointCount;
        bool flag = true;
        adPolygon = new double[10];
        nPoint = 0;

        while (nPoint < nPointCount)
        {
            spatialPoint = set.GetPoint((uint)nPoint);
            // Five vertices close the ring back at the first point: (X,Y), (X,I), (W,I), (W,Y),
            // (X,Y). The point's intensity and weight supply the opposite corner's y and x, so a
            // point at 0,0 with weight 5 and intensity 3 gives the rectangle 0..5 by 0..3.
            adPolygon[8] = spatialPoint.m_dXValue;
            adPolygon[0] = adPolygon[8];
            adPolygon[9] = spatialPoint.m_dYValue;
            adPolygon[1] = adPolygon[9];
            adPolygon[2] = spatialPoint.m_dXValue;
            adPolygon[3] = spatialPoint.m_dIntensity;
            adPolygon[4] = spatialPoint.m_dWeight;
            adPolygon[5] = spatialPoint.m_dIntensity;
            adPolygon[6] = spatialPoint.m_dWeight;
            adPolygon[7] = spatialPoint.m_dYValue;
            // Names use a 1-based row and column, so with 3 columns point 7 is R3C2.
            name = String.Format("R{0:G}C{1:G}", (uint)nPoint / nColumns + 1U, (uint)nPoint % nColumns + 1U);
            // adValues must hold one value per cell. The first failed write stops the loop, and
            // its false is returned.
            flag = this.m_pOutput.Write(name, 5, adPolygon, adValues[nPoint], 0);
            nPoint = nPoint + 1;

            if (!flag)
            {
                break;
            }
        }

        if (null != set)
        {
            set.Dispose();
        }

        return flag;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // m_pOutput is closed only if Close has not already released it.
        if (disposing && null != this.m_pOutput)
        {
            this.m_pOutput.close();
            this.m_pOutput = null;
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public partial class CFileSurfer : CFileUtilsPub, IDisposable
{
    protected unsafe CStdioFile* m_File;

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public partial class CFileXBaseWrap : IDisposable
{
    public unsafe CFileXBase* xbase;
    public string m_sfieldname;

    public unsafe int GetFieldCount()
    {
        // The field count is read from byte offset 24 of the native xBase object, so that offset
        // must match the native layout.
        return *(int*)((byte*)this.xbase + 24);
    }

    public unsafe int ReadIntegerAttribute(int nRecord, int nField)
    {
        // The double from ReadXBaseNumber is cast to int, which truncates toward zero: 3.9 becomes
        // 3 and -3.9 becomes -3.
        return (int)Module1.ReadXBaseNumber(this.xbase, nRecord, nField);
    }

    public unsafe double ReadDoubleAttribute(int nRecord, int nField)
    {
        return Module1.ReadXBaseNumber(this.xbase, nRecord, nField);
    }

    public unsafe void Close()
    {
        Module1.CloseXBase(xbase);
        this.xbase = null;
    }

    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            Module1.CloseXBase(xbase);
            this.xbase = null;
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
