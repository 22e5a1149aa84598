/*
 * Builds a typed DataSet by hand from three tables, Crimes, Bases and UserFields, added to Tables
 * in that order and also reachable through the public fields. Crimes and Bases derive from
 * TypedTableBase and override the row factory, so every row they make is a CrimesRow or BasesRow
 * with typed Latitude and Longitude. UserFields is a plain table of twenty columns: a caption and
 * a visibility flag for each of the ten User columns of Crimes.
 */
using System;
using System.Data;

namespace SPIDER
{
	/// <summary>
	/// A crime series: its crimes, the offender bases, and one UserFields row with the captions
	/// and visibility of the ten user columns. It is saved and opened as its own XML with the
	/// schema.
	/// </summary>
	public class CrimeSeriesDataSet : DataSet
	{
		public CrimesDataTable Crimes;
		public BasesDataTable Bases;
		public DataTable UserFields;

		public CrimeSeriesDataSet()
		{
			DataSetName = "CrimeSeriesDataSet";
			Crimes = new CrimesDataTable();
			Bases = new BasesDataTable();
			UserFields = new DataTable("UserFields");
			// A new UserFields row gets the captions User1..User10, all hidden.
			for (int i = 1; i <= 10; i++)
			{
				UserFields.Columns.Add("CaptionUser" + i, typeof(string)).DefaultValue = "User" + i;
				UserFields.Columns.Add("VisibleUser" + i, typeof(bool)).DefaultValue = false;
			}
			Tables.Add(Crimes);
			Tables.Add(Bases);
			Tables.Add(UserFields);
		}

		public class CrimesDataTable : TypedTableBase<CrimesRow>
		{
			public CrimesDataTable()
			{
				TableName = "Crimes";
				Columns.Add("Label", typeof(string));
				Columns.Add("Latitude", typeof(double));
				Columns.Add("Longitude", typeof(double));
				Columns.Add("Days", typeof(double));
				Columns.Add("Address", typeof(string));
				Columns.Add("Date", typeof(DateTime));
				Columns.Add("Hour", typeof(int));
				// A new crime starts with UsedInCalc and Highlight false; columns without a
				// default start as DBNull.
				Columns.Add("UsedInCalc", typeof(bool)).DefaultValue = false;
				Columns.Add("Highlight", typeof(bool)).DefaultValue = false;
				for (int i = 1; i <= 10; i++)
				{
					Columns.Add("User" + i, typeof(string));
				}
			}

			protected override Type GetRowType()
			{
				return typeof(CrimesRow);
			}

			/// <summary>
			/// DataTable makes every row through this override, so without it rows would be plain
			/// DataRows and casts to CrimesRow would fail; GetRowType above must name the same
			/// type.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new CrimesRow(builder);
			}
		}

		public class BasesDataTable : TypedTableBase<BasesRow>
		{
			public BasesDataTable()
			{
				TableName = "Bases";
				Columns.Add("Label", typeof(string));
				Columns.Add("Latitude", typeof(double));
				Columns.Add("Longitude", typeof(double));
				Columns.Add("Address", typeof(string));
				Columns.Add("UsedInCalc", typeof(bool)).DefaultValue = false;
				Columns.Add("Highlight", typeof(bool)).DefaultValue = false;
			}

			protected override Type GetRowType()
			{
				return typeof(BasesRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new BasesRow(builder);
			}
		}

		public class CrimesRow : DataRow
		{
			internal CrimesRow(DataRowBuilder rb) : base(rb)
			{
			}

			public double Latitude
			{
				// On a row whose Latitude is still DBNull, this cast throws InvalidCastException
				// rather than returning 0.
				get { return (double)this["Latitude"]; }
				set { this["Latitude"] = value; }
			}

			public double Longitude
			{
				get { return (double)this["Longitude"]; }
				set { this["Longitude"] = value; }
			}
		}

		public class BasesRow : DataRow
		{
			internal BasesRow(DataRowBuilder rb) : base(rb)
			{
			}

			public double Latitude
			{
				get { return (double)this["Latitude"]; }
				set { this["Latitude"] = value; }
			}

			public double Longitude
			{
				get { return (double)this["Longitude"]; }
				set { this["Longitude"] = value; }
			}
		}
	}
}
