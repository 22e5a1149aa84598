using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SPIDER;
using SPIDER.My;
using Xunit;

public class SpiderTests
{
    // Runs a test on a thread of its own, so that it gets its own default forms (MyProject.Forms
    // is per thread, as in a Visual Basic program).
    static void OnUiThread(Action test)
    {
        Exception failure = null;
        Thread t = new Thread(() => { try { test(); } catch (Exception e) { failure = e; } });
        t.SetApartmentState(ApartmentState.STA);
        t.Start();
        t.Join();
        if (failure != null) throw new Exception("on the UI thread", failure);
    }

    // Answers the next modal dialog of type T (as a person would) once its loop runs.
    static void Answer<T>(Action<T> answer) where T : Form
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && x.Modal);
            if (f == null) return;
            timer.Dispose();
            answer(f);
        };
        timer.Start();
    }

    [Fact]
    public void ProgramStartsMainWindowWithItsDataSetReady()
    {
        OnUiThread(() =>
        {
            int userFieldRows = -1;
            string firstCaption = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                MainForm main = MyProject.Forms.MainForm;
                if (!main.Visible) return;
                timer.Dispose();
                userFieldRows = main.mainCrimeSeriesDataSet.UserFields.Rows.Count;
                firstCaption = (string)main.mainCrimeSeriesDataSet.UserFields.Rows[0]["CaptionUser1"];
                main.Close();
            };
            timer.Start();
            MyProject.Application.Run(new string[0]);
            Assert.Equal(1, userFieldRows);
            Assert.Equal("User1", firstCaption);
            Assert.True(MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Crimes.Rows.Count == 0);
        });
    }
}
