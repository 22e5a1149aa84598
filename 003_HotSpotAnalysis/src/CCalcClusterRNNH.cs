/*
 * Estimates a kernel-density risk surface on a grid over the risk point set, turns each grid
 * cell's risk into a clustering threshold, and then runs the inherited nearest-neighbour
 * clustering with those per-cell thresholds. initialize must run first: it selects the risk data,
 * builds the grid, allocates aRisk and sets bAnalyzingRisk. While that flag is true, the row
 * iterator and row handler work on grid-to-risk-data distances, filling aRisk and dTotalRisk.
 * PerformFinalCalculations then clears the flag, converts aRisk in place to thresholds and reruns
 * the base passes, which now take the base paths. For first-order clusters getThreshold reads the
 * threshold of the grid cell that holds a point.
 */
using System;
using System.Runtime.InteropServices;
using Utilities;
using Interpolation;


public partial class CCalcClusterRNNH : CCalcClusterNNH
{
    /// <summary>
    /// Distance conversion factor for the kernel's output unit, passed to every density call in the
    /// risk pass.
    /// </summary>
    protected double dConversion;
    /// <summary>
    /// True from initialize until PerformFinalCalculations has built the thresholds; it routes each
    /// overridden pass either to the risk pass or to the base clustering.
    /// </summary>
    protected bool bAnalyzingRisk;
    protected CPointSet pGrid;
    protected CPointSet pRiskData;
    protected CPointSet m_pSecPointSet;
    /// <summary>
    /// One double per grid point, in the grid's point order: first the raw density from the risk
    /// pass, then the threshold computed from it.
    /// </summary>
    protected unsafe double* aRisk;
    /// <summary>
    /// Sum of all raw densities in aRisk, used to rescale them to the primary point count.
    /// </summary>
    protected double dTotalRisk;
    protected CRnnhParams m_pParams;
    protected CCalcKernelDensityParams m_pKernelDenParam;

    public virtual unsafe void initialize(
          CPointSet priPointSet,
          uint minPtsPerCluster,
          COV_UNIT_TYPE nOutputUnit,
          double srchRadiusSignificance,
          double noOfClusterMultiples,
          CPointSet secPointSet,
          CRnnhParams @params,
          CCalcKernelDensityParams kDenParam)
    {
        this.bAnalyzingRisk = true;
        this.m_bIsRNNH = true;

        m_pParams = @params;        // save risk params

        m_pKernelDenParam = kDenParam;      // save kernel density params

        this.m_pPointSet = priPointSet;

        this.m_pSecPointSet = secPointSet;

        // Sources other than primary or secondary leave pRiskData as it was; getRowIterator
        // resolves it again later, falling back to the primary set.
        KERNEL_SOURCE source = kDenParam.getKernelSingleSource();
        if (source == KERNEL_SOURCE.KERNEL_SOURCE_PRIMARY)
            this.pRiskData = priPointSet;
        else if (source == KERNEL_SOURCE.KERNEL_SOURCE_SECONDARY)
            this.pRiskData = secPointSet;

        // A requested weight or intensity option is switched off on the shared parameter object
        // when the risk data lacks that column, so later density calls do not read those values.
        if (kDenParam.getKernelSingleWeight() )
        {
            if (pRiskData.HasWeightData())
                kDenParam.setKernelSingleWeight(true);
            else
                kDenParam.setKernelSingleWeight(false);
        }
        if (kDenParam.getKernelSingleIntensity())
        {
            if (pRiskData.HasIntensityData())
                kDenParam.setKernelSingleIntensity(true);
            else
                kDenParam.setKernelSingleIntensity(false);
        }

        this.dConversion = this.pRiskData.getDistConversion(kDenParam.getKernelSingleOutUnit());
        double minx = 0.0, miny = 0.0, maxx = 0.0, maxy = 0.0;
        this.pRiskData.GetBound(ref minx, ref miny, ref maxx, ref maxy);

        double width = maxx - minx;
        double height = maxy - miny;

        // The grid resolution passed to CGridPointSet is the kernel sensitivity capped at 200; for
        // example 150 stays 150 and 500 becomes 200.
        uint k = @params.m_nKernelSensitivity;
        uint k2 = 200;
        uint k1;
        if (k < 200)
            k1 = k;
        else
            k1 = k2;

        this.pGrid = new CGridPointSet(minx, miny, width, height, k1, this.pRiskData.GetDistanceType(),
            this.pRiskData.GetMeasureType(), this.pRiskData.GetUnitType(), this.pRiskData.getTimeUnitType());

        uint count = this.pGrid.GetPointCount();
        // Eight bytes per grid point, the size of one double.
        uint size = 8 * count;

        this.aRisk = (double*)Marshal.AllocHGlobal((int)size);

        this.dTotalRisk = 0.0;

        // The inherited clustering setup runs last, on the primary point set.
        base.initialize(priPointSet, minPtsPerCluster, nOutputUnit, srchRadiusSignificance, noOfClusterMultiples);
    }

    /// <summary>
    /// In the risk pass each row is one grid point with its distances to all risk points; the row's
    /// density, using an adaptive or fixed bandwidth, is stored at the row's index and added to the
    /// running total.
    /// </summary>
    public override unsafe void ProcessDistanceRow(CRowIteratorParam param)
    {
        if (this.bAnalyzingRisk)
        {
            CCalcKernelDensityParams p = this.m_pKernelDenParam;

            double interval;
            if (p.getKernelSingleBandwidth() == KERNEL_BANDWIDTH.KERNEL_BANDWIDTH_ADAPTIVE)
                interval = CCalcKernelDensity.AdaptInterval(param, p.getKernelSingleMinSample());
            else
            {
                // A fixed bandwidth is given in the kernel unit and is scaled here into the risk
                // data's distance units.
                double scale = this.pRiskData.getDistConversion(p.getKernelSingleUnit());
                interval = p.getKernelSingleInterval() * scale;
            }

            double val = CCalcKernelDensity.getDensity(p.getKernelSingleMethod(), this.pRiskData, param.m_adValues, interval,
                                                        this.dConversion, p.getKernelSingleWeight(), p.getKernelSingleIntensity());

            this.aRisk[param.m_nRow] = val;
            this.dTotalRisk += val;
        }
        else
        {
            base.ProcessDistanceRow(param);
        }
    }

    public override uint GetClusterCount()
    {
        return base.GetClusterCount();
    }
    /// <summary>
    /// Both outputs go through setOutput with their own label, "RNNH" for ellipses and "CRNNH" for
    /// hulls, and are stored in the inherited output fields.
    /// </summary>
    public override void SaveEllipses(string m_sfilename, int m_iFileType, string projname, int projnum, int datum)
    {
        this.pSdeOutput = this.setOutput("RNNH", m_sfilename, m_iFileType, projname, projnum, datum);
    }
    public override void SaveHull(string m_sfilename, int m_iFileType, string projname, int projnum, int datum)
    {
        this.hulloutput = this.setOutput("CRNNH", m_sfilename, m_iFileType, projname, projnum, datum);
    }
    /// <summary>
    /// Only the risk pass happens here; once the flag is cleared the method does nothing, and
    /// PerformFinalCalculations calls the base version directly.
    /// </summary>
    protected override void PerformInitialCalculations()
    {
        if (this.bAnalyzingRisk)
        {
            CDistanceMatrix pMat = (CDistanceMatrix)this.getRowIterator();
            this.ProcessDistanceRows(pMat);

            CPointSet priPointSet = this.m_pPointSet;
            pMat.removePointSetFromMap(priPointSet, priPointSet);
        }
    }
    protected override unsafe void PerformFinalCalculations()
    {
        if (this.bAnalyzingRisk)
        {
            this.bAnalyzingRisk = false;

            // Scaling makes the densities sum to the primary point count: with 50 points and a
            // total of 200 the factor is 0.25, so a cell density of 8 becomes 2.
            double risk_scale = this.m_pPointSet.GetPointCount() / this.dTotalRisk;
            // Compute threshold for every entry in aRisk
            CPointSet pg = this.pGrid;
            double minx = 0.0, miny = 0.0, maxx = 0.0, maxy = 0.0;

            // The cells span the risk set's bounds, the rectangle the grid was built on.
            this.pRiskData.GetBound(ref minx, ref miny, ref maxx, ref maxy);

            double dx = maxx - minx;
            double colSize = dx / pg.GetColumnCount();
            double dy = maxy - miny;
            // threshold starts as the area of one cell in coordinate units: width over columns
            // times height over rows.
            double threshold = dy / pg.GetRowCount() * colSize;

            // For unprojected data the cell area is multiplied by the cosine of the mean y,
            // converted to radians with the π/180 factor, and by 111120 squared.
            if (pRiskData.GetDistanceType() != DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED)
            {
                double ymean = 0.0, xmean = 0.0, zmean = 0.0;
                pRiskData.GetMean(ref xmean, ref ymean, ref zmean);
                threshold = Math.Cos(ymean * 0.017453292519940) * (111120.0 * 111120.0) * threshold;
            }
            uint k;
            // Each risk value is replaced in place by computeThreshold of the cell area and the
            // scaled risk; after this loop aRisk holds thresholds.
            for (k = 0; k < pg.GetPointCount(); ++k)
            {
                double* risk = &this.aRisk[k];
                *risk = this.computeThreshold(threshold, (*risk * risk_scale));
            }

            // The flag was cleared above, so these calls take the base row iterator and row
            // handler and perform the clustering itself.
            base.PerformInitialCalculations();
            this.PerformCalculations();
        }
        else
            base.PerformFinalCalculations();
    }

    /// <summary>
    /// Rows are handed to ProcessDistanceRow in index order, so in the risk pass row i of the
    /// matrix fills aRisk[i].
    /// </summary>
    protected override void ProcessDistanceRows(CDistanceMatrix pDistMatrix)
    {
        uint nRows = pDistMatrix.GetRowCount();
        for (int i = 0; i < nRows; i++)
        {
            CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)i);
            this.ProcessDistanceRow(pParam);
        }

    }
    protected override CRowIterator getRowIterator()
    {
        if (this.bAnalyzingRisk)
        {
            if (this.m_pKernelDenParam.getKernelSingleSource() == KERNEL_SOURCE.KERNEL_SOURCE_SECONDARY)
                this.pRiskData = this.m_pSecPointSet;
            else
                this.pRiskData = this.m_pPointSet;

            // The grid forms the rows and the risk data the columns, matching the aRisk indexing;
            // simulation runs use GetUniqueMatrix instead of GetMatrix.
            if (this.isSimulation())
                return CDistanceMatrix.GetUniqueMatrix(this.pGrid, this.pRiskData);
            else
                return CDistanceMatrix.GetMatrix(this.pGrid, this.pRiskData);
        }
        else
            return base.getRowIterator();
    }

    /// <summary>
    /// For first-order clusters a pair uses the smaller of its two cell thresholds; higher orders
    /// use the base rule.
    /// </summary>
    protected override double getThreshold(CSpatialPoint p1, CSpatialPoint p2)
    {
        double minThres;
        if (this.m_nOrder > 1)
            return base.getThreshold(p1, p2);

        double thres1 = this.getThreshold(p1);
        if (thres1 < this.getThreshold(p2))
            minThres = this.getThreshold(p1);
        else
            minThres = this.getThreshold(p2);
        return minThres;
    }

    /// <summary>
    /// For first-order clusters the point is mapped to its grid cell over the risk data's bounds,
    /// and that cell's threshold is returned from aRisk.
    /// </summary>
    protected override unsafe double getThreshold(CSpatialPoint p)
    {
        if (this.m_nOrder > 1)
            return base.getThreshold(p);

        double xmin = 0.0, ymin = 0.0, xmax = 0.0, ymax = 0.0;
        this.pRiskData.GetBound(ref xmin, ref ymin, ref xmax, ref ymax);
        double dx = xmax - xmin;
        double colSize = dx / pGrid.GetColumnCount();
        double dy = ymax - ymin;
        double rowSize = dy / this.pGrid.GetRowCount();
        // Example: bounds 0 to 100 with 10 columns give colSize 10, so x 35 lands in column 3, x
        // 100 in column 9 and x -5 in column 0.
        int xorgs = (int)Math.Floor((p.m_dXValue - xmin) / colSize);
        // A point on or beyond the maximum edge would index past the last column or row, so it is
        // clamped to the last cell; one below the minimum edge takes the first.
        int x = xorgs < (int)this.pGrid.GetColumnCount() ? Math.Max(xorgs, 0) : (int)this.pGrid.GetColumnCount() - 1;
        int yorgs = (int)Math.Floor((p.m_dYValue - ymin) / rowSize);
        int y = yorgs < (int)this.pGrid.GetRowCount() ? Math.Max(yorgs, 0) : (int)this.pGrid.GetRowCount() - 1;

        // aRisk is read row by row: column count times row plus column.
        double returnVal = this.aRisk[(int)pGrid.GetColumnCount() * y + x];
        return returnVal;
    }
}
