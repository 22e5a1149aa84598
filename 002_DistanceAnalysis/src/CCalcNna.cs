/*
 * Computes nearest-neighbour statistics for one point set. Initialize must come first, since it
 * resets the neighbour count and the border model; the setters for border correction, neighbour
 * count, length and area follow. PerformCalculations then fetches the shared distance matrix and
 * passes each row through ProcessDistanceRow to build running sums and per-order totals.
 * PerformFinal turns these into results for areal data, and PerformFinalLinear for linear data.
 * The getters only read fields written by those steps, so before a run they return defaults or
 * earlier values.
 */
using System;
using System.Runtime.InteropServices;

using Crimestat.DistanceAnalysis;
using Utilities;


public class CCalcNna
{
    public CFileXBaseWrap resultfile;
    protected CPointSet m_pPointSet;
    protected BORDER_CORRECTION_TYPE m_nNnaBorderCorrection;
    protected MEASURE_TYPE m_nMeasureType;
    protected bool m_bHalfFinished;
    /// <summary>
    /// Number of orders k tracked; every per-order array has this length, and Initialize sets it to
    /// 1.
    /// </summary>
    protected uint m_nMaxNearestPoint;
    /// <summary>
    /// Running totals over all rows of the nearest and second-nearest distances, their squares and
    /// their product, reset by ProcessDistanceStart.
    /// </summary>
    protected double m_dSumNearest;
    protected double m_dSumSecNearest;
    protected double m_dSumSqNearest;
    protected double m_dSumSqSecNearest;
    protected double m_dSumProdNearest;
    /// <summary>
    /// Per-order sums of the i-th nearest distance, divided by the point count in
    /// ProcessDistanceEnd to give means.
    /// </summary>
    protected double[] m_aCumulative;
    protected double[] m_aNNIndex;
    protected double[] m_aExpectedNNDistance;
    /// <summary>
    /// Smallest pair distance and largest nearest distance seen, shared by the areal and the linear
    /// getters.
    /// </summary>
    protected double m_dMinDistance;
    protected double m_dMaxDistance;
    /// <summary>
    /// Length and area are held in the point set's own distance units after SetLength and SetArea
    /// convert them.
    /// </summary>
    protected double m_dLength;
    protected double m_dCovArea;
    /// <summary>
    /// Null unless SetBorderCorrection chose a rectangular or circular border.
    /// </summary>
    protected CGuardRail m_pGuardRail;
    protected double m_dMeanNNDistance;
    protected double m_dStdDevNNDistance;
    protected double m_dBRArea;
    protected double m_dBRMeanRandomDist;
    protected double m_dBRMeanDispersedDist;
    protected double m_dBRNNIndex;
    protected double m_dBRStdErr;
    protected double m_dBRZTestStatistic;
    protected double m_dBRPValueOneTail;
    protected double m_dBRPValueTwoTail;
    protected double m_dUIMeanRandomDist;
    protected double m_dUIMeanDispersedDist;
    protected double m_dUINNIndex;
    protected double m_dUIStdErr;
    protected double m_dUIZTestStatistic;
    protected double m_dUIPValueOneTail;
    protected double m_dUIPValueTwoTail;
    protected double m_dMeanLinearNNDistance;
    protected double m_dUILength;
    protected double m_dUILinearMeanRandomDist;
    protected double m_dUILinearNNIndex;
    protected double m_dUILinearStdDev;
    protected double m_dUILinearStdErr;
    protected double m_dUILinearTTestStatistic;
    protected double m_dUILinearPValueOneTail;
    protected double m_dUILinearPValueTwoTail;
    /// <summary>
    /// Resets for a new set: k goes back to 1, the measure type comes from the set, and the border
    /// model and NN index are cleared; the running sums are not touched here.
    /// </summary>
    public void Initialize(CPointSet pPointSet)
    {
        this.m_pPointSet = pPointSet;
        this.m_nMaxNearestPoint = 1u;
        this.m_nMeasureType = pPointSet.GetMeasureType();
        this.m_pGuardRail = null;
        this.m_aNNIndex = null;
        // Min seeds from the first pair so later rows only lower it, and max starts at zero so the
        // rows' nearest distances raise it; with fewer than two points the min stays zero.
        if (this.m_pPointSet.GetPointCount() > 1u)
        {
            CSpatialPoint pFirstPoint = this.m_pPointSet.GetPoint(0u);

            CSpatialPoint pSecondPoint = this.m_pPointSet.GetPoint(1u);

            this.m_dMinDistance = pFirstPoint.Distance(pSecondPoint.m_dXValue, pSecondPoint.m_dYValue);
        }
        else
        {
            this.m_dMinDistance = 0.0;
        }
        this.m_dMaxDistance = 0.0;
    }
    /// <summary>
    /// Any type other than rectangular or circular leaves the current border model, which
    /// Initialize clears to null, so calling Initialize after this drops the border.
    /// </summary>
    public void SetBorderCorrection(BORDER_CORRECTION_TYPE nNnaBorderCorrection)
    {
        this.m_nNnaBorderCorrection = nNnaBorderCorrection;
        if (nNnaBorderCorrection != BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_RECTANGULAR)
        {
            if (nNnaBorderCorrection == BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_CIRCULAR)
            {
                this.m_pGuardRail = new CCirGuardRail(this.m_pPointSet);
            }
            return;
        }
        this.m_pGuardRail = new CRectGuardRail(this.m_pPointSet);
    }
    /// <summary>
    /// Takes effect at the next PerformCalculations, which sizes all per-order arrays from this
    /// value.
    /// </summary>
    public void SetNumberOfNearestNeighbors(uint nMaxPoints)
    {
        this.m_nMaxNearestPoint = nMaxPoints;
    }
    /// <summary>
    /// Multiplies by the factor the matrix code divides distances by, turning a length given in
    /// nLengthUnit into the point set's units.
    /// </summary>
    public void SetLength(double dLength, COV_UNIT_TYPE nLengthUnit)
    {
        this.m_dLength = this.m_pPointSet.getDistConversion(nLengthUnit) * dLength;
    }
    /// <summary>
    /// Area scales with the square of the distance factor; for example, a factor of 1000 turns 2
    /// units of area into 2,000,000.
    /// </summary>
    public void SetArea(double dArea, COV_UNIT_TYPE nAreaUnit)
    {
        double dConversion = this.m_pPointSet.getDistConversion(nAreaUnit);

        this.m_dCovArea = dConversion * dConversion * dArea;
    }
    /// <summary>
    /// Does nothing for linear data with no length, so none of the result fields change.
    /// </summary>
    public void PerformCalculations()
    {
        CDistanceMatrix pDistMatrix;
        if (this.ProcessDistanceRequired())
        {
            // The matrix is looked up for the set paired with itself, and released from that
            // lookup once the rows are read.
            pDistMatrix = CDistanceMatrix.GetMatrix(this.m_pPointSet, this.m_pPointSet);
            this.ProcessDistanceRows(pDistMatrix);
            pDistMatrix.removePointSetFromMap(this.m_pPointSet, this.m_pPointSet);
            // ProcessDistanceRows has already run the final step through ProcessDistanceEnd; this
            // repeats it on the same totals, so the results match.
            if (this.m_nMeasureType != MEASURE_TYPE.MEASURE_TYPE_LINEAR)
            {
                this.PerformFinal();
                return;
            }
            this.PerformFinalLinear();
        }
    }
    public uint GetNumberOfNearestNeighbors()
    {
        return this.m_nMaxNearestPoint;
    }
    public double GetMeanNNDistance()
    {
        return this.m_dMeanNNDistance;
    }
    public double GetStandardDeviationNNDistance()
    {
        return this.m_dStdDevNNDistance;
    }
    public double GetMinimumNNDistance()
    {
        return this.m_dMinDistance;
    }
    public double GetMaximumNNDistance()
    {
        return this.m_dMaxDistance;
    }
    public double GetBoundingRectangleArea()
    {
        return this.m_dBRArea;
    }
    public double GetMeanRandomDistanceOnBoundingRectangle()
    {
        return this.m_dBRMeanRandomDist;
    }
    public double GetMeanDispersedDistanceOnBoundingRectangle()
    {
        return this.m_dBRMeanDispersedDist;
    }
    public double GetNNIndexOnBoundingRectangle()
    {
        return this.m_dBRNNIndex;
    }
    public double GetStandardErrorOnBoundingRectangle()
    {
        return this.m_dBRStdErr;
    }
    public double GetZTestStatisticOnBoundingRectangle()
    {
        return this.m_dBRZTestStatistic;
    }
    public double GetPValueOneTailOnBoundingRectangle()
    {
        return this.m_dBRPValueOneTail;
    }
    public double GetPValueTwoTailOnBoundingRectangle()
    {
        return this.m_dBRPValueTwoTail;
    }
    public double GetUserInputArea()
    {
        return this.m_dCovArea;
    }
    public double GetMeanRandomDistanceOnUserInputArea()
    {
        return this.m_dUIMeanRandomDist;
    }
    public double GetMeanDispersedDistanceOnUserInputArea()
    {
        return this.m_dUIMeanDispersedDist;
    }
    public double GetNNIndexOnUserInputArea()
    {
        return this.m_dUINNIndex;
    }
    public double GetStandardErrorOnUserInputArea()
    {
        return this.m_dUIStdErr;
    }
    public double GetZTestStatisticOnUserInputArea()
    {
        return this.m_dUIZTestStatistic;
    }
    public double GetPValueOneTailOnUserInputArea()
    {
        return this.m_dUIPValueOneTail;
    }
    public double GetPValueTwoTailOnUserInputArea()
    {
        return this.m_dUIPValueTwoTail;
    }
    public double GetLinearMeanNNDistance()
    {
        return this.m_dMeanLinearNNDistance;
    }
    public double GetLinearMinimumNNDistance()
    {
        return this.m_dMinDistance;
    }
    public double GetLinearMaximumNNDistance()
    {
        return this.m_dMaxDistance;
    }
    public double GetLinearMeanRandomDistanceOnUserInput()
    {
        return this.m_dUILinearMeanRandomDist;
    }
    public double GetLinearUserInputLength()
    {
        return this.m_dLength;
    }
    public double GetLinearNNIndexOnUserInput()
    {
        return this.m_dUILinearNNIndex;
    }
    public double GetLinearStandardDeviationOnUserInput()
    {
        return this.m_dUILinearStdDev;
    }
    public double GetLinearStandardErrorOnUserInput()
    {
        return this.m_dUILinearStdErr;
    }
    public double GetLinearTTestStatistic()
    {
        return this.m_dUILinearTTestStatistic;
    }
    public double GetLinearPValueTwoTailOnUserInput()
    {
        return this.m_dUILinearPValueTwoTail;
    }
    /// <summary>
    /// The per-order arrays are null until a run allocates them; the NN index array is also null
    /// again after Initialize.
    /// </summary>
    public double[] GetMeanNNDistanceArray()
    {
        return this.m_aCumulative;
    }
    public double[] GetExpectedNNDistanceArray()
    {
        return this.m_aExpectedNNDistance;
    }
    public double[] GetNNIndexArray()
    {
        return this.m_aNNIndex;
    }
    /// <summary>
    /// Same dispatch as at the end of ProcessDistanceEnd: linear data goes to PerformFinalLinear,
    /// all other data to PerformFinal.
    /// </summary>
    protected void PerformFinalCalculations()
    {
        if (this.m_nMeasureType != MEASURE_TYPE.MEASURE_TYPE_LINEAR)
        {
            this.PerformFinal();
            return;
        }
        this.PerformFinalLinear();
    }
    /// <summary>
    /// Must run before any row. It gives the per-order sums a fresh array of length k, clears the
    /// NN index array and resets the five running totals.
    /// </summary>
    protected void ProcessDistanceStart()
    {
        uint i;
        double[] aCumulative;
        uint nMaxPoints = this.m_nMaxNearestPoint;


        aCumulative = new double[nMaxPoints];



        this.m_aCumulative = aCumulative;
        this.m_aNNIndex = null;
        if (aCumulative != null)
        {
            i = 0u;
            if (0u < nMaxPoints)
            {
                do
                {
                    aCumulative[i] = 0.0;
                    i = i + 1u;
                }
                while (i < this.m_nMaxNearestPoint);
            }
            this.m_dSumNearest = 0.0;
            this.m_dSumSecNearest = 0.0;
            this.m_dSumSqNearest = 0.0;
            this.m_dSumSqSecNearest = 0.0;
            this.m_dSumProdNearest = 0.0;
        }
    }
    /// <summary>
    /// For one row: tracks the nearest and second-nearest distances, the k smallest distances, the
    /// global min and the largest nearest distance, then adds them to running sums.
    /// </summary>
    unsafe protected void ProcessDistanceRow(CRowIteratorParam pParam)
    {
        double* pNearest;
        double dDistance, dNearest;
        uint nIndex, nNearestCount;
        double dSecNearest;
        uint nCol;
        double dRailDistance;
        uint nMax, nRailMax, nInit;
        double dMaxDistance, dMinDistance;
        double[] aCumulative;
        uint nNeighborCount, nRow, nPointCount;
        double* pRowValues = pParam.m_adValues;
        nPointCount = this.m_pPointSet.GetPointCount();
        nRow = pParam.m_nRow;
        dMinDistance = this.m_dMinDistance;
        dMaxDistance = this.m_dMaxDistance;
        // The buffer holds k doubles; when k*8 would overflow a uint, the byte count is capped at
        // uint.MaxValue instead of wrapping.
        nNeighborCount = this.m_nMaxNearestPoint;
        uint nBytes;
        if (nNeighborCount <= 536870911u)
        {
            nBytes = nNeighborCount << 3;
        }
        else
        {
            nBytes = uint.MaxValue;
        }
        pNearest = (double*)Marshal.AllocHGlobal(new IntPtr((long)nBytes)).ToPointer();

        if (pNearest != null)
        {
            // Every slot and both nearest values start at double.MaxValue, so any real distance
            // replaces them. If a row has fewer than k other points, the unused slots keep that
            // value and are added to the sums.
            dSecNearest = double.MaxValue;
            dNearest = double.MaxValue;
            nInit = 0u;
            if (0u < this.m_nMaxNearestPoint)
            {
                do
                {
                    pNearest[nInit] = double.MaxValue;
                    nInit = nInit + 1u;
                }
                while (nInit < this.m_nMaxNearestPoint);
            }
            nNearestCount = 0u;
            // With a border, the distance from this point to the nearest edge counts as a
            // neighbour when it is positive, meaning the point lies inside. It then becomes the
            // nearest distance and fills the first slot.
            if (null != this.m_pGuardRail)
            {
                dRailDistance = this.m_pGuardRail.FindClosestRail(this.m_pPointSet.GetPoint(nRow));
                if (dRailDistance > 0.0)
                {
                    dNearest = dRailDistance;
                    nRailMax = this.m_nMaxNearestPoint;
                    if (0u < nRailMax)
                    {
                        *pNearest = dRailDistance;
                        nNearestCount = 1u;
                        CUtilities.quickNumericSort(pNearest, 1u);
                    }
                    else if (pNearest[nRailMax - 1u] > dRailDistance)
                    {
                        pNearest[nRailMax - 1u] = dRailDistance;
                        CUtilities.quickNumericSort(pNearest, nRailMax);
                    }
                }
            }
            nCol = 0u;
            if (0u < nPointCount)
            {
                do
                {
                    // The diagonal holds the point's distance to itself, so it is skipped.
                    if (nCol != nRow)
                    {
                        dDistance = pRowValues[nCol];
                        if (dDistance < dMinDistance)
                        {
                            dMinDistance = dDistance;
                        }
                        // A new nearest pushes the old one down to second nearest; with distances
                        // 5, 3, 4 the pair ends as 3 and 4.
                        if (dDistance < dNearest)
                        {
                            dSecNearest = dNearest;
                            dNearest = dDistance;
                        }
                        else if (dDistance < dSecNearest)
                        {
                            dSecNearest = dDistance;
                        }
                        // Keeps the k smallest distances sorted: slots are appended until k are
                        // filled, then a smaller distance replaces the largest and the buffer is
                        // resorted. With k = 2 and distances 5, 3, 4 the buffer goes [5], [3, 5],
                        // [3, 4].
                        nMax = this.m_nMaxNearestPoint;
                        if (nNearestCount < nMax)
                        {
                            pNearest[nNearestCount] = dDistance;
                            nNearestCount = nNearestCount + 1u;
                            CUtilities.quickNumericSort(pNearest, nNearestCount);
                        }
                        else if (pNearest[nMax - 1u] > dDistance)
                        {
                            pNearest[nMax - 1u] = dDistance;
                            CUtilities.quickNumericSort(pNearest, nMax);
                        }
                    }
                    nCol = nCol + 1u;
                }
                while (nCol < nPointCount);
            }
            // The maximum is taken over each row's nearest distance, not over all pair distances.
            if (dNearest > dMaxDistance)
            {
                dMaxDistance = dNearest;
            }
            nIndex = 0u;
            if (0u < this.m_nMaxNearestPoint)
            {
                do
                {
                    // Slot i, this row's (i+1)-th nearest distance, is added to the total for
                    // order i+1.
                    aCumulative = this.m_aCumulative;
                    aCumulative[nIndex] = aCumulative[nIndex] + pNearest[nIndex];
                    nIndex = nIndex + 1u;
                }
                while (nIndex < this.m_nMaxNearestPoint);
            }
            this.m_dSumNearest = this.m_dSumNearest + dNearest;
            this.m_dSumSecNearest = this.m_dSumSecNearest + dSecNearest;
            this.m_dSumSqNearest = this.m_dSumSqNearest + dNearest * dNearest;
            this.m_dSumSqSecNearest = this.m_dSumSqSecNearest + dSecNearest * dSecNearest;
            this.m_dSumProdNearest = this.m_dSumProdNearest + dSecNearest * dNearest;
            Marshal.FreeHGlobal(new IntPtr(pNearest));
            // The row's min and max are written back only when they improve the stored values.
            if (dMinDistance < this.m_dMinDistance)
            {
                this.m_dMinDistance = dMinDistance;
            }
            if (dMaxDistance > this.m_dMaxDistance)
            {
                this.m_dMaxDistance = dMaxDistance;
                return;
            }
        }
        else
        {
            return;
        }
    }
    /// <summary>
    /// Turns the per-order totals into means by dividing by the point count, then runs the final
    /// step for the measure type.
    /// </summary>
    protected void ProcessDistanceEnd()
    {
        uint i;
        double[] aCumulative;
        double dPointCount;
        uint nPointCount = this.m_pPointSet.GetPointCount();
        i = 0u;
        if (0u < this.m_nMaxNearestPoint)
        {
            dPointCount = (double)nPointCount;
            aCumulative = this.m_aCumulative;
            do
            {
                aCumulative[i] = aCumulative[i] / dPointCount;
                i = i + 1u;
            }
            while (i < this.m_nMaxNearestPoint);
        }
        if (this.m_nMeasureType != MEASURE_TYPE.MEASURE_TYPE_LINEAR)
        {
            this.PerformFinal();
            return;
        }
        this.PerformFinalLinear();
    }
    /// <summary>
    /// False only for linear data whose length is zero; PerformCalculations then skips the whole
    /// run.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    protected bool ProcessDistanceRequired()
    {
        return !(this.m_nMeasureType == MEASURE_TYPE.MEASURE_TYPE_LINEAR && this.m_dLength == 0.0);
    }
    /// <summary>
    /// The order is fixed: Start resets the totals, each matrix row adds to them, and End averages
    /// them and runs the final step.
    /// </summary>
    protected void ProcessDistanceRows(CDistanceMatrix pDistMatrix)
    {
        this.ProcessDistanceStart();
        int nRow;
        uint nRowCount = pDistMatrix.GetRowCount();
        nRow = 0;
        if (0u < nRowCount)
        {
            do
            {
                CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)nRow);
                this.ProcessDistanceRow(pParam);
                nRow = nRow + 1;
            }
            while ((uint)nRow < nRowCount);
        }
        this.ProcessDistanceEnd();
    }
    /// <summary>
    /// Builds the areal results from the totals: the mean and standard deviation of nearest
    /// distances, then, for the bounding rectangle and for the user area if one was set, the
    /// expected random and dispersed means, NN index, standard error, z score and p-values. With no
    /// points, nothing is written.
    /// </summary>
    protected void PerformFinal()
    {
        uint i;
        double dPointCount, dMeanNN, dUserArea;
        uint j;
        double dUIZTest, dUIMeanRandom, dPValueTwoTail, dPValueOneTail, dBRZTest;
        uint nDivisor;
        double dExpected;
        uint nMaxPoints;
        double dUIDensitySqrt, dBRMeanRandom, dBRDensitySqrt, dBRArea, dUIStdErr;
        uint nPointCount = this.m_pPointSet.GetPointCount();
        double dBRStdErr;
        uint nOrder;
        double[] aCumulative, aExpectedArray, aIndexArray;
        double dDensitySqrt, dBRDensity, dUINNIndex, dUIMeanDispersed, dMaxY = default(double), dMaxX = default(double), dMinY = default(double), dMinX = default(double);
        this.m_pPointSet.GetBound(ref dMinX, ref dMinY, ref dMaxX, ref dMaxY);

        double dBRNNIndex, dBRMeanDispersed, dStdDev, dMeanY = default(double), dMeanZ = default(double), dMeanX = default(double);
        this.m_pPointSet.GetMean(ref dMeanX, ref dMeanY, ref dMeanZ);
        if (nPointCount >= 1u)
        {
            dUIMeanRandom = 0.0;
            dUIMeanDispersed = 0.0;
            dUINNIndex = 0.0;
            dUIStdErr = 0.0;
            dUIZTest = 0.0;
            dPointCount = (double)nPointCount;
            dMeanNN = this.m_dSumNearest / dPointCount;
            // Sample standard deviation of the nearest distances, with n-1.
            dStdDev = Math.Sqrt((this.m_dSumSqNearest - this.m_dSumNearest / dPointCount * dMeanNN * dPointCount) / (double)(nPointCount - 1u));
            if (this.m_pPointSet.GetDistanceType() == DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED)
            {
                // For projected data, the area is the width times the height of the bounds.
                dBRArea = (dMaxX - dMinX) * (dMaxY - dMinY);
            }
            else
            {
                // Otherwise the mean Y in degrees is converted to radians, and its cosine shrinks
                // the X extent before the scale constant is applied.
                dBRArea = Math.Cos(dMeanY * 0.01745329251994) * (dMaxX - dMinX) * (dMaxY - dMinY) * 1.23476544e10;
            }
            // Expected random mean is 1/(2 sqrt(density)) and the dispersed mean is
            // 1.07453/sqrt(density). For example, 100 points on an area of 10,000 give density
            // 0.01 and sqrt 0.1, so a random mean of 5 and a dispersed mean of 10.7453; an
            // observed mean of 4 then gives an index of 0.8.
            dBRDensity = dPointCount / dBRArea;
            dBRDensitySqrt = Math.Sqrt(dBRDensity);
            dBRMeanRandom = 1.0 / (dBRDensitySqrt * 2.0);
            dBRMeanDispersed = 1.07453 / dBRDensitySqrt;
            dBRNNIndex = dMeanNN / dBRMeanRandom;
            dUserArea = this.m_dCovArea;
            // A user area above zero gives its own set of results and also sets the density used
            // for the per-order arrays; otherwise the rectangle density is used.
            if (dUserArea > 0.0)
            {

                dUIDensitySqrt = Math.Sqrt(dPointCount / dUserArea);
                dUIMeanRandom = 1.0 / (dUIDensitySqrt * 2.0);
                dUIMeanDispersed = 1.07453 / dUIDensitySqrt;
                dUINNIndex = dMeanNN / dUIMeanRandom;
                dDensitySqrt = dUIDensitySqrt;
            }
            else
            {
                dDensitySqrt = dBRDensitySqrt;
            }
            nMaxPoints = this.m_nMaxNearestPoint;



            aIndexArray = new double[nMaxPoints];
            this.m_aNNIndex = aIndexArray;
            aExpectedArray = new double[nMaxPoints];
            this.m_aExpectedNNDistance = aExpectedArray;
            i = 0u;
            if (0u < nMaxPoints)
            {
                aCumulative = this.m_aCumulative;
                do
                {
                    // The expected mean for order k starts at k/sqrt(density) and is multiplied by
                    // (j+k)/(4j) for j = 1..k, the same formula as MNRandDist. Order 1 gives
                    // 0.5/sqrt(density), matching the random mean; order 2 gives 2 * 3/4 * 4/8 =
                    // 0.75/sqrt(density).
                    nOrder = i + 1u;
                    dExpected = (double)(i + 1u) / dDensitySqrt;
                    j = 1u;
                    if (1u <= i + 1u)
                    {
                        nDivisor = 4u;
                        do
                        {
                            dExpected = (double)(j + nOrder) * dExpected / nDivisor;
                            j = j + 1u;
                            nDivisor = nDivisor + 4u;
                        }
                        while (j <= nOrder);
                    }
                    // The index is observed over expected, and dividing back stores the expected
                    // distance itself.
                    aIndexArray[i] = aCumulative[i] / dExpected;
                    aExpectedArray[i] = aCumulative[i] / aIndexArray[i];
                    i = i + 1u;
                }
                while (i < this.m_nMaxNearestPoint);
            }
            // Standard error is 0.26136/sqrt(density*n): density 0.01 and 100 points give 0.26136,
            // so a mean of 4 against 5 gives z of about -3.83.
            dBRStdErr = 0.26136 / Math.Sqrt(dBRDensity * dPointCount);
            dBRZTest = (dMeanNN - dBRMeanRandom) / dBRStdErr;
            if (dUserArea > 0.0)
            {
                dUIStdErr = 0.26136 / Math.Sqrt(dPointCount / dUserArea * dPointCount);
                dUIZTest = (dMeanNN - dUIMeanRandom) / dUIStdErr;
            }
            // The stored rectangle p-values come from the rectangle z score; the user-area
            // p-values are looked up again below from their own z score.
            dPValueOneTail = CMathUtils.lookupProbability(dBRZTest, true);
            dPValueTwoTail = CMathUtils.lookupProbability(dBRZTest, false);
            this.m_dMeanNNDistance = dMeanNN;
            this.m_dStdDevNNDistance = dStdDev;
            this.m_dBRArea = dBRArea;
            this.m_dBRMeanRandomDist = dBRMeanRandom;
            this.m_dBRMeanDispersedDist = dBRMeanDispersed;
            this.m_dBRNNIndex = dBRNNIndex;
            this.m_dBRStdErr = dBRStdErr;
            this.m_dBRZTestStatistic = dBRZTest;
            this.m_dBRPValueOneTail = dPValueOneTail;
            this.m_dBRPValueTwoTail = dPValueTwoTail;
            // User-area fields are written only when an area was set, so otherwise they keep
            // whatever they held.
            if (dUserArea > 0.0)
            {
                this.m_dUIMeanRandomDist = dUIMeanRandom;
                this.m_dUIMeanDispersedDist = dUIMeanDispersed;
                this.m_dUINNIndex = dUINNIndex;
                this.m_dUIStdErr = dUIStdErr;
                this.m_dUIZTestStatistic = dUIZTest;
                dPValueOneTail = CMathUtils.lookupProbability(dUIZTest, true);
                dPValueTwoTail = CMathUtils.lookupProbability(dUIZTest, false);
                this.m_dUIPValueOneTail = dPValueOneTail;
                this.m_dUIPValueTwoTail = dPValueTwoTail;
            }
        }
    }
    /// <summary>
    /// Builds the linear results: sample standard deviation, standard error, mean random spacing,
    /// NN index, t statistic and a p-value, plus per-order arrays when more than one order is
    /// tracked. Nothing is written when there are no points, and the scalar fields are written only
    /// when the length is non-zero.
    /// </summary>
    protected void PerformFinalLinear()
    {
        uint i;
        uint nPointCount = this.m_pPointSet.GetPointCount();
        if (nPointCount >= 1u)
        {

            double dLength = this.m_dLength;
            uint nMaxPoints;
            double dPValue, dMeanNN, dMeanRandom;
            double dPointCount = (double)nPointCount;
            double[] aCumulative, aExpectedArray, aIndexArray;
            double dTTest, dStdErr, dStdDev;
            uint nDegrees;
            double dNNIndex;
            double dSum = this.m_dSumNearest;

            nDegrees = nPointCount - 1u;
            // sqrt(n*sumSq - sum^2) * sqrt(1/((n-1)n)) equals the sample standard deviation with
            // n-1.
            dStdDev = Math.Sqrt(this.m_dSumSqNearest * dPointCount - dSum * dSum) * Math.Sqrt(1.0 / ((double)nDegrees * (double)nPointCount));
            dStdErr = dStdDev / Math.Sqrt(dPointCount);
            // Expected random spacing is half the length over n-1 gaps: a length of 100 with 11
            // points gives 100/10 * 0.5 = 5.
            dMeanRandom = dLength / (double)nDegrees * 0.5;
            dMeanNN = this.m_dSumNearest / dPointCount;
            dNNIndex = dMeanNN / dMeanRandom;
            dTTest = (dMeanNN - dMeanRandom) / dStdErr;
            // The t statistic uses n-1 degrees of freedom, and the p-value is one minus the
            // Student test value.
            dPValue = 1.0 - CMathUtils.computeStudentTest((int)nPointCount - 1, dTTest);
            nMaxPoints = this.m_nMaxNearestPoint;



            aIndexArray = new double[nMaxPoints];
            this.m_aNNIndex = aIndexArray;
            aExpectedArray = new double[nMaxPoints];
            this.m_aExpectedNNDistance = aExpectedArray;
            // Order i+1 uses half the length over n-i-1 gaps, so order 1 matches the mean random
            // spacing; with k = 1 the arrays stay all zero.
            if (nMaxPoints > 1u)
            {
                if (dLength != 0.0)
                {
                    i = 0u;
                    if (0u < nMaxPoints)
                    {
                        aCumulative = this.m_aCumulative;
                        do
                        {
                            aIndexArray[i] = aCumulative[i] / (dLength / (double)(nPointCount - i - 1u) * 0.5);
                            aExpectedArray[i] = aCumulative[i] / aIndexArray[i];
                            i = i + 1u;
                        }
                        while (i < this.m_nMaxNearestPoint);
                    }
                }
            }
            if (dLength != 0.0)
            {
                this.m_dMeanLinearNNDistance = dMeanNN;
                this.m_dUILength = dLength;
                this.m_dUILinearMeanRandomDist = dMeanRandom;
                this.m_dUILinearNNIndex = dNNIndex;
                this.m_dUILinearStdDev = dStdDev;
                this.m_dUILinearStdErr = dStdErr;
                this.m_dUILinearTTestStatistic = dTTest;
                // The stored p-value is mapped: values above 0.05 become 0, values below 1e-6
                // become 1e-6, and anything in between is kept.
                if (dPValue > 0.05)
                {
                    this.m_dUILinearPValueTwoTail = 0.0;
                }
                else if (dPValue < 1e-006)
                {
                    this.m_dUILinearPValueTwoTail = 1e-006;
                }
                else
                {
                    this.m_dUILinearPValueTwoTail = dPValue;
                }
            }
        }
    }
    /// <summary>
    /// Same sorted k-smallest insertion as in ProcessDistanceRow: it appends while *nSize is below
    /// nMaxSize, otherwise it replaces the last slot only when value is smaller, then resorts. The
    /// buffer must already be sorted ascending.
    /// </summary>
    unsafe protected void InsertDouble(double* array, double value, uint* nSize, uint nMaxSize)
    {
        uint nCount = *nSize;
        if (nCount < nMaxSize)
        {
            array[nCount] = value;
            *nSize = *nSize + 1u;
            CUtilities.quickNumericSort(array, *nSize);
            return;
        }
        if (array[nMaxSize - 1u] > value)
        {
            array[nMaxSize - 1u] = value;
            CUtilities.quickNumericSort(array, nMaxSize);
        }
    }
    /// <summary>
    /// Expected mean distance to the nOrder-th neighbour for the given square root of density, by
    /// the product traced in PerformFinal; nOrder 0 returns 0.
    /// </summary>
    double MNRandDist(uint nOrder, double dSqrtADen)
    {
        uint i, nDivisor;
        double dResult = (double)nOrder / dSqrtADen;
        i = 1u;
        if (1u <= nOrder)
        {
            nDivisor = 4u;
            do
            {
                dResult = (double)(i + nOrder) * dResult / (double)nDivisor;
                i = i + 1u;
                nDivisor = nDivisor + 4u;
            }
            while (i <= nOrder);
        }
        return dResult;
    }

}
