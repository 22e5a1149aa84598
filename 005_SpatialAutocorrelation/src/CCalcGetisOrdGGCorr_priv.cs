using System;
using Utilities;

public partial class CCalcGetisOrdGGCorr
{
    /// <summary>
    /// Takes the pairs right of the diagonal once each. State 0 finds the largest distance; state 1
    /// adds each pair's product of intensities into its bin and every pair's into the total, state
    /// 2 into the bins of the current simulation.
    /// </summary>
    protected unsafe virtual void ProcessDistanceRow(CRowIteratorParam pParam)
    {
        uint i = pParam.m_nRow;
        uint j;
        double d, w, dProduct;
        double dZi = m_pPointSet.GetPoint(i).m_dIntensity;
        GO_BIN* pBin;

        for (j = i + 1; j < pParam.m_nColumns; j++)
        {
            d = pParam.m_adValues[j];
            if (m_nState == 0)
            {
                m_dMaxDistance = Math.Max(m_dMaxDistance, d);
                continue;
            }
            pBin = (m_nState == 1 ? m_apBins : m_aadSimResults[m_nCurrentSimulation]) + CCorrelogramBins.Find(m_aBinDistance, d * dFactor);
            w = CCorrelogramBins.Weight(isAdjSmall, m_dLowValue, d);
            dProduct = dZi * m_pPointSet.GetPoint(j).m_dIntensity;
            pBin->nPairs++;
            pBin->dSumW += w;
            pBin->dSum += w * dProduct;
            if (m_nState == 1)
            {
                m_dTotalGDenom += dProduct;
            }
        }
    }

    /// <summary>
    /// G of each bin: its pairs' weighted products of intensities over the products of all pairs.
    /// </summary>
    private unsafe double[] ComputeBins(GO_BIN* pBins)
    {
        double[] adG = new double[m_nBins];
        for (uint k = 0; k < m_nBins; k++)
        {
            adG[k] = pBins[k].dSum / m_dTotalGDenom;
        }
        return adG;
    }

    /// <summary>
    /// Lays equal bins over the distance range, sums the pairs into them and computes G; with
    /// simulations, each run's G gives the envelopes. The point set keeps its own intensities.
    /// </summary>
    protected unsafe virtual void PerformFinalCalculations()
    {
        int s;
        uint k;
        m_dMaxDistancePtSet = m_dMaxDistance * dFactor;
        m_aBinDistance = CCorrelogramBins.GetLimits(m_nBins, m_dMaxDistance, null, dFactor);
        m_apBins = (GO_BIN*)CCorrelogramBins.Allocate(m_nBins, sizeof(GO_BIN));
        m_nState = 1;
        CDistanceMatrix pDistMatrix = CDistanceMatrix.GetMatrix(m_pPointSet, m_pPointSet);
        ProcessDistanceRows(pDistMatrix);
        pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
        m_aGetisOrdGB = ComputeBins(m_apBins);

        if (m_nMaxSimulations > 0)
        {
            double[][] aadSim = new double[m_nMaxSimulations][];
            isSimRun = true;
            m_nState = 2;
            m_aadSimResults = (GO_BIN**)CCorrelogramBins.Allocate((uint)m_nMaxSimulations, sizeof(GO_BIN*));
            for (s = 0; s < m_nMaxSimulations; s++)
            {
                m_nCurrentSimulation = s;
                m_aadSimResults[s] = (GO_BIN*)CCorrelogramBins.Allocate(m_nBins, sizeof(GO_BIN));
                StartSimulation();
                aadSim[s] = ComputeBins(m_aadSimResults[s]);
            }
            for (k = 0; k < count; k++)
                m_pPointSet.GetPoint(k).m_dIntensity = intensity[k];
            simPercentile = CCorrelogramBins.GetEnvelopes(aadSim);
            m_aGetisOrdGBMin = CCorrelogramBins.GetRow(simPercentile, 0, m_nBins);
            m_aGetisOrdGBMax = CCorrelogramBins.GetRow(simPercentile, 1, m_nBins);
            m_aGetisOrdGB99PctLow = CCorrelogramBins.GetRow(simPercentile, 2, m_nBins);
            m_aGetisOrdGB95PctLow = CCorrelogramBins.GetRow(simPercentile, 3, m_nBins);
            m_aGetisOrdGB95PctHigh = CCorrelogramBins.GetRow(simPercentile, 4, m_nBins);
            m_aGetisOrdGB99PctHigh = CCorrelogramBins.GetRow(simPercentile, 5, m_nBins);
        }
        CCorrelogramBins.Report(cresult, "G", m_aBinDistance, m_aGetisOrdGB, simPercentile);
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
