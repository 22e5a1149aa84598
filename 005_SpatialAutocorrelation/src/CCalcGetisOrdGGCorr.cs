using System;
using System.Linq;
using Utilities;

public partial class CCalcGetisOrdGGCorr
{
    /// <summary>
    /// Running numerator and denominator totals for the G statistic; initialize resets both to zero
    /// before any rows are processed.
    /// </summary>
    protected double m_dTotalGNum;
    protected double m_dTotalGDenom;
    protected unsafe double** simPercentileGS;
    protected bool m_bInitializationComplete;
    protected bool m_bMergeBin0;
    protected uint m_nState;
    protected uint m_nBins;
    protected double m_dMaxDistance, m_dMaxDistancePtSet;
    protected double m_dBinIntervals;
    protected double zmean;
    protected double zvariance;
    protected unsafe GO_BIN *m_apBins;
    protected int m_nFileType;
    protected uint count;
    protected double minIntensity;  //min attribute value
    protected double maxIntensity;  //max attribute value
    protected Utilities.CPointSet m_pPointSet;
    protected unsafe GO_BIN **m_aadSimResults;
    protected int m_nMaxSimulations;
    protected int m_nCurrentSimulation;
    protected double dFactor;
    protected bool isAdjSmall;
    protected double m_dLowValue;
    protected string m_sError;
    protected unsafe double *Imin;
    protected unsafe double *Imax;
    protected unsafe double **simPercentile;
    protected bool isSimRun;

    protected Utilities.CResult cresult;

    protected double[] m_aBinDistance;          //pointer to bin distances
    protected double[] m_aGetisOrdGB;           //pointer to GB
    protected double[] m_aGetisOrdGBMin;        //pointer to minimum of GB from simulations
    protected double[] m_aGetisOrdGBMax;        //pointer to maximum of GB from simulations
    protected double[] m_aGetisOrdGB99PctLow;   //pointer to 99% confidence interval (lower from simulations)
    protected double[] m_aGetisOrdGB95PctLow;   //pointer to 95% confidence interval (lower from simulations)
    protected double[] m_aGetisOrdGB95PctHigh;  //pointer to 95% confidence interval (upper from simulations)
    protected double[] m_aGetisOrdGB99PctHigh;  //pointer to 99% confidence interval (upper from simulations)

    protected double[] intensity;

    protected uint m_iBinLength;	//actual size of the all arrays (bins)

    private static readonly Random s_random = new Random();

    #region Calculation Methods

    /// <summary>
    /// Writes only the report header and sample details; the statistic itself is finished by
    /// PerformFinalCalculations.
    /// </summary>
    public virtual void PerformInitialCalculations()
    {
        uint count;
        count = m_pPointSet.GetPointCount();

        // Initialize the result string with header and sample information
        cresult.AddReport("Getis-Ord Correlogram:");
        cresult.AddReport("------------------------");
        cresult.AddReport("");
        {
            object[] o_a0 = { count };
            cresult.AddReport("    Sample size ................:  {0:D}", o_a0);
        }
        {
            object[] o_a0 = { m_pPointSet.getMeasureTypeName() };
            cresult.AddReport("    Measurement type ...........:  {0}", o_a0);
        }
        cresult.AddReportTime("    Start time .................:  ");
    }


    /// <summary>
    /// The header must be written before the final step so the report reads in order.
    /// </summary>
    public void PerformCalculations()
    {
        PerformInitialCalculations();
        PerformFinalCalculations();
    }

    #endregion


    #region Initialization Method

    /// <summary>
    /// Must run before PerformCalculations: it resets all state, reads the point set's mean and
    /// variance, and feeds every distance row to ProcessDistanceRow.
    /// </summary>
    public virtual unsafe void initialize(Utilities.CPointSet pPointSet, uint pNoDistIntervals, int pNoSimulations, Utilities.COV_UNIT_TYPE nOutUnit)
    {
        // Set the point set pointer
        m_pPointSet = pPointSet;
        // Initialize all class attributes
        cresult = new Utilities.CResult();
        m_nState = 0;
        m_dMaxDistance = 0.0;
        m_dMaxDistancePtSet = 0.0;
        m_nBins = pNoDistIntervals;
        // Starts equal to the requested interval count and is what getNumberOfDistanceIntervals
        // reports.
        m_iBinLength = pNoDistIntervals;
        m_aBinDistance = null;
        m_aGetisOrdGB = null;
        m_aGetisOrdGBMin = null;
        m_aGetisOrdGBMax = null;
        m_aGetisOrdGB99PctLow = null;
        m_aGetisOrdGB95PctLow = null;
        m_aGetisOrdGB95PctHigh = null;
        m_aGetisOrdGB99PctHigh = null;
        m_dTotalGNum = 0.0;
        m_dTotalGDenom = 0.0;
        m_bMergeBin0 = false;
        m_apBins = null;
        m_aadSimResults = null;
        Imin = null;
        Imax = null;
        simPercentile = null;
        isSimRun = false;
        m_nCurrentSimulation = 0;
        m_nMaxSimulations = pNoSimulations;

        count = m_pPointSet.GetPointCount();
        zmean = m_pPointSet.GetMeanI();
        zvariance = m_pPointSet.getVarianceI();

        // Obtain the input and output calculation unit
        Utilities.UNIT_TYPE nUnit = m_pPointSet.GetUnitType();

        // Determine the conversion factor
        dFactor = 1.0 / CPointSet.getDistConversion(nUnit, nOutUnit);


        // Determine the low value of the measurement unit: one mile in the set's distance unit
        switch (nUnit)
        {
            case Utilities.UNIT_TYPE.UNIT_TYPE_FEET:
                m_dLowValue = 5280.0;
                break;
            case Utilities.UNIT_TYPE.UNIT_TYPE_METERS:
            case Utilities.UNIT_TYPE.UNIT_TYPE_DEGREES:
                m_dLowValue = 1609.344;
                break;
            default:
                m_dLowValue = CPointSet.getDistConversion(nUnit, COV_UNIT_TYPE.COVUNIT_MILES);
                break;
        }

        // Begin the calculation process
        int j, x;
        int pointCount;
        CDistanceMatrix matrix;
        uint rowCount;

        // The original intensities are kept only when simulations will run, since StartSimulation
        // reads this array and overwrites the point intensities.
        if (m_nMaxSimulations > 0)
        {
            pointCount = (int)count;
            intensity = new double[pointCount];
            for (x = 0; x < count; x++)
                intensity[x] = pPointSet.GetPoint((uint)x).m_dIntensity;
        }
        // Non-unique matrix, unlike the simulation pass, which asks for a unique one.
        matrix = CDistanceMatrix.GetMatrix(m_pPointSet, m_pPointSet);

        // Get the row count. NOTE: The row count may be less than pointer count.
        rowCount = matrix.GetRowCount();
        // Loop through each row and process the points on the right of the diagonal (non-inclusive)
        for (j = 0; j < rowCount; j++)
        {
            CRowIteratorParam p1 = matrix.GetParameters((uint)j);
            ProcessDistanceRow(p1);
        }
        // Remove the point pointer from the map
        matrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
    }

    #endregion


    #region Getter Methods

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

    public string getMeasurementType()
    {
        return m_pPointSet.getMeasureTypeName();
    }

    public Utilities.UNIT_TYPE getUnitType()
    {
        return m_pPointSet.GetUnitType();
    }

    public double[] getDistances()
    {
        return m_aBinDistance;
    }

    public double[] getGetisOrdGB()
    {
        return m_aGetisOrdGB;
    }

    public double[] getGetisOrdGBMin()
    {
        return m_aGetisOrdGBMin;
    }

    public double[] getGetisOrdGBMax()
    {
        return m_aGetisOrdGBMax;
    }

    public double[] getGetisOrdGB99PctLow()
    {
        return m_aGetisOrdGB99PctLow;
    }

    public double[] getGetisOrdGB95PctLow()
    {
        return m_aGetisOrdGB95PctLow;
    }

    public double[] getGetisOrdGB95PctHigh()
    {
        return m_aGetisOrdGB95PctHigh;
    }

    public double[] getGetisOrdGB99PctHigh()
    {
        return m_aGetisOrdGB99PctHigh;
    }


    public uint getNumberOfDistanceIntervals()
    {
        return m_iBinLength;
    }

    #endregion


    #region Simulation Methods

    /// <summary>
    /// One permutation run: deals the saved intensities to the points in random order without
    /// replacement, then repeats the distance-row pass with the shuffled values.
    /// </summary>
    protected void StartSimulation()
    {
        double dw;
        int i, x, di, count;
        int n;
        CDistanceMatrix matrixSim;
        uint rowCount;
        uint noPoints = m_pPointSet.GetPointCount();

        count = (int)noPoints;
        double[] dIntensSave = new double[noPoints];

        // intensity must already be filled by initialize with simulations above zero, or this loop
        // fails on a null array.
        for (i = 0; i < noPoints; i++)
            dIntensSave[i] = intensity[i]; //save off the original intensity values

        for (i = 0; i < noPoints; i++)
        {
            // Random intensity permutation
            x = s_random.Next(count);
            dw = dIntensSave[x];
            m_pPointSet.GetPoint((uint)i).m_dIntensity = dw;
            // Removes the chosen entry by shifting the tail left one place. The last slot needs no
            // shift because count drops past it.
            if (x != count - 1)
            {
                di = x;
                while (di < count - 1)
                {
                    dIntensSave[di] = dIntensSave[di + 1];
                    ++di;
                }
            }
            --count;
        }

        // Compute distances between points
        matrixSim = CDistanceMatrix.GetUniqueMatrix(m_pPointSet, m_pPointSet);
        // Get the row count. NOTE: The row count may be less than pointer count.
        rowCount = matrixSim.GetRowCount();
        // Loop through each row and process the points on the right of the diagonal (non-inclusive)
        for (n = 0; n < rowCount; n++)
        {
            CRowIteratorParam p2 = matrixSim.GetParameters((uint)n);
            ProcessDistanceRow(p2);
        }
        // Remove the point pointer from the map
        matrixSim.removePointSetFromMap(m_pPointSet, m_pPointSet);
    }


    /// <summary>
    /// Same row loop as in initialize, but the matrix is left in the map for the caller to remove.
    /// </summary>
    private void ProcessDistanceRows(CDistanceMatrix pDistMatrix)
    {
        int i;

        // Get the row count. NOTE: The row count may be less than pointer count.
        uint rowCount = pDistMatrix.GetRowCount();

        // Loop through each row and process the points on the right of the diagonal (non-inclusive)
        for (i = 0; i < rowCount; i++)
        {
            CRowIteratorParam p1 = pDistMatrix.GetParameters((uint)i);
            ProcessDistanceRow(p1);
        }
    }

    #endregion
}
