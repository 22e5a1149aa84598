using System;
using System.Collections;
using System.Collections.Generic;
using Utilities;

/// <summary>
/// The running half of STAC: it scans circles of the search radius laid on a lattice over the
/// boundary, keeps each circle holding the minimum of points as a hit, merges overlapping hits
/// into clusters and reports each cluster's standard deviational ellipse.
/// </summary>
public partial class CCalcStac
{
    protected CStacParams m_pStacParams;

    /// <summary>
    /// Takes the point set and the settings of the run. The scan radius is turned into the point
    /// set's distance unit, and dConversion into the output unit.
    /// </summary>
    public void initialize(CPointSet pPointSet, CStacParams pStacParams)
    {
        m_pPointSet = pPointSet;
        pOldPointSet = pPointSet;
        bSimulating = false;
        m_pStacParams = pStacParams;
        m_nScanType = pStacParams.m_nScanType;
        m_nBoundarySource = pStacParams.m_nBoundarySource;
        m_nMinPointPerCluster = (int)pStacParams.m_nMinPointPerCluster;
        dEllipseStdDev = pStacParams.m_dEllipseStdDev;
        m_dActiveRadius = pStacParams.m_dScanRadius * pPointSet.getDistConversion(pStacParams.m_nSearchRadiusUnit);
        dConversion = pPointSet.getDistConversion(pStacParams.m_nStacOutputUnit);
        m_pSetHits = new Queue();
        m_pClusters = null;
        m_pSimPercentileClusters = null;
    }

    /// <summary>
    /// Finds the clusters of the points, writes them to the table and files asked for, then runs
    /// the simulations setSimulationRuns asked for on random points. Returns false when the
    /// lattice would pass its node limit.
    /// </summary>
    public virtual bool PerformCalculations()
    {
        CStacResult pResult = ScanClusters();
        if (pResult == null)
            return false;
        SaveClusters(pResult);
        pResult.Dispose();

        if (m_nNoOfSimRuns > 0)
        {
            // Each scan sets the boundary and its count from its own points; the data's are kept
            // for the getters.
            double dMinX = m_dMinX, dMinY = m_dMinY, dMaxX = m_dMaxX, dMaxY = m_dMaxY;
            int nGoodPoints = m_nGoodPoints;
            for (int run = 0; run < m_nNoOfSimRuns; run++)
            {
                startSimulationRun(run);
                pSimResults[run] = ScanClusters() ?? new CStacResult(new CStdDevEllipse[0], 0);
                endSimulationRun();
            }
            simulationEnd();
            m_dMinX = dMinX; m_dMinY = dMinY; m_dMaxX = dMaxX; m_dMaxY = dMaxY;
            m_nGoodPoints = nGoodPoints;
        }
        return true;
    }

    /// <summary>
    /// One scan of m_pPointSet. Each lattice node's circle holding at least the minimum of the
    /// points inside the boundary is a hit, queued as the set of those points for SortEllipses to
    /// merge. Null when the lattice would have more than 250000 nodes.
    /// </summary>
    protected unsafe CStacResult ScanClusters()
    {
        double dIncX, dIncY, dStep, cx, cy;
        int nLatticeX, nLatticeY, row, col;
        uint i;
        uint nPoints = m_pPointSet.GetPointCount();
        CSpatialPoint pPoint;

        ComputeBounds(m_pStacParams);
        // Longitude/latitude data lays its lattice out in degrees, at 111120 meters a degree.
        dStep = m_dActiveRadius;
        if (m_pPointSet.GetDistanceType() == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL)
            dStep = dStep / 111120.0;
        if (m_nScanType == STAC_SCAN_TYPE.STAC_SCAN_TYPE_TRIANGULAR)
        {
            // Nodes sqrt(3) radii apart, every other row shifted by half of that, leave no point
            // farther than the radius from a node.
            m_dActiveStep = dStep * Math.Sqrt(3) * 0.5;
            if (!ComputeLattice(&dIncX, &dIncY, &nLatticeX, &nLatticeY, m_dActiveStep))
                return null;
        }
        else
        {
            // Square cells whose half diagonal is the radius.
            m_dActiveStep = dStep * Math.Sqrt(2);
            dIncX = m_dActiveStep;
            dIncY = m_dActiveStep;
            nLatticeX = (int)((m_dMaxX - m_dMinX) / dIncX) + 1;
            nLatticeY = (int)((m_dMaxY - m_dMinY) / dIncY) + 1;
            if (nLatticeX * nLatticeY > 250000)
                return null;
        }

        bool[] abInside = new bool[nPoints];
        m_nGoodPoints = 0;
        for (i = 0; i < nPoints; i++)
        {
            pPoint = m_pPointSet.GetPoint(i);
            abInside[i] = pPoint.m_dXValue >= m_dMinX && pPoint.m_dXValue <= m_dMaxX && pPoint.m_dYValue >= m_dMinY && pPoint.m_dYValue <= m_dMaxY;
            if (abInside[i])
                m_nGoodPoints++;
        }

        for (row = 0; row < nLatticeY; row++)
        {
            for (col = 0; col < nLatticeX; col++)
            {
                cx = m_dMinX + col * dIncX;
                cy = m_dMinY + row * dIncY;
                if (m_nScanType == STAC_SCAN_TYPE.STAC_SCAN_TYPE_TRIANGULAR)
                {
                    if (m_bXIsMajor && row % 2 == 1)
                        cx += dIncX * 0.5;
                    else if (!m_bXIsMajor && col % 2 == 1)
                        cy += dIncY * 0.5;
                }
                List<uint> aInside = new List<uint>();
                for (i = 0; i < nPoints; i++)
                {
                    if (abInside[i] && m_pPointSet.GetPoint(i).Distance(cx, cy) <= m_dActiveRadius)
                        aInside.Add(i);
                }
                if (aInside.Count > 0 && aInside.Count >= m_nMinPointPerCluster)
                    m_pSetHits.Enqueue(new CSet(aInside));
            }
        }
        return SortEllipses();
    }

    /// <summary>
    /// One ResultCluster per ellipse, with its axes at dEllipseStdDev standard deviations and its
    /// lengths, area and density in the output unit; also its table row, ellipse (ST...) and hull
    /// (CST...) where those were asked for. The files are closed afterwards.
    /// </summary>
    protected void SaveClusters(CStacResult pResult)
    {
        double dRotation = 0, dXAxis = 0, dYAxis = 0, dArea = 0, xMean = 0, yMean = 0, dWeight = 0;
        m_pClusters = new ResultCluster[pResult.nCount];
        for (int k = 0; k < pResult.nCount; k++)
        {
            CStdDevEllipse pEllipse = pResult.aEllipseArray[k];
            CPointSet pSet = pEllipse.GetPointSet();
            pEllipse.GetStdEllipse(ref dRotation, ref dXAxis, ref dYAxis, ref dArea);
            pSet.GetMean(ref xMean, ref yMean, ref dWeight);
            dXAxis = dXAxis * dEllipseStdDev;
            dYAxis = dYAxis * dEllipseStdDev;

            ResultCluster pCluster = new ResultCluster();
            pCluster.nOrder = 1;
            pCluster.nCluster = (uint)k + 1;
            pCluster.dMeanX = xMean;
            pCluster.dMeanY = yMean;
            pCluster.dAngle = dRotation / 0.01745329251994;
            pCluster.dXAxis = dXAxis / dConversion;
            pCluster.dYAxis = dYAxis / dConversion;
            pCluster.dArea = dArea * dEllipseStdDev * dEllipseStdDev / (dConversion * dConversion);
            pCluster.nPoints = pSet.GetPointCount();
            pCluster.dDensity = pCluster.dArea > 0 ? pCluster.nPoints / pCluster.dArea : 0;
            m_pClusters[k] = pCluster;

            if (m_pDbfFile != null)
            {
                m_pDbfFile.WriteIntegerAttribute(k, 0, k + 1);
                m_pDbfFile.WriteDoubleAttribute(k, 1, xMean);
                m_pDbfFile.WriteDoubleAttribute(k, 2, yMean);
                m_pDbfFile.WriteDoubleAttribute(k, 3, pCluster.dAngle);
                m_pDbfFile.WriteDoubleAttribute(k, 4, pCluster.dXAxis);
                m_pDbfFile.WriteDoubleAttribute(k, 5, pCluster.dYAxis);
                m_pDbfFile.WriteDoubleAttribute(k, 6, pCluster.dArea);
                m_pDbfFile.WriteIntegerAttribute(k, 7, (int)pCluster.nPoints);
                m_pDbfFile.WriteDoubleAttribute(k, 8, pCluster.dDensity);
            }
            if (pSdeOutput != null)
            {
                using (CUtilsEllipse pShape = new CUtilsEllipse(dXAxis * 2, dYAxis * 2, xMean, yMean, pCluster.dAngle))
                {
                    if (m_pPointSet.GetDistanceType() == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL)
                        pShape.SetConvertFlag(xMean, yMean);
                    if (pShape.ComputePoints(100, string.Format("Ell{0:G}", k + 1)))
                        pShape.saveToFile(pSdeOutput, (int)pCluster.nPoints);
                }
            }
            if (hulloutput != null)
            {
                using (CUtilsConvexHull pHull = new CUtilsConvexHull(pSet, string.Format("Hull{0:G}", k + 1)))
                    pHull.saveToFile(hulloutput, (int)pCluster.nPoints);
            }
        }
        if (pSdeOutput != null)
            pSdeOutput.close();
        if (hulloutput != null)
            hulloutput.close();
    }

    /// <summary>
    /// Orders ellipses[first..last] by point count, largest first. An empty range comes with last
    /// at uint.MaxValue and is left alone.
    /// </summary>
    protected void SortEllipseRange(CStdDevEllipse[] ellipses, uint first, uint last)
    {
        uint i, j;
        CStdDevEllipse tmp;

        if (last == uint.MaxValue)
            return;
        for (i = first + 1; i <= last; i++)
        {
            tmp = ellipses[i];
            j = i;
            while (j > first && ellipses[j - 1].GetPointSet().GetPointCount() < tmp.GetPointSet().GetPointCount())
            {
                ellipses[j] = ellipses[j - 1];
                j--;
            }
            ellipses[j] = tmp;
        }
    }
}
