/*
 * Tests drive Form2 directly: showing it, clicking its log button, and invoking its private timer
 * handler by reflection. Port input is supplied by pointing INPOUT32_FILE at a file, then writing
 * hex text into it before each tick. Each test that expects no log first deletes Movimientos.csv.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Registro_de_movimiento_LPT_01;
using Xunit;

public class Form2Tests
{
    [Fact]
    public void ShowingTheWindowPutsTheTimeInTheClock()
    {
        using (var form = new Form2())
        {
            string before = DateTime.Now.ToString("HH:mm:ss");
            form.Show();
            string after = DateTime.Now.ToString("HH:mm:ss");

            string clock = ((Label)form.Controls["lblHora"]).Text;
            // Either reading passes, because the second can tick over between the two samples.
            Assert.True(clock == before || clock == after, clock);
        }
    }

    [Fact]
    public void OpeningTheLogBeforeAnyDetectionShowsAMessageInsteadOfCrashing()
    {
        File.Delete("Movimientos.csv");
        int closed = 0;

        using (var form = new Form2())
        using (var closer = new Timer { Interval = 100 })
        {
            // The message box runs its own modal loop; this timer ticks in it and closes the box.
            closer.Tick += (s, e) =>
            {
                // Any open form other than the tested window is taken as the message box.
                foreach (Form box in Application.OpenForms)
                    if (box != form) { box.Close(); closed++; return; }
            };
            form.Show();
            closer.Start();
            ((Button)form.Controls["btnArchivo"]).PerformClick();
        }

        // Exactly one close means one box appeared, and PerformClick returned only after it was
        // dismissed.
        Assert.Equal(1, closed);
    }

    [Fact]
    public void LogsOneLinePerArmedDetection()
    {
        string port = Path.GetFullPath("lpt");
        Environment.SetEnvironmentVariable("INPOUT32_FILE", port);
        File.Delete("Movimientos.csv");
        // The handler is non-public, so reflection lets each read run one tick without waiting for
        // the timer.
        MethodInfo tick = typeof(Form2).GetMethod("timer1_Tick", BindingFlags.Instance | BindingFlags.NonPublic);

        using (var form = new Form2())
        {
            Func<string, int> read = value =>
            {
                File.WriteAllText(port, value);
                tick.Invoke(form, new object[] { null, EventArgs.Empty });
                // Gives the current log line count, or zero while no log exists.
                return File.Exists("Movimientos.csv") ? File.ReadAllLines("Movimientos.csv").Length : 0;
            };

            // Trace: 7E then 3E logs once; repeats of 3E and 00 add nothing; only the next
            // 7E-to-3E change adds the second line.
            Assert.Equal(0, read("3E"));
            Assert.Equal(0, read("7E"));
            Assert.Equal(1, read("3E"));
            Assert.Equal(1, read("3E"));
            Assert.Equal(1, read("00"));
            Assert.Equal(1, read("3E"));
            Assert.Equal(1, read("7E"));
            Assert.Equal(2, read("3E"));
        }

        // Fields are sensor name, dd/MM/yy date and HH:mm:ss time.
        string[] line = File.ReadAllLines("Movimientos.csv")[0].Split(',');
        Assert.Equal("PIR 1", line[0]);
        Assert.Equal(DateTime.Now.ToString("dd/MM/yy"), line[1]);
        Assert.Matches(@"^\d\d:\d\d:\d\d$", line[2]);
    }
}
