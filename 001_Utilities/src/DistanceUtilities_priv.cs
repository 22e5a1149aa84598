using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using Utilities;

public abstract partial class CRowIterator
{
    /// <summary>
    /// Hands the parameters of one row to every target, then releases them.
    /// </summary>
    public virtual void ProcessDistanceRow(uint nRow)
    {
        uint nTarget;
        CRowIteratorParam pParameters;

        this.StartProcessingRow();
        pParameters = this.GetParameters(nRow);

        if (pParameters == null)
        {
            return;
        }

        for (nTarget = 0U; nTarget < this.m_nDistanceTarget; nTarget++)
        {
            this.m_apDistanceTarget[(int)nTarget].ProcessDistanceRow(pParameters);
        }

        pParameters.Dispose();
        this.m_nProcessedRow = this.m_nProcessedRow + 1U;
    }

    protected virtual void Dispose(bool disposing)
    {
    }
}
public partial class CDistanceMatrix
{
    public CDistanceMatrix(CPointSet pFrom, CPointSet pTo, string sName)
    {
        this.m_pFrom = pFrom;
        this.m_pTo = pTo;
        this.m_sName = sName;
        this.bCalcTime = false;
        this.pDistanceMap = CMemoryMappedDistance.getMap(pFrom, pTo);
    }

    /// <summary>
    /// The matrix of this pair of sets kept in the static map, made and kept there on first use.
    /// </summary>
    public static CDistanceMatrix GetMatrix(CPointSet pFrom, CPointSet pTo)
    {
        CDistanceMatrix pMatrix = null;

        m_pStaticMutex.WaitOne();
        try
        {
            foreach (CDistanceMatrix m in m_pMap.Values)
            {
                if (m.m_pFrom == pFrom && m.m_pTo == pTo)
                {
                    pMatrix = m;
                    break;
                }
            }
            if (pMatrix == null)
            {
                m_nUniqueId = m_nUniqueId + 1U;
                pMatrix = new CDistanceMatrix(pFrom, pTo, "DistanceMatrix" + m_nUniqueId);
                m_pMap[pMatrix.m_sName] = pMatrix;
            }
        }
        finally
        {
            m_pStaticMutex.ReleaseMutex();
        }
        return pMatrix;
    }

    /// <summary>
    /// A new matrix on each call, not kept in the map.
    /// </summary>
    public static CDistanceMatrix GetUniqueMatrix(CPointSet pFrom, CPointSet pTo)
    {
        m_pStaticMutex.WaitOne();
        m_nUniqueId = m_nUniqueId + 1U;
        string sName = "DistanceMatrix" + m_nUniqueId;
        m_pStaticMutex.ReleaseMutex();
        return new CDistanceMatrix(pFrom, pTo, sName);
    }

    /// <summary>
    /// Drops the kept matrix of this pair of sets, so the next GetMatrix makes a new one.
    /// </summary>
    public void removePointSetFromMap(CPointSet pFrom, CPointSet pTo)
    {
        System.Collections.ArrayList asKeys = new System.Collections.ArrayList();

        m_pStaticMutex.WaitOne();
        foreach (System.Collections.DictionaryEntry e in m_pMap)
        {
            CDistanceMatrix m = (CDistanceMatrix)e.Value;
            if (m.m_pFrom == pFrom && m.m_pTo == pTo)
                asKeys.Add(e.Key);
        }
        foreach (object key in asKeys)
        {
            m_pMap.Remove(key);
        }
        m_pStaticMutex.ReleaseMutex();
    }
}
public partial class CMemoryMappedDistance
{
    private static string MakeKey(CPointSet from, CPointSet to)
    {
        return from.getSignature().ToString("R") + ":" + to.getSignature().ToString("R");
    }

    /// <summary>
    /// The open distance file of this pair of sets, or null.
    /// </summary>
    public static CMemoryMappedDistance getMap(CPointSet from, CPointSet to)
    {
        CMemoryMappedDistance.pStaticMutex.WaitOne();
        CMemoryMappedDistance map = (CMemoryMappedDistance)CMemoryMappedDistance.pMap[MakeKey(from, to)];
        CMemoryMappedDistance.pStaticMutex.ReleaseMutex();
        return map;
    }

    /// <summary>
    /// Maps a file of distances from the points of one set to those of another and keeps it for
    /// that pair, so the matrices made for the pair read their rows from it. The file begins with
    /// a header of 4096 bytes, little-endian:
    ///   bytes 0-3    rows: the point count of the from-set (uint)
    ///   bytes 4-7    columns: the point count of the to-set (uint)
    ///   bytes 8-15   the from-set's signature, CPointSet.getSignature (double)
    ///   bytes 16-23  the to-set's signature (double)
    ///   the rest of the header is zero.
    /// Then rows times columns doubles, row by row: cell (r, c) at 4096 + (columns * r + c) * 8.
    /// A file that is shorter or whose header does not name these sets is closed and null
    /// returned. The mapping is copy-on-write: a row changed in memory leaves the file alone.
    /// </summary>
    public static unsafe CMemoryMappedDistance open(string filename, CPointSet from, CPointSet to)
    {
        CMemoryMappedDistance map = new CMemoryMappedDistance();
        MemoryMappedFile pFile = MemoryMappedFile.CreateFromFile(filename, FileMode.Open, null, 0, MemoryMappedFileAccess.CopyOnWrite);
        CMappedView pView = new CMappedView(pFile.CreateViewAccessor(0, 0, MemoryMappedFileAccess.CopyOnWrite));
        map.hFileHandle = (void*)GCHandle.ToIntPtr(GCHandle.Alloc(pFile));
        map.hMapHandle = (void*)GCHandle.ToIntPtr(GCHandle.Alloc(pView));
        map.pMapAddress = pView.m_pAddress;
        map.nRows = *(uint*)map.pMapAddress;
        map.nCols = *(uint*)((byte*)map.pMapAddress + 4);
        map.dRowSignature = *(double*)((byte*)map.pMapAddress + 8);
        map.dColSignature = *(double*)((byte*)map.pMapAddress + 16);
        if (pView.m_pView.Capacity < 4096L + 8L * map.nRows * map.nCols || map.nRows != from.m_nPointCount || map.nCols != to.m_nPointCount
            || map.dRowSignature != from.getSignature() || map.dColSignature != to.getSignature())
        {
            map.close();
            return null;
        }
        map.sMapKey = MakeKey(from, to);
        CMemoryMappedDistance.pStaticMutex.WaitOne();
        CMemoryMappedDistance.pMap[map.sMapKey] = map;
        CMemoryMappedDistance.pStaticMutex.ReleaseMutex();
        return map;
    }

    /// <summary>
    /// The view of a mapped file and the address it is read at, given back when it is closed.
    /// </summary>
    private unsafe class CMappedView : IDisposable
    {
        public MemoryMappedViewAccessor m_pView;
        public byte* m_pAddress;

        public CMappedView(MemoryMappedViewAccessor pView)
        {
            this.m_pView = pView;
            pView.SafeMemoryMappedViewHandle.AcquirePointer(ref this.m_pAddress);
        }

        public void Dispose()
        {
            this.m_pView.SafeMemoryMappedViewHandle.ReleasePointer();
            this.m_pView.Dispose();
        }
    }
}
