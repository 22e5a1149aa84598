/*
 * Sets up a Moran correlogram over a point set, keeping its state in managed arrays and native
 * buffers. initialize must run first: it creates the report, resets every result field, and
 * records the intensity mean and variance and a unit-dependent low distance. It also saves the
 * original intensities when simulations are requested and feeds each distance-matrix row to
 * ProcessDistanceRow. StartSimulation shuffles the intensities among the points and feeds a fresh
 * matrix the same way. The getters hand out the result arrays, and CleanUp releases the native
 * buffers.
 */
using System;

using Utilities;

public partial class CCalcMoranCorrelogram
{
    /// <summary>
    /// Native buffers come from Module1 and are released only by CleanUp. The garbage collector
    /// does not track them.
    /// </summary>
    unsafe protected DistanceBin* m_apBins;

    private CResult cresult;
    /// <summary>
    /// Holds one bin array pointer per simulation, m_nMaxSimulations entries. CleanUp releases each
    /// entry separately before the outer array.
    /// </summary>
    unsafe protected DistanceBin** m_aadSimResults;

    protected bool m_bIndInt;
    protected bool m_bInitializationComplete;
    protected bool m_bMergeBin0;
    protected uint m_nState;
    protected uint m_nBins;

    protected double m_dMaxDistance;
    protected double m_dMaxDistanceMoranCorr;
    protected double m_dBinIntervals;

    unsafe protected double* Imin;
    unsafe protected double* Imax;
    /// <summary>
    /// Holds six rows of percentile values, one per percentile interval, as CleanUp frees them.
    /// </summary>
    unsafe protected double** simPercentile;

    protected uint count;
    protected double m_dLowValue;

    protected double zmean; // mean intensity
    protected double zvariance;
    protected double minIntensity;
    protected double maxIntensity;

    protected CPointSet m_pPointSet;
    protected int m_nMaxSimulations;
    protected int m_nCurrentSimulation;
    protected double dFactor;
    protected int m_nFileType;
    protected bool isAdjSmall;
    protected bool isSimRun;
    protected string m_sError;

    /// <summary>
    /// initialize sets these arrays to null, so each getter returns null until its array is
    /// assigned.
    /// </summary>
    protected double[] m_aBinDistance;
    protected double[] m_aMoranIB;
    protected double[] m_aMoranIBMin;
    protected double[] m_aMoranIBMax;
    protected double[] m_aMoranIB99PctLow;
    protected double[] m_aMoranIB95PctLow;
    protected double[] m_aMoranIB95PctHigh;
    protected double[] m_aMoranIB99PctHigh;

    /// <summary>
    /// Holds the intensities as they were when initialize ran. StartSimulation shuffles copies of
    /// these values, so every simulation draws from the same original set.
    /// </summary>
    protected double[] intensity;

    protected uint m_iBinLength;


    /// <summary>
    /// Frees inner simulation arrays before the array that holds them and nulls each pointer, so a
    /// second call skips those behind null checks. The percentile rows are released only when
    /// isSimRun is true.
    /// </summary>
    unsafe public virtual void CleanUp()
    {
        int i, j;
        double** ppPercentile;
        double* pImax, pImin;

        Module1.delete(m_apBins);
        m_apBins = null;

        if (m_aadSimResults != null)
        {
            for (i = 0; i < m_nMaxSimulations; i++)
            {
                DistanceBin** p1 = m_aadSimResults + i;
                if ((*p1) != null)
                {
                    Module1.delete(*p1);
                    *p1 = null;
                }
            }
            Module1.delete(m_aadSimResults);
            m_aadSimResults = null;
        }

        pImin = Imin;
        if (pImin != null)
            Module1.delete(pImin);

        pImax = Imax;
        if (pImax != null)
            Module1.delete(pImax);

        Imin = null;
        Imax = null;

        if (isSimRun)
        {
            if (simPercentile != null)
            {
                for (j = 0; j < 6; j++)
                {	// 6 percentile interval
                    ppPercentile = simPercentile + j;
                    if ((*ppPercentile) != null)
                    {
                        Module1.delete(*ppPercentile);
                        *ppPercentile = null;
                    }
                }
                Module1.delete(simPercentile);
                simPercentile = null;
            }
        }
    }

    public virtual void PerformInitialCalculations()
    {
        uint nPoints;

        nPoints = m_pPointSet.GetPointCount();

        cresult.AddReport("Moran Correlogram:");
        cresult.AddReport("--------------------");
        cresult.AddReport("");

        Object[] args1 = { nPoints };
        cresult.AddReport("    Sample size ................:  {0:D}", args1);
        Object[] args2 = { m_pPointSet.getMeasureTypeName() };
        cresult.AddReport("    Measurement type ...........:  {0}", args2);
    }

    /// <summary>
    /// Resets all state, so one object can be initialized again for another point set. The interval
    /// count is stored in both m_nBins and m_iBinLength, and getNumberOfDistanceIntervals reports
    /// m_iBinLength.
    /// </summary>
    unsafe public virtual void initialize(CPointSet pPointSet, uint pNoDistIntervals, int pNoSimulations, COV_UNIT_TYPE nOutUnit, bool pCalcIndIntervals, bool pIsAdjSmall)
    {
        CDistanceMatrix pDistMatrix;
        uint nNoRows;
        int i, j;
        CRowIteratorParam pParam;
        UNIT_TYPE ut;

        cresult = new CResult();
        m_pPointSet = pPointSet;
        m_sError = "";
        m_nState = 0;

        m_dMaxDistance = 0;
        m_dMaxDistanceMoranCorr = 0;
        m_nBins = pNoDistIntervals;
        m_iBinLength = pNoDistIntervals;
        m_aBinDistance = null;
        m_aMoranIB = null;
        m_aMoranIBMin = null;
        m_aMoranIBMax = null;
        m_aMoranIB99PctLow = null;
        m_aMoranIB95PctLow = null;
        m_aMoranIB95PctHigh = null;
        m_aMoranIB99PctHigh = null;

        m_bMergeBin0 = false;
        m_apBins = null;
        m_aadSimResults = null;
        Imin = null;
        Imax = null;
        simPercentile = null;
        isSimRun = false;
        m_nCurrentSimulation = 0;
        m_nMaxSimulations = pNoSimulations;

        // for variance computation
        count = pPointSet.GetPointCount();

        zmean = m_pPointSet.GetMeanI();

        zvariance = m_pPointSet.getVarianceI();
        // Reciprocal of the conversion factor for the output unit. A factor of zero gives infinity
        // rather than an exception, because this is double division.
        dFactor = 1 / m_pPointSet.getDistConversion(nOutUnit);

        isAdjSmall = pIsAdjSmall;

        ut = m_pPointSet.GetUnitType();
        m_bIndInt = pCalcIndIntervals;

        // set the lowest value to compute T based on the normal distribution
        switch (ut)
        {
            // The low value is one mile in the input unit: 5280 for feet, 1609.344 for meters (and
            // degrees, whose distances are meters), 1 for miles and so on for the other units.
            case UNIT_TYPE.UNIT_TYPE_FEET:
                m_dLowValue = 5280; /* 5280 feet is one mile */
                break;
            case UNIT_TYPE.UNIT_TYPE_DEGREES:
            case UNIT_TYPE.UNIT_TYPE_METERS:
                m_dLowValue = 1609.344; /* 1609.344 meters is one mile */
                break;
            default:
                m_dLowValue = m_pPointSet.getDistConversion(COV_UNIT_TYPE.COVUNIT_MILES);
                break;
        }

        uint nNoRows2;
        // Intensities are saved only when pNoSimulations is positive, and StartSimulation reads
        // from that saved array.
        if (m_nMaxSimulations > 0)
        {	// save the original intensity
            nNoRows2 = count;
            intensity = new double[nNoRows2];
            if (0 < nNoRows2)
            {
                for (i = 0; i < nNoRows2; i++)
                {
                    intensity[i] = pPointSet.GetPoint((uint)i).m_dIntensity;
                }
            }
        }

        // The pair is removed from the matrix map only after every row has been processed.
        pDistMatrix = CDistanceMatrix.GetMatrix(m_pPointSet, m_pPointSet);

        nNoRows = pDistMatrix.GetRowCount();

        if (0 < nNoRows)
        {
            for (j = 0; j < nNoRows; j++)
            {		// process row of the distance matrix
                pParam = pDistMatrix.GetParameters((uint)j);
                this.ProcessDistanceRow(pParam);
            }
        }

        pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
    }

    /// <summary>
    /// PerformInitialCalculations writes only the report header. It needs cresult, which initialize
    /// creates.
    /// </summary>
    public void PerformCalculations()
    {
        PerformInitialCalculations ();
        PerformFinalCalculations();
    }

    public String GetResult()
    {
        return cresult.GetResultAsFormattedText();
    }

    public String GetError()
    {
        return cresult.GetErrorAsFormattedText();
    }

    public uint getSampleSize()
    {
        return m_pPointSet.GetPointCount();
    }

    /// <summary>
    /// Zero after initialize until the correlogram calculation sets it.
    /// </summary>
    public double getMaximumDistance()
    {	// after kernel calculation
        return m_dMaxDistanceMoranCorr;
    }

    public UNIT_TYPE getUnitType()
    {
        return m_pPointSet.GetUnitType();
    }

    public double[] getDistances()
    {
        return m_aBinDistance;
    }

    public double[] getMoransIB()
    {
        return m_aMoranIB;
    }

    public double[] getMoransIBMin()
    {
        return m_aMoranIBMin;
    }

    public double[] getMoransIBMax()
    {
        return m_aMoranIBMax;
    }

    public double[] getMoransIB99PctLow()
    {
        return m_aMoranIB99PctLow;
    }

    public double[] getMoransIB95PctLow()
    {
        return m_aMoranIB95PctLow;
    }

    public double[] getMoransIB95PctHigh()
    {
        return m_aMoranIB95PctHigh;
    }

    public double[] getMoransIB99PctHigh()
    {
        return m_aMoranIB99PctHigh;
    }

    public uint getNumberOfDistanceIntervals()
    {
        return m_iBinLength;
    }

    /// <summary>
    /// Randomly permutes the point set's intensities and reprocesses every distance row with them.
    /// The point set keeps the shuffled values after the call.
    /// </summary>
    unsafe protected void StartSimulation()
    {
        int i, j;
        uint nPoints, nTotP;
        CDistanceMatrix pDistMatrix;
        uint nNoRows;

        CRowIteratorParam pParam;
        double dValue;
        int iPick, k;
        double* adBackup;
        int nRemaining;

        nPoints = m_pPointSet.GetPointCount();
        nTotP = nPoints;
        nRemaining = (int)nPoints;

        // Native work copy of the saved intensities, 8 bytes per double.
        adBackup = (double*)(Module1.@new(nTotP * 8));		// backup allocation
        for (i = 0; i < nTotP; i++)
            adBackup[i] = intensity[i];

        // Samples without replacement: each pick takes a random index among the values still
        // unused and shifts the rest left to close the gap. With [a, b, c] and a pick of 1, point
        // 0 gets b and the buffer becomes [a, c] with two values remaining. The last point
        // receives the single value left, so each saved value is used exactly once.
        for (j = 0; j < nPoints; j++)
        { // re-shuffle the intensity values
            iPick = Module1.rand() % nRemaining;
            dValue = adBackup[iPick];

            m_pPointSet.GetPoint((uint)j).m_dIntensity = dValue;

            if ((iPick) != (nRemaining - 1))
            {
                for (k = iPick; k < nRemaining - 1; k++)
                    adBackup[k] = adBackup[k + 1];
            }
            nRemaining--;
        }

        Module1.delete(adBackup);

        // For each simulation, the old distance matrix will have to be deleted because it will
        // be in the distance cache
        // A unique matrix is requested so that the cached matrix from an earlier pass is not
        // reused.
        pDistMatrix = CDistanceMatrix.GetUniqueMatrix(m_pPointSet, m_pPointSet);

        nNoRows = pDistMatrix.GetRowCount();

        if (0 < nNoRows)
        {
            for (i = 0; i < nNoRows; i++)
            {		// process row of the distance matrix
                pParam = pDistMatrix.GetParameters((uint)i);
                this.ProcessDistanceRow(pParam);
            }
        }

        pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
    }

    /// <summary>
    /// Runs the same row walk as initialize and StartSimulation on a matrix the caller supplies. It
    /// leaves the point set in the matrix map.
    /// </summary>
    void ProcessDistanceRows(CDistanceMatrix pDistMatrix)
    {
        int i;
        uint nNoRows;
        CRowIteratorParam pParam;

        nNoRows = pDistMatrix.GetRowCount();

        if (0 < nNoRows)
        {
            for (i = 0; i < nNoRows; i++)
            {		// process row of the distance matrix
                pParam = pDistMatrix.GetParameters((uint)i);
                this.ProcessDistanceRow(pParam);
            }
        }
    }
}
