/*
 * Holds kernel settings as public fields with no behaviour of its own. The unit, method and source
 * are stored as plain ints, and each flag is marshalled as a one-byte boolean for interop calls.
 */
using Utilities;
using System.Runtime.InteropServices;

public class CRnnhParams
{
    // data
    public int m_nKernelBandwidth;
    public double m_dKernelInterval;
    public int m_nKernelMethod;
    public double m_dKernelMinSample;
    public int m_nKernelUnit;
    public int m_nKernelOutUnit;
    public uint/*PRECISION*/ m_nKernelSensitivity;
    public int m_nKernelSource;
    [MarshalAs(UnmanagedType.U1)]
    public bool m_bUseWeight;
    [MarshalAs(UnmanagedType.U1)]
    public bool m_bUseIntensity;
    [MarshalAs(UnmanagedType.U1)]
    public bool bHasSecondary;
    [MarshalAs(UnmanagedType.U1)]
    protected bool bHasW;
    [MarshalAs(UnmanagedType.U1)]
    protected bool bHasI;
    [MarshalAs(UnmanagedType.U1)]
    protected bool bHasSecW;
    [MarshalAs(UnmanagedType.U1)]
    protected bool bHasSecI;
}//class CRnnhParams
