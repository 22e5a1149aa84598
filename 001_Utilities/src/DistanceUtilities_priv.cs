using System;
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

    public string GetName()
    {
        return this.m_sName;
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

    public static CMemoryMappedDistance open(string filename, CPointSet from, CPointSet to)
    {
        throw new NotImplementedException();
    }
}
