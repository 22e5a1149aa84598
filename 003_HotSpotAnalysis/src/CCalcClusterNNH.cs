/*
 * Finds hot-spot clusters among points by nearest-neighbour grouping and can compare them with
 * clusters found in random point sets. The caller runs initialize first, sets options and outputs
 * next, and then calls PerformCalculations. That call queues close point pairs from a distance
 * matrix, groups them into ellipses, and fills a queue, a dBASE table and shape files. When
 * simulation runs are set, m_pPointSet is swapped for random sets and each run's tally goes into
 * pSimResults. The Get methods read the queue and the percentile arrays that this process leaves
 * behind.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Interpolation;
using Utilities;

public partial class CCalcClusterNNH
{
    /// <summary>
    /// Cleared by initialize and set by SaveToDbf. While it is set, each real cluster is written to
    /// row m_nDbfRow, and that row number then goes up by one.
    /// </summary>
    public CFileXBaseWrap m_pDbfFile;
    protected uint m_nDbfRow;
    /// <summary>
    /// m_nCluster keeps counting across all orders and is used to name output shapes.
    /// m_nDisplayCluster restarts at 1 for each order and is the number that gets reported.
    /// </summary>
    protected uint m_nCluster;
    protected uint m_nDisplayCluster;
    /// <summary>
    /// Order 1 clusters the points themselves. Each higher order clusters the centres found by the
    /// order before it.
    /// </summary>
    protected uint m_nOrder;
    protected uint m_nMinPoints;
    /// <summary>
    /// Holds the clamped minimum so that SelectSeed can restore it after it drops to 3 for higher
    /// orders.
    /// </summary>
    protected uint nSavedMinPoints;
    protected uint m_nNoOfSimRuns;		// Simulations
    protected double m_dSignificance;			// Significance
    /// <summary>
    /// A one-tailed z value taken from m_dSignificance. A larger value shrinks the threshold in
    /// computeThreshold.
    /// </summary>
    protected double m_dTLevel;
    protected double m_dArea;
    protected double m_dExpectedDistance; // expected distance between points
    protected double m_dThresholdDistance;	// the threshold distance to search neighbors
    [MarshalAs(UnmanagedType.U1)]
    protected bool m_bThresholdComputed;
    /// <summary>
    /// ProcessDistanceRow fills this queue with pairs that lie within the threshold.
    /// OnMakeReducedMatrix empties it as it counts neighbours.
    /// </summary>
    protected System.Collections.Queue m_pReducedPointPairs;
    /// <summary>
    /// Holds one ResultCluster for each cluster in the real data. Simulation runs add nothing here.
    /// </summary>
    protected System.Collections.Queue m_pEllipses;
    protected double m_dMultiplier; //the cluster multiplier
    protected double dConversionOutput;
    protected double dConversionRadius;
    /// <summary>
    /// Set to 1 by setFixedDistance. computeThreshold then starts from dConversionRadius *
    /// m_dRadius, unless m_bIsRNNH is set.
    /// </summary>
    protected int m_nFixedRadius;
    protected double m_dRadius;
    [MarshalAs(UnmanagedType.U1)]
    protected bool m_bIsRNNH;

    protected CPointSet m_pPointSet;
    /// <summary>
    /// Always the real points. m_pPointSet points to a random set during a simulation run and is
    /// set back to this afterwards.
    /// </summary>
    protected CPointSet pOldPointSet;
    protected CResult cresult;
    /// <summary>
    /// Holds one result per simulation run, indexed by nFinishedSimulations.
    /// </summary>
    protected CNnhResult[] pSimResults;
    protected int nFinishedSimulations;

    /// <summary>
    /// simulationEnd fills these four arrays with 11 values each.
    /// </summary>
    protected int[] nSimClusters;
    protected double[] nSimClusterArea;
    protected int[] nSimPoints;
    protected double[] nSimDensity;
    protected CFileOutput pSdeOutput;
    protected CFileOutput hulloutput;
    protected bool bSetMifHeader;
    protected string sMifHeader;
    protected bool bIsClusterFoundInSimulations;

    [MarshalAs(UnmanagedType.U1)]
    private bool m_bExpectReduceMessage;
    private CPointAccumulator m_pPointAccumulator;

    // if we are currently simulating
    [MarshalAs(UnmanagedType.U1)]
    private bool bSimulating;
    [MarshalAs(UnmanagedType.U1)]
    private bool bSimulationsEnabled;		// sets if simulation are enabled
    private CNnhResult pNnhResult;

    /// <summary>
    /// Leaves everything unset. initialize has to run first, because it creates the queues and the
    /// result object.
    /// </summary>
    public CCalcClusterNNH()
    {
    }

    /// <summary>
    /// Handles one row of the distance matrix. Only columns below the row index are read, so each
    /// unordered pair is queued once, with the higher index in nFrom. A pair is kept when its
    /// distance is at most the threshold.
    /// </summary>
    public virtual void ProcessDistanceRow(CRowIteratorParam pParam)
    {
        uint nSameRow = pParam.m_nRow;

        double dThreshold;
        unsafe
        {
            double* pDist = pParam.m_adValues;
            if (!isSimulation())
                dThreshold = getThreshold(m_pPointSet.GetPoint(nSameRow));
            else
                dThreshold = getThreshold(pOldPointSet.GetPoint(nSameRow));

            CPointAccumulator pAccum = m_pPointAccumulator;

            if (pAccum != null)
            {
                CPointSet pSet = pAccum.GetPointSet();
            }

            int index = 0;

            // For row 3, only indexes 0, 1 and 2 are compared. Row 0 adds nothing.
            for (; (uint)index < nSameRow; ++index)
            {
                double distance = pDist[index];

                if (distance <= dThreshold)
                {
                    POINT_PAIR pair = new POINT_PAIR();
                    pair.nFrom = nSameRow;
                    pair.nTo = (uint)index;
                    pair.dDistance = distance;

                    m_pReducedPointPairs.Enqueue(pair);
                }
            }
        }
    }

    /// <summary>
    /// Creates a fresh empty result for each run. If this is called with 0 runs,
    /// PerformCalculations skips the simulations.
    /// </summary>
    public virtual void setSimulationRuns(uint noOfSimulationRuns)
    {
        m_nNoOfSimRuns = noOfSimulationRuns;

        pSimResults = new CNnhResult[noOfSimulationRuns];
        for (int index = 0; (uint)index < m_nNoOfSimRuns; ++index)
            pSimResults[index] = new CNnhResult();
    }

    /// <summary>
    /// Reads m_pPointSet, so it must come after initialize. It only takes effect when
    /// PerformInitialCalculations computes the threshold.
    /// </summary>
    public virtual void setFixedDistance(double dFixedDistValue, COV_UNIT_TYPE nFixedDistUnit)
    {
        dConversionRadius = m_pPointSet.getDistConversion(nFixedDistUnit);
        m_dRadius = dFixedDistValue;
        m_nFixedRadius = 1;
    }

    /// <summary>
    /// The output files are closed before any simulation starts. Simulated clusters never write
    /// shapes.
    /// </summary>
    public virtual void PerformCalculations()
    {
        PerformInitialCalculations();
        PerformFinalCalculations();
        if (pSdeOutput != null)
            pSdeOutput.close();
        if (hulloutput != null)
            hulloutput.close();
        // Simulation runs follow the real clusters once; a risk-adjusted run comes back here
        // from its own final pass, and the enabled flag keeps it to one set of runs.
        if (!bSimulationsEnabled && m_nNoOfSimRuns > 0)
            enableSimulations(true);
    }

    /// <summary>
    /// Resets the simulation flags, the MIF header choice and the dBASE target. Outputs and a fixed
    /// distance must therefore be set after this call.
    /// </summary>
    public virtual void initialize(CPointSet priPointSet, uint minPtsPerCluster,
        COV_UNIT_TYPE nOutputUnit, double srchRadiusSignificance, double noOfClusterMultiples)
    {
        bSimulating = false;
        bSimulationsEnabled = false;

        cresult = new CResult();
        m_pPointSet = priPointSet;
        pOldPointSet = priPointSet;

        dConversionOutput = priPointSet.getDistConversion(nOutputUnit);
        initializeNnh(minPtsPerCluster, srchRadiusSignificance, noOfClusterMultiples);
        m_pDbfFile = null;
        m_nDbfRow = 0;
        bSetMifHeader = false;
        bIsClusterFoundInSimulations = false;
    }

    /// <summary>
    /// Empties m_pEllipses as it prints each cluster. A second call returns 0, and GetClusters then
    /// returns an empty queue.
    /// </summary>
    public virtual uint GetClusterCount()
    {
        int nEllipses = m_pEllipses.Count;

        if (nEllipses > 0)
        {
            for (uint i = (uint)nEllipses; i > 0; --i)
            {
                ResultCluster pElType = (ResultCluster)m_pEllipses.Dequeue();
                double dDensity = 0.0;
                // An area of zero or less reports a density of 0 rather than dividing by it.
                if (pElType.dArea > 0)
                {
                    dDensity = pElType.nPoints / pElType.dArea;
                }
                System.Console.WriteLine("{0:D},{1:D},{2:F5},{3:F5},{4:F5},{5:F5},{6:F5},{7:F5},{8:D},{9:F6})", pElType.nOrder, pElType.nCluster, pElType.dMeanX, pElType.dMeanY, pElType.dAngle, pElType.dXAxis, pElType.dYAxis, pElType.dArea, pElType.nPoints, dDensity);
            }
        }
        return (uint)nEllipses;
    }
    #region GetResults

    public int[] GetSimulationClusters()
    {
        return nSimClusters;
    }

    public double[] GetSimulationArea()
    {
        return nSimClusterArea;
    }

    public int[] GetSimulationPoints()
    {
        return nSimPoints;
    }

    public double[] GetSimulationDensity()
    {
        return nSimDensity;
    }

    public System.Collections.Queue GetClusters()
    {
        return m_pEllipses;
    }

    /// <summary>
    /// Returns the z value, not the threshold distance.
    /// </summary>
    public double GetZ()
    {
        return m_dTLevel;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SaveToDbf(CFileXBaseWrap pFile)
    {
        pFile.AddField("Order", XB_FT.XB_FT_INT, 5, 0);
        pFile.AddField("Cluster", XB_FT.XB_FT_INT, 7, 0);
        pFile.AddField("Mean X", XB_FT.XB_FT_FLOATING, 15, 6);
        pFile.AddField("Mean Y", XB_FT.XB_FT_FLOATING, 15, 6);
        pFile.AddField("Rotation", XB_FT.XB_FT_FLOATING, 15, 6);
        pFile.AddField("X-Axis", XB_FT.XB_FT_FLOATING, 15, 6);
        pFile.AddField("Y-Axis", XB_FT.XB_FT_FLOATING, 15, 6);
        pFile.AddField("Area", XB_FT.XB_FT_FLOATING, 15, 6);
        pFile.AddField("Points", XB_FT.XB_FT_INT, 7, 0);
        m_pDbfFile = pFile;
        return true;
    }

    public virtual CFileOutput setOutput(string prefix, string name, int m_iFileType, string projname,
         int projnum, int datum)
    {
        CFileUtilsPub util;
        string dir = null, fname = null, ext = null;
        string newName;

        newName = null;
        fname = null;
        dir = null;

        // Only file types 8, 2 and 10 are accepted. Any other type returns null and leaves that
        // output off.
        if (8 != m_iFileType && 2 != m_iFileType &&
              10 != m_iFileType)
            return null;
        util = new CFileUtilsPub();
        util.SplitPath(ref name, ref dir, ref ext);

        dir = util.sDir;
        fname = util.sName;
        newName = prefix;

        // Puts the prefix in front of the file name through newName, and returns the extension
        // used to open the file.
        ext = util.InsertPrefix(ref fname, ref newName);
        CFileOutput pOut = new CFileOutput(newName, ext, m_iFileType);

        // The header choice is read when the file is opened, so setMIFHeader must come before
        // SaveEllipses or SaveHull.
        if (bSetMifHeader)
            pOut.setMifHeader(sMifHeader);
        else
            pOut.setMifData(projname, projnum, datum);

        return pOut;
    }
    public void setMIFHeader(string header)
    {
        sMifHeader = header;
        bSetMifHeader = true;
    }
    public virtual void SaveEllipses(string m_sfilename, int m_iFileType, string projname,
        int projnum, int datum)
    {

        // Ellipse shapes go to a file whose name starts with "NNH".
        pSdeOutput = setOutput("NNH", m_sfilename, m_iFileType, projname, projnum, datum);
    }

    public virtual void SaveHull(string m_sfilename, int m_iFileType, string projname,
     int projnum, int datum)
    {
        // Convex hulls go to a file whose name starts with "CNNH".
        hulloutput = setOutput("CNNH", m_sfilename, m_iFileType, projname, projnum, datum);
    }
    #endregion // GetResults

    /// <summary>
    /// True once any simulation run has found at least one cluster.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsClusterFoundInSimulations()
    {
        return bIsClusterFoundInSimulations;
    }
}// class CCalcClusterNNH
