/*
 * Holds one mode result: a point index, its count and its x and y coordinates. getKey and
 * getFrequency both return the count as a double, so ordering by key is ordering by count, and the
 * dispose methods release nothing.
 */
using System;
using Utilities;
using System.Runtime.InteropServices;


public class CModeResult:IDisposable
{
    private double m_dXValue;
    private double m_dYValue;
    public int nPoint;
    public int nCount;

    public CModeResult(int point, int count, double xval, double yval)
    {
        this.nPoint = point;
        this.nCount = count;
        this.m_dXValue = xval;
        this.m_dYValue = yval;

    }
    private void Finalize()
    {
    }

    public double getKey()
    {
        return this.nCount;
    }
    public double getFrequency()
    {
        return this.nCount;
    }
    public double getXCoordinate()
    {
        return this.m_dXValue;
    }
    public double getYCoordinate()
    {
        return this.m_dYValue;
    }
    /// <summary>
    /// Dispose(true) does no work; only the path where disposing is false calls the empty Finalize.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
            this.Finalize();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }


}
