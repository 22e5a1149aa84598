using System;
using System.Collections.Generic;
using Utilities;

public partial class CCalcMoranCorrelogram
{
    // Pair distances of the first pass, kept for independent (equal-count) intervals.
    protected List<double> m_adPairDistances;

    /// <summary>
    /// Takes the pairs right of the diagonal once each. State 0 finds the largest distance; state 1
    /// adds each pair into its bin, state 2 into the bins of the current simulation.
    /// </summary>
    unsafe protected virtual void ProcessDistanceRow(CRowIteratorParam pParam)
    {
        uint i = pParam.m_nRow;
        uint j;
        double d, w;
        double dZi = m_pPointSet.GetPoint(i).m_dIntensity - zmean;
        DistanceBin* pBin;

        if (m_nState == 0 && i == 0)
        {
            m_adPairDistances = m_bIndInt ? new List<double>() : null;
        }
        for (j = i + 1; j < pParam.m_nColumns; j++)
        {
            d = pParam.m_adValues[j];
            if (m_nState == 0)
            {
                m_dMaxDistance = Math.Max(m_dMaxDistance, d);
                if (m_bIndInt)
                    m_adPairDistances.Add(d);
                continue;
            }
            pBin = (m_nState == 1 ? m_apBins : m_aadSimResults[m_nCurrentSimulation]) + CCorrelogramBins.Find(m_aBinDistance, d * dFactor);
            w = CCorrelogramBins.Weight(isAdjSmall, m_dLowValue, d);
            pBin->nPairs++;
            pBin->dSumW += w;
            pBin->dSum += w * dZi * (m_pPointSet.GetPoint(j).m_dIntensity - zmean);
        }
    }

    /// <summary>
    /// I of each bin: the weighted mean product of the pairs' deviations over the variance.
    /// </summary>
    unsafe protected double[] ComputeBins(DistanceBin* pBins)
    {
        double[] adI = new double[m_nBins];
        for (uint k = 0; k < m_nBins; k++)
        {
            adI[k] = pBins[k].dSum / (pBins[k].dSumW * zvariance);
        }
        return adI;
    }

    /// <summary>
    /// Lays the bins over the distance range, sums the pairs into them and computes I; with
    /// simulations, each run's I gives the envelopes. The point set keeps its own intensities.
    /// </summary>
    unsafe protected virtual void PerformFinalCalculations()
    {
        int s;
        uint k;
        m_dMaxDistanceMoranCorr = m_dMaxDistance * dFactor;
        m_aBinDistance = CCorrelogramBins.GetLimits(m_nBins, m_dMaxDistance, m_adPairDistances, dFactor);
        m_adPairDistances = null;
        m_apBins = (DistanceBin*)CCorrelogramBins.Allocate(m_nBins, sizeof(DistanceBin));
        m_nState = 1;
        CDistanceMatrix pDistMatrix = CDistanceMatrix.GetMatrix(m_pPointSet, m_pPointSet);
        ProcessDistanceRows(pDistMatrix);
        pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
        m_aMoranIB = ComputeBins(m_apBins);

        if (m_nMaxSimulations > 0)
        {
            double[][] aadSim = new double[m_nMaxSimulations][];
            isSimRun = true;
            m_nState = 2;
            m_aadSimResults = (DistanceBin**)CCorrelogramBins.Allocate((uint)m_nMaxSimulations, sizeof(DistanceBin*));
            for (s = 0; s < m_nMaxSimulations; s++)
            {
                m_nCurrentSimulation = s;
                m_aadSimResults[s] = (DistanceBin*)CCorrelogramBins.Allocate(m_nBins, sizeof(DistanceBin));
                StartSimulation();
                aadSim[s] = ComputeBins(m_aadSimResults[s]);
            }
            for (k = 0; k < count; k++)
                m_pPointSet.GetPoint(k).m_dIntensity = intensity[k];
            simPercentile = CCorrelogramBins.GetEnvelopes(aadSim);
            m_aMoranIBMin = CCorrelogramBins.GetRow(simPercentile, 0, m_nBins);
            m_aMoranIBMax = CCorrelogramBins.GetRow(simPercentile, 1, m_nBins);
            m_aMoranIB99PctLow = CCorrelogramBins.GetRow(simPercentile, 2, m_nBins);
            m_aMoranIB95PctLow = CCorrelogramBins.GetRow(simPercentile, 3, m_nBins);
            m_aMoranIB95PctHigh = CCorrelogramBins.GetRow(simPercentile, 4, m_nBins);
            m_aMoranIB99PctHigh = CCorrelogramBins.GetRow(simPercentile, 5, m_nBins);
        }
        CCorrelogramBins.Report(cresult, "I", m_aBinDistance, m_aMoranIB, simPercentile);
    }
}
