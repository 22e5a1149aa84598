using System;
using System.Collections.Generic;
using Utilities;

/// <summary>
/// What the Moran, Geary and Getis-Ord correlograms share: the bins' upper limits, the bin of a
/// distance, the weight of a pair, the simulation envelopes and the report table.
/// </summary>
public static class CCorrelogramBins
{
    // Fractions of the sorted simulation values in the six envelope rows: minimum, maximum,
    // 0.5%, 2.5%, 97.5% and 99.5%.
    private static readonly double[] s_adFractions = { 0.0, 1.0, 0.005, 0.025, 0.975, 0.995 };

    /// <summary>
    /// Upper limits of nBins bins, in the output unit: equal widths up to dMax, or, given the pair
    /// distances, limits that put equal numbers of pairs in each bin.
    /// </summary>
    public static double[] GetLimits(uint nBins, double dMax, List<double> adPairs, double dFactor)
    {
        double[] adLimits = new double[nBins];
        uint k;
        if (adPairs != null)
        {
            adPairs.Sort();
        }
        for (k = 0; k < nBins; k++)
        {
            if (adPairs != null && adPairs.Count > 0)
            {
                adLimits[k] = adPairs[Math.Max(0, (int)((k + 1) * (long)adPairs.Count / nBins) - 1)] * dFactor;
            }
            else
            {
                adLimits[k] = dMax * (k + 1) / nBins * dFactor;
            }
        }
        return adLimits;
    }

    /// <summary>
    /// The first bin whose upper limit is at or above the distance; the last bin past them all.
    /// </summary>
    public static int Find(double[] adLimits, double dDistance)
    {
        int k = Array.BinarySearch(adLimits, dDistance);
        if (k < 0)
        {
            k = ~k;
        }
        while (k > 0 && adLimits[k - 1] >= dDistance)
        {
            k--;
        }
        return Math.Min(k, adLimits.Length - 1);
    }

    /// <summary>
    /// A pair in a bin counts once; with the small-distance adjustment it counts low / (low + d),
    /// as in CSapdAdjIterator, and an undefined weight (0/0) counts nothing.
    /// </summary>
    public static double Weight(bool bAdjust, double dLowValue, double dDistance)
    {
        double dWeight = bAdjust ? dLowValue / (dLowValue + dDistance) : 1.0;
        return Module1._finite(dWeight) == 0 ? 0.0 : dWeight;
    }

    /// <summary>
    /// n zeroed items of the given size, freed with Module1.delete.
    /// </summary>
    public static unsafe void* Allocate(uint n, int nSize)
    {
        long nBytes = (long)n * nSize;
        byte* p = (byte*)Module1.@new(nBytes);
        for (long i = 0; i < nBytes; i++)
        {
            p[i] = 0;
        }
        return p;
    }

    /// <summary>
    /// The six envelope rows (see s_adFractions) of each bin's values over the simulations
    /// [simulation][bin].
    /// </summary>
    public static unsafe double** GetEnvelopes(double[][] aadValues)
    {
        int nSims = aadValues.Length;
        int nBins = aadValues[0].Length;
        double** ppRows = (double**)Allocate(6, sizeof(double*));
        double[] adSorted = new double[nSims];
        int r, k, s, n;
        for (r = 0; r < 6; r++)
        {
            ppRows[r] = (double*)Allocate((uint)nBins, sizeof(double));
        }
        for (k = 0; k < nBins; k++)
        {
            for (s = 0; s < nSims; s++)
            {
                adSorted[s] = aadValues[s][k];
            }
            Array.Sort(adSorted);
            for (r = 0; r < 6; r++)
            {
                // The same number of values is cut off below a low bound as above its high bound.
                double f = s_adFractions[r];
                n = (int)((f < 0.5 ? f : 1.0 - f) * nSims);
                ppRows[r][k] = adSorted[f < 0.5 ? n : nSims - 1 - n];
            }
        }
        return ppRows;
    }

    /// <summary>
    /// Frees a run's bins, the bins of its nSims simulations and the six envelope rows.
    /// </summary>
    public static unsafe void Free(void* pBins, void** ppSimBins, int nSims, double** ppEnvelopes)
    {
        int i;
        Module1.delete(pBins);
        if (ppSimBins != null)
        {
            for (i = 0; i < nSims; i++)
                Module1.delete(ppSimBins[i]);
            Module1.delete(ppSimBins);
        }
        if (ppEnvelopes != null)
        {
            for (i = 0; i < 6; i++)
                Module1.delete(ppEnvelopes[i]);
            Module1.delete(ppEnvelopes);
        }
    }

    public static unsafe double[] GetRow(double** ppRows, int r, uint n)
    {
        double[] ad = new double[n];
        for (uint k = 0; k < n; k++)
        {
            ad[k] = ppRows[r][k];
        }
        return ad;
    }

    /// <summary>
    /// One line per bin: its upper distance and statistic, and with simulations their envelopes.
    /// </summary>
    public static unsafe void Report(CResult cresult, string sName, double[] adDistance, double[] adValue, double** ppEnvelopes)
    {
        cresult.AddReport("    Distance intervals .........:  {0:D}", new object[] { adDistance.Length });
        cresult.AddReport("");
        cresult.AddReport(ppEnvelopes == null
            ? String.Format("    Bin        Distance {0,12}", sName)
            : String.Format("    Bin        Distance {0,12}          Min          Max         0.5%         2.5%        97.5%        99.5%", sName));
        for (int k = 0; k < adDistance.Length; k++)
        {
            string sLine = String.Format("    {0,3} {1,15:F6} {2,12:F6}", k + 1, adDistance[k], adValue[k]);
            for (int r = 0; ppEnvelopes != null && r < 6; r++)
            {
                sLine += String.Format(" {0,12:F6}", ppEnvelopes[r][k]);
            }
            cresult.AddReport(sLine);
        }
        cresult.AddReport("");
        cresult.AddReportTime("    End time ...................:  ");
    }
}
