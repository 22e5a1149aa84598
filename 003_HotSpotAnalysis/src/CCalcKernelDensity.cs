/*
 * Computes a kernel density value for every reference point from its distances to a location point
 * set, either the primary or the secondary set, then rescales the values and writes them out as a
 * grid. Initialize must run first: it resolves bandwidth, units and the weight and intensity
 * options, sizes m_adResultArray to the reference point count and builds the distance matrix.
 * PerformCalculations then runs two passes. The row pass stores each reference point's raw density
 * and accumulates their sum in m_dSampleSize, and the final pass normalises by the chosen
 * calculation method before SaveGrid. The static getDensity and AdaptInterval hold the kernel
 * arithmetic and are also called by the clustering class.
 */
using System;
using System.Runtime.InteropServices;
using Utilities;
using Interpolation;

public partial class CCalcKernelDensity
{
    /// <summary>
    /// One density per reference point, indexed by matrix row.
    /// </summary>
    protected double[] m_adResultArray;
    protected KERNEL_DENSITY_CALC m_nMethod;
    protected KERNEL_SINGLE_CALC m_nCalculationMethod;
    protected KERNEL_BANDWIDTH m_nBandwidth;
    /// <summary>
    /// Fixed bandwidth, already scaled into the location set's distance units.
    /// </summary>
    protected double m_dInterval;
    /// <summary>
    /// Number of nearest locations an adaptive bandwidth must cover; AdaptInterval truncates it to
    /// a whole number.
    /// </summary>
    protected double m_dMinSample;
    /// <summary>
    /// Sum of all raw densities from the row pass, used as the divisor for probabilities and
    /// absolute densities.
    /// </summary>
    protected double m_dSampleSize;
    /// <summary>
    /// Distance conversion for the output unit; the kernels divide distances and bandwidth by it
    /// before applying their formula.
    /// </summary>
    protected double m_dConversion;
    protected bool m_bUseWeight;
    protected bool m_bUseIntensity;
    protected CPointSet m_pRefPointSet;
    /// <summary>
    /// The set whose points the kernel sums over, chosen from the primary or secondary set by the
    /// kernel source.
    /// </summary>
    protected CPointSet m_pLocation;
    protected CPointSet m_pPrimaryPointSet;
    protected CPointSet m_pSecondaryPointSet;
    protected CPointSet pOldPointSet;
    protected CRowIterator m_pIterator;
    /// <summary>
    /// Unmanaged cache of cell areas in output units, filled by computeRelativeDensity on first use
    /// and freed at the start of each Initialize.
    /// </summary>
    protected unsafe double* adCellAreas;
    protected bool bSetMifHeader;
    protected string sMifHeader;
    public virtual unsafe void Initialize(CPointSet pPointSet, CPointSet pSecPointSet, CPointSet pRefPointSet, CCalcKernelDensityParams kDenParam)
    {
        COV_UNIT_TYPE nOrigUnit;
        COV_UNIT_TYPE nOrigOutUnit;
        double dScale;
        m_pPrimaryPointSet = pPointSet; m_pSecondaryPointSet = pSecPointSet; pOldPointSet = pPointSet;
        bSetMifHeader = false;
        m_nCalculationMethod = kDenParam.getCalculationMethod();

        nOrigUnit = kDenParam.getKernelSingleUnit();
        // dScale converts the bandwidth's unit and m_dConversion the output unit, both taken from
        // the primary set.
        dScale = pPointSet.getDistConversion(nOrigUnit);

        nOrigOutUnit = kDenParam.getKernelSingleOutUnit();
        m_dConversion = pPointSet.getDistConversion(nOrigOutUnit);

        m_nMethod = kDenParam.getKernelSingleMethod();
        m_nBandwidth = kDenParam.getKernelSingleBandwidth();
        m_dInterval = kDenParam.getKernelSingleInterval() *dScale;
        m_dMinSample = kDenParam.getKernelSingleMinSample();
        m_bUseWeight = kDenParam.getKernelSingleWeight();
        m_bUseIntensity = kDenParam.getKernelSingleIntensity();
        // Freeing the area cache and resetting the pointer make computeRelativeDensity rebuild it
        // for the new reference set; Marshal.FreeHGlobal ignores a zero pointer, so this also
        // works on the first call.
        m_adResultArray = null; Marshal.FreeHGlobal((IntPtr)adCellAreas); adCellAreas = null;
        m_pRefPointSet = pRefPointSet;
        m_dSampleSize = 0.0;

        // Any source other than primary selects the secondary set.
        if (kDenParam.getKernelSingleSource() == KERNEL_SOURCE.KERNEL_SOURCE_PRIMARY)
            m_pLocation = m_pPrimaryPointSet;
        else
            m_pLocation = m_pSecondaryPointSet;
        // Weight and intensity are dropped when the location set has no such data, whatever the
        // parameters asked for.
        if (m_pLocation.HasWeightData() !=true)
            m_bUseWeight = false;
        if (m_pLocation.HasIntensityData() !=true)
            m_bUseIntensity = false;
        uint pntCount = GetRowCount();
        m_adResultArray = new double[pntCount];
        // Matrix rows are reference points and columns are locations, so each row's distances line
        // up with m_pLocation's point order.
        m_pIterator = CDistanceMatrix.GetMatrix(m_pRefPointSet, m_pLocation);
    }
    /// <summary>
    /// Fills one result slot from a matrix row, using either an adaptive bandwidth for that row or
    /// the fixed one, and adds the value to the running sample size.
    /// </summary>
    public virtual unsafe void ProcessDistanceRow(CRowIteratorParam pParam)
    {
        uint nRow = pParam.m_nRow;
        double dInterval = 0.0;
        if (m_nBandwidth == KERNEL_BANDWIDTH.KERNEL_BANDWIDTH_ADAPTIVE)
            dInterval = AdaptInterval(pParam, m_dMinSample);
        else
            dInterval = m_dInterval;
        m_adResultArray[nRow] = getDensity(m_nMethod, m_pLocation, pParam.m_adValues, dInterval, m_dConversion, m_bUseWeight, m_bUseIntensity);
        m_dSampleSize = m_adResultArray[nRow] + m_dSampleSize;
    }
    /// <summary>
    /// Dispatches to the kernel named by method; an unrecognised method yields 0. Each kernel
    /// expects distances to hold one entry per point of loc, in the same order.
    /// </summary>
    public static unsafe double getDensity(KERNEL_DENSITY_CALC method, CPointSet loc, double* distances, double interval, double conversion, [MarshalAs(UnmanagedType.U1)] bool useweight, [MarshalAs(UnmanagedType.U1)] bool useintensity)
    {
        switch (method)
        {
            case KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_NORMAL:
                return NormalDensity(loc, distances, interval, conversion, useweight, useintensity);
            case KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM:
                return UniformDensity(loc, distances, interval, conversion, useweight, useintensity);
            case KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_QUARTIC:
                return QuarticDensity(loc, distances, interval, conversion, useweight, useintensity);
            case KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_TRIANGULAR:
                return TriangularDensity(loc, distances, interval, conversion, useweight, useintensity);
            case KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_NEGATIVE_EXP:
                return NegExpDensity(loc, distances, interval, conversion, useweight, useintensity);
        }
        return 0.0;
    }
    /// <summary>
    /// Picks a per-row bandwidth: the smallest multiple of a fixed step at which GetFrequency
    /// reaches the required sample count.
    /// </summary>
    public static unsafe double AdaptInterval(CRowIteratorParam pParam, double dMinSample)
    {
        double dInterval;
        // The sample count is dMinSample truncated, then capped at the column count, so it never
        // asks for more locations than the row has.
        uint nSample = (uint)dMinSample;
        uint nCols = pParam.m_nColumns;
        dInterval = 0.0;
        double* arr = (double*)pParam.GetSortedArray();
        // The step is the last sorted distance divided by 200: a last distance of 1000 gives steps
        // of 5, so the bandwidths tried are 5, 10, 15 and so on.
        double dStep = (arr[nCols - 1]) / 200.0;
        if (nSample > nCols)
            nSample = nCols;
        if (nSample > 0)
        {
            do
            {
                dInterval = dStep + dInterval;
            } while (pParam.GetFrequency(dInterval) < nSample);
        }
        // A bandwidth still at zero, as when the sample count is zero and the loop is skipped,
        // becomes 1.0.
        if (0.0 == dInterval)
            dInterval = 1.0;
        return dInterval;
    }
    /// <summary>
    /// The row pass must finish before the final pass, which reads m_dSampleSize and the filled
    /// result array.
    /// </summary>
    public virtual void PerformCalculations(int savetype, string fname)
    {
        PerformInitialCalculations();
        PerformFinalCalculations(savetype, fname);
    }
    /// <summary>
    /// Returns the result array itself, so it shows the last final pass, and any changes the caller
    /// makes land in this object.
    /// </summary>
    public virtual double[] getDensityValues()
    {
        return m_adResultArray;
    }
    public virtual uint getNumberOfDensityPoints()
    {
        return GetRowCount();
    }
    /// <summary>
    /// The header is used only for the map file types in SaveGrid.
    /// </summary>
    public void setMIFHeader(string header)
    {
        sMifHeader = header;
        bSetMifHeader = true;
    }
    /// <summary>
    /// After every row is processed, removePointSetFromMap is called for the reference and location
    /// pair the matrix was built from.
    /// </summary>
    protected virtual void PerformInitialCalculations()
    {
        ProcessDistanceRows((CDistanceMatrix)m_pIterator);
        ((CDistanceMatrix)m_pIterator).removePointSetFromMap(m_pRefPointSet, m_pLocation);
    }
    /// <summary>
    /// Rows are processed in index order, and every row goes through the virtual
    /// ProcessDistanceRow.
    /// </summary>
    protected virtual void ProcessDistanceRows(CDistanceMatrix pDistMatrix)
    {
        int i;
        uint nRows = pDistMatrix.GetRowCount();
        for (i = 0; i < nRows; i++)
        {
            CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)i);
            ProcessDistanceRow(pParam);
        }
    }
    protected virtual void PerformFinalCalculations(int m_filetype, string filename)
    {
        int i;
        uint rows = GetRowCount();
        switch (m_nCalculationMethod)
        {
            // Absolute density rescales the values to sum to the location set's total weight;
            // relative density also divides each by its cell's area; probability divides each by
            // the sample size, so the values sum to 1; other methods keep the raw densities.
            case KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_ABS_DENSITY:
                {
                    computeAbsoluteDensity(m_pLocation, m_adResultArray, m_dSampleSize, m_bUseWeight, m_bUseIntensity);
                }
                break;
            case KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_REL_DENSITY:
                {
                    computeAbsoluteDensity(m_pLocation, m_adResultArray, m_dSampleSize, m_bUseWeight, m_bUseIntensity);
                    computeRelativeDensity(m_adResultArray);
                }
                break;
            case KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_PROBABILITY:
                {
                    for (i = 0; i < rows; i++)
                        m_adResultArray[i] = m_adResultArray[i] / m_dSampleSize;
                }
                break;
            default:
                break;
        }
        // Output always follows the reference point set's layout, whatever the calculation method.
        SaveGrid(m_filetype, filename, this.m_pRefPointSet, m_adResultArray);
    }
    /// <summary>
    /// Writes one value per reference point: for the map file types (2, 4, 8, 10) a polygon of
    /// each point's cell through CFilePseudoGrid, for 32 and 128 an ASCII grid through CFileGrid;
    /// type 0 writes nothing.
    /// </summary>
    protected virtual void SaveGrid(int m_filetype, string filename, CPointSet pGrid, double[] adValues)
    {
        if (m_filetype == 32 || m_filetype == 128)
        {
            CFileGrid pFile = new CFileGrid();
            pFile.SetOutputType((uint)m_filetype);
            pFile.Write(filename, pGrid, adValues);
            pFile.Dispose();
        }
        else if (m_filetype == 2 || m_filetype == 4 || m_filetype == 8 || m_filetype == 10)
        {
            CFileOutput pOut = new CFileOutput("KDE", filename, m_filetype);
            // The header is set on the output before the pseudo grid wraps it, and only after
            // setMIFHeader has been called.
            if (bSetMifHeader)
                pOut.setMifHeader(sMifHeader);
            CFilePseudoGrid pFile = new CFilePseudoGrid(pOut);
            pFile.Write(pGrid, adValues);
            pFile.Close();
        }
    }
    /// <summary>
    /// One row per reference point; this sizes the result array and bounds every normalising loop.
    /// </summary>
    protected virtual uint GetRowCount()
    {
        return m_pRefPointSet.GetPointCount();
    }
    /// <summary>
    /// The third value GetMean writes, under the same weight and intensity options, is the total;
    /// dividing each density by samplesize over that total makes the values sum to it. Example:
    /// sample size 40 and total 200 give a ratio of 0.2, so a density of 2 becomes 10.
    /// </summary>
    protected virtual void computeAbsoluteDensity(CPointSet location, double[] res, double samplesize, [MarshalAs(UnmanagedType.U1)] bool useweight, [MarshalAs(UnmanagedType.U1)] bool useintensity)
    {
        int i;
        double dTotalWeight = 0.0;
        double dMeanX = 0.0, dMeanY = 0.0;
        location.GetMean(ref dMeanX, ref dMeanY, ref dTotalWeight, useweight, useintensity);  
        dTotalWeight = samplesize / dTotalWeight;
        uint rows = GetRowCount();
        for (i = 0; i < rows; i++)
            res[i] = res[i] / dTotalWeight;
    }
    /// <summary>
    /// Divides each density by its cell's area, building the area cache once per Initialize from
    /// the reference set's cells.
    /// </summary>
    protected virtual unsafe void computeRelativeDensity(double[] res)
    {
        uint i, nCells, rows;
        CSpatialPoint pCel;
        CPointSet pCel2;
        if (IntPtr.Zero == (IntPtr)(adCellAreas))
        {
            pCel2 = m_pRefPointSet.getCells();
            nCells = pCel2.GetPointCount();
            // When the cells don't match the rows one to one, the method returns early, no cache
            // is kept, and the values stay absolute densities.
            if (nCells != GetRowCount())
                return;
            // Areas from calcArea are divided by the conversion squared to put them in squared
            // output units; with a conversion of 1000, an area of 2,000,000 becomes 2.
            double dScale = m_dConversion;
            double dScale2 = dScale * dScale;
            // One double per cell; the buffer is kept until the next Initialize.
            adCellAreas = (double*)Marshal.AllocHGlobal((int)(nCells * sizeof(double)));
            for (i = 0; i < nCells; i++)
            {
                pCel = pCel2.GetPoint(i);
                adCellAreas[i] = pCel2.calcArea(pCel.m_dXValue, pCel.m_dYValue, pCel.m_dWeight, pCel.m_dIntensity) / dScale2;
            }
        }
        rows = GetRowCount();
        for (i = 0; i < rows; i++)
            res[i] = res[i] / adCellAreas[i];
    }
        /// <summary>
        /// Gaussian kernel with the bandwidth as standard deviation, summed over every location
        /// with no cutoff. dConst is 2(h/c)², each term is exp(-(d/c)²/dConst), and the sum is
        /// divided by π·dConst, with π taken as 3.1415927. Example: with h/c of 1, dConst is 2 and
        /// a location at d/c of 1 adds exp(-0.5), about 0.607.
        /// </summary>
        private static unsafe double NormalDensity(
            CPointSet pLoc,
            double* pDistRow,
            double dInterval,
            double dConversion,
            [MarshalAs(UnmanagedType.U1)] bool bUseWeight,
            [MarshalAs(UnmanagedType.U1)] bool bUseIntensity)
        {
            uint iLoc;
            double dSum;
            uint nLocations = pLoc.GetPointCount();
            dSum = 0.0;
            double dConst = Math.Pow(dInterval / dConversion, 2) * 2;
            // The four branches here and in the other kernels share one formula and differ only in
            // whether each term is multiplied by the location's weight, intensity, both or
            // neither.
            if (bUseWeight)
            {
                if (bUseIntensity)
                    for (iLoc = 0; iLoc < nLocations; ++iLoc)
                    {
                        CSpatialPoint pCurLoc = pLoc.GetPoint(iLoc);
                        dSum = Math.Exp(-(Math.Pow(pDistRow[iLoc] / dConversion, 2) / dConst)) * pCurLoc.m_dWeight * pCurLoc.m_dIntensity + dSum;
                    }
                else
                    for (iLoc = 0; iLoc < nLocations; ++iLoc)
                    {
                        CSpatialPoint pCurLoc = pLoc.GetPoint(iLoc);
                        dSum = Math.Exp(-(Math.Pow(pDistRow[iLoc] / dConversion, 2) / dConst)) * pCurLoc.m_dWeight + dSum;
                    }
            }
            else
                if (bUseIntensity)
                    for (iLoc = 0; iLoc < nLocations; ++iLoc)
                    {
                        CSpatialPoint pCurLoc = pLoc.GetPoint(iLoc);
                        dSum = Math.Exp(-(Math.Pow(pDistRow[iLoc] / dConversion, 2) / dConst)) * pCurLoc.m_dIntensity + dSum;
                    }
                else
                    for (iLoc = 0; iLoc < nLocations; ++iLoc)
                        dSum = Math.Exp(-(Math.Pow(pDistRow[iLoc] / dConversion, 2) / dConst)) + dSum;
            return dSum / (dConst * 3.1415927);
        }
        /// <summary>
        /// Only locations within the bandwidth count; each adds (1 - d²/h²)² in converted units,
        /// and the sum is multiplied by 3/(π h²). Example: a location at half the bandwidth adds
        /// 0.75², or 0.5625.
        /// </summary>
        private static unsafe double QuarticDensity(
            CPointSet pLoc,
            double* pDistRow,
            double dInterval,
            double dConversion,
            [MarshalAs(UnmanagedType.U1)] bool bUseWeight,
            [MarshalAs(UnmanagedType.U1)] bool bUseIntensity)
        {
            double dDist, dInter2, dDen, dInter, dSum;
            uint iLoc;
            uint nLocations = pLoc.GetPointCount();
            dSum = 0.0;
            dInter = dInterval / dConversion;
            dInter2 = Math.Pow(dInter, 2);
            if (bUseWeight)
            {
                if (bUseIntensity)
                    for (iLoc = 0; iLoc < nLocations; ++iLoc)
                    {
                        dDist = Math.Abs(pDistRow[iLoc] / dConversion);
                        // The cutoff is strictly greater-than, so a location exactly at the
                        // bandwidth passes the test but adds zero.
                        if (dDist > dInter) continue;
                        CSpatialPoint pCurLoc = pLoc.GetPoint(iLoc);
                        dSum = Math.Pow(1 - Math.Pow(dDist, 2) / dInter2, 2) * pCurLoc.m_dWeight * pCurLoc.m_dIntensity + dSum;
                    }
                else
                    for (iLoc = 0; iLoc < nLocations; ++iLoc)
                    {
                        dDist = Math.Abs(pDistRow[iLoc] / dConversion);
                        if (dDist > dInter) continue;
                        CSpatialPoint pCurLoc = pLoc.GetPoint(iLoc);
                        dSum = Math.Pow(1 - Math.Pow(dDist, 2) / dInter2, 2) * pCurLoc.m_dWeight + dSum;
                    }
            }
            else
                if (bUseIntensity)
                    for (iLoc = 0; iLoc < nLocations; ++iLoc)
                    {
                        dDist = Math.Abs(pDistRow[iLoc] / dConversion);
                        if (dDist > dInter) continue;
                        CSpatialPoint pCurLoc = pLoc.GetPoint(iLoc);
                        dSum = Math.Pow(1 - Math.Pow(dDist, 2) / dInter2, 2) * pCurLoc.m_dIntensity + dSum;
                    }
                else
                    for (iLoc = 0; iLoc < nLocations; ++iLoc)
                    {
                        dDist = Math.Abs(pDistRow[iLoc] / dConversion);
                        if (dDist > dInter) continue;
                        dSum = Math.Pow(1 - Math.Pow(dDist, 2) / dInter2, 2) + dSum;
                    }
            dDen = 3 / (dInter2 * 3.1415927);
            return dDen * dSum;
        }
        /// <summary>
        /// Each location within the bandwidth adds 0.25·(1 - d/h), and the sum is returned without
        /// area normalisation. Example: a location at half the bandwidth adds 0.125, and one at
        /// zero distance adds 0.25.
        /// </summary>
        private static unsafe double TriangularDensity(
            CPointSet loc,
            double* distances,
            double interval,
            double conversion,
            [MarshalAs(UnmanagedType.U1)] bool useweight,
            [MarshalAs(UnmanagedType.U1)] bool useintensity)
        {
            double dist, sum, inter;
            uint k;
            uint points = loc.GetPointCount();
            inter = interval / conversion;
            sum = 0.0;
            if (useweight)
            {
                if (useintensity)
                    for (k = 0; k < points; ++k)
                    {
                        dist = Math.Abs(distances[k] / conversion);
                        if (dist > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        sum = pCurLoc.m_dWeight * ((1 - dist / inter) * .25) * pCurLoc.m_dIntensity + sum;
                    }
                else
                    for (k = 0; k < points; ++k)
                    {
                        dist = Math.Abs(distances[k] / conversion);
                        if (dist > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        sum = pCurLoc.m_dWeight * ((1 - dist / inter) * .25) + sum;
                    }
            }
            else
                if (useintensity)
                    for (k = 0; k < points; ++k)
                    {
                        dist = Math.Abs(distances[k] / conversion);
                        if (dist > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        sum = pCurLoc.m_dIntensity * ((1 - dist / inter) * .25) + sum;
                    }
                else
                    for (k = 0; k < points; ++k)
                    {
                        dist = Math.Abs(distances[k] / conversion);
                        if (dist > inter) continue;
                        sum = (1 - dist / inter) * .25 + sum;
                    }
            return sum;
        }
        /// <summary>
        /// Sums the exponential weights below over the locations within the bandwidth and returns
        /// the raw sum; a location at a fifth of the bandwidth adds exp(-1), about 0.368.
        /// </summary>
        private static unsafe double NegExpDensity(
            CPointSet loc,
            double* distances,
            double interval,
            double conversion,
            [MarshalAs(UnmanagedType.U1)] bool useweight,
            [MarshalAs(UnmanagedType.U1)] bool useintensity)
        {
            double dist, sum, inter;
            uint k;
            uint points = loc.GetPointCount();
            inter = interval / conversion;
            sum = 0.0;
            if (useweight)
            {
                if (useintensity)
                    for (k = 0; k < points; ++k)
                    {
                        dist = Math.Abs(distances[k] / conversion);
                        if (dist > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        // The weight is exp(-5 d / h), under 1% at the bandwidth h, and locations
                        // beyond the bandwidth are cut off.
                        sum = Math.Exp(-5.0 * dist / inter) * pCurLoc.m_dWeight * pCurLoc.m_dIntensity + sum;
                    }
                else
                    for (k = 0; k < points; ++k)
                    {
                        dist = Math.Abs(distances[k] / conversion);
                        if (dist > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        sum = Math.Exp(-5.0 * dist / inter) * pCurLoc.m_dWeight + sum;
                    }
            }
            else
                if (useintensity)
                    for (k = 0; k < points; ++k)
                    {
                        dist = Math.Abs(distances[k] / conversion);
                        if (dist > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        sum = Math.Exp(-5.0 * dist / inter) * pCurLoc.m_dIntensity + sum;
                    }
                else
                    for (k = 0; k < points; ++k)
                    {
                        dist = Math.Abs(distances[k] / conversion);
                        if (dist > inter) continue;
                        sum = Math.Exp(-5.0 * dist / inter) + sum;
                    }
            return sum;
        }
        /// <summary>
        /// Every location within the bandwidth adds the same 0.1, whatever its distance, scaled by
        /// weight and intensity when these are enabled; the raw sum is returned. Example: 7
        /// unweighted locations inside the bandwidth give 0.7.
        /// </summary>
        private static unsafe double UniformDensity(
            CPointSet loc,
            double* distances,
            double interval,
            double conversion,
            [MarshalAs(UnmanagedType.U1)] bool useweight,
            [MarshalAs(UnmanagedType.U1)] bool useintensity)
        {
            double sum, inter;
            uint k;
            uint points = loc.GetPointCount();
            inter = interval / conversion;
            sum = 0.0;

            if (useweight)
            {
                if (useintensity)
                    for (k = 0; k < points; ++k)
                    {
                        // Distance and bandwidth are both divided by the conversion before the
                        // comparison.
                        if (Math.Abs(distances[k] / conversion) > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        sum = pCurLoc.m_dWeight * (1.0 / (10.0)) * pCurLoc.m_dIntensity + sum;
                    }
                else
                    for (k = 0; k < points; ++k)
                    {
                        if (Math.Abs(distances[k] / conversion) > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        sum = pCurLoc.m_dWeight * (1.0 / (10.0)) + sum;
                    }
            }
            else
                if (useintensity)
                    for (k = 0; k < points; ++k)
                    {
                        if (Math.Abs(distances[k] / conversion) > inter) continue;
                        CSpatialPoint pCurLoc = loc.GetPoint(k);
                        sum = pCurLoc.m_dIntensity * (1.0 / (10.0)) + sum;
                    }
                else
                    for (k = 0; k < points; ++k)
                    {
                        if (Math.Abs(distances[k] / conversion) > inter) continue;
                        sum = sum + (1.0 / (10.0));
                    }
            return sum;
        }

}
