/*
 * Builds a Geary correlogram for a point set and exposes its per-interval results. initialize
 * stores the settings and resets the result arrays and simulation pointers. It then chooses a
 * one-mile low value for the point set's unit and, when simulations are requested, keeps a copy of
 * every point's intensity. Finally it passes each row of the point set's distance matrix to
 * ProcessDistanceRow. PerformCalculations writes the report header and then runs
 * PerformFinalCalculations. StartSimulation gives the points a random permutation of the saved
 * intensities and feeds the rows of a unique distance matrix through ProcessDistanceRow again. The
 * getters return the stored arrays, which initialize sets to null.
 */
using System;
using Utilities;

public partial class CCalcGearyCCorr
{
    private Utilities.CResult cresult;
    private double m_dMaxDistance;
    private double m_dMaxDistancePtSet;
    private double m_dBinIntervals;
    private double zmean;
    private double zvariance;
    private unsafe double* Imin;
    private unsafe double* Imax;
    private unsafe double** simPercentile;
    private double minIntensity, maxIntensity;
    /// <summary>
    /// Reciprocal of the factor that converts the point set's unit to the requested output unit; a
    /// factor of 1000, for example, gives 0.001.
    /// </summary>
    private double dFactor;
    /// <summary>
    /// One mile in the point set's own unit, the same constant CSapdAdjIterator uses for its
    /// adjusted weight.
    /// </summary>
    private double m_dLowValue;
    private unsafe G_BIN* m_apBins;
    private unsafe G_BIN** m_aadSimResults;
    /// <summary>
    /// Cleared to 0 by initialize.
    /// </summary>
    private uint m_nState;
    private uint count;
    private uint m_nBins;
    private CPointSet m_pPointSet;
    private int m_nMaxSimulations;
    private int m_nCurrentSimulation;
    private int m_nFileType;
    private bool isAdjSmall;
    /// <summary>
    /// Copied from pCalcIndIntervals in initialize.
    /// </summary>
    private bool m_bIndInt;
    private bool m_bInitializationComplete;
    private bool m_bMergeBin0;
    private bool isSimRun;
    private String m_sError;
    private double[] m_aBinDistance;
    private double[] m_aGearyCB;
    private double[] m_aGearyCBMin;
    private double[] m_aGearyCBMax;
    private double[] m_aGearyCB99PctLow;
    private double[] m_aGearyCB95PctLow;
    private double[] m_aGearyCB95PctHigh;
    private double[] m_aGearyCB99PctHigh;
    /// <summary>
    /// Original intensities, one per point, saved by initialize and read by StartSimulation.
    /// </summary>
    private double[] intensity;
    private uint m_iBinLength;

    /// <summary>
    /// Adds the report header lines to cresult: title, underline, blank line, sample size,
    /// measurement type and start time.
    /// </summary>
    public virtual void PerformInitialCalculations()
    {
        uint PointSetNumber;
        PointSetNumber = m_pPointSet.GetPointCount();
        cresult.AddReport("Geary Correlogram:");
        cresult.AddReport("--------------------");
        cresult.AddReport("");
        cresult.AddReport("    Sample size ................:  {0:D}", new object[] { PointSetNumber });
        cresult.AddReport("    Measurement type ...........:  {0}", new object[] { m_pPointSet.getMeasureTypeName() });
        cresult.AddReportTime("    Start time .................:  ");
    }

    /// <summary>
    /// The header is written first, so its lines come before anything PerformFinalCalculations adds
    /// to cresult.
    /// </summary>
    public void PerformCalculations()
    {
        PerformInitialCalculations();
        PerformFinalCalculations();
    }

    /// <summary>
    /// This method initializes and run the Geary Correlogram - correlogram with unstandardized convariance.
    /// </summary>
    /// <param name="pPointSet">Point set containing the points.</param>
    /// <param name="pNoDistIntervals">Number of distance intervals indicating the size of the correlogram</param>
    /// <param name="pNoSimulations">Number of simulation runs.</param>
    /// <param name="nOutUnit">The output unit in which to report the result, kilometer as the base unit.</param>
    /// <param name="pCalcIndIntervals">Indicates if the distance intervals should be adjusted to ensure that all bin sizes have
    ///                                 the same number of points (bin size)</param>
    /// <param name="pIsAdjSmall">Flag indicating the adjustment in distance interval size across the distance spectrum.</param>
    public unsafe virtual void initialize(CPointSet pPointSet, uint pNoDistIntervals, int pNoSimulations,
                                                     COV_UNIT_TYPE nOutUnit, bool pCalcIndIntervals,
                                                     bool pIsAdjSmall)
    {
        // A new CResult replaces any earlier one, so report and error text from a previous
        // initialize is not kept.
        cresult = new CResult();
        m_pPointSet = pPointSet;
        m_nState = 0;
        m_dMaxDistance = 0.0;
        m_dMaxDistancePtSet = 0.0;
        m_nBins = pNoDistIntervals;
        // Both the bin count and the reported interval count start as the requested number of
        // intervals.
        m_iBinLength = pNoDistIntervals;
        m_aBinDistance = null;
        m_aGearyCB = null;
        m_aGearyCBMin = null;
        m_aGearyCBMax = null;
        m_aGearyCB99PctLow = null;
        m_aGearyCB95PctLow = null;
        m_aGearyCB95PctHigh = null;
        m_aGearyCB99PctHigh = null;
        m_bMergeBin0 = false;
        m_apBins = null;
        m_aadSimResults = null;
        Imin = default(double*);
        Imax = default(double*);
        simPercentile = null;
        isSimRun = false;
        m_nCurrentSimulation = 0;
        m_nMaxSimulations = pNoSimulations;
        // Point count taken once here; it sizes the intensity copy and bounds its loop.
        count = pPointSet.GetPointCount();

        dFactor = 1.0 / CPointSet.getDistConversion(m_pPointSet.GetUnitType(), nOutUnit);
        isAdjSmall = pIsAdjSmall;

        // Set the weighting function.  The adjusted weighting function
        // depends only on the unit of measurement, so it can be set now.
        switch (m_pPointSet.GetUnitType())
        {
            case UNIT_TYPE.UNIT_TYPE_METERS:
            case UNIT_TYPE.UNIT_TYPE_DEGREES:
                m_dLowValue = 1609.344; // 1 mile in metres (degrees' distances are metres)
                break;
            case UNIT_TYPE.UNIT_TYPE_FEET:
                m_dLowValue = 5280; // 1 mile in feet
                break;
            default:
                m_dLowValue = CPointSet.getDistConversion(m_pPointSet.GetUnitType(), COV_UNIT_TYPE.COVUNIT_MILES); // 1 mile in the set's unit
                break;
        }

        int i;
        uint j;
        CDistanceMatrix pDistMatrix;
        m_bIndInt = pCalcIndIntervals;

        // Set the simulation ground work
        if (m_nMaxSimulations > 0)
        {
            j = count;
            intensity = new double[j];
            for (i = 0; (uint)i < count; i++)
            {
                intensity[i] = pPointSet.GetPoint((uint)i).m_dIntensity;
            }
        }

        // Each row is processed in order, and the pairing is then removed from the matrix's map.
        pDistMatrix = CDistanceMatrix.GetMatrix(m_pPointSet, m_pPointSet);
        j = pDistMatrix.GetRowCount();
        for (i = 0; (uint)i < j; i++)
        {
            CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)i);
            ProcessDistanceRow(pParam);
        }
        pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
    }

    public string GetResult()
    {
        return cresult.GetResultAsFormattedText();
    }

    public string GetError()
    {
        return cresult.GetErrorAsFormattedText();
    }

    public uint getSampleSize()
    {
        return m_pPointSet.GetPointCount();
    }

    public double getMaximumDistance()
    {
        return m_dMaxDistancePtSet;
    }

    public String getMeasurementType()
    {
        return m_pPointSet.getMeasureTypeName();
    }

    public UNIT_TYPE getUnitType()
    {
        return m_pPointSet.GetUnitType();
    }

    public double[] getDistances()
    {
        return m_aBinDistance;
    }

    public double[] getGearyCB()
    {
        return m_aGearyCB;
    }

    public double[] getGearyCBMin()
    {
        return m_aGearyCBMin;
    }

    public double[] getGearyCBMax()
    {
        return m_aGearyCBMax;
    }

    public double[] getGearyCB99PctLow()
    {
        return m_aGearyCB99PctLow;
    }

    public double[] getGearyCB95PctLow()
    {
        return m_aGearyCB95PctLow;
    }

    public double[] getGearyCB95PctHigh()
    {
        return m_aGearyCB95PctHigh;
    }

    public double[] getGearyCB99PctHigh()
    {
        return m_aGearyCB99PctHigh;
    }

    public uint getNumberOfDistanceIntervals()
    {
        return m_iBinLength;
    }

    /// <summary>
    /// Randomly permutes intensities across points without replacement, then reprocesses every
    /// distance row with the new values.
    /// </summary>
    protected unsafe void StartSimulation()
    {
        int j, k;
        uint count = m_pPointSet.GetPointCount();
        int icount = (int)count;
        uint size;
        // Byte size for count doubles. 536870911 is the largest count whose count*8 (4294967288)
        // still fits in a uint, while 536870912*8 would wrap to 0, so larger counts clamp to
        // UInt32.MaxValue.
        if (count <= 536870911)
        {
            size = count << 3;
        }
        else
            size = UInt32.MaxValue;

        double* TempArray;
        TempArray = (double*)Module1.@new(size);

        k = 0;
        while ((uint)k < count)
        {
            TempArray[k] = this.intensity[k];
            k = k + 1;
        }
        j = 0;
        while ((uint)j < count)
        {
            // The remainder of Module1.rand() by the number of values still unused selects one of
            // them.
            int nPick = Module1.rand() % icount;
            double dIntensity = TempArray[nPick];
            (this.m_pPointSet.GetPoint((uint)j)).m_dIntensity = dIntensity;
            // Shifting the tail left removes the picked value, so each saved intensity goes to
            // exactly one point. Example: [a,b,c] with pick 1 gives point 0 the value b and leaves
            // [a,c] for the next draw.
            if (nPick != (icount - 1))
            {
                int nShift = nPick;
                while (nShift < icount - 1)
                {
                    TempArray[nShift] = TempArray[nShift + 1];
                    nShift = nShift + 1;
                }
            }
            icount = icount - 1;
            j = j + 1;
        }
        // Frees the scratch buffer allocated with Module1.@new.
        Module1.delete((void*)(TempArray));

        CDistanceMatrix pDistMatrix = CDistanceMatrix.GetUniqueMatrix(m_pPointSet, m_pPointSet);
        uint nDistRow = pDistMatrix.GetRowCount();
        for (j = 0; j < nDistRow; j++)
        {
            CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)j);
            ProcessDistanceRow(pParam);
        }
        pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
    }

    /// <summary>
    /// Same row loop as in initialize, but for any matrix the caller supplies.
    /// </summary>
    protected void ProcessDistanceRows(CDistanceMatrix pDistMatrix)
    {
        int i;
        uint nDistRows = pDistMatrix.GetRowCount();
        for (i = 0; (uint)i < nDistRows; i++)
        {
            CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)i);
            ProcessDistanceRow(pParam);
        }
    }
}
