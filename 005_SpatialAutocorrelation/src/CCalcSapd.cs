using System;
using Utilities;

public partial class CCalcSapd
{
	/// <summary>
	/// Records whether ProcessDistanceEnd has already run once since Initialize.
	/// </summary>
	protected bool m_bHalfFinished;
	protected CPointSet m_pPointSet;
	/// <summary>
	/// Running sums zeroed by Initialize: total weight, weight squares, squared total row weights,
	/// and the second and fourth powers of each point's intensity difference.
	/// </summary>
	private double m_dSumWeight;
	private double m_dSumSqWeight;
	private double m_dSumSqSumPointWt;
	private double m_dSumPow4zdiff;
	private double m_dSumSqzdiff;

	private double ponetail,          
	                   ptwotail,
	dRandZScore,
	dMoran,
	dExpected,
	m_dMoranNumerator,
	dNormSig,
	dNormZScore,
	m_dNormZPValOneTail,
	m_dNormZPValTwoTail,
	m_dRandZPValOneTail,
	m_dRandZPValTwoTail;
	private bool adjsmall;

	private CResult cresult;

	// -----------------------------------------------------------------------------------
	// Callback functions
	// -----------------------------------------------------------------------------------

	protected void ProcessDistanceStart(CRowIterator pIterator)
	{
		// nothing to prepare
	}

	public virtual void ProcessDistanceRow(CRowIteratorParam pParam)
	{
		// The weight sums and the Moran numerator come from m_stRight, while the squared row
		// weight uses m_stTotal. The numerator adds each row's weighted sum of neighbor
		// differences times the row's own difference.
		var pLocalParam = (CSapdParameters) pParam;
		m_dSumSqzdiff = Math.Pow(pLocalParam.m_dDeltaZi,2.0) + m_dSumSqzdiff;
		m_dSumPow4zdiff = Math.Pow(pLocalParam.m_dDeltaZi,4.0) + m_dSumPow4zdiff;

		m_dSumSqWeight = pLocalParam.m_stRight.dSumWjSq + m_dSumSqWeight;
		m_dSumWeight = pLocalParam.m_stRight.dSumWj + m_dSumWeight;
		m_dMoranNumerator = pLocalParam.m_stRight.dSumWjDZj * pLocalParam.m_dDeltaZi +
			m_dMoranNumerator;
		m_dSumSqSumPointWt = Math.Pow(pLocalParam.m_stTotal.dSumWj,2.0) +
			                     m_dSumSqSumPointWt;
	}

	protected void ProcessDistanceEnd(CRowIterator pIterator)
	{
		// this is called twice, for the lower-right half and the upper-left half,
		// indicate when the second half is called so that the event is only
		// finished at that point

		if (true == m_pPointSet.HasIntensityData())
		{
			if (false == m_bHalfFinished)
			{
				// called for the first time
				m_bHalfFinished = true;
			}
			else
			{
				// called for the second time
				PerformFinalCalculations();
			}
		}
	}

	protected bool RequireDistanceAdjustment()
	{
		return false;
	}

    // -----------------------------------------------------------------------------------

    protected void PerformFinalCalculations()
    {
        var dNumPoints = m_pPointSet.GetPointCount();

        // Here I = n·ΣwΔzjΔzi / (ΣΔz²·Σw). The expected value is -1/(n-1), e.g. -0.25 for 5
        // points, and a single point divides by zero.
        dMoran = m_dMoranNumerator * dNumPoints / (m_dSumSqzdiff * m_dSumWeight);

        dExpected = -(1.0 / (dNumPoints - 1.0));

        var dsqNumPoints = Math.Pow(dNumPoints, 2.0);
        var dSquareOfWeights = Math.Pow(m_dSumWeight, 2.0);

        var dThreeSqWeights  = dSquareOfWeights * 3.0;
        // The normality variance is (m_dSumSqWeight·n² + 3·W² − m_dSumSqSumPointWt·n) / ((n² −
        // 1)·W²) minus the expected value squared, where W is the weight sum. Its square root is
        // stored as the standard deviation, and a negative variance yields NaN.
        var dNormalityDenom  = 
                    (m_dSumSqWeight * dsqNumPoints + dThreeSqWeights - 
                     m_dSumSqSumPointWt * dNumPoints) /
                     ((dsqNumPoints-1.0) * dSquareOfWeights) - dExpected * dExpected;
        dNormSig = Math.Sqrt(dNormalityDenom);
        dNormZScore = (dMoran - dExpected) / dNormSig;

        var dStdDevZ = Math.Sqrt(m_dSumSqzdiff / dNumPoints);
        var dKurtosisDenom = Math.Pow(dStdDevZ, 4.0) * dNumPoints;
        // Kurtosis is Σz⁴ / (n·σ⁴) with σ² = Σz²/n. For differences 1, -1, 1, -1, σ = 1 and
        // kurtosis = 4 / 4 = 1.
        var dKurtosis = m_dSumPow4zdiff / dKurtosisDenom;

        // calculate the randomization Z-score
        var dCountTerm = m_dSumSqWeight * (dsqNumPoints + 3.0 - dNumPoints * 3.0)
                         + dThreeSqWeights - m_dSumSqSumPointWt * dNumPoints;
        var dKurtosisTerm = m_dSumSqWeight * (dsqNumPoints-dNumPoints) +
                     (dSquareOfWeights * 2.0 * 3.0) - m_dSumSqSumPointWt * (dNumPoints*2.0);

        // The denominator multiplies (n−2)(n−1)(n−3), so with 2 or 3 points it is zero.
        var dRandDenom = Math.Sqrt((dCountTerm*dNumPoints - dKurtosisTerm*dKurtosis) /
                        ((dNumPoints-2.0) * (dNumPoints-1.0) * (dNumPoints-3.0) * dSquareOfWeights) - dExpected * dExpected);
        dRandZScore = (dMoran - dExpected) / dRandDenom;
        m_dNormZPValOneTail = CMathUtils.lookupProbability(dNormZScore, true);
        m_dNormZPValTwoTail = CMathUtils.lookupProbability(dNormZScore, false);


        // display the results
        cresult.AddReport("    Moran's \"I\" .......................: {0:F6}"
                                ,new object[]{dMoran}); 
        cresult.AddReport("    Spatially random (expected) \"I\" ...: {0:F6}",
                                new object[]{dExpected}); 
        cresult.AddReport("    Standard deviation of \"I\" ..... ...: {0:F6}"
                                ,new object[]{dNormSig});
        cresult.AddReport("    Normality significance (Z) ........: {0:F6}"
                                ,new object[]{dNormZScore});

        // p-values of zero or less are printed as n.s.
        if (m_dNormZPValOneTail > 0.0)
        {
            cresult.AddReport("    p-value (one tail) ................:  {0:F6}"
                    ,new object[]{m_dNormZPValOneTail});
        }
        else
        {
            cresult.AddReport("    p-value (one tail) ....................:  {0}"
                ,new object[]{"n.s."});
        }
        
        if (m_dNormZPValTwoTail > 0.0)
        {
            cresult.AddReport("    p-value (two tail) ................:  {0:F6}"
                    ,new object[]{m_dNormZPValTwoTail});
        }
        else
        {
            cresult.AddReport("    p-value (two tail) ....................:  {0}"
                ,new object[]{"n.s."});
        }

        cresult.AddReport("    Randomization significance (Z) ....: {0:F6}"
                        ,new object[]{dRandZScore});

        m_dRandZPValOneTail = CMathUtils.lookupProbability(dRandZScore, true);
        m_dRandZPValTwoTail = CMathUtils.lookupProbability(dRandZScore, false);

        if (m_dRandZPValOneTail > 0.0)
        {
            cresult.AddReport("    p-value (one tail) ................:  {0:F6}"
                    ,new object[]{m_dRandZPValOneTail});
        }
        else
        {
            cresult.AddReport("    p-value (one tail) ....................:  {0}"
                ,new object[]{"n.s."});
        }
        
        if (m_dRandZPValTwoTail > 0.0)
        {
            cresult.AddReport("    p-value (two tail) ................:  {0:F6}"
                    ,new object[]{m_dRandZPValTwoTail});
        }
        else
        {
            cresult.AddReport("    p-value (two tail) ....................:  {0}"
                ,new object[]{"n.s."});
        }

        cresult.AddReport("");
        cresult.AddReportTime("    End time...........................: "); 

    }

	/// <summary>
	/// Skips every row when the cancelled flag is set, and otherwise processes rows from nStart up
	/// to but not including nEnd.
	/// </summary>
	protected void ProcessDistanceRows(uint nStart, uint nEnd, bool pbCancelledFlag)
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

	public void Initialize(CPointSet pPointSet, CPointSet pSecPointSet,bool isadjsmall)
    {

        m_bHalfFinished = false;
        m_dMoranNumerator = 0.0;
        m_dSumWeight = 0.0;
        m_dSumSqWeight = 0.0;
        m_dSumSqSumPointWt = 0.0;
        m_dSumPow4zdiff = 0.0;
        m_dSumSqzdiff = 0.0;

        m_dNormZPValOneTail = 0.0;
        m_dNormZPValTwoTail = 0.0;
        m_dRandZPValOneTail = 0.0;
        m_dRandZPValTwoTail = 0.0;
        cresult = new CResult();
        adjsmall = isadjsmall;
        // The adjusted iterator is chosen when small distances are to be adjusted.
        // PerformCalculations disposes whichever one was created, after its row loop.
        if (isadjsmall)
        {
            m_pIterator = CSapdAdjIterator.GetIterator(pPointSet);
        }
        else
        {
            m_pIterator = CSapdIterator.GetIterator(pPointSet);
        }

        m_pPointSet = pPointSet;
    }

	// This function performs the computation
	public bool PerformCalculations()
	{
		// Every row is processed in index order, and the iterator is disposed before the final
		// statistics are computed. The result is always true.
		var iCount = m_pPointSet.GetPointCount();
		for (uint i = 0; i < iCount; i++)
		{
			ProcessDistanceRow(i);
		}
		m_pIterator.Dispose();

		PerformFinalCalculations();

		return true;
	}

	/// <summary>
	/// Accessors for the running sums and results of the last computation.
	/// </summary>
	public double GetSumWeight()
	{
		return m_dSumWeight;
	}

	public double GetSumSqWeight()
	{
		return m_dSumSqWeight;
	}

	public double GetSumSqSumPointWt()
	{
		return m_dSumSqSumPointWt;
	}

	public double GetSumSqzdiff()
	{
		return m_dSumSqzdiff;
	}

	public double GetSumPow4zdiff()
	{
		return m_dSumPow4zdiff;
	}

	public double GetNormZPValueOnetail()
	{
		return m_dNormZPValOneTail;
	}

	public double GetNormZPValueTwotail()
	{
		return m_dNormZPValTwoTail;
	}

	public double GetRandZPValueOnetail()
	{
		return m_dRandZPValOneTail;
	}

	public double GetRandZPValueTwotail()
	{
		return m_dRandZPValTwoTail;
	}

	public double GetRandZScore()
	{
		return dRandZScore;
	}

	public double GetMoran()
	{
		return dMoran;
	}

	public double GetMoranNumerator()
	{
		return m_dMoranNumerator;
	}

	public double GetExpected()
	{
		return dExpected;
	}

	public double GetNormSig()
	{
		return dNormSig;
	}

	public double GetNormZScore()
	{
		return dNormZScore;
	}

	public virtual string GetResult()
	{
		return cresult.GetResultAsFormattedText();
	}

	public virtual string GetError()
	{
		return cresult.GetErrorAsFormattedText();
	}
    
}
