using System;
using System.Text;

namespace Utilities
{
	/// <summary>
	/// The report and the error text of one analysis, line by line.
	/// </summary>
	public class CResult
	{
		protected StringBuilder m_sReport = new StringBuilder();
		protected StringBuilder m_sError = new StringBuilder();

		public void AddReport(string lpszFormat, params object[] args)
		{
			m_sReport.AppendLine(args == null || args.Length == 0 ? lpszFormat : String.Format(lpszFormat, args));
		}
		public void AddError(string lpszFormat, params object[] args)
		{
			m_sError.AppendLine(args == null || args.Length == 0 ? lpszFormat : String.Format(lpszFormat, args));
		}
		/// <summary>
		/// The label followed by the current date and time.
		/// </summary>
		public void AddReportTime(string lpszLabel)
		{
			AddReport(lpszLabel + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
		}
		/// <summary>
		/// A length in the set's unit, given in metres, feet and miles.
		/// </summary>
		public void AddReportMeterFeetMile(string lpszLabel, double dValue, UNIT_TYPE nUnit)
		{
			double dMeters = dValue / CPointSet.getDistConversion(nUnit, COV_UNIT_TYPE.COVUNIT_METERS);
			AddReport("{0}:  {1:F6} meters, {2:F6} feet, {3:F6} miles", lpszLabel, dMeters, dMeters / 0.3048, dMeters / 1609.344);
		}
		/// <summary>
		/// An area in the set's unit squared, given in square metres, feet and miles.
		/// </summary>
		public void AddReportMeterFeetMileSq(string lpszLabel, double dValue, UNIT_TYPE nUnit)
		{
			double dFactor = CPointSet.getDistConversion(nUnit, COV_UNIT_TYPE.COVUNIT_METERS);
			double dMeters = dValue / (dFactor * dFactor);
			AddReport("{0}:  {1:F6} sq meters, {2:F6} sq feet, {3:F6} sq miles", lpszLabel, dMeters, dMeters / (0.3048 * 0.3048), dMeters / (1609.344 * 1609.344));
		}
		public void ClearReport()
		{
			m_sReport.Length = 0;
			m_sError.Length = 0;
		}
		public string GetResultAsFormattedText()
		{
			return m_sReport.ToString();
		}
		public string GetErrorAsFormattedText()
		{
			return m_sError.ToString();
		}
	}
}
