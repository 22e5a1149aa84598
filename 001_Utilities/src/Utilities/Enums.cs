namespace Utilities
{
	/// <summary>
	/// How coordinates are read: projected X/Y, or longitude/latitude in degrees measured on the sphere.
	/// </summary>
	public enum DISTANCE_TYPE
	{
		DISTANCE_TYPE_PROJECTED = 0,
		DISTANCE_TYPE_SPHERICAL = 1
	}

	/// <summary>
	/// Direct is the straight-line distance; linear is the city-block (Manhattan) distance.
	/// </summary>
	public enum MEASURE_TYPE
	{
		MEASURE_TYPE_DIRECT = 0,
		MEASURE_TYPE_LINEAR = 1
	}

	/// <summary>
	/// Unit of a point set's coordinates. A set of longitude/latitude degrees measures its distances in
	/// metres.
	/// </summary>
	public enum UNIT_TYPE
	{
		UNIT_TYPE_DEGREES = 0,
		UNIT_TYPE_FEET = 1,
		UNIT_TYPE_METERS = 2,
		UNIT_TYPE_MILES = 3,
		UNIT_TYPE_KILOMETERS = 4,
		UNIT_TYPE_NAUTICAL_MILES = 5
	}

	/// <summary>
	/// Unit a caller gives a length in, or wants a result in.
	/// </summary>
	public enum COV_UNIT_TYPE
	{
		COVUNIT_FEET = 0,
		COVUNIT_METERS = 1,
		COVUNIT_MILES = 2,
		COVUNIT_KILOMETERS = 3,
		COVUNIT_NAUTICAL_MILES = 4
	}

	public enum TIME_UNIT_TYPE
	{
		TIME_UNIT_TYPE_HOURS = 0,
		TIME_UNIT_TYPE_DAYS = 1,
		TIME_UNIT_TYPE_WEEKS = 2,
		TIME_UNIT_TYPE_MONTHS = 3,
		TIME_UNIT_TYPE_YEARS = 4
	}

	/// <summary>
	/// dBASE field types of the result tables: N with no decimals, and N with decimals.
	/// </summary>
	public enum XB_FT
	{
		XB_FT_INT = 0,
		XB_FT_FLOATING = 1
	}

	public delegate double delDistanceFunction(double x1, double y1, double x2, double y2);
}
