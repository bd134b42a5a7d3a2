/*
 * Drives the trader's Windows Forms panel and the HTML form inside the test process. It pumps the
 * message loop with Application.DoEvents so that shown controls lay out and work posted to the
 * form's thread runs. The panel test starts a Trader and quotes once so that a pair exists. It
 * then walks every page of five named tab controls and refreshes the grid and pair views,
 * comparing their row counts with the account. The HTML test calls ShowHtml from a worker thread
 * and checks that the title changed on the test's own thread.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DrameTro.OQ.GSP.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// Reads a private control of the panel by its field name, through the helper in
        /// PanelJobTests.
        /// </summary>
        private static T Field<T>(object panel, string name) => PanelJobTests.Field<T>(panel, name);

        [Fact]
        public void ThePanelOpensOnARunningTraderWithEveryTabAndItsRefreshFillsTheGridView()
        {
            var t = new Trader("PN");
            var panel = new GeneralTraderPanel(t.GT);
            try
            {
                // The bid spread 3555 - 3501 = 54 reaches the first short grid, so one pair exists
                // before the panel opens; it is the single row the pair view must show below.
                t.Quotes(3555, 3501);
                panel.Show();
                Application.DoEvents();
                var main = Field<TabControl>(panel, "tabControlMain");
                foreach (TabControl tabs in new[] { "tabControlMain", "tabControl2", "tabControl3", "tabControl4", "tabControl1" }.Select(n => Field<TabControl>(panel, n)))
                {
                    foreach (TabPage page in tabs.TabPages)
                    {
                        // The lower tabs show beside the editor tab only (tabControlMain_SelectedIndexChanged).
                        main.SelectedTab = Field<TabPage>(panel, "tabPageEditor");
                        // Walks up from the page, selecting each enclosing tab page in its parent
                        // tab control so that nested pages become visible before the check.
                        for (Control c = page; c.Parent != null; c = c.Parent)
                            if (c is TabPage && c.Parent is TabControl)
                                ((TabControl)c.Parent).SelectedTab = (TabPage)c;
                        Application.DoEvents();
                        // Each page must hold at least one control and every direct child must be
                        // visible; the page name, or page/control, is the failure message.
                        Assert.True(page.Controls.Count > 0, page.Name);
                        Assert.All(page.Controls.Cast<Control>(), c => Assert.True(c.Visible, page.Name + "/" + c.Name));
                    }
                }

                // 888 is the account ID the Trader registers, so the refresh lists that account's
                // grids and pairs.
                Field<ComboBox>(panel, "comboBoxSelectSubGrid").Text = "888";
                Field<Button>(panel, "buttonRefreshGridsAndPairs").PerformClick();

                // Rows other than the new-row placeholder must match the account's grid count,
                // which is 41 on the example's grid.
                Assert.Equal(t.Account.Grids.List.Count, Field<DataGridView>(panel, "dataGridViewGrid").Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
                Assert.Equal(1, Field<DataGridView>(panel, "dataGridViewPair").Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
            }
            finally
            {
                // Runs even when an assertion fails: the panel is closed first, then the
                // strategies are stopped.
                panel.ClosePanel();
                t.Stop();
            }
        }

        [Fact]
        public void FormHtmlShowsAPageSentFromAWorkerThreadOnItsOwnThread()
        {
            using (var form = new FormHtml())
            {
                form.Show();
                // Set by the TextChanged handler to the ID of the thread that changed the title;
                // it stays 0 if the title never changes.
                int thread = 0;
                form.TextChanged += (s, e) => thread = Thread.CurrentThread.ManagedThreadId;
                var worker = new Thread(() => form.ShowHtml("Report", "<b>1</b>"));
                worker.Start();
                // Pumps messages for up to five seconds while the worker lives, so work the form
                // posts to its own thread can run here.
                for (var until = DateTime.Now.AddSeconds(5); worker.IsAlive && DateTime.Now < until; Thread.Sleep(10))
                    Application.DoEvents();
                // Title and thread are checked together: the title must be the one passed, and the
                // change must have run on the test thread, not the worker.
                Assert.Equal(new object[] { "Report", Thread.CurrentThread.ManagedThreadId }, new object[] { form.Text, thread });
            }
        }
    }
}
