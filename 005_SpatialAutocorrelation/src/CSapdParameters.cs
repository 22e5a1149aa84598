using System.Runtime.InteropServices;

using Utilities;

/// <summary>
/// Per-row results for one point: its deviation from the mean intensity, its weights to every other
/// point, and the sums over points before it, after it, and overall.
/// </summary>
public class CSapdParameters : CRowIteratorParam
{
    public double m_dDeltaZi;

    public readonly SAPD_SUM m_stLeft = new SAPD_SUM();

    public readonly SAPD_SUM m_stRight = new SAPD_SUM();

    public readonly SAPD_SUM m_stTotal = new SAPD_SUM();

    public CSapdParameters(CRowIterator pIterator, uint nRow, uint nColumns)
        : base(pIterator, nRow, nColumns)
    {
        m_dDeltaZi = 0.0;
    }

    /// <summary>
    /// Adds the left and right partial sums into the total; call only after both halves have been
    /// filled, or the total is partial.
    /// </summary>
    public void MakeTotal()
    {
        // Aliases to the readonly instances, so the writes below change the total in place.
        SAPD_SUM stLeft = m_stLeft;
        SAPD_SUM stRight = m_stRight;
        SAPD_SUM stTotal = m_stTotal;
        stTotal.dSumWj = stLeft.dSumWj + stRight.dSumWj;
        stTotal.dSumWjSq = stLeft.dSumWjSq + stRight.dSumWjSq;
        stTotal.dSumWjDZj = stLeft.dSumWjDZj + stRight.dSumWjDZj;
        stTotal.dSumWjDZijSq = stLeft.dSumWjDZijSq + stRight.dSumWjDZijSq;
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try
            {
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
