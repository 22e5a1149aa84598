using System;

using Crimestat.Utilities;

namespace Crimestat.DistanceAnalysis
{
    internal partial class CRectRipleyGuardRail : CRipleyGuardRail
    {
        protected CRectGuardRail m_pActualRail;

        /// <summary>
        /// For a circle of radius R cut by one edge at distance minR, the result is pi divided by
        /// the share of angle kept. minR=0 gives 2.
        /// </summary>
        public double CalcKSimple(double minR, double R)
        {
          return 3.14159265 / (3.14159265 - System.Math.Acos(minR / R));
        }

        /// <summary>
        /// Variant for two edges at a corner. minRx=minRy=0 gives 2pi/(pi/2) = 4.
        /// </summary>
        public double CalcKBoth(double minRx, double minRy, double R)
        {
            return 2 * 3.14159265 / ((3 * 3.14159265) / 2 - System.Math.Acos(minRx / R) - System.Math.Acos(minRy / R));
        }

        protected override void Dispose(bool n)
        {
          base.Dispose(n);
        }
    }
}
