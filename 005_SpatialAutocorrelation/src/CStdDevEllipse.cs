/*
 * Computes a weighted standard deviational ellipse for a point set. Compute sums the weighted
 * squared and cross deviations of the points from the weighted mean centre, derives a rotation
 * angle and two axis lengths from them, and caches the results behind m_bComputed. GetStdEllipse,
 * Get2XStdEllipse and GetSquaredStats each call Compute before reading the cached fields, so the
 * sums are built at most once per instance. SetFakeAxes must be called before the getters; it
 * makes GetStdEllipse replace any axis below a minimum with a fixed length.
 */
using System;
using System.Runtime.InteropServices;

public class CStdDevEllipse : Utilities.CPointAccumulator
{

    /* DECLARATIONS */
    protected bool m_bComputed;
    protected double m_dRotation;
    protected double m_dStdXAxis;
    protected double m_dStdYAxis;
    protected double m_dSumOfSquares;
    protected double m_dMeanSquaredError;
    /// <summary>
    /// When set, GetStdEllipse multiplies m_dFakeFrom and m_dFakeTo by the point set's metre
    /// conversion factor and uses them as the minimum axis and its replacement.
    /// </summary>
    protected bool m_bFakeAxes;
    protected double m_dFakeFrom;
    protected double m_dFakeTo;

    /* constructors */
    public CStdDevEllipse( Utilities.CPointSet pPointSet ) : base( pPointSet, false )
    {
        m_bComputed = false;
        m_dRotation = 0;
        m_dStdXAxis = 0;
        m_dStdYAxis = 0;
        m_dSumOfSquares = 0;
        m_dMeanSquaredError = 0;
        m_bFakeAxes = false;
        m_dFakeFrom = 0;
        m_dFakeTo = 0.1;
    }
    
    public CStdDevEllipse( Utilities.CPointSet pPointSet, [MarshalAs(UnmanagedType.U1)] bool bAccumulate ) : base( pPointSet, bAccumulate )
    {
        m_bComputed = false;
        m_dRotation = 0;
        m_dStdXAxis = 0;
        m_dStdYAxis = 0;
        m_dSumOfSquares = 0;
        m_dMeanSquaredError = 0;
        m_bFakeAxes = false;
        m_dFakeFrom = 0;
        m_dFakeTo = 0.1;
    }

    /* methods */
    public virtual void Compute()
    {
	    uint count, start, end;
	    double sinSqRot, sinRot, MultXY, rot, stdx, stdy, Num = 0, cosSqRot, cosRot;
	    double wSumXSqr, wSumYSqr, wSumXY, xDist, yDist, xVal, yVal, Weight, Sx, Mx = 0, My = 0;
	    uint chunk, chunks;

	    Utilities.CPointSet pps = GetPointSet();

	    if( !m_bComputed )
	    {
		    count = pps.GetPointCount();
            // The centre and the divisor use intensity times weight, as the sums below do.
            pps.GetMean( ref Mx, ref My, ref Num, true, true );

            Utilities.DISTANCE_TYPE dtype = pps.GetDistanceType();
            Utilities.UNIT_TYPE utype = pps.GetUnitType();

		    // The chunk is the count divided by 100, rounded up, so the 100 passes cover every
		    // point. For example, a count of 250 gives a chunk of 3; once start reaches 250, end
		    // is clamped and later passes do nothing.
		    chunk = ( count + 99 ) / 100;
		    start = 0;
		    wSumXSqr = 0;
		    wSumYSqr = 0;
		    wSumXY = 0;

		    // Any other distance type leaves all three sums at zero, which gives a rotation of 0
		    // and axes of 0.
		    switch( dtype )
            {
                case Utilities.DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED:

			        // if distance is in meters do not make any transformations

                    for( chunks = 100; chunks > 0; chunks-- )
			        {
				        end = start + chunk;
				        if( end > count )
				        {
					        end = count;
				        }
				        for(  ; start < end; start++ )
				        {
					        Utilities.CSpatialPoint point = pps.GetPoint( start );

					        xVal = point.m_dXValue;
					        yVal = point.m_dYValue;
					        Weight = point.m_dIntensity * point.m_dWeight;

					        xDist = xVal - Mx;
					        yDist =  yVal - My;

					        wSumXSqr += Math.Pow(xDist, 2) * Weight;
                            wSumYSqr += Math.Pow(yDist, 2) * Weight;
					        wSumXY += xDist * yDist * Weight;
				        }
			        }
                    break;

		        case Utilities.DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL:
			        for( chunks = 100; chunks > 0; chunks-- )
			        {
				        end = start + chunk;
				        if( end > count )
				        {
					        end = count;
				        }
				        for(  ; start < end; start++ )
				        {
					        Utilities.CSpatialPoint point = pps.GetPoint( start );
                            
					        xVal = point.m_dXValue;
					        yVal = point.m_dYValue;
					        Weight = point.m_dIntensity * point.m_dWeight;

                            // Both differences are scaled by 111132.9. The x difference is also
                            // scaled by the cosine of the average of point and mean y, taken as
                            // degrees.
                            xDist = Math.Cos((0.5 * (yVal + My)) * (Math.PI / 180)) * ((xVal - Mx) * 111132.9);
                            yDist = (yVal - My) * 111132.9;

					        wSumXSqr += Math.Pow(xDist, 2) * Weight;
					        wSumYSqr += Math.Pow(yDist, 2) * Weight;
					        wSumXY += xDist * yDist * Weight;
				        }
			        }
			        break;
		    }
		    Sx = wSumXSqr - wSumYSqr;
		    if( wSumXY != 0 )
		    {
			    // This gives tan of the angle as (Sx + sqrt(Sx² + 4·Sxy²)) / (2·Sxy). For example,
			    // sums of 5, 1 and 2 give Sx = 4 and (4 + 5.657) / 4 = 2.414, so the angle is
			    // 1.178 rad.
			    rot = (Math.Sqrt( Math.Pow(wSumXY,2) * 4 + Math.Pow(Sx,2)) + Sx)/(wSumXY*2);
			    rot = Math.Atan( rot );
			    // A negative arctangent is shifted by π/2, which keeps the rotation in [0, π/2).
			    if( rot < 0 )
			    {
				    rot += ((Math.PI * 2) / 4);
			    }
		    }
		    else
		    {
			    // A zero cross sum would divide by zero above, so the rotation is set to 0.
			    rot = 0;
		    }
		    // Num is the weighted total, and the divisor is Num − 2. A total of exactly 2 becomes
		    // 4, so the divisor is 2 instead of 0. Other totals at or below 2 give a zero or
		    // negative divisor, and the NaN/Infinity checks then set that axis to 0.
		    if( Num == 2 )
			    Num = 4;
            Num = Num - 2;
		    cosRot = Math.Cos(rot);
            cosSqRot = Math.Pow(cosRot, 2);
            sinRot = Math.Sin(rot);
            MultXY = wSumXY * 2 * sinRot * cosRot;
            sinSqRot = Math.Pow(sinRot, 2);
            stdx = Math.Sqrt((cosSqRot * wSumXSqr - MultXY + sinSqRot * wSumYSqr) / Num);
		    if( double.IsNaN(stdx) || double.IsInfinity(stdx) )
			    stdx = 0;
            // The √2 factor is applied after the check, so a zeroed axis stays 0.
            stdx *= Math.Sqrt(2);
            stdy = Math.Sqrt((sinSqRot * wSumXSqr + MultXY + cosSqRot * wSumYSqr) / Num);
		    if( double.IsNaN(stdy) || double.IsInfinity(stdy) )
			    stdy = 0;
            stdy *= Math.Sqrt(2);
		    m_dRotation = rot;
		    m_dStdXAxis = stdx;
		    m_dStdYAxis = stdy;
		    m_dSumOfSquares = wSumYSqr + wSumXSqr;
		    // The mean squared error divides by the raw point count, not by the weighted total.
		    m_dMeanSquaredError = m_dSumOfSquares / pps.GetPointCount();
		    m_bComputed = true;
	    }
    }

    public virtual void GetStdEllipse( ref double rotation, ref double x, ref double y, ref double area )
    {
	    double dMin;

	    Compute();

	    rotation = m_dRotation;
	    x = m_dStdXAxis;
	    y = m_dStdYAxis;

	    if( m_bFakeAxes )
	    {
		    dMin = GetPointSet().getDistConversion( Utilities.COV_UNIT_TYPE.COVUNIT_METERS ) * m_dFakeFrom;

		    // Each axis is tested on its own, and the area below uses the replaced lengths.
		    if( x < dMin )
                x = GetPointSet().getDistConversion(Utilities.COV_UNIT_TYPE.COVUNIT_METERS) * m_dFakeTo;
            if( y < dMin )
                y = GetPointSet().getDistConversion(Utilities.COV_UNIT_TYPE.COVUNIT_METERS) * m_dFakeTo;
	    }

        // The area of an ellipse is π times its two semi-axes.
        area = x * y * Math.PI;
    }
    
    public virtual void Get2XStdEllipse( ref double rotation, ref double x, ref double y, ref double area )
    {
	    GetStdEllipse( ref rotation, ref x, ref y, ref area );
	    // Both axes are doubled, so the area grows by a factor of 4.
	    x *= 2;
	    y *= 2;
	    area *= 4;
    }
    
    public virtual void GetSquaredStats( ref double sum, ref double meanerror )
    {
        Compute();
	    sum = m_dSumOfSquares;
	    meanerror = m_dMeanSquaredError;
    }
    
    public virtual void SetFakeAxes( double dFakeFrom, double dFakeTo )
    {
	    m_bFakeAxes = true;
	    m_dFakeFrom = dFakeFrom;
	    m_dFakeTo = dFakeTo;
    }
    
    /// <summary>
    /// The disposing flag is passed unchanged to the base class.
    /// </summary>
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
	    if( disposing )
	    {
		    base.Dispose( true );
	    }
	    else
	    {
		    base.Dispose( false );
	    }
    }
}
