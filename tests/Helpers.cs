using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZallaFen.Tests
{
    /// <summary>What the tests share: the STA runner, the dialog driver, control lookup, the repository root, the German culture.</summary>
    internal static class Helpers
    {
        /// <summary>Runs the body on an STA thread (in the culture named, if any); then closes the forms it left open.</summary>
        public static void RunSta(Action body, string culture = null)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception ex) { error = ex; }
                finally { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            if (culture != null) thread.CurrentCulture = new CultureInfo(culture);
            thread.Start();
            Assert.True(thread.Join(180000), "STA test timed out");
            if (error != null) throw new Exception(error.Message, error);
        }

        /// <summary>Runs the steps, one a timer tick, on the modal dialog of type T; then closes what is left open.</summary>
        public static void DriveDialog<T>(params Action<T>[] steps) where T : Form
        {
            int next = 0;
            T driven = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 150;
            timer.Tick += (s, e) =>
            {
                if (next == steps.Length)
                {
                    timer.Stop();
                    if (driven.Visible) driven.Close();
                    return;
                }
                if (driven == null) driven = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
                if (driven != null) steps[next++](driven);
            };
            timer.Start();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>The folder of ZallaFen.slnx.</summary>
        public static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ZallaFen.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>Runs the action with a German culture on this thread, as the program runs on its users' machines.</summary>
        public static void InGerman(Action action)
        {
            CultureInfo old = CultureInfo.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }
    }
}
