/*
 * Drives the program's forms on a thread of their own, answering modal dialogs with timers as a
 * person would. The tests check the crime series the program keeps: saving and reopening it,
 * editing and flagging crimes and bases in the grids, selecting cases by query, drawing the
 * analyses on the map and exporting them as shapefiles. OnUiThread gives each test its own default
 * forms and turns a hung dialog into a timeout. Answer must be called before the step that shows a
 * dialog, because that step blocks until the dialog closes. Expected analysis figures are
 * recomputed with the same library calls and compared with what the main form draws.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Interpolation;
using MapPoint;
using ShapeFileLibrary;
using SPIDER;
using SPIDER.My;
using Utilities;
using Xunit;

// Forms and their dialogs are answered through the one list of open forms: these tests run
// one at a time.
[Collection("Forms")]
public class SpiderTests
{
    // Runs a test on a thread of its own, so that it gets its own default forms (MyProject.Forms
    // is per thread, as in a Visual Basic program).
    public static void OnUiThread(Action test)
    {
        // The exception is stored here because one thrown on another thread would not reach the
        // test runner; it is rethrown as the inner exception after Join.
        Exception failure = null;
        // The main form is disposed in the finally even when the test fails, so its windows don't
        // stay in the process-wide open-forms list where a later test's Answer or Open could match
        // them.
        Thread t = new Thread(() =>
        {
            try { test(); }
            catch (Exception e) { failure = e; }
            finally { MyProject.Forms.MainForm.Dispose(); }
        });
        // Windows Forms needs a single-threaded apartment; IsBackground lets the process end even
        // if a timed-out thread is still stuck in a dialog.
        t.SetApartmentState(ApartmentState.STA);
        t.IsBackground = true;
        t.Start();
        // A dialog that nothing answers fails the test instead of hanging the run.
        if (!t.Join(TimeSpan.FromSeconds(60))) throw new TimeoutException("a dialog waits for an answer");
        // Wraps the stored exception so the failure keeps its original stack as the inner
        // exception.
        if (failure != null) throw new Exception("on the UI thread", failure);
    }

    // Answers the next modal dialog that matches, as a person would, once its loop runs.
    public static IDisposable Answer<T>(Action<T> answer, Func<Form, bool> which = null) where T : Form
    {
        // A Forms timer ticks only while a message loop runs on this thread, so the answer comes
        // from inside the dialog's own modal loop, polling every 50 ms until a match appears.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // Only visible, modal forms of type T that pass the optional filter match, and the
            // first one in the open-forms list wins.
            T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && x.Modal && (which == null || which(x)));
            if (f == null) return;
            // The timer is disposed before answering, so a dialog is answered once; a second
            // dialog needs a second Answer.
            timer.Dispose();
            answer(f);
        };
        timer.Start();
        // Returning the timer lets a caller stop an answer that never matched, as Quietly does.
        return timer;
    }

    // Runs a step that must show no message box; one that shows fails the test with its text.
    public static void Quietly(Action step)
    {
        string shown = null;
        // Only forms whose type is named MessageBoxForm are caught, each closed with its text
        // kept; the using disposes the timer when the step ends, so it can't catch a later box.
        using (Answer<Form>(box => { shown = MessageText(box); box.Close(); }, box => box.GetType().Name == "MessageBoxForm"))
            step();
        // Fails with the box's text as the message. A second box in the same step would go
        // unanswered and end in OnUiThread's timeout.
        Assert.True(shown == null, shown);
    }

    // The strings a message box holds (its text among them).
    public static string MessageText(Form box)
    {
        // Reflection joins every non-public string field of the form with newlines, so assertions
        // can search the box's text with Contains.
        return string.Join("\n", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
            .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
    }

    static MainForm ShowMain()
    {
        // The thread's default instance; SavedSeries calls this again after Close to get a form to
        // reopen its file into.
        MainForm main = MyProject.Forms.MainForm;
        // Show, not ShowDialog, so the test goes on with the form open.
        main.Show();
        return main;
    }

    static void AddCrime(MainForm main, string label, double lat, double lon, int hour, string user2, bool used)
    {
        // NewRow gives a row with the Crimes columns; only the six below are set, and the row
        // joins the table only at Rows.Add.
        DataRow r = main.mainCrimeSeriesDataSet.Crimes.NewRow();
        // A null user2 is stored as DBNull by the DataRow indexer.
        r["Label"] = label; r["Latitude"] = lat; r["Longitude"] = lon; r["Hour"] = hour; r["User2"] = user2; r["UsedInCalc"] = used;
        main.mainCrimeSeriesDataSet.Crimes.Rows.Add(r);
    }

    static bool[] Used(DataTable t)
    {
        // Flags come back in row order, which the tests compare with arrays such as { true, false
        // }; a row whose UsedInCalc is DBNull would make the cast throw.
        return t.Rows.Cast<DataRow>().Select(r => (bool)r["UsedInCalc"]).ToArray();
    }

    static T Open<T>(ToolStripMenuItem command) where T : Form
    {
        // PerformClick returns with the form still open only when the command shows it
        // non-modally. The last matching form in the open-forms list is then taken.
        command.PerformClick();
        return Application.OpenForms.OfType<T>().Last();
    }

    [Fact]
    public void ProgramStartsMainWindowWithItsDataSetReady()
    {
        OnUiThread(() =>
        {
            // Results are kept in locals and asserted only after Run returns, once the message
            // loop has ended.
            int userFieldRows = -1;
            string firstCaption = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                MainForm main = MyProject.Forms.MainForm;
                // The timer keeps ticking every 100 ms until the main form shows; disposing it
                // first makes the reads run once, and Close ends Run.
                if (!main.Visible) return;
                timer.Dispose();
                userFieldRows = main.mainCrimeSeriesDataSet.UserFields.Rows.Count;
                firstCaption = (string)main.mainCrimeSeriesDataSet.UserFields.Rows[0]["CaptionUser1"];
                main.Close();
            };
            timer.Start();
            // Starts the program as its entry point would, with no arguments, and blocks until the
            // main form closes.
            MyProject.Application.Run(new string[0]);
            Assert.Equal(1, userFieldRows);
            Assert.Equal("User1", firstCaption);
        });
    }

    [Fact]
    public void SavedSeriesOpensAgainWithRowsCaptionsAndFlags()
    {
        // A unique file in the temp folder keeps runs from colliding; it is deleted after the UI
        // thread has finished.
        string path = Path.Combine(Path.GetTempPath(), "spider-" + Guid.NewGuid().ToString("N") + ".xml");
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            AddCrime(main, "A", 40.1, -75.1, 9, "knife", true);
            AddCrime(main, "B", 40.2, -75.2, 14, "gun", false);
            // Bases values are given in column order, with the address fourth, as the later
            // Address check reads it.
            main.mainCrimeSeriesDataSet.Bases.Rows.Add("Home", 40.15, -75.15, "1 Main St", true, true);
            main.mainCrimeSeriesDataSet.UserFields.Rows[0]["CaptionUser2"] = "Weapon";
            main.mainCrimeSeriesDataSet.UserFields.Rows[0]["VisibleUser2"] = true;
            // The file name is set in advance, and the answer below accepts the modal form the
            // save shows, so no path is typed.
            main.SaveFileDialog1.FileName = path;
            Answer<Form>(f => f.AcceptButton.PerformClick());
            main.SaveToolStripMenuItem.PerformClick();
            // Closing disposes this form, and ShowMain then gives a fresh one with its own data
            // set, so everything checked next comes from the file.
            main.Close();

            main = ShowMain();
            main.OpenFileDialog1.FileName = path;
            Answer<Form>(f => f.AcceptButton.PerformClick());
            main.OpenToolStripMenuItem.PerformClick();
            CrimeSeriesDataSet ds = main.mainCrimeSeriesDataSet;
            Assert.Equal(new[] { "A", "B" }, ds.Crimes.Select(r => (string)r["Label"]).ToArray());
            Assert.Equal(new[] { true, false }, Used(ds.Crimes));
            Assert.Equal("gun", ds.Crimes.Last()["User2"]);
            Assert.Equal(40.2, ds.Crimes.Last().Latitude);
            Assert.Equal("1 Main St", ds.Bases.Single()["Address"]);
            Assert.Equal(1, ds.UserFields.Rows.Count);
            Assert.Equal("Weapon", ds.UserFields.Rows[0]["CaptionUser2"]);
            Assert.Equal(true, ds.UserFields.Rows[0]["VisibleUser2"]);
            // The reopened series is drawn at once, as three pushpins and one shape.
            Assert.Equal(3, main.map.Pushpins.Count);
            Assert.Single(main.map.Shapes);
        });
        File.Delete(path);
    }

    [Fact]
    public void CrimesGridEditsMainSetSelectsAllClearsAllAndRedrawsOnClose()
    {
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            AddCrime(main, "A", 40.1, -75.1, 9, null, false);
            CrimesGridForm grid = Open<CrimesGridForm>(main.CrimesToolStripMenuItem);
            // A row added through the grid's binding source and committed with EndEdit must appear
            // in the main form's data set, which shows the grid edits that set itself.
            DataRowView typed = (DataRowView)grid.CrimesBindingSource.AddNew();
            typed["Label"] = "B"; typed["Latitude"] = 40.2; typed["Longitude"] = -75.2;
            typed.EndEdit();
            Assert.Equal(2, main.mainCrimeSeriesDataSet.Crimes.Rows.Count);
            // The first grid row stays the crime added before the grid opened.
            Assert.Equal("A", grid.CrimeSeriesDataGridView.Rows[0].Cells[0].Value);
            grid.CrimesGridFormSelectAllButton.PerformClick();
            Assert.Equal(new[] { true, true }, Used(main.mainCrimeSeriesDataSet.Crimes));
            grid.CrimesGridFormClearAllButton.PerformClick();
            Assert.Equal(new[] { false, false }, Used(main.mainCrimeSeriesDataSet.Crimes));
            // With no crime flagged the map has no pushpins, and closing the grid redraws both
            // crimes.
            Assert.Empty(main.map.Pushpins);
            grid.Close();
            Assert.Equal(2, main.map.Pushpins.Count);
        });
    }

    [Fact]
    public void UserFieldsDialogRenamesAndShowsTheGridColumn()
    {
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            CrimesGridForm grid = Open<CrimesGridForm>(main.CrimesToolStripMenuItem);
            // Setting DialogResult ends the modal dialog with OK. The new caption and visibility
            // must then reach both the data set and the grid's User3 column, while User4 stays
            // hidden.
            Answer<UserFieldCaptionForm>(f =>
            {
                f.txtUser3.Text = "Suspect";
                f.chkVisibleUser3.Checked = true;
                f.DialogResult = DialogResult.OK;
            });
            grid.btnUserFields.PerformClick();
            Assert.Equal("Suspect", main.mainCrimeSeriesDataSet.UserFields.Rows[0]["CaptionUser3"]);
            Assert.Equal("Suspect", grid.CrimeSeriesDataGridView.Columns["User3"].HeaderText);
            Assert.True(grid.CrimeSeriesDataGridView.Columns["User3"].Visible);
            Assert.False(grid.CrimeSeriesDataGridView.Columns["User4"].Visible);
        });
    }

    /// <summary>
    /// Fills in the query dialog with a column, operator and text, then clicks the grid's button
    /// named btnSelectCases, found among the flow panel's controls; the answer is set first because
    /// the click blocks while the dialog is open.
    /// </summary>
    static void SelectCases(CrimesGridForm grid, string column, string op, string value)
    {
        Answer<QueryCasesForm>(f =>
        {
            f.cboColumns.Text = column;
            f.cboOperator.Text = op;
            f.txtExpression.Text = value;
            f.OK_Button.PerformClick();
        });
        ((Button)grid.CrimesGridFormFlowLayoutPanel.Controls["btnSelectCases"]).PerformClick();
    }

    [Fact]
    public void SelectCasesFlagsOnlyTheMatchingRows()
    {
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            AddCrime(main, "A", 40.1, -75.1, 9, null, true);
            AddCrime(main, "B", 40.2, -75.2, 14, null, false);
            AddCrime(main, "C", 40.3, -75.3, 20, null, false);
            CrimesGridForm grid = Open<CrimesGridForm>(main.CrimesToolStripMenuItem);
            SelectCases(grid, "Hour", ">=", "12");
            // Selecting replaces the flags rather than adding to them: A, flagged before but with
            // hour 9, is cleared, while B (hour 14) and C (hour 20) are set.
            Assert.Equal(new[] { false, true, true }, Used(main.mainCrimeSeriesDataSet.Crimes));
            // Closing the grid redraws the map with its three crimes.
            grid.Close();
            Assert.Equal(3, main.map.Pushpins.Count);
        });
    }

    [Fact]
    public void SelectCasesOnACaptionFiltersItsUserColumn()
    {
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            // The caption is set before the grid opens, and choosing Weapon must filter the User2
            // column: A (knife) is set, and B (gun), flagged before, is cleared.
            main.mainCrimeSeriesDataSet.UserFields.Rows[0]["CaptionUser2"] = "Weapon";
            AddCrime(main, "A", 40.1, -75.1, 9, "knife", false);
            AddCrime(main, "B", 40.2, -75.2, 14, "gun", true);
            CrimesGridForm grid = Open<CrimesGridForm>(main.CrimesToolStripMenuItem);
            SelectCases(grid, "Weapon", "=", "knife");
            Assert.Equal(new[] { true, false }, Used(main.mainCrimeSeriesDataSet.Crimes));
        });
    }

    [Fact]
    public void RefusedSelectionShowsMessageWithQueryAndKeepsFlags()
    {
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            AddCrime(main, "A", 40.1, -75.1, 9, null, true);
            AddCrime(main, "B", 40.2, -75.2, 14, null, false);
            CrimesGridForm grid = Open<CrimesGridForm>(main.CrimesToolStripMenuItem);
            string shown = null;
            // The filter skips the query dialog, which SelectCases' own answer handles, and
            // catches the message box that follows; both timers poll at once.
            Answer<Form>(box => { shown = MessageText(box); box.Close(); }, box => !(box is QueryCasesForm));
            SelectCases(grid, "Nowhere", "=", "x");
            // The message quotes the query built as [column] = 'value', and the flags stay as they
            // were.
            Assert.Contains("[Nowhere] = 'x'", shown);
            Assert.Equal(new[] { true, false }, Used(main.mainCrimeSeriesDataSet.Crimes));
        });
    }

    [Fact]
    public void BasesGridShowsMainSetAndSelectsAllClearsAll()
    {
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            main.mainCrimeSeriesDataSet.Bases.Rows.Add("Home", 40.15, -75.15, "1 Main St", false, false);
            main.mainCrimeSeriesDataSet.Bases.Rows.Add("Work", 40.25, -75.25, "2 Main St", true, false);
            BasesGridForm grid = Open<BasesGridForm>(main.BasesToolStripMenuItem);
            // The binding source counts the two rows added to the main form's set before the grid
            // opened.
            Assert.Equal(2, grid.BasesBindingSource.Count);
            grid.BasesGridFormSelectAllButton.PerformClick();
            Assert.Equal(new[] { true, true }, Used(main.mainCrimeSeriesDataSet.Bases));
            grid.BasesGridFormClearAllButton.PerformClick();
            Assert.Equal(new[] { false, false }, Used(main.mainCrimeSeriesDataSet.Bases));
        });
    }

    [Fact]
    public void RefreshDisplayDrawsTheMarkedCrimesAnalysisAndDropsItWhenNoneIsMarked()
    {
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            // Four crimes are flagged. The far one is not, so it must be left out of every
            // analysis, though it is still drawn.
            double[] lat = { 40.10, 40.12, 40.15, 40.11 }, lon = { -75.10, -75.16, -75.12, -75.13 };
            for (int k = 0; k < 4; k++)
                AddCrime(main, "C" + k, lat[k], lon[k], 9, null, true);
            AddCrime(main, "Far", 41.0, -74.0, 9, null, false);
            main.RefreshDisplay();

            // The analyses' own results over the four marked crimes.
            var set = new CPointSet();
            // Expected figures use spherical distances in degrees over the four flagged points
            // only, with longitude as X and latitude as Y.
            set.initialize(DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_DEGREES, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, false, false, false, false);
            var q = new Queue();
            for (int k = 0; k < 4; k++)
                q.Enqueue(new CSpatialPoint(set.getDistanceFunction(), lon[k], lat[k]));
            set.BuildPointArray(q);
            var mcmd = new CCalcMcmd();
            mcmd.PerformCalculations(set, 0, null);
            var mcsd = new CCalcMcsd();
            mcsd.PerformCalculations(set, 0, null);
            double rotation = 0, x = 0, y = 0, area = 0;
            new CStdDevEllipse(set).GetStdEllipse(ref rotation, ref x, ref y, ref area);
            // The density grid covers the bounding box of the flagged crimes, a longitude span of
            // 0.06 and a latitude span of 0.05, with MainForm.NEF_GRID_COLUMNS columns.
            var grid = new CGridPointSet(lon.Min(), lat.Min(), lon.Max() - lon.Min(), lat.Max() - lat.Min(), MainForm.NEF_GRID_COLUMNS, DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_DEGREES, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS);
            // Negative exponential kernels at a fixed interval of MainForm.NEF_INTERVAL_MILES
            // miles, computed as probabilities, which is why the cell values later sum to one.
            var param = new CCalcKernelDensityParams();
            param.setKernelSingleSource(KERNEL_SOURCE.KERNEL_SOURCE_PRIMARY);
            param.setKernelSingleMethod(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_NEGATIVE_EXP);
            param.setKernelSingleBandwidth(KERNEL_BANDWIDTH.KERNEL_BANDWIDTH_FIXED_INTERVAL);
            param.setKernelSingleInterval(MainForm.NEF_INTERVAL_MILES);
            param.setKernelSingleUnit(COV_UNIT_TYPE.COVUNIT_MILES);
            param.setKernelSingleOutUnit(COV_UNIT_TYPE.COVUNIT_MILES);
            param.setCalculationMethod(KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_PROBABILITY);
            var kde = new CCalcKernelDensity();
            kde.Initialize(set, null, grid, param);
            kde.PerformCalculations(0, null);
            double[] scores = kde.getDensityValues();

            // Converts degrees of arc to miles on a sphere of radius 3958.8 miles.
            double milesPerDegree = 3958.8 * Math.PI / 180;
            // The main form's CMD longitude and latitude must match the minimum-distance centre
            // computed above to 12 decimal places.
            Assert.Equal(mcmd.GetMinDistanceCenterX(), main.CMDLonProperty, 12);
            Assert.Equal(mcmd.GetMinDistanceCenterY(), main.CMDLatProperty, 12);
            // Six pushpins: the five crimes, drawn whether or not they are flagged, plus one more
            // that goes away when nothing is flagged.
            Assert.Equal(6, main.map.Pushpins.Count);
            MapPoint.Shape domain = main.map.Shapes.Single(s => s.Name == "offenseDomainRectangle");
            // The domain is centred on the middle of the flagged bounds: latitude (40.10 + 40.15)
            // / 2 = 40.125 and longitude (-75.16 + -75.10) / 2 = -75.13. Including the far crime
            // would move it.
            Assert.Equal(new[] { 40.125, -75.13 }, new[] { Math.Round(domain.Location.Latitude, 9), Math.Round(domain.Location.Longitude, 9) });
            Assert.Equal(0.05 * milesPerDegree, domain.Height, 9);
            // The width is the 0.06° longitude span in miles shrunk by cos 40.125°, about 0.765,
            // because a degree of longitude narrows away from the equator.
            Assert.Equal(0.06 * milesPerDegree * Math.Cos(40.125 * Math.PI / 180), domain.Width, 9);
            MapPoint.Shape circle = main.map.Shapes.Single(s => s.Name == "ProfileCircle");
            Assert.Equal(GeoAutoShapeType.geoShapeRadius, circle.AutoShapeType);
            Assert.Equal(main.CMDLatProperty, circle.Location.Latitude);
            // The circle's width is twice the standard distance from the calculation, divided by
            // 1609.344 as the code does, so it reaches the standard distance on either side of the
            // centre.
            Assert.Equal(2 * mcsd.GetStdDis() / 1609.344, circle.Width, 9);
            // The Y axis, turned clockwise from north, spans twice its length's northward share.
            Location[] axis = main.map.Shapes.Where(s => s.Type == GeoShapeType.geoLine).Last().Vertices;
            Assert.Equal(2 * y / 1609.344 * Math.Cos(rotation) / milesPerDegree, axis[1].Latitude - axis[0].Latitude, 9);
            // The axis's midpoint sits on the mean latitude of the flagged points.
            Assert.Equal(set.GetMeanY(), (axis[0].Latitude + axis[1].Latitude) / 2, 9);
            // Density cells are the shapes named NEF1 to NEF90, in order, and each shows as text
            // the value at its place in getDensityValues.
            MapPoint.Shape[] cells = main.map.Shapes.Where(s => s.Name.StartsWith("NEF")).ToArray();
            Assert.Equal(90, cells.Length);
            Assert.Equal(new[] { "NEF1", "NEF90" }, new[] { cells[0].Name, cells[89].Name });
            Assert.Equal(scores.Select(v => v.ToString()), cells.Select(c => c.Text));
            Assert.Equal(1.0, scores.Sum(), 9);
            // Each cell is one ninth of the 0.05° latitude span high, in miles.
            Assert.Equal(0.05 / 9 * milesPerDegree, cells[0].Height, 9);

            // With every flag cleared, a refresh removes all analysis shapes and the extra
            // pushpin, leaves the five crimes, and resets the CMD longitude to 0.
            foreach (DataRow r in main.mainCrimeSeriesDataSet.Crimes.Rows)
                r["UsedInCalc"] = false;
            main.RefreshDisplay();
            Assert.Empty(main.map.Shapes);
            Assert.Equal(5, main.map.Pushpins.Count);
            Assert.Equal(0.0, main.CMDLonProperty);
        });
    }

    [Fact]
    public void ExportShapesWritesPointsProfileAndNefCellsThatReadBack()
    {
        // An eight-character random prefix names the export files so runs don't collide, and the
        // cleanup deletes every file that starts with it.
        string name = "EXP" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        OnUiThread(() =>
        {
            MainForm main = ShowMain();
            AddCrime(main, "A", 40.1, -75.1, 9, "knife", true);
            main.mainCrimeSeriesDataSet.Bases.Rows.Add("Home", 40.15, -75.15, "1 Main St", true, false);
            // The centre and the shapes are set by hand rather than by RefreshDisplay, so the
            // export is checked against known values.
            main.CMDLatProperty = 40.12;
            main.CMDLonProperty = -75.12;
            Location c = new Location(40.1, -75.1);
            // Shapes are exported by name, and the shape named Highlight must appear in no file:
            // the profile file holds three records and the cell file only one.
            main.map.Shapes.AddShape(GeoAutoShapeType.geoShapeRectangle, c, 2, 1).Name = "offenseDomainRectangle";
            main.map.Shapes.AddShape(GeoAutoShapeType.geoShapeRadius, c, 1, 1).Name = "ProfileCircle";
            main.map.Shapes.AddLine(c, new Location(40.2, -75.0));
            MapPoint.Shape cell = main.map.Shapes.AddShape(GeoAutoShapeType.geoShapeRectangle, c, 0.5, 0.5);
            cell.Name = "NEF7";
            // The cell's text becomes both its Value attribute and the M of every point in its
            // exported polygon.
            cell.Text = "0.25";
            main.map.Shapes.AddShape(GeoAutoShapeType.geoShapeRadius, c, 0.2, 0.2).Name = "Highlight";
            // Exporting to NAME.shp writes NAMEPT, NAMEPF and NAMENE shapefiles in the same
            // folder, all read back below.
            main.ExportFileDialog1.FileName = Path.Combine(Environment.CurrentDirectory, name + ".shp");
            Answer<Form>(f => f.AcceptButton.PerformClick());
            // The accept answer confirms the export dialog, Quietly fails on any message box, and
            // afterwards no ExportDialog may still be open.
            Quietly(() => main.ExportShapesToolStripMenuItem.PerformClick());
            Assert.Empty(Application.OpenForms.OfType<ExportDialog>());

            ShapeFile pt = ShapeFileTests.ReadBack(@".\" + name + "PT.SHP");
            Assert.Equal(ShapeFile.SHAPETYPE.SHAPETYPE_POINT, pt.FileShapeType);
            // Point records come as the crime, the base and then the centre, each with an
            // SPIDERDesc and the columns of its own source.
            Assert.Equal(new[] { "Crime Scene", "Offender Base", "Center of Minimum Distance" }, pt.SHPRecords.Select(r => r.Attributes["SPIDERDesc"]).ToArray());
            Assert.Equal("knife", pt.SHPRecords[0].Attributes["User2"]);
            Assert.Equal("1 Main St", pt.SHPRecords[1].Attributes["Address"]);
            Assert.Equal("CMD", pt.SHPRecords[2].Attributes["Label"]);
            Assert.Equal(-75.12, pt.SHPRecords[2].Points[0].X);

            ShapeFile pf = ShapeFileTests.ReadBack(@".\" + name + "PF.SHP");
            Assert.Equal(new[] { "Offense Domain", "Profile Circle", "Axis line" }, pf.SHPRecords.Select(r => r.Attributes["SPIDERDesc"]).ToArray());
            // The rectangle exports as five points, the circle as 360 and the axis line as its two
            // ends.
            Assert.Equal(new[] { 5, 360, 2 }, pf.SHPRecords.Select(r => r.Points.Count).ToArray());
            // The domain's north edge lies half its height (0.5 mile) north of its centre.
            Assert.Equal(40.1 + 0.5 / 3958.8 * 180 / Math.PI, pf.SHPRecords[0].Points[0].Y, 9);

            ShapeFile ne = ShapeFileTests.ReadBack(@".\" + name + "NE.SHP");
            Assert.Equal(ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON_M, ne.FileShapeType);
            Assert.Equal("0.25", ne.SHPRecords.Single().Attributes["Value"]);
            // Every vertex of the cell carries 0.25 as its M.
            Assert.All(ne.SHPRecords[0].Points, p => Assert.Equal(0.25, ((PointM)p).M));
        });
        // Runs on the test thread after the UI thread has ended, deleting every file whose name
        // starts with the prefix.
        foreach (string f in Directory.GetFiles(".", name + "*")) File.Delete(f);
    }
}
