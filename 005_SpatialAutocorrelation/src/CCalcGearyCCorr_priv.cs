using System;
using System.Collections.Generic;
using Utilities;

public partial class CCalcGearyCCorr
{
    // Pair distances of the first pass, kept for independent (equal-count) intervals.
    private List<double> m_adPairDistances;

    /// <summary>
    /// Takes the pairs right of the diagonal once each. State 0 finds the largest distance; state 1
    /// adds each pair into its bin, state 2 into the bins of the current simulation.
    /// </summary>
    protected unsafe virtual void ProcessDistanceRow(CRowIteratorParam pParam)
    {
        uint i = pParam.m_nRow;
        uint j;
        double d, w, dDiff;
        double dZi = m_pPointSet.GetPoint(i).m_dIntensity;
        G_BIN* pBin;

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
            dDiff = dZi - m_pPointSet.GetPoint(j).m_dIntensity;
            pBin->nPairs++;
            pBin->dSumW += w;
            pBin->dSum += w * dDiff * dDiff;
        }
    }

    /// <summary>
    /// C of each bin: (n-1) times the weighted mean squared difference of the pairs, over twice n
    /// times the variance.
    /// </summary>
    private unsafe double[] ComputeBins(G_BIN* pBins)
    {
        double[] adC = new double[m_nBins];
        for (uint k = 0; k < m_nBins; k++)
        {
            adC[k] = (count - 1.0) * pBins[k].dSum / (2.0 * pBins[k].dSumW * count * zvariance);
        }
        return adC;
    }

    /// <summary>
    /// Lays the bins over the distance range, sums the pairs into them and computes C; with
    /// simulations, each run's C gives the envelopes. The point set keeps its own intensities.
    /// </summary>
    protected unsafe virtual void PerformFinalCalculations()
    {
        int s;
        uint k;
        zvariance = m_pPointSet.getVarianceI();
        m_dMaxDistancePtSet = m_dMaxDistance * dFactor;
        m_aBinDistance = CCorrelogramBins.GetLimits(m_nBins, m_dMaxDistance, m_adPairDistances, dFactor);
        m_adPairDistances = null;
        m_apBins = (G_BIN*)CCorrelogramBins.Allocate(m_nBins, sizeof(G_BIN));
        m_nState = 1;
        CDistanceMatrix pDistMatrix = CDistanceMatrix.GetMatrix(m_pPointSet, m_pPointSet);
        ProcessDistanceRows(pDistMatrix);
        pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
        m_aGearyCB = ComputeBins(m_apBins);

        if (m_nMaxSimulations > 0)
        {
            double[][] aadSim = new double[m_nMaxSimulations][];
            isSimRun = true;
            m_nState = 2;
            m_aadSimResults = (G_BIN**)CCorrelogramBins.Allocate((uint)m_nMaxSimulations, sizeof(G_BIN*));
            for (s = 0; s < m_nMaxSimulations; s++)
            {
                m_nCurrentSimulation = s;
                m_aadSimResults[s] = (G_BIN*)CCorrelogramBins.Allocate(m_nBins, sizeof(G_BIN));
                StartSimulation();
                aadSim[s] = ComputeBins(m_aadSimResults[s]);
            }
            for (k = 0; k < count; k++)
                m_pPointSet.GetPoint(k).m_dIntensity = intensity[k];
            simPercentile = CCorrelogramBins.GetEnvelopes(aadSim);
            m_aGearyCBMin = CCorrelogramBins.GetRow(simPercentile, 0, m_nBins);
            m_aGearyCBMax = CCorrelogramBins.GetRow(simPercentile, 1, m_nBins);
            m_aGearyCB99PctLow = CCorrelogramBins.GetRow(simPercentile, 2, m_nBins);
            m_aGearyCB95PctLow = CCorrelogramBins.GetRow(simPercentile, 3, m_nBins);
            m_aGearyCB95PctHigh = CCorrelogramBins.GetRow(simPercentile, 4, m_nBins);
            m_aGearyCB99PctHigh = CCorrelogramBins.GetRow(simPercentile, 5, m_nBins);
        }
        CCorrelogramBins.Report(cresult, "C", m_aBinDistance, m_aGearyCB, simPercentile);
    }

    /// <summary>
    /// Frees the bins, the simulation results and the envelopes; a second call does nothing.
    /// </summary>
    public unsafe virtual void CleanUp()
    {
        CCorrelogramBins.Free(m_apBins, (void**)m_aadSimResults, m_nMaxSimulations, simPercentile);
        m_apBins = null;
        m_aadSimResults = null;
        simPercentile = null;
    }
}
