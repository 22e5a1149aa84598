/*
 * Holds the kernel density settings for a single-point and a dual-point run. It has a setter and a
 * getter for each field and does no checking. The only link between fields is the interval choice.
 * Setting the bin count or the bin distance also switches the choice to that mode, while the value
 * for the other mode stays stored.
 */
using Interpolation;
using Utilities;
using System.Runtime.InteropServices;

public class CCalcKernelDensityParams
{
    /// <summary>
    /// These are the units for single and dual runs, and the output unit for single runs.
    /// </summary>
    private COV_UNIT_TYPE m_nKernelSingleUnit;
    private COV_UNIT_TYPE m_nKernelDualUnit;
    private COV_UNIT_TYPE m_nKernelSingleOutUnit;
    /// <summary>
    /// The calculation type for single and dual runs, and the density method for single runs.
    /// </summary>
    private KERNEL_SINGLE_CALC m_nCalculate;
    private KERNEL_DUAL_CALC m_nDualCalculate;
    private KERNEL_DENSITY_CALC m_nKernelSingleMethod;
    private KERNEL_BANDWIDTH m_nKernelSingleBandwidth;
    private KERNEL_SOURCE m_nKernelDualSource;
    /// <summary>
    /// The interval widths for single and dual runs and the minimum sample for single runs. None of
    /// them is checked for range.
    /// </summary>
    private double m_dKernelSingleInterval;
    private double m_dKernelDualInterval;
    private double m_dKernelSingleMinSample;
    /// <summary>
    /// Flags for using weight or intensity, kept separately for single and dual runs.
    /// </summary>
    private bool m_bKernelSingleWeight;
    private bool m_bKernelSingleIntensity;
    private KERNEL_SOURCE m_nKernelSingleSource;
    private bool m_bKernelDualWeight;
    private bool m_bKernelDualIntensity;
    /// <summary>
    /// Chooses between a number of bins and a bin distance. Only the fields of the chosen mode
    /// apply.
    /// </summary>
    private KERNEL_INTERVAL_CHOICE m_nIntervalChoice;
    private uint m_nKernelNumInterval;
    private double m_dIntervalDistance;
    private COV_UNIT_TYPE m_nIntervalDistUnit;

    #region Setters
    /// <summary>
    /// Each setter stores its value as given. A later call replaces an earlier one.
    /// </summary>
    public void setKernelSingleUnit(COV_UNIT_TYPE kernelSingleUnit)
    {
        m_nKernelSingleUnit = kernelSingleUnit;
    }

    public void setKernelDualUnit(COV_UNIT_TYPE kernelDualUnit)
    {
        m_nKernelDualUnit = kernelDualUnit;
    }

    public void setKernelSingleOutUnit(COV_UNIT_TYPE kernelSingleOutUnit)
    {
        m_nKernelSingleOutUnit = kernelSingleOutUnit;
    }

    public void setKernelSingleMethod(KERNEL_DENSITY_CALC kernelSingleMethod)
    {
        m_nKernelSingleMethod = kernelSingleMethod;

    }

    public void setCalculationMethod(KERNEL_SINGLE_CALC calculationMethod)
    {
        m_nCalculate = calculationMethod;
    }

    public void setDualCalculationMethod(KERNEL_DUAL_CALC calculationMethod)
    {
        m_nDualCalculate = calculationMethod;
    }

    public void setKernelSingleBandwidth(KERNEL_BANDWIDTH bandwidth)
    {
        m_nKernelSingleBandwidth = bandwidth;
    }

    public void setKernelSingleInterval(double kernelSingleInterval)
    {
        m_dKernelSingleInterval = kernelSingleInterval;
    }

    public void setKernelDualInterval(double kernelDualInterval)
    {
        m_dKernelDualInterval = kernelDualInterval;
    }

    public void setKernelSingleMinSample(double kernelSingleMinSample)
    {
        m_dKernelSingleMinSample = kernelSingleMinSample;
    }

    /// <summary>
    /// Booleans are marshalled as one byte in interop calls.
    /// </summary>
    public void setKernelSingleWeight([MarshalAs(UnmanagedType.U1)]bool kernelSingleWeight)
    {
        m_bKernelSingleWeight = kernelSingleWeight;
    }

    public void setKernelSingleIntensity([MarshalAs(UnmanagedType.U1)]bool kernelSingleIntensity)
    {
        m_bKernelSingleIntensity = kernelSingleIntensity;
    }

    public void setKernelDualWeight([MarshalAs(UnmanagedType.U1)]bool kernelDualWeight)
    {
        m_bKernelDualWeight = kernelDualWeight;
    }

    public void setKernelDualIntensity([MarshalAs(UnmanagedType.U1)]bool kernelDualIntensity)
    {
        m_bKernelDualIntensity = kernelDualIntensity;
    }

    public void setKernelSingleSource(KERNEL_SOURCE kernelSingleSource)
    {
        m_nKernelSingleSource = kernelSingleSource;
    }

    public void setKernelDualSource(KERNEL_SOURCE source)
    {
        m_nKernelDualSource = source;
    }

    /// <summary>
    /// Sets the mode directly and leaves both stored bin values as they are.
    /// </summary>
    public void setKernelIntervalChoice(KERNEL_INTERVAL_CHOICE nIntervalChoice)
    {
        m_nIntervalChoice = nIntervalChoice;
    }

    /// <summary>
    /// Also switches to bin-count mode. An earlier distance setting stays stored but no longer
    /// applies.
    /// </summary>
    public void setKernelIntervalBinsNumber(uint nBins)
    {
        m_nIntervalChoice = KERNEL_INTERVAL_CHOICE.KERNEL_INTERVAL_CHOICE_NUMBER_BINS;
        m_nKernelNumInterval = nBins;
    }

    /// <summary>
    /// Also switches to distance mode and stores the unit together with the distance.
    /// </summary>
    public void setKernelIntervalBinsDistance(double nDistance, COV_UNIT_TYPE nIntervalDistUnit)
    {
        m_nIntervalChoice = KERNEL_INTERVAL_CHOICE.KERNEL_INTERVAL_CHOICE_DISTANCE_BINS;
        m_dIntervalDistance = nDistance;
        m_nIntervalDistUnit = nIntervalDistUnit;
    }
    #endregion // Setters
    #region Getters
    public COV_UNIT_TYPE getKernelSingleUnit()
    {
        return m_nKernelSingleUnit;
    }

    public COV_UNIT_TYPE getKernelDualUnit()
    {
        return m_nKernelDualUnit;
    }

    public COV_UNIT_TYPE getKernelSingleOutUnit()
    {
        return m_nKernelSingleOutUnit;
    }

    public KERNEL_DENSITY_CALC getKernelSingleMethod()
    {
        return m_nKernelSingleMethod;
    }

    public KERNEL_SINGLE_CALC getCalculationMethod()
    {
        return m_nCalculate;
    }

    public KERNEL_DUAL_CALC getDualCalculationMethod()
    {
        return m_nDualCalculate;
    }

    public KERNEL_BANDWIDTH getKernelSingleBandwidth()
    {
        return m_nKernelSingleBandwidth;
    }

    public double getKernelSingleInterval()
    {
        return m_dKernelSingleInterval;
    }

    public double getKernelDualInterval()
    {
        return m_dKernelDualInterval;
    }

    public double getKernelSingleMinSample()
    {
        return m_dKernelSingleMinSample;
    }

    /// <summary>
    /// Returned booleans are also marshalled as one byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool getKernelSingleWeight()
    {
        return m_bKernelSingleWeight;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool getKernelSingleIntensity()
    {
        return m_bKernelSingleIntensity;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool getKernelDualWeight()
    {
        return m_bKernelDualWeight;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool getKernelDualIntensity()
    {
        return m_bKernelDualIntensity;
    }

    public KERNEL_SOURCE getKernelSingleSource()
    {
        return m_nKernelSingleSource;
    }

    public KERNEL_SOURCE getKernelDualSource()
    {
        return m_nKernelDualSource;
    }

    /// <summary>
    /// Returns the stored count even when distance mode is active. Check getKernelIntervalChoice
    /// first.
    /// </summary>
    public uint getKernelIntervalBinsNumber()
    {
        return m_nKernelNumInterval;
    }

    public double getKernelIntervalBinsDistance()
    {
        return m_dIntervalDistance;
    }

    public COV_UNIT_TYPE getKernelIntervalBinsDistanceUnit()
    {
        return m_nIntervalDistUnit;
    }

    /// <summary>
    /// Tells which of the two interval settings currently applies.
    /// </summary>
    public KERNEL_INTERVAL_CHOICE getKernelIntervalChoice()
    {
        return m_nIntervalChoice;
    }
    #endregion // getters
}// CCalcKernelDensityParams
