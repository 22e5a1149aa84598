/*
 * Builds a rectangular grid of points at cell centres over a given extent. Each constructor works
 * out the row and column counts and then calls GenerateGrid. GenerateGrid stores the origin, cell
 * sizes and cell count, resets the point counter and fills the base point array. ReadPoint maps
 * each point index to the centre of its cell.
 */
using Utilities;

public class CGridPointSet : CPointSet
{
    protected double m_dStartX;
    protected double m_dStartY;
    protected double m_dCellX;
    protected double m_dCellY;
    protected uint m_nRows;
    protected uint m_nColumns;
    private uint m_nCellCount;

    public CGridPointSet(double x, double y, double dx, double dy, uint nColumns, DISTANCE_TYPE dt, MEASURE_TYPE mt, UNIT_TYPE ut, TIME_UNIT_TYPE tt)
    {
        // If anything throws before flag is set, the finally block disposes the base set.
        bool flag = false;
        try
        {
            uint nRows;
            // Rows are chosen so that cells cover dy at about the same height as width. For
            // example, dx 100 with 10 columns and dy 35 gives dCell 10 and 4 rows, and
            // GenerateGrid then makes each row 8.75 high.
            double dCell = dx / nColumns;
            nRows = (uint)Module1.ceil(System.Math.Abs(dy / dCell));
            this.initialize(dt, mt, ut, tt, true, false, false, false, false);
            this.GenerateGrid(x, y, dx, dy, nRows, nColumns);
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                base.Dispose(true);
            }
        }
    }

    public CGridPointSet(double x, double y, double dx, double dy, double cell, DISTANCE_TYPE dt, MEASURE_TYPE mt, UNIT_TYPE ut, TIME_UNIT_TYPE tt)
    {
        bool flag = false;
        try
        {
            // A negative extent moves the origin to the other end, so x 10 with dx -4 becomes x 6
            // with dx 4 and the grid grows in the positive direction.
            if (dx < 0d)
            {
                x = x + dx;
                dx = -dx;
            }

            if (dy < 0d)
            {
                y = y + dy;
                dy = -dy;
            }

            uint nRows;
            uint nColumns;
            // Counts round up, and GenerateGrid then spreads the extent evenly, so dx 25 with cell
            // 10 gives 3 columns, each 8.33 wide.
            nRows = (uint)System.Math.Ceiling(System.Math.Abs(dy / cell));
            nColumns = (uint)System.Math.Ceiling(System.Math.Abs(dx / cell));
            this.initialize(dt, mt, ut, tt, true, false, false, false, false);
            this.GenerateGrid(x, y, dx, dy, nRows, nColumns);
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                base.Dispose(true);
            }
        }
    }

    public override uint GetRowCount()
    {
        return this.m_nRows;
    }

    public override uint GetColumnCount()
    {
        return this.m_nColumns;
    }

    public override uint EstimateColumnCount()
    {
        return this.GetColumnCount();
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public override bool IsTrueGrid()
    {
        return true;
    }

    public override void MakeGrid(uint nColumns)
    {
    }

    public override CSpatialPoint ReadPoint(CGenData pData)
    {
        uint nPoint = this.m_nPointCount;

        if (nPoint >= this.m_nCellCount)
        {
            return null;
        }

        uint nColumns = this.m_nColumns;
        double dX;
        double dY;
        // With 4 columns, cells 2 by 3 and origin 0,0, index 5 is row 1, column 1, which gives x 3
        // and y 4.5.
        dY = this.m_dCellY * (nPoint / nColumns + 0.5) + this.m_dStartY;
        dX = this.m_dCellX * (nPoint % nColumns + 0.5) + this.m_dStartX;
        return new CSpatialPoint(this.getDistanceFunction(), dX, dY);
    }

    protected void GenerateGrid(double x, double y, double dx, double dy, uint nRows, uint nColumns)
    {
        this.m_dStartX = x;
        this.m_dStartY = y;
        this.m_nRows = nRows;
        this.m_nColumns = nColumns;

        // Zero counts are raised to one so that the cell sizes below never divide by zero.
        if (nRows < 1U)
        {
            this.m_nRows = 1U;
        }

        if (nColumns < 1U)
        {
            this.m_nColumns = 1U;
        }

        uint nColumnCount;
        uint nRowCount;
        nColumnCount = this.m_nColumns;
        this.m_dCellX = dx / nColumnCount;
        nRowCount = this.m_nRows;
        this.m_dCellY = dy / nRowCount;
        this.m_nCellCount = nColumnCount * nRowCount;
        // Every field is set and the counter is reset before points are read, because ReadPoint
        // uses these fields and starts from the counter.
        this.m_nPointCount = 0U;
        base.BuildPointArray(base.ReadPointsToList(null));
    }
}
