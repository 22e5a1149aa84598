/*
 * Row iterator over a point set. For each row it builds a CSapdParameters holding the weight to
 * every other point and sums of weights and intensity deviations from the set's mean. The sums for
 * the columns before and after the row are kept apart and then totalled. The weight is virtual
 * (1/d here), so subclasses change only the weighting. One static instance is shared, created only
 * for a set with intensity data.
 */
using System.Runtime.InteropServices;

using Utilities;

public class CSapdIterator : CRowIterator
{
    private static CSapdIterator m_pIterator = null;

    protected CPointSet m_pPointSet;

    public override uint GetRowCount()
    {
        return m_pPointSet.GetPointCount();
    }

    /// <summary>
    /// Uses its own static field, separate from CSapdAdjIterator's.
    /// </summary>
    public static CSapdIterator GetIterator(CPointSet pPointSet)
    {
        if (CSapdIterator.m_pIterator == null && pPointSet.HasIntensityData())
        {
            CSapdIterator.m_pIterator = new CSapdIterator(pPointSet);
        }
        return CSapdIterator.m_pIterator;
    }

    public CSapdIterator(CPointSet pPointSet)
    {
        this.m_pPointSet = pPointSet;
    }

    public unsafe override CRowIteratorParam GetParameters(uint nRow)
    {
        uint pointCount = this.m_pPointSet.GetPointCount();
        // Rows past the last point yield null instead of parameters.
        if (nRow >= pointCount)
        {
            return null;
        }
        double meanI = m_pPointSet.GetMeanI();
        CSpatialPoint point = this.m_pPointSet.GetPoint(nRow);
        CSapdParameters pParams = new CSapdParameters(this, nRow, pointCount);
        pParams.m_dDeltaZi = point.m_dIntensity - meanI;
        // The diagonal is 0 and lies outside both ranges (0 to nRow-1 and nRow+1 to the end), so a
        // point never weights itself.
        pParams.m_adValues[nRow] = 0.0;
        this.ProcessHalf((int)nRow, pParams.m_adValues, pParams.m_stLeft, 0, (int)nRow);
        this.ProcessHalf((int)nRow, pParams.m_adValues, pParams.m_stRight, (int)nRow + 1, (int)pointCount);
        pParams.MakeTotal();
        return pParams;
    }

    public virtual double CalculateWeight(double dDistance)
    {
        return 1.0 / dDistance;
    }

    /// <summary>
    /// Writes each weight into pRow and adds to stSum, which is a reference object, so the caller's
    /// sums change. It does nothing when nFrom is not below nTo.
    /// </summary>
    public unsafe void ProcessHalf(int nRow, double* pRow, SAPD_SUM stSum, int nFrom, int nTo)
    {
        CSpatialPoint pPoint = this.m_pPointSet.GetPoint((uint)nRow);
        double meanI = m_pPointSet.GetMeanI();
        double dDeltaZi = pPoint.m_dIntensity - meanI;
        int i = nFrom;
        if (nFrom < nTo)
        {
            do
            {
                CSpatialPoint pOther = this.m_pPointSet.GetPoint((uint)i);
                double dDeltaZj = pOther.m_dIntensity - meanI;
                double dDistance = pPoint.Distance(pOther.m_dXValue, pOther.m_dYValue);
                double dWeight = this.CalculateWeight(dDistance);
                // Module1._finite returns 0 for infinite or NaN weights, such as 1/0 for
                // coincident points. Those weights become 0, so they add nothing to the sums.
                if (Module1._finite(dWeight) == 0)
                {
                    dWeight = 0.0;
                }
                pRow[i] = dWeight;
                stSum.dSumWj += dWeight;
                stSum.dSumWjSq += dWeight * dWeight;
                stSum.dSumWjDZj += dDeltaZj * dWeight;
                double dDiff = dDeltaZi - dDeltaZj;
                // Geary-style term w*(dzi-dzj)^2; for example dzi=2, dzj=-1 and w=0.5 add 4.5.
                stSum.dSumWjDZijSq += dDiff * dWeight * dDiff;
                i = i + 1;
            }
            while (i < nTo);
        }
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try
            {
                // Clears the shared slot so GetIterator can create a new instance.
                CSapdIterator.m_pIterator = null;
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
