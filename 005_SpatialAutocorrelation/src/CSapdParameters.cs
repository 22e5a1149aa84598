/*
 * Holds one row's results from CSapdIterator: the row point's deviation from the mean intensity
 * and three sets of sums. Left covers earlier columns and right covers later ones. MakeTotal adds
 * the two halves and must run after both halves are filled.
 */
using System.Runtime.InteropServices;

using Utilities;

public class CSapdParameters : CRowIteratorParam
{
    public double m_dDeltaZi;

    /// <summary>
    /// readonly fixes which SAPD_SUM is referenced; its fields stay writable so ProcessHalf can
    /// accumulate into them.
    /// </summary>
    public readonly SAPD_SUM m_stLeft = new SAPD_SUM();

    public readonly SAPD_SUM m_stRight = new SAPD_SUM();

    public readonly SAPD_SUM m_stTotal = new SAPD_SUM();

    public CSapdParameters(CRowIterator pIterator, uint nRow, uint nColumns)
        : base(pIterator, nRow, nColumns)
    {
        m_dDeltaZi = 0.0;
    }

    /// <summary>
    /// Total is left plus right, field by field.
    /// </summary>
    public void MakeTotal()
    {
        m_stTotal.dSumWj = m_stLeft.dSumWj + m_stRight.dSumWj;
        m_stTotal.dSumWjSq = m_stLeft.dSumWjSq + m_stRight.dSumWjSq;
        m_stTotal.dSumWjDZj = m_stLeft.dSumWjDZj + m_stRight.dSumWjDZj;
        m_stTotal.dSumWjDZijSq = m_stLeft.dSumWjDZijSq + m_stRight.dSumWjDZijSq;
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
