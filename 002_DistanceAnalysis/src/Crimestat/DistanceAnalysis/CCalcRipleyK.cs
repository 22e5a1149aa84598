namespace Crimestat.DistanceAnalysis
{
	using System;
	using System.Runtime.InteropServices;

	using Utilities;

	public enum BORDER_CORRECTION_TYPE
	{
		BORDER_CORRECTION_TYPE_NONE = 0,
		BORDER_CORRECTION_TYPE_RECTANGULAR = 1,
		BORDER_CORRECTION_TYPE_CIRCULAR = 2
	}

	/// <summary>
	/// The <see cref="CCalcRipleyK"/> class is used to calculate Ripley's  
	/// K function.
	/// </summary>
	public partial class CCalcRipleyK
	{
		// Protected members.

		/// <summary>
		/// The output file pointer
		/// </summary>
		protected CFileXBaseWrap resultfile;

		/// <summary>
		/// Stores wether to calculate using weight variable
		/// </summary>
		protected bool m_bUseWeight;

		/// <summary>
		/// Stores wether or not to use an intensity variable
		/// </summary>
		protected bool m_bUseIntensity;

		/// <summary>
		/// Stores whether or not to output intermediate values to the output file
		/// </summary>
		protected bool m_bOutputInterResult;

		/// <summary>
		/// Used to calculate Ripley's K as part of its coefficient.
		/// </summary>
		protected double m_dDenominator;

		/// <summary>
		/// Stores the measurement unit to be used in calculation.
		/// </summary>
		protected COV_UNIT_TYPE m_nRipleyKUnit;

		/// <summary>
		/// Stores the state of the calculation process.
		/// </summary>
		protected uint m_nState;

		/// <summary>
		/// Stores the number of bins to be used in calculation.
		/// </summary>
		protected uint m_nBins;

		/// <summary>
		/// Used to calculate the bin interval.
		/// </summary>
		protected double m_dBinIntervals;

		/// <summary>
		/// Used to calculate the true bin interval. 
		/// The interval used can be slightly different from the one specified by user
		/// if normalization is specified.
		/// </summary>
		protected double m_dTrueBinIntervals;

		/// <summary>
		/// Unmanaged buffer of m_nBins cumulative pair counts, one per distance threshold. It is
		/// zeroed before each pass.
		/// </summary>
		protected unsafe double * m_adBinFrequencies;

		/// <summary>
		/// Value of the maximum distance.
		/// </summary>
		
		protected double m_dMaxDistance;

		/// <summary>
		/// Ripley's K coefficient.
		/// </summary>
		protected double m_dCoefficient;

		/// <summary>
		/// Stores the observed L values.
		/// </summary>
		protected unsafe double * m_adLt;			// Array of observed L values

		/// <summary>
		/// Stores the L values under the null hypothesis
		/// </summary>
		protected unsafe double * m_adLcsr;

		/// <summary>
		/// Pointer for the simulation point set
		/// </summary>
		protected CPointSet m_pSimPointSet;

		/// <summary>
		/// Pointer for the primary point set
		/// </summary>
		protected CPointSet m_pPointSet;

		/// <summary>
		/// The number of the current simulation run
		/// </summary>
		protected uint m_nCurrentSimulation;

		/// <summary>
		/// Maximum number of simulation runs
		/// </summary>
		protected uint m_nMaxSimulations;

		/// <summary>
		/// The simulation results
		/// </summary>
		protected unsafe double ** m_aadSimResults;        // Array of L values for m_nMaxSimulations of simulations

		/// <summary>
		/// The type of border correction to use
		/// </summary>
		protected BORDER_CORRECTION_TYPE m_nRailType;

		/// <summary>
		/// The guard rail object for perform border correction
		/// </summary>
		protected CRipleyGuardRail m_pGuardRail;

		/// <summary>
		/// Unmanaged buffers, set to null on Initialize.
		/// </summary>
		unsafe protected double *xaxis;

		unsafe protected double *yaxis;

        unsafe protected double *minL;

        unsafe protected double *maxL;

		/// <summary>
		/// The number of points
		/// </summary>
		protected uint pointnum;

        protected double[] m_adDistance;

        protected double[] m_adLtRes;

        protected double[] m_adLCSR;

        protected double[] m_adLtMin;

        protected double[] m_adLtMax;

        protected double[] m_adLt0_5;

        protected double[] m_adLt2_5;

        protected double[] m_adLt97_5;

        protected double[] m_adLt99_5;

        private bool m_bResultDisplayed;

        /// <summary>
        /// Resets every buffer and counter and fixes the bin count at 100. The guard rail is built
        /// here from m_nRailType as it stands, so SetBorderCorrection has to be called before
        /// Initialize to affect the observed run.
        /// </summary>
        unsafe public void Initialize(CPointSet pPointSet, COV_UNIT_TYPE nRipleyKUnit)
        {
          xaxis = null;
          yaxis = null;
          minL = null;
          maxL = null;
          m_pPointSet = pPointSet;
          m_nRipleyKUnit = nRipleyKUnit;
          m_nState = 0;
          m_dMaxDistance = 0;
          m_adBinFrequencies = null;
          m_dCoefficient = 1;
          m_adLt = null;
          m_adLcsr = null;
          m_aadSimResults = null;
          m_pSimPointSet = null;
          m_nCurrentSimulation = 0;
          m_bUseWeight = false;
          m_bUseIntensity = false;
          m_dDenominator = 0;
          m_nMaxSimulations = 0;
          m_nBins = 100;
          m_pGuardRail = null;
          CreateGuardRail(pPointSet);
        }

        public void UseWeightVariable(bool bUseWeight)
        {
          m_bUseWeight = bUseWeight;
        }

        public void UseIntensityVariable(bool bUseIntensity)
        {
          m_bUseIntensity = bUseIntensity;
        }

        public void SetSimulationRuns(int nSimRuns)
        {
          m_nMaxSimulations = (uint) nSimRuns;
        }

        public void SetBorderCorrection(BORDER_CORRECTION_TYPE nBorderCorrection)
        {
          m_nRailType = nBorderCorrection;
        }

        /// <summary>
        /// The first pass over the full matrix runs in state 0 and only records the largest
        /// distance. Binning happens later, on the unique matrix.
        /// </summary>
        public void PerformCalculations(CFileXBaseWrap pFile)
        {
          CDistanceMatrix pDistMatrix = CDistanceMatrix.GetMatrix(m_pPointSet, m_pPointSet);
          ProcessDistanceRows(pDistMatrix);
          pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
          PerformInitialCalculations();
          PerformFinalCalculations();
          GenerateResults(pFile);
        }

        public double[] GetDistances()
        {
            return m_adDistance;
        }

        public double[] GetLT()
        {
          return m_adLtRes;
        }

        public double[] GetLCSR()
        {
          return m_adLCSR;
        }

        public double[] GetLTMin()
        {
          return m_adLtMin;
        }

        public double[] GetLTMax()
        {
          return m_adLtMax;
        }

        public double[] GetLT0_5Percentile()
        {
          return m_adLt0_5;
        }

        public double[] GetLT2_5Percentile()
        {
          return m_adLt2_5;
        }

        public double[] GetLT97_5Percentile()
        {
          return m_adLt97_5;
        }

        public double[] GetLT99_5Percentile()
        {
          return m_adLt99_5;
        }

        public uint GetNumberOfBins()
        {
          return m_nBins;
        }

		/// <summary>
		/// Perform initial calculations on the dataset
		/// </summary>
		/// <returns>void</returns>
		protected virtual void PerformInitialCalculations()
		{
			uint nSize = m_pPointSet.GetPointCount();

			// Simulated points carry no weight or intensity, so the envelopes would not be
			// comparable. Simulations are therefore switched off.
			if (m_bUseWeight || m_bUseIntensity) // If we are using weight to modify the coefficient.  We should be cautious if we use both, because each will modify the value of the coefficient.
				m_nMaxSimulations = 0;  // No simulations are run when weights or intensities are used.

			// K scales by area divided by the total weight. The denominator is the plain point
			// count when no weighting is used.
			m_dCoefficient = m_pPointSet.getBoundingArea();  // Set the basic Ripley's K equation coefficient, which is equal to the area of the bounding rectangle.
			m_dDenominator = 0;  // Initialize the denominator to zero before we do summations below.

			if (m_bUseWeight && m_bUseIntensity)
			{
				for (uint i = 0; i < nSize; i ++)  // To use both weight and intensity we first need to multiply them together before we add them.  
				{
					CSpatialPoint pSpatialPoint = m_pPointSet.GetPoint(i);
					m_dDenominator = (pSpatialPoint.m_dIntensity * pSpatialPoint.m_dWeight) + m_dDenominator;
				}
			}
			else if (m_bUseWeight)  // Add up the weights for the denominator
				for (uint i = 0; i < nSize; i ++) m_dDenominator = m_pPointSet.GetPoint(i).m_dWeight + m_dDenominator;
			else if (m_bUseIntensity)  // Add up the intensities for the denominator
                for (uint i = 0; i < nSize; i++) m_dDenominator = m_pPointSet.GetPoint(i).m_dIntensity + m_dDenominator;
			else m_dDenominator = nSize;  // Denominator equals number of points
		}

		/// <summary>
		/// Perform final calculations to compare with calculations using simulation
		/// </summary>
		/// <returns>VOID</returns>
		unsafe protected virtual void PerformFinalCalculations()
		{
			// Calculate bin interval
			if (m_nState == 0)
			{
				// The bin width is one three-hundredth of the side of a square with the bounding
				// area. With 100 bins this covers distances up to a third of that side. For
				// example, an area of 90000 gives a width of 1 and a largest threshold of 100.
				m_dBinIntervals = System.Math.Sqrt(m_pPointSet.getBoundingArea()) / 300;

				m_adBinFrequencies = (double *)Marshal.AllocHGlobal((int)(m_nBins * sizeof(double))).ToPointer();

				for (uint i = 0; i < m_nBins; i ++) m_adBinFrequencies[i] = 0;

				m_dTrueBinIntervals = m_dBinIntervals;

				m_nState = 1;

				CDistanceMatrix pDistMatrix = CDistanceMatrix.GetUniqueMatrix(m_pPointSet, m_pPointSet);
				uint nRowCount = pDistMatrix.GetRowCount();

				for (int i = 0; i < nRowCount; i ++)
				{
					CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)i);
					ProcessDistanceRow(pParam);
				}

				pDistMatrix.removePointSetFromMap(m_pPointSet, m_pPointSet);
			}

			if (m_nState == 1)
			{
                m_adLt = CalculateLArray();
				m_adLcsr = (double *)Marshal.AllocHGlobal((int)(m_nBins * sizeof(double))).ToPointer();

				// Under complete spatial randomness K(d) = pi*d*d, so the expected L is the bin's
				// distance itself.
				for (uint i = 0; i < m_nBins; i ++) 
					m_adLcsr[i] = m_dBinIntervals * (i + 1);

				if (m_nMaxSimulations > 0)
				{
					m_nState = 2;
					m_aadSimResults = (double **)Marshal.AllocHGlobal((int)(m_nMaxSimulations * sizeof(double*))).ToPointer();
					m_nCurrentSimulation = 0;

					do
					{
						m_aadSimResults[m_nCurrentSimulation] = null;
						// StartSimulation also bins the random set. The loop below bins that same
						// set again before the L array is taken.
						StartSimulation();

						m_nState = 3;
						CDistanceMatrix pDistMatrix = CDistanceMatrix.GetUniqueMatrix(m_pSimPointSet, m_pSimPointSet);

						uint nRowCount = pDistMatrix.GetRowCount();

						for (int i = 0; i < nRowCount; i ++)
						{
							CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)i);

							ProcessDistanceRow(pParam);
						}

						pDistMatrix.removePointSetFromMap(m_pSimPointSet, m_pSimPointSet);

						m_aadSimResults[m_nCurrentSimulation] = CalculateLArray();
						// Clearing this makes CountFrequencies fall back to the primary set for
						// edge weights.
						m_pSimPointSet = null;
						m_nState = 2;
						m_nCurrentSimulation ++;
					} while (m_nCurrentSimulation < m_nMaxSimulations);
				}
			}
		}

		/// <summary>
		/// Process the distance
		/// </summary>
		/// <param name="pParam"></param>
		unsafe protected void ProcessDistanceRow(CRowIteratorParam pParam)
		{
			switch (m_nState)
			{
				// The largest value in the row only ever grows, because the running maximum starts
				// at zero and is never reset between passes.
				case 0: case 2:  // Calculate maximum distance
				{
					// Find the maximum value in the row
					uint nColumns = pParam.m_nColumns;
					double * values = pParam.m_adValues;
					double dRowMax = 0;
					for (uint j = 0; j < nColumns; j ++) if (values[j] > dRowMax) dRowMax = values[j];
					if (dRowMax > m_dMaxDistance) m_dMaxDistance = dRowMax;
				}
				break;
				case 1: case 3:  // Put points into bins
				{
					// The per-row bin counts are accumulated and then freed here. CountFrequencies
					// allocates a fresh buffer on every call.
					double * result = CountFrequencies(pParam);
					for (uint i = 0; i < m_nBins; i ++) m_adBinFrequencies[i] = result[i] + m_adBinFrequencies[i];
					Marshal.FreeHGlobal(new IntPtr(result));
                }
                break;
			}
        }

		/// <summary>
		/// Process distance for end of the row.
		/// </summary>
		/// <param name="iterator"></param>
		protected void ProcessDistanceEnd(CRowIterator iterator)
		{
		}

		/// <summary>
		/// Processes rows of the distance matrix
		/// </summary>
		/// <param name="pDistMatrix"></param>
		protected void ProcessDistanceRows(CDistanceMatrix pDistMatrix)
		{
			uint nRowCount = pDistMatrix.GetRowCount();

            for (int i = 0; i < nRowCount; i++)
			{
				CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)i);
				ProcessDistanceRow(pParam);
			}
		}

		/// <summary>
		/// Calculate the L value given the frequency
		/// </summary>
		/// <param name="frequency"></param>
		/// <returns></returns>
		protected double CalcL(double frequency)
		{
            double n = m_pPointSet.GetPointCount();
            // L(d) = sqrt(A * count / (W * n) / pi). For example A=100, count=10, W=n=5 gives
            // sqrt(40/pi), about 3.57.
            return System.Math.Sqrt(m_dCoefficient * frequency / (m_dDenominator * n) / 3.1415927);
		}

		/// <summary>
		/// Calculates the frequency of distance between points.
		/// </summary>
		/// <param name="pParam"></param>
		/// <returns></returns>
		unsafe protected double * CountFrequencies(CRowIteratorParam pParam)
		{
			double * result = (double *) Marshal.AllocHGlobal((int)(m_nBins * sizeof(double))).ToPointer();

			for (uint i = 0; i < m_nBins; i ++)
			{
				// GetFrequency counts the point itself at distance zero, so one is subtracted from
				// every cumulative bin.
				result[i] = pParam.GetFrequency(m_dBinIntervals * (i + 1)) - 1;  // Remove the point the row is 
			}

			if (m_pGuardRail != null)
			{
				CPointSet pSet = m_pSimPointSet == null ? m_pPointSet : m_pSimPointSet;
				
				for (uint i = 0; i < m_nBins; i ++)
				{
					CSpatialPoint pPoint = pSet.GetPoint(pParam.m_nRow);

					double dSearchRadius = m_dBinIntervals * (i + 1);
					// The count is scaled by the edge weight, the inverse of the circle's share
					// inside the border. A weight of 1 therefore leaves the count unchanged.
					double dEdgeWeight = m_pGuardRail.ComputeEdgeWeight(pPoint, dSearchRadius);

					result[i] = result[i] * dEdgeWeight;
				}
			}

			// Modify it by the weight.
			if (m_bUseWeight || m_bUseIntensity)
			{
				// The weight and the intensity multiply together when both are on. The row point
				// always comes from the primary set.
				double dWeight = 1;
				CSpatialPoint pPoint = m_pPointSet.GetPoint(pParam.m_nRow);
				if (m_bUseWeight) dWeight = pPoint.m_dWeight;
				if (m_bUseIntensity) dWeight = pPoint.m_dIntensity * dWeight;
				for (uint i = 0; i < m_nBins; i ++) result[i] = result[i] * dWeight;
			}

			return result;
		}

		/// <summary>
		/// Calculates the Ripley's K calculation.
		/// </summary>
		/// <returns></returns>
		
		unsafe protected double * CalculateLArray()
		{
            double * result = (double *) Marshal.AllocHGlobal((int)(m_nBins * sizeof(double))).ToPointer();

			for (uint i = 0; i < m_nBins; i ++)
				result[i] = System.Math.Sqrt(m_dCoefficient * m_adBinFrequencies[i] / (m_dDenominator * m_pPointSet.GetPointCount()) / 3.1415927);

			return result;
		}

		/// <summary>
		/// Start a simulation run to determine confidence intervals from simulations
		/// </summary>
		unsafe protected void  StartSimulation()
		{
            uint nPoint = m_pPointSet.GetPointCount();
            double minX = 0, minY = 0, maxX = 0, maxY = 0, minTime = 0, maxTime = 0;
            DISTANCE_TYPE nDistanceType = m_pPointSet.GetDistanceType();
            MEASURE_TYPE nMeasureType = m_pPointSet.GetMeasureType();
            UNIT_TYPE nUnitType = m_pPointSet.GetUnitType();
            TIME_UNIT_TYPE nTimeUnitType = m_pPointSet.getTimeUnitType();
            m_pPointSet.GetBound(ref minX, ref minY, ref maxX, ref maxY);
            m_pPointSet.getTime(ref minTime, ref maxTime);

            /*
                       * Compute distance and area of minimum bounding rectangle.
                       *
                       *               upper side
                       *     (Xmin, Ymax)---------------(Xmax, Ymax)
                       *           |                         |
                       *           |   ---------             |  right side
                       *           |             |           |
                       *    left   |   ---------             |  (of area)
                       *    side   |                         |
                       *           |                         |
                       *  (Xmin, Ymin)--------------(Xmax, Ymin)
                       *               lower side
                       */
            double dLower = m_pPointSet.calcDistance(minX, minY, maxX, minY);
            double dUpper = m_pPointSet.calcDistance(minX, maxY, maxX, maxY);
            double dLeft = m_pPointSet.calcDistance(minX, minY, minX, maxY);
            // The bounding shape is treated as a trapezoid, because for non-projected units the
            // top and bottom sides differ in length. The result is its area: height times the mean
            // of the parallel sides.
            double dArea = System.Math.Sqrt(dLeft * dLeft - ((dUpper - dLower) / 2) * ((dUpper - dLower) / 2)) * (dUpper + dLower) / 2;
            // The random rectangle is scaled so that its area matches the coefficient (the
            // bounding area). This gives the simulated set the same density as the observed one.
            double dScalar = System.Math.Sqrt(m_dCoefficient / dArea);

            maxX = (maxX - minX) * dScalar + minX;
            maxY = (maxY - minY) * dScalar + minY;

            for (uint i = 0; i < m_nBins; i++) m_adBinFrequencies[i] = 0;

            m_pSimPointSet = new CRandomPointSet(nPoint, minX, minY, maxX, maxY, minTime, maxTime, nDistanceType, nMeasureType, nUnitType, nTimeUnitType);

            CPointSet pPointSet = m_pSimPointSet;

            // The guard rail is rebuilt against the simulated set, because edge weights must use
            // that set's own border.
            m_pGuardRail = null;
            switch (m_nRailType)
            {
                case BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_RECTANGULAR: m_pGuardRail = new CRectRipleyGuardRail(pPointSet); break;
                case BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_CIRCULAR: m_pGuardRail = new CCirRipleyGuardRail(pPointSet); break;
            }

            CDistanceMatrix pDistMatrix = CDistanceMatrix.GetUniqueMatrix(m_pSimPointSet, m_pSimPointSet);

            uint nRowCount = pDistMatrix.GetRowCount();

            for (int i = 0; i < nRowCount; i++)
            {
                CRowIteratorParam pParam = pDistMatrix.GetParameters((uint)i);

                ProcessDistanceRow(pParam);
            }

            pDistMatrix.removePointSetFromMap(m_pSimPointSet, m_pSimPointSet);
        }

        protected void CreateGuardRail(CPointSet pPointSet)
        {
            m_pGuardRail = null;
            switch (m_nRailType)
            {
                case BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_RECTANGULAR: m_pGuardRail = new CRectRipleyGuardRail(pPointSet); break;
                case BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_CIRCULAR: m_pGuardRail = new CCirRipleyGuardRail(pPointSet); break;
            }
        }

        /// <summary>
        /// Fills the arrays the getters return, each bin's distance and L values in the unit given
        /// to Initialize; with simulations, also each bin's lowest and highest simulated L and its
        /// percentiles. Given a file, writes one record per bin into it.
        /// </summary>
        unsafe protected void GenerateResults(CFileXBaseWrap pFile)
        {
            double dConversion = m_pPointSet.getDistConversion(m_nRipleyKUnit);
            uint nSims = m_nMaxSimulations;
            double[] adSim = new double[nSims];

            m_adDistance = new double[m_nBins];
            m_adLtRes = new double[m_nBins];
            m_adLCSR = new double[m_nBins];
            m_adLtMin = m_adLtMax = m_adLt0_5 = m_adLt2_5 = m_adLt97_5 = m_adLt99_5 = null;
            if (nSims > 0)
            {
                m_adLtMin = new double[m_nBins];
                m_adLtMax = new double[m_nBins];
                m_adLt0_5 = new double[m_nBins];
                m_adLt2_5 = new double[m_nBins];
                m_adLt97_5 = new double[m_nBins];
                m_adLt99_5 = new double[m_nBins];
            }

            for (uint i = 0; i < m_nBins; i++)
            {
                m_adDistance[i] = m_dBinIntervals * (i + 1) / dConversion;
                m_adLtRes[i] = m_adLt[i] / dConversion;
                m_adLCSR[i] = m_adLcsr[i] / dConversion;
                if (nSims > 0)
                {
                    for (uint j = 0; j < nSims; j++) adSim[j] = m_aadSimResults[j][i] / dConversion;
                    Array.Sort(adSim);
                    m_adLtMin[i] = adSim[0];
                    m_adLtMax[i] = adSim[nSims - 1];
                    m_adLt0_5[i] = Percentile(adSim, 0.5);
                    m_adLt2_5[i] = Percentile(adSim, 2.5);
                    m_adLt97_5[i] = Percentile(adSim, 97.5);
                    m_adLt99_5[i] = Percentile(adSim, 99.5);
                }
            }

            resultfile = pFile;
            if (pFile == null) return;
            pFile.AddField("Bin", XB_FT.XB_FT_INT, 5, 0);
            pFile.AddField("Distance", XB_FT.XB_FT_FLOATING, 15, 6);
            pFile.AddField("L_t", XB_FT.XB_FT_FLOATING, 15, 6);
            pFile.AddField("L_csr", XB_FT.XB_FT_FLOATING, 15, 6);
            if (nSims > 0)
            {
                pFile.AddField("L_min", XB_FT.XB_FT_FLOATING, 15, 6);
                pFile.AddField("L_max", XB_FT.XB_FT_FLOATING, 15, 6);
                pFile.AddField("L_0_5", XB_FT.XB_FT_FLOATING, 15, 6);
                pFile.AddField("L_2_5", XB_FT.XB_FT_FLOATING, 15, 6);
                pFile.AddField("L_97_5", XB_FT.XB_FT_FLOATING, 15, 6);
                pFile.AddField("L_99_5", XB_FT.XB_FT_FLOATING, 15, 6);
            }
            for (int i = 0; i < m_nBins; i++)
            {
                pFile.WriteIntegerAttribute(i, 0, i + 1);
                pFile.WriteDoubleAttribute(i, 1, m_adDistance[i]);
                pFile.WriteDoubleAttribute(i, 2, m_adLtRes[i]);
                pFile.WriteDoubleAttribute(i, 3, m_adLCSR[i]);
                if (nSims > 0)
                {
                    pFile.WriteDoubleAttribute(i, 4, m_adLtMin[i]);
                    pFile.WriteDoubleAttribute(i, 5, m_adLtMax[i]);
                    pFile.WriteDoubleAttribute(i, 6, m_adLt0_5[i]);
                    pFile.WriteDoubleAttribute(i, 7, m_adLt2_5[i]);
                    pFile.WriteDoubleAttribute(i, 8, m_adLt97_5[i]);
                    pFile.WriteDoubleAttribute(i, 9, m_adLt99_5[i]);
                }
            }
        }

        /// <summary>
        /// The nearest-rank percentile of an ascending array: of 100 values, 2.5 gives the third.
        /// </summary>
        protected static double Percentile(double[] adSorted, double dPercent)
        {
            int nIndex = (int)System.Math.Ceiling(dPercent / 100 * adSorted.Length) - 1;
            return adSorted[nIndex < 0 ? 0 : nIndex];
        }
	}
}
