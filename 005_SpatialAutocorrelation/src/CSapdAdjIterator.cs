/*
 * Row iterator whose weight is L/(L+d), where L is one mile in the point set's unit, in place of
 * the base class's 1/d. Like its base, it keeps one static instance, made only for a point set
 * with intensity data.
 */
using System.Runtime.InteropServices;

using Utilities;

public class CSapdAdjIterator : CSapdIterator
{
    private static CSapdAdjIterator m_pIterator = null;

    protected double m_dLowValue;

    /// <summary>
    /// Returns the existing instance whatever set is passed, or null if none exists and this set
    /// has no intensity data.
    /// </summary>
    public static new CSapdAdjIterator GetIterator(CPointSet pPointSet)
    {
        if (CSapdAdjIterator.m_pIterator == null && pPointSet.HasIntensityData())
        {
            CSapdAdjIterator.m_pIterator = new CSapdAdjIterator(pPointSet);
        }
        return CSapdAdjIterator.m_pIterator;
    }

    public CSapdAdjIterator(CPointSet pPointSet)
        : base(pPointSet)
    {
        UNIT_TYPE nUnitType = pPointSet.GetUnitType();
        // The constructor clears the static slot; GetIterator stores the new instance after
        // construction.
        CSapdAdjIterator.m_pIterator = null;
        switch (nUnitType)
        {
            case UNIT_TYPE.UNIT_TYPE_METERS:
            case UNIT_TYPE.UNIT_TYPE_DEGREES:
                // One mile in metres (degrees' distances are metres too), so one mile apart
                // gives weight 0.5.
                m_dLowValue = 1609.344;
                return;
            case UNIT_TYPE.UNIT_TYPE_FEET:
                // One mile in feet.
                m_dLowValue = 5280.0;
                return;
        }
        // The other unit types take one mile in their own unit (1 for miles).
        m_dLowValue = CPointSet.getDistConversion(nUnitType, COV_UNIT_TYPE.COVUNIT_MILES);
    }

    /// <summary>
    /// Worked values: d=0 gives 1 and d=L gives 0.5, so coincident points get a finite weight,
    /// unlike with 1/d.
    /// </summary>
    public override double CalculateWeight(double dDistance)
    {
        return this.m_dLowValue / (this.m_dLowValue + dDistance);
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try
            {
                // Clearing the slot lets the next GetIterator build a fresh instance.
                CSapdAdjIterator.m_pIterator = null;
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
