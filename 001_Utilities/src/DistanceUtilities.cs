/*
 * Computes rows of distances between two point sets for row-by-row processing, and can take rows
 * from a memory-mapped distance file instead. CRowIterator runs a range of rows and tells its
 * targets when the last of its counted processes ends. CDistanceMatrix supplies each row's
 * distances and, optionally, time differences. CMemoryMappedDistance reads rows and cells straight
 * out of a mapped view. Static hashtables guarded by static mutexes track matrices and mappings,
 * and a static list keeps registered objects referenced for the life of the process.
 */
using System;
using System.Runtime.InteropServices;
using Utilities;

public abstract partial class CRowIterator : IDisposable
{
    protected CRowIteratorTarget[] m_apDistanceTarget;
    protected unsafe int* m_abErrorTarget;
    protected uint m_nDistanceTarget;
    protected uint m_nProcessCount;
    protected uint m_nProcessedRow;
    protected uint m_nLastPercent;
    protected int m_bProgressOwner;
    private unsafe CMutex* m_pMutex;
    private int m_bRegistered;
    private int m_bError;

    public abstract uint GetRowCount();
    public abstract CRowIteratorParam GetParameters(uint nRow);

    public CRowIterator()
    {
    }

    /// <summary>
    /// Processes rows from nStart up to but not including nEnd. It stops early when the cancel flag
    /// turns non-zero or a row sets m_bError, and an error already set means no row is processed.
    /// </summary>
    public virtual unsafe void ProcessDistanceRows(uint nStart, uint nEnd, int* pbCancelledFlag)
    {
        uint nRow = nStart;

        if (this.m_bError == 0)
        {
            while (*pbCancelledFlag == 0 && nRow < nEnd)
            {
                this.ProcessDistanceRow(nRow);
                nRow = nRow + 1U;

                if (this.m_bError != 0)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Each finished process decrements m_nProcessCount, and only the call that finds the count at
    /// exactly 1 notifies the targets. With a count of 3, the third call notifies; at 0 the count
    /// stays 0 and nothing is sent.
    /// </summary>
    public virtual void ProcessDistanceEnd()
    {
        int bLastProcess = 0;
        uint nTarget;
        uint nCount = this.m_nProcessCount;

        if (nCount == 1U)
        {
            bLastProcess = 1;
        }

        if (nCount > 0U)
        {
            this.m_nProcessCount = nCount - 1U;
        }

        if (bLastProcess != 0)
        {
            nTarget = 0U;
            if (0U >= this.m_nDistanceTarget)
            {
                return;
            }
            do
            {
                this.m_apDistanceTarget[(int)nTarget].ProcessDistanceEnd(this);
                nTarget = nTarget + 1U;
            }
            while (nTarget < this.m_nDistanceTarget);
        }
    }
    protected virtual void StartProcessingRow()
    {
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public class CDistanceUtilities : IDisposable
{
    public CDistanceUtilities()
    {
    }

    public static unsafe void quickNumericSort(double* l, uint num)
    {
        Module1.SortAscending(l, 0u, num - 1U);
    }

    /// <summary>
    /// Objects added here stay referenced by this static list, so they are not collected while the
    /// process runs.
    /// </summary>
    private static System.Collections.ArrayList pStaticObjects = new System.Collections.ArrayList();

    public static System.Threading.Mutex createStaticMutex(string lpszPartialName)
    {
        System.Threading.Mutex o = new System.Threading.Mutex();
        pStaticObjects.Add(o);
        return o;
    }

    public static object registerStaticObject(object o)
    {
        pStaticObjects.Add(o);
        return o;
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
public partial class CDistanceMatrix : CRowIterator
{
    protected CPointSet m_pFrom;
    protected CPointSet m_pTo;
    protected string m_sName;
    protected bool bCalcTime;
    protected CMemoryMappedDistance pDistanceMap;

    private void RemoveFromMap()
    {
        // Removal holds the static mutex because m_pMap is shared by every matrix.
        m_pStaticMutex.WaitOne();
        m_pMap.Remove(this.m_sName);
        m_pStaticMutex.ReleaseMutex();
    }

    public override uint GetRowCount()
    {
        // There is one row per source point.
        return m_pFrom.m_nPointCount;
    }

    public unsafe static void setMappedDistance(CPointSet from, CPointSet to, char* filename)
    {
        // The char pointer is read as a null-terminated string that names the file to open for the
        // two sets.
        CMemoryMappedDistance.open(new string(filename), from, to);
    }

    public void enableTimeDiff()
    {
        // Once this is set, GetParameters also fills each row's time differences.
        this.bCalcTime = true;
    }

    public override unsafe CRowIteratorParam GetParameters(uint nRow)
    {
        uint nTo;
        uint nCount;
        CRowIteratorParam param;
        double* adValues;
        void* pTimeDiff;
        CSpatialPoint pointFrom;
        CMemoryMappedDistance distanceMap;
        CSpatialPoint pointTo;
        uint nRowCount = this.GetRowCount();
        nCount = this.m_pTo.m_nPointCount;
        param = new CRowIteratorParam(this, nRow, nCount);
        adValues = param.m_adValues;

        // The param is built before this check, so an out-of-range row disposes it before null is
        // returned.
        if (nRow >= nRowCount)
        {
            param.Dispose();
            return null;
        }


        pointFrom = this.m_pFrom.GetPoint(nRow);
        distanceMap = this.pDistanceMap;

        // When a mapped distance file is present it supplies the row directly. Otherwise the
        // distance from the source point to every target point is computed.
        if (null != distanceMap)
        {
            param.setReplacementDistance(distanceMap.getRow(nRow));
        }
        else
        {
            nTo = 0U;

            if (0U < nCount)
            {
                do
                {
                    pointTo = this.m_pTo.GetPoint(nTo);
                    adValues[nTo] = pointFrom.Distance(pointTo.m_dXValue, pointTo.m_dYValue);
                    nTo = nTo + 1U;
                }
                while (nTo < nCount);
            }
        }

        if (this.bCalcTime)
        {
            uint nSize;

            // Each double takes 8 bytes. 536870911 is the largest count whose byte size fits a
            // uint (536870911 * 8 = 4294967288), so larger counts request uint.MaxValue instead of
            // wrapping around.
            if (nCount <= 536870911U)
            {
                nSize = nCount * 8U;
            }
            else
            {
                nSize = uint.MaxValue;
            }

            pTimeDiff = Module1.@new(nSize);
            param.adTimeDiff = (double*)pTimeDiff;
            // From here adValues points at the new time buffer. Each value is an absolute
            // difference, so it does not depend on which point is earlier.
            adValues = (double*)pTimeDiff;
            nTo = 0U;

            if (0U < nCount)
            {
                do
                {
                    CSpatialPoint point = this.m_pTo.GetPoint(nTo);
                    adValues[nTo] = System.Math.Abs(point.dTime - pointFrom.dTime);
                    nTo = nTo + 1U;
                }
                while (nTo < nCount);
            }
        }

        return param;
    }
    /// <summary>
    /// This map is static, so every CDistanceMatrix shares it, and its entries are keyed by
    /// m_sName.
    /// </summary>
    protected static System.Collections.Hashtable m_pMap = new System.Collections.Hashtable();
    private static uint m_nUniqueId = 0U;
    private static System.Threading.Mutex m_pStaticMutex = CDistanceUtilities.createStaticMutex("DistanceMatrix");

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // The matrix leaves the shared map before the base class is disposed, and the base is
            // disposed even if the removal throws.
            try
            {
                this.RemoveFromMap();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
public partial class CMemoryMappedDistance : System.IDisposable
{
    private unsafe void* hFileHandle;
    private unsafe void* hMapHandle;
    private unsafe void* pMapAddress;
    private uint nRows;
    private uint nCols;
    private double dRowSignature;
    private double dColSignature;
    private string sMapKey;

    public unsafe void close()
    {
        void* hFile;
        // Each handle is cleared only when CloseHandle succeeds, so a failed close leaves it set.
        // The file handle uses -1, the invalid-handle value, as its empty state, while the map
        // handle uses null.
        void* hMap = this.hMapHandle;

        if (hMap != null && Module1.CloseHandle(hMap) != 0)
        {
            this.hMapHandle = null;
        }

        hFile = this.hFileHandle;

        if (hFile != (void*)new IntPtr(-1) && Module1.CloseHandle(hFile) != 0)
        {
            this.hFileHandle = (void*)new IntPtr(-1);
        }

        this.pMapAddress = null;
    }

    public unsafe double getCell(uint row, uint col)
    {
        // Cells begin after a 4096-byte header and are stored row-major as 8-byte doubles. For
        // nCols 10, cell (2,3) lies at 4096 + (10*2+3)*8 = 4280. The offset is computed in 64 bits
        // before being added.
        return *(double*)((byte*)this.pMapAddress + 4096 + ((long)this.nCols * row + col) * 8L);
    }

    public unsafe double* getRow(uint row)
    {
        // Returns a pointer to the start of the row in the mapped view, using the same layout as
        // getCell. The caller reads nCols values from it.
        return (double*)((byte*)this.pMapAddress + 4096 + (long)this.nCols * row * 8L);
    }
    /// <summary>
    /// This static registry of mappings is shared by all instances and keyed by sMapKey. Dispose
    /// removes entries while holding pStaticMutex.
    /// </summary>
    private static System.Collections.Hashtable pMap = new System.Collections.Hashtable();
    private static System.Threading.Mutex pStaticMutex = CDistanceUtilities.createStaticMutex("MemoryMappedDistance");

    public static void clearAllMaps()
    {
        CMemoryMappedDistance.pMap.Clear();
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // Handles are closed first, and then the entry leaves the shared map under the mutex.
            this.close();
            CMemoryMappedDistance.pStaticMutex.WaitOne();
            CMemoryMappedDistance.pMap.Remove(this.sMapKey);
            CMemoryMappedDistance.pStaticMutex.ReleaseMutex();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
public class CDistanceCalc : System.IDisposable
{
    public static System.Collections.ArrayList distlist = new System.Collections.ArrayList();
    private static System.Threading.Mutex mutex = new System.Threading.Mutex();
    public CDistanceMatrix dMatrix;

    public CDistanceCalc()
    {
    }

    public void Initialize(CPointSet pFrom, CPointSet pTo, string fName)
    {
        this.dMatrix = CDistanceMatrix.GetMatrix(pFrom, pTo);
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
