using System;

namespace Utilities
{
	public class CMathUtils
	{
		/// <summary>
		/// Significance levels, most lenient first, with the |z| each needs one-tailed and two-tailed.
		/// </summary>
		private static readonly double[] m_adLevels = { 0.05, 0.01, 0.001, 0.0001 };
		private static readonly double[] m_adOneTail = { 1.6449, 2.3263, 3.0902, 3.7190 };
		private static readonly double[] m_adTwoTail = { 1.9600, 2.5758, 3.2905, 3.8906 };

		/// <summary>
		/// The smallest level of the table that |z| reaches, or 0 when it reaches none (not
		/// significant).
		/// </summary>
		public static double lookupProbability(double z, bool oneTail)
		{
			double[] adCritical = oneTail ? m_adOneTail : m_adTwoTail;
			double dLevel = 0;
			double dZ = Math.Abs(z);
			for (int i = 0; i < m_adLevels.Length; i++)
			{
				if (dZ >= adCritical[i])
					dLevel = m_adLevels[i];
			}
			return dLevel;
		}
		/// <summary>
		/// Cumulative probability of Student's t distribution with df degrees of freedom at t.
		/// </summary>
		public static double computeStudentTest(int df, double t)
		{
			return MathNet.Numerics.Distributions.StudentT.CDF(0.0, 1.0, df, t);
		}
	}
}
