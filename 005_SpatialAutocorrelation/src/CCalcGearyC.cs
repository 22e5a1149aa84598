/*
 * Computes Geary's C for a point set with intensities by summing per-row weight and
 * intensity-difference terms. It then derives C, its standard deviation, a Z score and p-values
 * into a report. Initialize, which also sets up the base class's row iterator, must come before
 * PerformCalculations. That method feeds every row to ProcessDistanceRow and then runs
 * PerformFinalCalculations once.
 */
using System;
using Utilities;

public partial class CCalcGearyC : CCalcSapd
{
	/// <summary>
	/// Running sums filled by ProcessDistanceRow and zeroed by Initialize. m_dSumSqSumWij adds the
	/// square of each row's total weight.
	/// </summary>
	private double m_dMaxDistance;
	private double m_dSumWijDZijSq;
	private double m_dSumWij;
	private double m_dSumWijSq;
	private double m_dSumDZiSq;
	private double m_dSumSqSumWij;

	private double dGearyC, dStdDev, dNormSig;

	private double ponetail, ptwotail;
	private bool adjsmallDist;

	private CResult cresult;

	// public methods---------------------

	// -----------------------------------------------------------------------------------

	public new virtual void Initialize(CPointSet pPointSet, CPointSet pSecPointSet,
		bool isAdjsmalldistances)
	{
		
		base.Initialize(pPointSet,pSecPointSet,isAdjsmalldistances);

		m_dSumWijDZijSq = 0.0;
		m_dSumWij = 0.0;
		m_dSumWijSq = 0.0;
		m_dSumDZiSq = 0.0;
		m_dSumSqSumWij = 0.0;
		m_dMaxDistance = 0.0;
		adjsmallDist = isAdjsmalldistances;

		cresult = new CResult();
	}

	// -----------------------------------------------------------------------------------

	public new virtual bool PerformCalculations()
		
	{
		// Without intensities nothing is computed, and the result fields keep their previous
		// values.
		if (!m_pPointSet.HasIntensityData())
		{
			cresult.AddReport("Skipping Geary's \"C\".");
			cresult.AddReport("    This statistic requires an intensities file.");
			return false;
		}

		cresult.AddReport("Geary's \"C\":");
		cresult.AddReport("------------");
		cresult.AddReport("");
		cresult.AddReport("    Sample size .......................: {0:D}",
			new object[]{m_pPointSet.GetPointCount()});
		cresult.AddReport("    Measurement type ..................: {0}",
			new object[]{m_pPointSet.getMeasureTypeName()});
		cresult.AddReportTime("    Start time.........................: ");
		cresult.AddReport("");

		var iCount = m_pPointSet.GetPointCount();
		for (uint i = 0; i < iCount; i++)
		{
			ProcessDistanceRow(i);
		}
		m_pIterator.Dispose();

		PerformFinalCalculations();

		return true;
	}

	// -----------------------------------------------------------------------------------
	// Callback functions
	// -----------------------------------------------------------------------------------

	public override void ProcessDistanceRow(CRowIteratorParam pParam)
	{
		// Unlike the base Moran sums, which read m_stRight for the weights, every weight term here
		// comes from m_stTotal.
		var pLocalParam = (CSapdParameters) pParam;
		m_dSumWijDZijSq = pLocalParam.m_stTotal.dSumWjDZijSq + m_dSumWijDZijSq;
		m_dSumWij = pLocalParam.m_stTotal.dSumWj + m_dSumWij;
		m_dSumWijSq = pLocalParam.m_stTotal.dSumWjSq + m_dSumWijSq;
		m_dSumDZiSq = Math.Pow(pLocalParam.m_dDeltaZi,2.0) + m_dSumDZiSq;
		m_dSumSqSumWij = Math.Pow(pLocalParam.m_stTotal.dSumWj,2.0) + m_dSumSqSumWij;
	}

	/// <summary>
	/// Skips every row when the cancelled flag is set, and otherwise processes rows from nStart up
	/// to but not including nEnd.
	/// </summary>
	public new void ProcessDistanceRows(uint nStart, uint nEnd, bool pbCancelledFlag)
	{
		var i = nStart;

		if (false == pbCancelledFlag)
		{
			while (i < nEnd)
			{
				ProcessDistanceRow(i);
				++i;
			}
		}
	}

	protected new virtual bool RequireDistanceAdjustment()
	{
		return false;
	}

	protected new virtual void PerformFinalCalculations()
	{
		var dNumPoints = m_pPointSet.GetPointCount();
		var dAdjustNum = dNumPoints - 1.0;
		// Here C = (n-1)·ΣwΔz² / (2·Σw·ΣΔz²). With n = 10, ΣwΔz² = 90, Σw = 20 and ΣΔz² = 18, C =
		// 810 / 720 = 1.125, above the expected 1.
		dGearyC = m_dSumWijDZijSq * dAdjustNum / (m_dSumWij * 2.0 * m_dSumDZiSq);
		// compute standard deviation of C

		var num1 = (m_dSumSqSumWij * 4.0 + m_dSumWijSq * 4.0) * dAdjustNum;
		var num2 = num1 - (Math.Pow(m_dSumWij,2.0) * 4.0);
		var denom1 = Math.Pow(m_dSumWij,2.0) * ((dNumPoints + 1.0) * 2.0);

		var dVarGearyC = num2 / denom1;
		// Math.Abs keeps the square root defined when the variance formula comes out negative. A
		// zero variance makes the Z score infinite.
		dStdDev = Math.Sqrt(Math.Abs(dVarGearyC));

		dNormSig = (dGearyC - 1.0) / dStdDev;

		// calculate the p-value of the Z test 
		ponetail = CMathUtils.lookupProbability(dNormSig,true);
		ptwotail = CMathUtils.lookupProbability(dNormSig,false);

		// display result
		cresult.AddReport("    Geary's \"C\" .......................:  {0:F6}"
			,new object[]{dGearyC});
		cresult.AddReport("    Spatially random (expected) \"C\"....:  {0:F6}"
			,new object[]{1.0});
		cresult.AddReport("    Standard deviation of \"C\"..........:  {0:F6}"
			,new object[]{dStdDev});
		cresult.AddReport("    Normality significance (Z)...........:  {0:F6}"
			,new object[]{dNormSig});

		// A p-value of zero or less is reported as n.s. instead of a number.
		if (ponetail > 0.0)
		{
			cresult.AddReport("    p-value (one tail) ................:   {0:F6}"
				,new object[]{ponetail});
		}
		else
		{
			cresult.AddReport("    p-value (one tail) ................:   {0}"
				,new object[]{"n.s."});
		}

		if (ptwotail > 0.0)
		{
			cresult.AddReport("    p-value (two tail) ................:   {0:F6}"
				,new object[]{ptwotail});
		}
		else
		{
			cresult.AddReport("    p-value (two tail) ................:   {0}"
				,new object[]{"n.s."});
		}

		cresult.AddReport("");
		cresult.AddReportTime("    End time...........................: ");
	}

	public double GetSumWij()
	{
		return m_dSumWij;
	}

	public double GetSumWijSq()
	{
		return m_dSumWijSq;
	}

	public double GetSumDZiSq()
	{
		return m_dSumDZiSq;
	}

	public double GetSumWijDZijSq()
	{
		return m_dSumWijDZijSq;
	}

	public double GetGearyC()
	{
		return dGearyC;
	}

	public double GetGearyExpected()
	{
		return 1.0;
	}

	public double GetStdDev()
	{
		return dStdDev;
	}

	public new double GetNormSig()
	{
		return dNormSig;
	}

	public double GetOneTail()
	{
		return ponetail;
	}

	public double GetTwoTail()
	{
		return ptwotail;
	}

	public override string GetResult()
	{
		return cresult.GetResultAsFormattedText();
	}	
}
