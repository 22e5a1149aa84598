/*
 * Fills a distance matrix between two point sets, with rows from the primary set and columns from
 * the secondary set, in the unit chosen at Initialize. PerformCalculations computes a block of at
 * most 45 rows and 45 columns, starting at the given 1-based positions. GetMatrix returns the
 * array built by the last run.
 */
using Utilities;

public class CalcInterMatrix
{
    protected CPointSet m_pPointSet;
    protected CPointSet m_pSecPointSet;
    protected COV_UNIT_TYPE m_nMatrixUnit;
    protected double[,] m_aDisMatrix;

    public void Initialize(CPointSet pPriPointSet, CPointSet pSecPointSet, COV_UNIT_TYPE covUnitType)
    {
        this.m_pPointSet = pPriPointSet;
        this.m_pSecPointSet = pSecPointSet;
        this.m_nMatrixUnit = covUnitType;
        this.m_aDisMatrix = null;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool PerformCalculations(uint nRowStart, uint nColStart, uint nRowEnd, uint nColEnd)
    {
        uint nColLimit, nRowLimit, nCol, nRow;
        int nMatrixCol, nMatrixRow;
        uint nSecCount;
        uint nPriCount = this.m_pPointSet.GetPointCount();

        nSecCount = this.m_pSecPointSet.GetPointCount();

        CSpatialPoint pSecPoint, pPriPoint;

        // The conversion factor comes from the primary set and divides every distance.
        double dConversion = this.m_pPointSet.getDistConversion(this.m_nMatrixUnit);
        // Starts are 1-based and are moved to 0-based; each block then spans up to 45 points,
        // clipped to the set sizes. So row start 1 covers points 0..44 with 100 points, and points
        // 0..9 with 10.
        nRowStart = nRowStart - 1u;
        nColStart = nColStart - 1u;

        nRowLimit = nRowStart + 45u;
        nColLimit = nColStart + 45u;

        if (nRowLimit > nPriCount)
        {
            nRowLimit = nPriCount;
        }
        if (nColLimit > nSecCount)
        {
            nColLimit = nSecCount;
        }
        // Returns false, keeping the previous matrix, only when either set is empty.
        if (nPriCount >= 1u && nSecCount >= 1u)
        {
            this.m_aDisMatrix = new double[(int)(nRowLimit - nRowStart) + 1
                                           , (int)(nColLimit - nColStart) + 1];
            nRow = nRowStart;
            if (nRowStart < nRowLimit)
            {
                nMatrixRow = 0;
                do
                {
                    pPriPoint = this.m_pPointSet.GetPoint(nRow);
                    nCol = nColStart;
                    if (nColStart < nColLimit)
                    {
                        nMatrixCol = 0;
                        do
                        {
                            pSecPoint = this.m_pSecPointSet.GetPoint(nCol);
                            this.m_aDisMatrix[nMatrixRow, nMatrixCol] = pPriPoint.Distance(pSecPoint.m_dXValue, pSecPoint.m_dYValue) / dConversion;
                            nCol = nCol + 1u;
                            nMatrixCol = nMatrixCol + 1;
                        }
                        while (nCol < nColLimit);
                    }
                    nRow = nRow + 1u;
                    nMatrixRow = nMatrixRow + 1;
                }
                while (nRow < nRowLimit);
            }
            return true;
        }
        return false;
    }

    public double[,] GetMatrix()
    {
        return this.m_aDisMatrix;
    }
}
