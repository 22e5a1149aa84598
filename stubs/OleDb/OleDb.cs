// Stand-in for the Jet dBASE IV provider that ShapeFileLibrary reaches through OLE DB
// (System.Data.OleDb), which Mono lacks. It is compiled into ShapeFileLibrary, where these types
// take the place of System.Data's. As with Jet, the connection's Data Source is a folder and each
// .DBF file in it is a table; the commands run the three statements that ShapeFile's ReadDBF and
// WriteDBF send. NetTopologySuite.IO.Esri.Shapefile's dBASE reader and writer do the file work.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;

namespace System.Data.OleDb
{
    internal class OleDbConnection
    {
        public string ConnectionString;
        private string folder;

        public void Open()
        {
            folder = Regex.Match(ConnectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
        }

        public void Close()
        {
        }

        internal string TablePath(string table)
        {
            return folder + @"\" + table;
        }
    }

    // Jet's parameters are positional, so only their values are kept, in order.
    internal class OleDbParameterCollection : List<object>
    {
        public void AddWithValue(string parameterName, object value)
        {
            Add(value);
        }
    }

    internal class OleDbCommand
    {
        // Tables are read and written in one ANSI code page, as Jet does.
        private static readonly System.Text.Encoding Latin1 = System.Text.Encoding.GetEncoding(28591);

        public string CommandText;
        public OleDbConnection Connection;
        public OleDbParameterCollection Parameters = new OleDbParameterCollection();

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        /// <summary>
        /// Runs CREATE TABLE [file] ([name] CHAR(n), [name] Double, ...), which writes an empty
        /// table, or INSERT INTO [file] ([name], ...) values (?, ...), which adds a row of the
        /// positional parameters' values.
        /// </summary>
        public int ExecuteNonQuery()
        {
            Match m = Regex.Match(CommandText, @"^\s*CREATE\s+TABLE\s+\[([^\]]+)\]\s*\((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                List<DbfField> fields = new List<DbfField>();
                foreach (Match f in Regex.Matches(m.Groups[2].Value, @"\[([^\]]+)\]\s*(\w+)\s*(?:\(\s*(\d+)\s*\))?"))
                {
                    switch (f.Groups[2].Value.ToUpperInvariant())
                    {
                        case "CHAR":
                            fields.Add(new DbfCharacterField(f.Groups[1].Value, int.Parse(f.Groups[3].Value)));
                            break;
                        case "DOUBLE":
                            fields.Add(new DbfNumericDoubleField(f.Groups[1].Value));
                            break;
                        default:
                            throw new NotSupportedException("Field type " + f.Groups[2].Value + " is not supported.");
                    }
                }
                WriteTable(Connection.TablePath(m.Groups[1].Value), fields, new List<object[]>());
                return 0;
            }
            m = Regex.Match(CommandText, @"^\s*INSERT\s+INTO\s+\[([^\]]+)\]\s*\(([^)]*)\)\s*values\s*\(\s*\?(\s*,\s*\?)*\s*\)\s*$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                string path = Connection.TablePath(m.Groups[1].Value);
                List<DbfField> fields;
                List<object[]> rows = ReadTable(path, out fields);
                string[] names = m.Groups[2].Value.Split(',');
                object[] row = new object[fields.Count];
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i].Trim().Trim('[', ']');
                    int k = fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
                    object value = Parameters[i];
                    row[k] = value == null || value is DBNull ? null : fields[k].FieldType == DbfType.Character ? (object)value.ToString() : Convert.ToDouble(value);
                }
                rows.Add(row);
                WriteTable(path, fields, rows);
                return 1;
            }
            throw new InvalidOperationException("The dBASE stand-in runs no such statement: " + CommandText);
        }

        /// <summary>
        /// The table's fields and all its rows' values.
        /// </summary>
        internal static List<object[]> ReadTable(string path, out List<DbfField> fields)
        {
            List<object[]> rows = new List<object[]>();
            using (FileStream stream = File.OpenRead(path))
            using (DbfReader reader = new DbfReader(stream, Latin1))
            {
                fields = new List<DbfField>();
                for (int i = 0; i < reader.Fields.Count; i++)
                {
                    fields.Add(reader.Fields[i]);
                }
                while (reader.Read())
                {
                    rows.Add(reader.Fields.GetValues());
                }
            }
            return rows;
        }

        // The dBASE writer writes a whole file at once, so a new row rewrites the table. It is
        // given a stream, so that the file keeps its name and gets no code page file beside it.
        private static void WriteTable(string path, List<DbfField> fields, List<object[]> rows)
        {
            using (FileStream stream = File.Create(path))
            using (DbfWriter writer = new DbfWriter(stream, fields, Latin1))
            {
                foreach (object[] row in rows)
                {
                    writer.Fields.SetValues(row);
                    writer.Write();
                }
            }
        }
    }

    internal class OleDbDataAdapter
    {
        private OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Runs select * from [file], filling the table with the file's columns and rows.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            Match m = Regex.Match(selectCommand.CommandText, @"^\s*select\s+\*\s+from\s+\[([^\]]+)\]\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new InvalidOperationException("The dBASE stand-in runs no such statement: " + selectCommand.CommandText);
            List<DbfField> fields;
            List<object[]> rows = OleDbCommand.ReadTable(selectCommand.Connection.TablePath(m.Groups[1].Value), out fields);
            foreach (DbfField f in fields)
            {
                dataTable.Columns.Add(f.Name, f.FieldType == DbfType.Character ? typeof(string) : f.FieldType == DbfType.Logical ? typeof(bool) : f.FieldType == DbfType.Date ? typeof(DateTime) : typeof(double));
            }
            foreach (object[] row in rows)
            {
                DataRow r = dataTable.NewRow();
                for (int i = 0; i < row.Length; i++)
                {
                    r[i] = row[i] ?? DBNull.Value;
                }
                dataTable.Rows.Add(r);
            }
            return rows.Count;
        }
    }
}
