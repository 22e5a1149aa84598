/*
 * Builds the clusters in steps. PerformInitialCalculations computes a threshold from the bounding
 * area and queues close pairs. OnMakeReducedMatrix counts neighbours per point and calls
 * SelectSeed again and again, turning each dense seed's neighbourhood into an ellipse. The centres
 * of those ellipses are then clustered again as the next order. Simulation reuses the same path
 * with random point sets built by startSimulationRun, and bSimulating routes SelectSeed's output
 * into pNnhResult instead of the files. simulationEnd then sorts all run results to read off
 * percentiles.
 */
using System;
using System.Runtime.InteropServices;
using Interpolation;
using Utilities;
using SpatialDescription;

public partial class CCalcClusterNNH
{
    /// <summary>
    /// Sets m_dArea and the first-order threshold. OnMakeReducedMatrix reuses both later.
    /// </summary>
    protected virtual void PerformInitialCalculations()
    {
        CPointSet pPointSet = m_pPointSet;
        uint nPointCount = m_pPointSet.GetPointCount();

        // With 4 points, only an error is added. PerformFinalCalculations still runs, and because
        // every count stays at 1 while the minimum is at least 3, no cluster is found.
        if (nPointCount < 5)
        {
            cresult.AddError("Too few points ({0:d}, need at least 5)!", new object[] { nPointCount });
        }
        else
        {
            m_nCluster = 1;
            m_nDisplayCluster = 1;

            // calculate the threshold distance
            double Area = m_pPointSet.getBoundingArea();
            m_dArea = Area;
            m_dThresholdDistance = computeThreshold(Area, nPointCount);
            m_bThresholdComputed = true;

            CDistanceMatrix pDistMatrix = CDistanceMatrix.GetUniqueMatrix(pPointSet, pPointSet);
            ProcessDistanceRows(pDistMatrix);
            // Takes this point set out of the matrix map once its rows have been queued.
            pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
        }
    }

    /// <summary>
    /// The flag is set to true around the reduction and reset to false by OnMakeReducedMatrix.
    /// </summary>
    protected virtual void PerformFinalCalculations()
    {
        m_bExpectReduceMessage = true;
        OnMakeReducedMatrix();
    }

    /// <summary>
    /// Picks the point with the most neighbours and gathers every unused point within the threshold
    /// of it. Gathered points are marked -1 in anFreqs. It returns 0 when no point has at least
    /// m_nMinPoints. It returns 1 when the gathered group is smaller than that minimum, in which
    /// case its points are still used up. It returns 2 when a cluster is recorded, and then x and y
    /// hold its mean.
    /// </summary>
    protected unsafe uint SelectSeed(CPointSet pPointSet, int[] anFreqs,
        double[] adSum, double dExpected, double* x,
        double* y)
    {
        uint nMaxFreqIndex;
        int nMaxFreq;

        nMaxFreqIndex = 0;
        nMaxFreq = 0;

        if (m_nOrder > 1)
            m_nMinPoints = 3;
        else
            m_nMinPoints = nSavedMinPoints;

        uint nPointCount;
        nPointCount = pPointSet.GetPointCount();

        // The scan is split into 100 chunks of the rounded-up size. For example, 250 points give a
        // span of 3, and 100 chunks cover up to 300, clamped to 250. Every point is visited once.
        int nSpan = (int)((nPointCount + 99) / 100);

        uint nPoints = 0;
        uint nNextPoints;
        uint nLimit = 100;

        bool bExists = false;
        do
        {
            nNextPoints = nPoints + (uint)nSpan;
            if (nNextPoints > nPointCount)
                nNextPoints = nPointCount;

            if (nPoints < nNextPoints)
            {
                int index;
                for (index = (int)nPoints;
                  index < nNextPoints; ++index)
                {
                    int nFreq;

                    nFreq = anFreqs[index];
                    // Used points are stored as -1, and -1 never reaches the unsigned minimum of 3
                    // or more. The strict greater-than keeps the first point when counts are tied.
                    if (nFreq >= m_nMinPoints && (!bExists || nFreq > nMaxFreq))
                    {
                        bExists = true;
                        nMaxFreq = nFreq;
                        nMaxFreqIndex = (uint)index;
                    }
                }
            }
            nPoints = nNextPoints;
            nLimit--;
        } // while (nLimit > 0)
        while (nLimit > 0);

        // find the max point
        if (!bExists)
            return 0;

        CSpatialPoint pMaxPoint;
        pMaxPoint = pPointSet.GetPoint(nMaxFreqIndex);

        *x = pMaxPoint.m_dXValue;
        *y = pMaxPoint.m_dYValue;

        CStdDevEllipse pEllipse;
        pEllipse = new CStdDevEllipse(pPointSet, true);

        nPoints = 0;
        nLimit = 100;
        do
        {
            nNextPoints = nPoints + (uint)nSpan;
            if (nNextPoints > nPointCount)
                nNextPoints = nPointCount;

            if (nPoints < nNextPoints)
            {
                for (uint index = nPoints; index < nNextPoints; ++index)
                {
                    CSpatialPoint pPoint;
                    pPoint = pPointSet.GetPoint(index);

                    // Skips points already taken by an earlier cluster. This is what makes the
                    // seeding loop end.
                    if (anFreqs[index] >= 0)
                    {
                        double dThreshold;
                        dThreshold = getThreshold(pMaxPoint, pPoint);

                        double dDistance;
                        dDistance = pMaxPoint.Distance(pPoint.m_dXValue, pPoint.m_dYValue);
                        if (dDistance <= dThreshold)
                        {
                            pEllipse.AddPoint(pPoint);
                            // The seed is within distance 0 of itself, so it is gathered and
                            // marked too.
                            anFreqs[index] = -1;
                        }
                    } // if (anFreqs [nCurPos] >= 0) & if (dDistance <= dThreshold)
                }
            } // if (nPoints < nNextPoints)
            nPoints = nNextPoints;
            nLimit -= 1;
        } // while (nLimit > 0)
        while (nLimit > 0);

        // A group that is too small adds nothing and leaves both cluster counters unchanged.
        if (pEllipse.GetPointSet().GetPointCount() < m_nMinPoints)
            return 1;

        pEllipse.Compute();
        DISTANCE_TYPE distType = pPointSet.GetDistanceType();
        double dConversion = dConversionOutput;

        pEllipse.SetFakeAxes(0.00001, 0.1);

        double dblRotation = 0.0;
        double dXSq = 0.0;
        double dYSq = 0.0;
        double meanx = 0.0;
        double meany = 0.0;
        double dEllipseArea = 0.0;
        double dMeanSq = 0.0;
        pEllipse.GetStdEllipse(ref dblRotation, ref dXSq, ref dYSq, ref dEllipseArea);
        pEllipse.GetPointSet().GetMean(ref meanx, ref meany, ref dMeanSq);

        // adjust the returned values
        *x = meanx;
        *y = meany;
        int nFinalPoints;

        // The multiplier scales each axis, and the area by its square. A multiplier of 2 gives 4
        // times the area.
        dXSq = m_dMultiplier * dXSq;
        dYSq = m_dMultiplier * dYSq;


        double dArea = m_dMultiplier * m_dMultiplier * dEllipseArea;
        // A simulation run only adds this cluster's point count and converted area to pNnhResult.
        if (isSimulation())
        {
            nFinalPoints = (int)pEllipse.GetPointSet().GetPointCount();
            pNnhResult.addResult(nFinalPoints, (dArea / (dConversion * dConversion)));
        }
        else
        {
            // convert the angle to degrees ...
            dblRotation /= 0.01745329251994;

            // now save the cluster
            ResultCluster pCluster = new ResultCluster();
            pCluster.nOrder = m_nOrder;
            pCluster.nCluster = m_nDisplayCluster;
            pCluster.dMeanX = meanx;
            pCluster.dMeanY = meany;
            pCluster.dAngle = dblRotation;
            pCluster.dXAxis = dXSq / dConversion;
            pCluster.dYAxis = dYSq / dConversion;
            pCluster.dArea = dArea / (dConversion * dConversion);
            uint nOutPoints = pEllipse.GetPointSet().GetPointCount();
            pCluster.nPoints = nOutPoints;
            // The density uses the area after unit conversion.
            pCluster.dDensity = nOutPoints / pCluster.dArea;
            m_pEllipses.Enqueue(pCluster);

            CFileXBaseWrap pDbf = m_pDbfFile;
            if (pDbf != null)
            {
                // The column numbers 0 to 8 follow the field order set up in SaveToDbf.
                pDbf.WriteIntegerAttribute((int)m_nDbfRow, 0, (int)m_nOrder);
                m_pDbfFile.WriteIntegerAttribute((int)m_nDbfRow, 1, (int)m_nDisplayCluster);
                m_pDbfFile.WriteDoubleAttribute((int)m_nDbfRow, 2, meanx);
                m_pDbfFile.WriteDoubleAttribute((int)m_nDbfRow, 3, meany);
                m_pDbfFile.WriteDoubleAttribute((int)m_nDbfRow, 4, dblRotation);
                m_pDbfFile.WriteDoubleAttribute((int)m_nDbfRow, 5, dXSq / dConversion);
                m_pDbfFile.WriteDoubleAttribute((int)m_nDbfRow, 6, dYSq / dConversion);
                m_pDbfFile.WriteDoubleAttribute((int)m_nDbfRow, 7, dArea / (dConversion * dConversion));
                m_pDbfFile.WriteIntegerAttribute((int)m_nDbfRow, 8, (int)pEllipse.GetPointSet().GetPointCount());
                ++m_nDbfRow;
            }
            if (pSdeOutput != null)
            {
                string ellipseName;
                // m_nCluster runs on across orders, so names stay distinct within one file even
                // though the displayed number restarts.
                ellipseName = string.Format("Ell{0:G}", m_nCluster + 1);
                CUtilsEllipse pCEllipse = new CUtilsEllipse(dXSq * 2, dYSq * 2, meanx, meany, dblRotation);
                using (var tmp = pCEllipse)
                {
                    if (distType == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL)
                        tmp.SetConvertFlag(meanx, meany);
                    // The ellipse is traced with 100 points and saved only if that trace succeeds.
                    if (tmp.ComputePoints(100, ellipseName))
                        tmp.saveToFile(this.pSdeOutput, (int)pEllipse.GetPointSet().GetPointCount());
                }
            }
            if (hulloutput != null)
            {
                string hullname;
                hullname = string.Format("Hull{0:G}", m_nCluster + 1);
                CUtilsConvexHull pHull = new CUtilsConvexHull(pEllipse.GetPointSet(), hullname);
                using(var tmp = pHull)
                    tmp.saveToFile(hulloutput, (int)pEllipse.GetPointSet().GetPointCount());
            }
        } // if (isSimulation ())

        // Both counters go up only on return 2.
        ++m_nCluster;
        ++m_nDisplayCluster;
        return 2;
    }

    /// <summary>
    /// Creates the queues and resets the order and the accumulator. It also turns significance into
    /// m_dTLevel before the threshold uses it.
    /// </summary>
    protected void initializeNnh(uint minpoints, double significance, double clustermult)
    {
        m_pEllipses = new System.Collections.Queue();

        m_nMinPoints = minpoints;
        m_dSignificance = significance;
        // A multiple of 3 gives 2, a multiple of 1 gives 1, and a multiple of 2 gives 1.5.
        m_dMultiplier = (clustermult - 1.0) * 0.5 + 1.0;
        m_bThresholdComputed = false;
        m_pReducedPointPairs = new System.Collections.Queue();
        m_nOrder = 1;
        m_bExpectReduceMessage = false;
        m_pPointAccumulator = null;

        m_dTLevel = getZLevel(m_dSignificance);

        // A minimum above 10000 falls back to 10. A minimum below 3 is raised to 3.
        if (m_nMinPoints > 10000)
            m_nMinPoints = 10;
        else if (m_nMinPoints < 3)
            m_nMinPoints = 3;
        nSavedMinPoints = m_nMinPoints;
    }

    /// <summary>
    /// For an area of 100, n of 25 and z of 1.645, the start value is sqrt(4) * 0.5 = 1. The
    /// correction is 0.26136 / sqrt(625 / 100) * 1.645, which is about 0.172. The result is about
    /// 0.828. A larger z gives a tighter threshold.
    /// </summary>
    protected double computeThreshold(double area, double n)
    {
        // if there are no points to search ... return 0;
        if (0.0 == n)
            return 0.0;

        double dMiniThreshold;
        if (m_nFixedRadius == 1 && !m_bIsRNNH)
            dMiniThreshold = dConversionRadius * m_dRadius;
        else
            dMiniThreshold = Math.Sqrt(area / n) * 0.5;
        return (dMiniThreshold - (0.26136 / Math.Sqrt(Math.Pow(n, 2) / area)) * m_dTLevel);
    }

    /// <summary>
    /// Both overloads return the single global threshold. Overriding them allows a threshold per
    /// point or per pair.
    /// </summary>
    protected virtual double getThreshold(CSpatialPoint p1, CSpatialPoint p2)
    {
        return m_dThresholdDistance;
    }

    protected virtual double getThreshold(CSpatialPoint p)
    {
        return m_dThresholdDistance;
    }

    protected uint getSimulationRuns()
    {
        return m_nNoOfSimRuns;
    }

    protected virtual void runFinished()
    {
    }

    /// <summary>
    /// Stores the reference at the current run index. A null result leaves the fresh slot from
    /// setSimulationRuns in place.
    /// </summary>
    protected virtual void setSimulationResult(CNnhResult res)
    {
        if (null != res)
        {
            pSimResults[nFinishedSimulations] = res;
        }
    }

    /// <summary>
    /// Uses a unique matrix for random sets and the shared matrix for real data.
    /// </summary>
    protected virtual CRowIterator getRowIterator()
    {
        CDistanceMatrix pDistMatrix;
        if (isSimulation())
            pDistMatrix = CDistanceMatrix.GetUniqueMatrix(m_pPointSet, m_pPointSet);
        else
            pDistMatrix = CDistanceMatrix.GetMatrix(m_pPointSet, m_pPointSet);
        return pDistMatrix;
    }

    // sets up for simulation
    protected virtual void simulationStarted()
    {
        // Resets the state for the next run. The new pNnhResult keeps the previous run's stored
        // object from being changed.
        m_bThresholdComputed = false;
        m_nOrder = 1;
        pNnhResult = new CNnhResult();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected virtual bool isSimulation()
    {
        return bSimulating;
    }

    /// <summary>
    /// Passes every row to ProcessDistanceRow in index order.
    /// </summary>
    protected virtual void ProcessDistanceRows(CDistanceMatrix pDistMatrix)
    {
        int index;

        uint nRows = pDistMatrix.GetRowCount();
        for (index = 0; (uint)index < nRows; ++index)
        {
            CRowIteratorParam pParam;
            pParam = pDistMatrix.GetParameters((uint)index);
            ProcessDistanceRow(pParam);
        }
    }
    /// <summary>
    /// Each run builds a random set, queues its pairs with the threshold kept from the real data,
    /// and reduces them. It then stores pNnhResult and clears the pair queue. When no runs are set,
    /// it returns before the point set is replaced or the simulating flag is changed.
    /// </summary>
    private void OnStartSimulation()
    {
        simulationStarted();

        CDistanceMatrix pDistMatrix;
        uint nSimulations = m_nNoOfSimRuns;
        if (nSimulations < 1)
            return;

        nFinishedSimulations = 0;
        for (int simulation = 0; (uint)simulation < m_nNoOfSimRuns; ++simulation)
        {
            startSimulationRun(nFinishedSimulations);

            m_nCluster = 1;
            // The matrix is built from the new random m_pPointSet, not from the real points.
            pDistMatrix = CDistanceMatrix.GetUniqueMatrix(m_pPointSet, m_pPointSet);
            ProcessDistanceRows(pDistMatrix);
            pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
            PerformFinalCalculations();

            m_pReducedPointPairs = null;
            m_pReducedPointPairs = new System.Collections.Queue();
            m_pPointAccumulator = null;

            setSimulationResult(pNnhResult);
            if (pNnhResult.nEllipseCount > 0)
                bIsClusterFoundInSimulations = true;
            simulationStarted();
            ++nFinishedSimulations;
        }
        // Restoring the real point set before simulationEnd leaves later calls working on real
        // data.
        m_pPointSet = pOldPointSet;
        bSimulating = false;
        simulationEnd();
    }

    private void disableSimulations()
    {
        bSimulationsEnabled = false;
    }
    private void enableSimulations([MarshalAs(UnmanagedType.U1)]bool start)
    {
        bSimulationsEnabled = true;
        OnStartSimulation();
    }

    /// <summary>
    /// Replaces m_pPointSet with random points, as many as the real set, with the same units and
    /// time range. The box is scaled so that its area equals the real bounding area. For example, a
    /// 10 by 10 box with a bounding area of 144 gives a ratio of 1.2, so each side moves out by 1
    /// and the box becomes 12 by 12.
    /// </summary>
    private void startSimulationRun(int runno)
    {
        double zx1 = 0.0, zx2 = 0.0, zy1 = 0.0, zy2 = 0.0;

        TIME_UNIT_TYPE timetype;
        UNIT_TYPE unittype;
        MEASURE_TYPE measuretype;

        DISTANCE_TYPE distype = pOldPointSet.GetDistanceType();
        measuretype = pOldPointSet.GetMeasureType();
        unittype = pOldPointSet.GetUnitType();
        timetype = pOldPointSet.getTimeUnitType();

        pOldPointSet.GetBound(ref zx1, ref zy1, ref zx2, ref zy2);
        double dmintime = 0.0, dmaxtime = 0.0;
        pOldPointSet.getTime(ref dmintime, ref dmaxtime);
        double dmeanx = 0.0, dmeany = 0.0, dmeansq = 0.0;

        double area;
        if (pOldPointSet.GetDistanceType() == DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED)
        {
            area = ((zx2 - zx1) * (zy2 - zy1));
        }
        else
        {
            // For unprojected data, the width is scaled by the cosine of the mean y, converted
            // from degrees to radians.
            pOldPointSet.GetMean(ref dmeanx, ref dmeany, ref dmeansq);
            double dmean = Math.Cos(dmeany * 0.01745329251994);
            area = dmean * (zx2 - zx1) * (zy2 - zy1) * 1.23476544e+10;
        }
        // yratio is the ratio minus 1. Half of it is added to each side, so each span grows by the
        // full ratio.
        double xratio = Math.Sqrt(pOldPointSet.getBoundingArea() / area);
        double yratio = xratio - 1.0;
        double diffx = (zx2 - zx1) * yratio * 0.5;
        zx1 -= diffx;
        zx2 += diffx;
        double diffy = (zy2 - zy1) * yratio * 0.5;
        zy1 -= diffy;
        zy2 += diffy;
        m_pPointSet = new CRandomPointSet(pOldPointSet.GetPointCount(),
                                            zx1, zy1, zx2, zy2, dmintime, dmaxtime,
                                            distype, measuretype, unittype, timetype);
        bSimulating = true;
    }

    /// <summary>
    /// Reads percentiles of seven measures over all runs. It expects every slot of pSimResults to
    /// be filled.
    /// </summary>
    private void simulationEnd()
    {
        // Eleven slots: the first six take low-end values, the rest high-end ones.
        nSimClusters = new int[11];
        nSimClusterArea = new double[11];
        nSimPoints = new int[11];
        nSimDensity = new double[11];

        CNnhResult[] arClusters = getPercentile(pSimResults, pSimResults.Length, 0);
        CNnhResult[] arMaxPoints = getPercentile(pSimResults, pSimResults.Length, 1);
        CNnhResult[] arMinPoints = getPercentile(pSimResults, pSimResults.Length, 2);
        CNnhResult[] arMaxArea = getPercentile(pSimResults, pSimResults.Length, 3);
        CNnhResult[] arMinArea = getPercentile(pSimResults, pSimResults.Length, 4);
        CNnhResult[] arMaxDensity = getPercentile(pSimResults, pSimResults.Length, 5);
        CNnhResult[] arMinDensity = getPercentile(pSimResults, pSimResults.Length, 6);

        for (int x = 0; x < 11; x++)
        {
            // Slots 0 to 5 come from the ascending minimum orders, and slots 6 to 10 from the
            // ascending maximum orders.
            bool bLower = x < 6;
            nSimClusters[x] = arClusters[x].nEllipseCount;
            nSimClusterArea[x] = bLower ? arMinArea[x].dMinArea : arMaxArea[x].dMaxArea;
            nSimPoints[x] = bLower ? arMinPoints[x].nMinPointCount : arMaxPoints[x].nMaxPointCount;
            nSimDensity[x] = bLower ? arMinDensity[x].dMinDensity : arMaxDensity[x].dMaxDensity;
        }
    }

    // the array must be completely filled with valid results
    private CNnhResult[] getPercentile(CNnhResult[]/*IN*/ results, int size, int key)
    {
        CNnhResult[] show;
        int dx;
        // Sorts results in place, ascending by the given key, through pairwise swaps. Each call
        // re-sorts the shared pSimResults array.
        for (dx = 0; dx < size - 1; ++dx)
        {
            int dy;
            double prvKey;
            prvKey = results[dx].getKey(key);
            for (dy = dx + 1; dy < size; ++dy)
            {
                if (results[dy].getKey(key) < prvKey)
                {
                    CNnhResult tmp;
                    tmp = results[dy];
                    results[dy] = results[dx];
                    results[dx] = tmp;
                    prvKey = tmp.getKey(key);
                }
            }
        }

        // Integer division sets the offsets. With 1000 runs they are 5, 10, 25, 50 and 100, so
        // show[1] is results[5] and show[6] is results[899]. With fewer than 10 runs, every low
        // offset is 0.
        int p995, p99, p975, p95, p90;
        p995 = size / 200;
        p99 = size / 100;
        p975 = size / 40;
        p95 = size / 20;
        p90 = size / 10;

        show = new CNnhResult[12];
        show[0] = results[0];
        show[1] = results[p995];
        show[2] = results[p99];
        show[3] = results[p975];
        show[4] = results[p95];
        show[5] = results[p90];
        show[6] = results[size - (p90 + 1)];
        show[7] = results[size - (p95 + 1)];
        show[8] = results[size - (p975 + 1)];
        show[9] = results[size - (p99 + 1)];
        show[10] = results[size - (p995 + 1)];
        show[11] = results[size - 1];
        return show;
    }

    /// <summary>
    /// Counts, for each point, itself and the neighbours the queued pairs give it, and picks
    /// clusters with SelectSeed until it finds no seed. The centres of the clusters found are
    /// then clustered as the next order, with the threshold of the area for that many centres,
    /// as long as at least 3 of them are left. The first order's threshold is kept for
    /// simulation runs.
    /// </summary>
    protected virtual unsafe void OnMakeReducedMatrix()
    {
        CPointSet pPointSet = m_pPointSet;
        // Saved so that the higher orders, which set their own thresholds, do not change the
        // threshold that later simulation runs use.
        double dSavedThreshold = m_dThresholdDistance;
        double x = 0.0, y = 0.0;

        while (true)
        {
            uint nPointCount = pPointSet.GetPointCount();
            int[] anFreqs = new int[nPointCount];
            // Each point starts at 1, counting itself. Each queued pair then adds 1 to both of its
            // ends.
            for (int index = 0; (uint)index < nPointCount; ++index)
                anFreqs[index] = 1;
            while (m_pReducedPointPairs.Count > 0)
            {
                POINT_PAIR pair = (POINT_PAIR)m_pReducedPointPairs.Dequeue();
                ++anFreqs[pair.nFrom];
                ++anFreqs[pair.nTo];
            }

            CAccumulatedPoints pCentres = new CAccumulatedPoints(pPointSet);
            uint nFound = 0;
            uint nSeed;
            // The loop stops only when SelectSeed returns 0. A return of 1 uses up points without
            // adding a centre.
            while ((nSeed = SelectSeed(pPointSet, anFreqs, null, m_dExpectedDistance, &x, &y)) != 0)
            {
                if (nSeed == 2)
                {
                    pCentres.AddPoint(x, y);
                    ++nFound;
                }
            }
            pCentres.FinishAdd();
            // Fewer than 3 centres ends the search, so at most one more order is built from too
            // few centres.
            if (nFound < 3)
                break;

            ++m_nOrder;
            m_nDisplayCluster = 1;
            // The next order uses the same total area but only as many points as centres were
            // found, which gives a wider threshold.
            m_dThresholdDistance = computeThreshold(m_dArea, nFound);
            // Queues pairs among the centres for the next pass of this loop.
            ProcessDistanceRows(CDistanceMatrix.GetUniqueMatrix(pCentres, pCentres));
            pPointSet = pCentres;
        }
        m_dThresholdDistance = dSavedThreshold;
        m_bExpectReduceMessage = false;
    }

    /// <summary>
    /// The one-tailed z of a significance level: 0.05 gives 1.645, 0.5 gives 0.
    /// </summary>
    protected static double getZLevel(double significance)
    {
        return MathNet.Numerics.Distributions.Normal.InvCDF(0.0, 1.0, 1.0 - significance);
    }
}// class CCalcClusterNNH priv
