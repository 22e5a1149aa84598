using System;

namespace Utilities
{
	/// <summary>
	/// A source of point rows: its coordinate, unit and time types, which columns it has, and one row
	/// per call of get.
	/// </summary>
	public abstract class CGenData : IDisposable
	{
		public DISTANCE_TYPE m_nDistanceType;
		public MEASURE_TYPE m_nMeasureType;
		public UNIT_TYPE m_nUnitType;
		public TIME_UNIT_TYPE nTimeUnitType;
		public bool m_bHasXYData;
		public bool m_bHasWeightData;
		public bool m_bHasIntensityData;
		public bool m_bHasDirectionData;
		public bool m_bHasRadiusData;

		public abstract void get(ref double x, ref double y, ref double i, ref double w, ref double t);
		public abstract int GetRowCount();

		public static string getMeasureTypeName(MEASURE_TYPE nd)
		{
			if (nd == MEASURE_TYPE.MEASURE_TYPE_LINEAR)
				return "Indirect (Manhattan)";
			return "Direct";
		}
		/// <summary>
		/// A nonzero prefix gives the singular, as after "per sq."; otherwise the plural.
		/// </summary>
		public static string getUnitName(UNIT_TYPE ut, int prefix)
		{
			string[] asNames = { "degrees", "feet", "meters", "miles", "kilometers", "nautical miles" };
			string[] asSingle = { "degree", "foot", "meter", "mile", "kilometer", "nautical mile" };
			if ((int)ut < 0 || (int)ut >= asNames.Length)
				return "";
			return prefix != 0 ? asSingle[(int)ut] : asNames[(int)ut];
		}
		public static string getTimeUnitName(TIME_UNIT_TYPE tt, int prefix)
		{
			string[] asNames = { "hours", "days", "weeks", "months", "years" };
			string[] asSingle = { "hour", "day", "week", "month", "year" };
			if ((int)tt < 0 || (int)tt >= asNames.Length)
				return "";
			return prefix != 0 ? asSingle[(int)tt] : asNames[(int)tt];
		}
		protected virtual void Dispose(bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
