/*
 * Fills a distance matrix for a block of one point set measured against itself. Initialize stores
 * the set and the output unit and clears any earlier matrix. PerformCalculations then computes
 * every pair in an inclusive, 1-based row and column range. GetMatrix hands out the array built by
 * the last successful run, or null before one.
 */
using Utilities;


public class CCalcDisMatrix
{
    protected COV_UNIT_TYPE m_nMatrixUnit;
    protected CPointSet m_pPointSet;
    protected double[,] m_aDisMatrix;

    public void Initialize(CPointSet pPriPointSet, COV_UNIT_TYPE covUnitType)
    {
        this.m_pPointSet = pPriPointSet;
        this.m_nMatrixUnit = covUnitType;
        this.m_aDisMatrix = null;
    }

    /// <summary>
    /// Returns false, keeping the previous matrix, when a start is below 1 or an end exceeds the
    /// point count. Ranges are 1-based and inclusive, so rows 2..4 give three matrix rows, filled
    /// from points 1, 2 and 3.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool PerformCalculations(uint nRowStart, uint nColStart, uint nRowEnd, uint nColEnd)
    {
        uint nCol;
        uint nRow;
        int nMatrixCol, nMatrixRow;

        CSpatialPoint pColPoint;
        uint nPointCount = this.m_pPointSet.GetPointCount();

        CSpatialPoint pRowPoint;
        uint nFirstCol;

        // Each distance is divided by this factor to express it in the chosen unit.
        double dConversion = this.m_pPointSet.getDistConversion(this.m_nMatrixUnit);
        if (nRowStart >= 1u && nColStart >= 1u && nRowEnd <= nPointCount && nColEnd <= nPointCount)
        {
            this.m_aDisMatrix = new double[(int)(nRowEnd - nRowStart) + 1
                                           , (int)(nColEnd - nColStart) + 1];

            nRow = nRowStart - 1u;
            if (nRow < nRowEnd)
            {
                nFirstCol = nColStart - 1u;
                // nRow - nRowStart wraps to uint.MaxValue, which the unchecked cast turns into -1,
                // so the first matrix row is 0.
                nMatrixRow = (int)(nRow - nRowStart) + 1;
                do
                {
                    pRowPoint = this.m_pPointSet.GetPoint(nRow);
                    nCol = nFirstCol;
                    if (nCol < nColEnd)
                    {
                        nMatrixCol = (int)(nCol - nColStart) + 1;
                        do
                        {
                            pColPoint = this.m_pPointSet.GetPoint(nCol);
                            this.m_aDisMatrix[nMatrixRow, nMatrixCol] = pRowPoint.Distance(pColPoint.m_dXValue, pColPoint.m_dYValue) / dConversion;
                            nCol = nCol + 1u;
                            nMatrixCol = nMatrixCol + 1;
                        }
                        while (nCol < nColEnd);
                    }
                    nRow = nRow + 1u;
                    nMatrixRow = nMatrixRow + 1;
                }
                while (nRow < nRowEnd);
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
