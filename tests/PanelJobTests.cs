/*
 * Drives GeneralTraderPanel through its own button handlers against a running Trader, one test per
 * group of panel jobs. Run opens the panel and starts a 20 ms WinForms timer that answers each
 * visible, unanswered Mono message box and file dialog by reflection on private form fields.
 * Afterwards it closes the panel and stops the trader. Tests reach controls by field name through
 * Field and press buttons through Click. Any click that may show a box is wrapped in Answer, which
 * queues the replies and returns the box texts. The static Answers, Boxes and FileToOpen are
 * shared between the tick handler and the running test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.Share;
using OpenQuant.API;
using Xunit;

namespace DrameTro.OQ.GSP.Tests
{
    /// <summary>The panel's jobs (jobs.md §3), each through its real handler on a panel opened on a running trader.</summary>
    public class PanelJobTests
    {
        private const DialogResult OK = DialogResult.OK;

        /// <summary>A control of the panel, by its field name.</summary>
        internal static T Field<T>(object panel, string name) =>
            (T)typeof(GeneralTraderPanel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(panel);

        /// <summary>Clicks as the user does: the button's tabs are brought to the front first (a hidden button ignores PerformClick).</summary>
        private static void Click(GeneralTraderPanel panel, string name)
        {
            var button = Field<Button>(panel, name);
            Field<TabControl>(panel, "tabControlMain").SelectedTab = Field<TabPage>(panel, "tabPageEditor");
            // Walks from the button up to the top control, selecting each TabPage that sits
            // directly in a TabControl, so nested tabs are opened from the inside out.
            for (Control c = button; c.Parent != null; c = c.Parent)
                if (c is TabPage && c.Parent is TabControl)
                    ((TabControl)c.Parent).SelectedTab = (TabPage)c;
            // CanSelect is false for a disabled button or one with a hidden parent, and the
            // message names the button.
            Assert.True(button.CanSelect, name);
            button.PerformClick();
        }

        private static void Set(GeneralTraderPanel panel, string control, string text) => Field<Control>(panel, control).Text = text;

        private static string Msg(GeneralTraderPanel panel) => Field<TextBox>(panel, "textBoxPanelMsg").Text;

        private static void SelectAccount(GeneralTraderPanel panel)
        {
            // SelectedItem only takes a value that is among Items, so 888, the account these
            // traders run on, is added first.
            var combo = Field<ComboBox>(panel, "comboBoxSelectSubGrid");
            combo.Items.Add("888");
            combo.SelectedItem = "888";
        }

        /// <summary>
        /// Replies for the boxes of the current Answer call, dequeued by the tick handler in the
        /// order the boxes appear.
        /// </summary>
        private static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        /// <summary>
        /// Texts of the boxes shown since the last clear, filled by the tick handler.
        /// </summary>
        private static readonly List<string> Boxes = new List<string>();
        /// <summary>The file that the next file dialog opens.</summary>
        private static string FileToOpen;

        /// <summary>Runs the action; each MessageBox it shows gets the next answer (Cancel once they run out; a box with only OK closes with OK, as on Windows). Returns the boxes' texts.</summary>
        private static List<string> Answer(Action action, params DialogResult[] answers)
        {
            // A box shown before this call, outside any Answer, fails here.
            Assert.Empty(Boxes);
            Answers.Clear();
            Array.ForEach(answers, Answers.Enqueue);
            action();
            // ToList copies the texts before the shared list is cleared for the next call.
            var shown = Boxes.ToList();
            Boxes.Clear();
            return shown;
        }

        /// <summary>
        /// Opens the panel on a running trader and runs the test. Mono's MessageBox is a modal form
        /// in Application.OpenForms: a WinForms timer, ticking in its modal loop, answers it, so no
        /// box can hang the run; one shown outside Answer fails the test. A file dialog opens FileToOpen.
        /// </summary>
        private static void Run(string title, Action<Trader, GeneralTraderPanel> test)
        {
            var t = new Trader(title);
            var panel = new GeneralTraderPanel(t.GT);
            using (var timer = new System.Windows.Forms.Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    // Only visible boxes without a DialogResult are taken, so a box answered on an
                    // earlier tick but not yet closed is neither answered nor counted twice.
                    // ToList snapshots OpenForms because answering a box closes it and changes
                    // that collection.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && f.DialogResult == DialogResult.None).ToList())
                    {
                        Boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                        // The reply is dequeued before the button check, so an OK-only box still
                        // uses up one queued answer; that is why calls pass one OK per expected
                        // box.
                        var answer = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.Cancel;
                        box.DialogResult = (MessageBoxButtons)box.GetType().GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box) == MessageBoxButtons.OK ? OK : answer;
                    }
                    // Mono's DialogForm holds the FileDialog in its private owner field; the file
                    // name box is set to FileToOpen and the open button pressed, as a user would.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm" && f.Visible && f.DialogResult == DialogResult.None).ToList())
                    {
                        var owner = dialog.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).Text = FileToOpen;
                        ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).PerformClick();
                    }
                };
                timer.Start();
                // Cleared so box texts left by an earlier test cannot fail this one.
                Boxes.Clear();
                // Mono's file dialog opens in the folder remembered in ~/.mono/mwf_config; a removed one there
                // makes the dialog show a box of its own inside the tick, which nothing answers.
                typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", t.Dir });
                try
                {
                    panel.Show();
                    // DoEvents lets the window messages queued by Show run before the test touches
                    // the controls.
                    Application.DoEvents();
                    test(t, panel);
                    // A box shown outside Answer is still recorded here and fails the test.
                    Assert.Empty(Boxes);
                }
                finally
                {
                    // Runs even when the test fails, so the panel is closed before the trader
                    // stops.
                    panel.ClosePanel();
                    t.Stop();
                }
            }
        }

        /// <summary>A short pair at 54 with both legs filled (WaitTP).</summary>
        private static Pair FilledShortPair(Trader t)
        {
            // Opens the short pair at 54. The first Sent.Last is its first leg; the second is the
            // hedge sent after that fill, filled at 3554.
            t.Quotes(3555, 3501);
            t.Broker.Fill(t.Broker.Sent.Last(), 3501);
            t.Broker.Fill(t.Broker.Sent.Last(), 3554);
            return t.Account.Pairs.List.Last();
        }

        /// <summary>
        /// The out values are discarded; only the health result counts.
        /// </summary>
        private static bool IsHealthy(Trader t) => t.Account.IsGridHealthy(out _, out _, out _);

        [Fact]
        public void P0_TheMonitorTimerShowsTitleAccountStatusAndTheChosenSections()
        {
            Run("PJ0", (t, panel) =>
            {
                // The monitor tab is shown and the contract section ticked. The refresh handler is
                // then called by reflection with null sender and args, without waiting for the
                // timer.
                Field<TabControl>(panel, "tabControlMain").SelectedTab = Field<TabPage>(panel, "tabPageMonitor");
                Field<CheckBox>(panel, "checkBoxShowContract").Checked = true;
                t.Account.AccInfo.IsOnlyClose = true;
                typeof(GeneralTraderPanel).GetMethod("timerAutoUpdateMsg_Elapsed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { null, null });

                // IsOnlyClose set just above is what puts ONC into the title and turns the status
                // label red.
                Assert.Equal("PJ0_rb2505 (2腿) [888 ONC]", panel.Text);
                var label = Field<Label>(panel, "labelAccountStatus");
                Assert.Equal("[存在1个账户状态需关注DIS/ONC/UNT][价差:50 止损:NA]", label.Text);
                Assert.Equal(Color.Red, label.ForeColor);
                var monitor = Field<TextBox>(panel, "textBoxMonitorMsg").Text;
                Assert.Contains("===GeneralTrader===", monitor);
                Assert.Contains("===Contracts===", monitor);
                Assert.DoesNotContain("===OrderDic===", monitor);

                var timer = Field<System.Timers.Timer>(panel, "timerAutoUpdateMsg");
                // The timer interval is in milliseconds, so a refresh of 2 seconds becomes 2000.
                Field<NumericUpDown>(panel, "numericUpDownRefreshInterval").Value = 2;
                Assert.Equal(2000, timer.Interval);

                // Its ticks run on the panel's thread, and so do the handlers of the switches it sets.
                int thread = 0;
                Field<CheckBox>(panel, "checkBoxIsOrderRejected").CheckedChanged += (s, e) => thread = Thread.CurrentThread.ManagedThreadId;
                // Only the strategy flag is set; the checkbox changes when a tick copies the flag
                // over, which fires CheckedChanged.
                t.GT.Strategy.IsOrderRejected = true;
                // A 50 ms interval shortens the wait; the loop pumps messages for up to 5 seconds
                // until the handler has recorded its thread.
                timer.Interval = 50;
                for (var until = DateTime.Now.AddSeconds(5); thread == 0 && DateTime.Now < until; Thread.Sleep(20))
                    Application.DoEvents();
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
                // Unticking auto update disables the timer.
                Field<CheckBox>(panel, "checkBoxAutoUpdateMsg").Checked = false;
                Assert.False(timer.Enabled);
            });
        }

        [Fact]
        public void P1_StartRefreshesAndChecksPositionsAndStopAsksBeforeStopping()
        {
            Run("PJ1", (t, panel) =>
            {
                // IsStarted is cleared first so the Start click has something to start.
                t.GT.IsStarted = false;
                Click(panel, "buttonStartStrategy");
                Assert.True(t.GT.IsStarted);
                Assert.False(Field<Button>(panel, "buttonStartStrategy").Enabled);
                Assert.Equal(t.Account.Grids.Count, Field<DataGridView>(panel, "dataGridViewGrid").Rows.Count);
                Assert.Contains("策略和账户核对仓位,结果正确", Msg(panel));

                // Stop asks first. One box answered Cancel leaves the stop unrequested; answered
                // OK, it requests it.
                Assert.Single(Answer(() => Click(panel, "buttonStopStrategy"), DialogResult.Cancel));
                Assert.False(t.GT.Strategy.IsStopRequested);
                Answer(() => Click(panel, "buttonStopStrategy"), OK);
                Assert.True(t.GT.Strategy.IsStopRequested);
            });
        }

        [Fact]
        public void P2_TradingSwitchesBlockEnableDisableAndOnlyCloseEveryAccount()
        {
            Run("PJ2", (t, panel) =>
            {
                var rejected = Field<CheckBox>(panel, "checkBoxIsOrderRejected");
                rejected.Checked = true;
                // With orders rejected, a spread of 54 sends nothing.
                t.Quotes(3555, 3501);
                Assert.Empty(t.Broker.Sent);
                rejected.Checked = false;
                Assert.False(t.GT.Strategy.IsOrderRejected);

                Field<CheckBox>(panel, "checkBoxIsAllTradeDisable").Checked = true;
                Assert.True(t.Account.AccInfo.IsTradeDisable);

                // Enabling is refused while the grid check fails (a grid without TP).
                t.Account.Grids[0].TPPoints = 0;
                // Two boxes are answered OK here, and the last one names account 888's failed
                // check.
                var boxes = Answer(() => Click(panel, "buttonEnableAllSubTrader"), OK, OK);
                Assert.Contains("[888]设置IsTradeDisable时验证不正确", boxes.Last());
                Assert.True(t.Account.AccInfo.IsTradeDisable);
                t.Account.Grids[0].TPPoints = 4;
                Answer(() => Click(panel, "buttonEnableAllSubTrader"), OK);
                Assert.False(t.Account.AccInfo.IsTradeDisable);

                // Disable-all is pressed twice. The second press finds the account already
                // disabled and writes that to GSP_log.log in the trader's folder.
                Answer(() => Click(panel, "buttonDisableAllStrategy"), OK);
                Assert.True(t.Account.AccInfo.IsTradeDisable);
                Answer(() => Click(panel, "buttonDisableAllStrategy"), OK);
                Assert.Contains("PJ2_rb2505 888 已经设置为TradeDisable", File.ReadAllText(Path.Combine(t.Dir, "GSP_log.log")));

                // Only-close-all toggles: the first press sets IsOnlyClose, the second clears it.
                Answer(() => Click(panel, "buttonOnlyCloseAll"), OK);
                Assert.True(t.Account.AccInfo.IsOnlyClose);
                Answer(() => Click(panel, "buttonOnlyCloseAll"), OK);
                Assert.False(t.Account.AccInfo.IsOnlyClose);
            });
        }

        [Fact]
        public void P2_CancelAllCancelsTheRestingOrderAndResendCancelsAHangingHedgeLegSoItIsResent()
        {
            Run("PJ3", (t, panel) =>
            {
                t.Quotes(3555, 3501);
                var first = t.Broker.Sent.Single();
                // The cancel reaches the trader only when the broker delivers, and then the
                // resting pair turns Cancelled.
                Click(panel, "buttonCancelAllOrder");
                t.Broker.Deliver();
                Assert.True(first.IsCancelled);
                Assert.Equal(PairStatus.Cancelled, t.Account.Pairs.List.Single().PairStatus);

                t.Quotes(3555, 3501);
                t.Broker.Fill(t.Broker.Sent.Last(), 3501);
                var hedge = t.Broker.Sent.Last();
                // After the first-leg fill the hedge is still working. Resend-all cancels it, and
                // after delivery a new hedge goes out marked Resend=true.
                Click(panel, "buttonResendAllWaitSetupPair");
                t.Broker.Deliver();
                Assert.True(hedge.IsCancelled);
                Assert.Contains("Resend=true", t.Broker.Sent.Last().Text);
            });
        }

        [Fact]
        public void P3_ParamsAreCheckedAgainstTheParamFileSavedAsDefaultAndAdjustedFromBalance()
        {
            Run("PJ4", (t, panel) =>
            {
                var param = Path.Combine(t.Dir, "PJ4_rb.param");
                // 7 differs from the value in PJ4_rb.param, so validation names MAX_LOTS_TOTAL and
                // reports a False TraderParam check.
                t.GT.TraderParam.MAX_LOTS_TOTAL = 7;
                Click(panel, "buttonValidateParam");
                Assert.Contains("MAX_LOTS_TOTAL", Msg(panel));
                Assert.Contains("总结: TraderParam核对 False ,PairParam核对 True ,AccInfo核对 True", Msg(panel));

                // Saving as default writes the live 7 into the param file, after which the
                // account-info check passes.
                Answer(() => Click(panel, "buttonSaveAsDefaultParam"), OK);
                Assert.Contains("<MAX_LOTS_TOTAL>7</MAX_LOTS_TOTAL>", File.ReadAllText(param));
                Click(panel, "buttonClearPanelMsg");
                Click(panel, "buttonCheckLotsWithAccountInfo");
                Assert.Contains("总结: TraderParam核对 True ,PairParam核对 True ,AccInfo核对 True", Msg(panel));

                // Loading lots from account info replaces the 9 set here with 1.
                t.Account.AccInfo.GridLotsLimit = 9;
                Answer(() => Click(panel, "buttonLoadLotsFromAccountInfo"), OK);
                Assert.Equal(1, t.Account.AccInfo.GridLotsLimit);

                // Resetting the first-leg contract index from 0 makes rb2501 the first leg.
                t.GT.TraderParam.FirsetLegContactIndex = 0;
                Answer(() => Click(panel, "buttonResetFirstLegContractIndex"), OK);
                Assert.Equal("rb2501", t.GT.FirstLegContract.Symbol);

                // With a balance of 100, an input of 20 gives a grid lots limit of 5, and an input
                // of 3 gives a max lots total of 15.
                t.Account.AccInfo.Balance = 100;
                Set(panel, "textBoxAdjustGridLotsLimit", "20");
                Answer(() => Click(panel, "buttonAdjustGridLotsLimit"), OK);
                Assert.Equal(5, t.Account.AccInfo.GridLotsLimit);
                Set(panel, "textBoxAdjustMaxLotsTotal", "3");
                Answer(() => Click(panel, "buttonAdjustMaxLotsTotal"), OK);
                Assert.Equal(15, t.Account.AccInfo.MaxLotsTotal);

                // Without the param file, validation shows a single box saying the default
                // parameters do not exist.
                File.Delete(param);
                Assert.Contains("品种默认参数不存在", Answer(() => Click(panel, "buttonValidateParam"), OK).Single());
            });
        }

        [Fact]
        public void P7_CheckGridReportsTheGridCheckAndThePositionsAgainstTheAccount()
        {
            Run("PJ5", (t, panel) =>
            {
                // The trader holds rb2501 at -1 while account 888's shared positions have no
                // rb2501. The grid check therefore passes and the position check fails.
                var pair = FilledShortPair(t);
                Click(panel, "buttonCheckGrid");
                Assert.Contains("[888] Grid检查正确", Msg(panel));
                Assert.Contains("结果错误", Msg(panel));
                Assert.Contains("#rb2501在Account[888]中不存在,在Trader中总仓位为-1", Msg(panel));

                // Filling in both positions makes the position check pass. Raising the pair's lots
                // to 2 puts it out of step with its grid, so the grid check fails.
                var positions = SharedData.GetSharedData("CTPFutureProvider", "888").InstrumentPositions;
                positions["rb2501-Speculation"] = new InstrumentPosition { Symbol = "rb2501", Short = 1 };
                positions["rb2505-Speculation"] = new InstrumentPosition { Symbol = "rb2505", Long = 1 };
                pair.Lots = 2;
                Click(panel, "buttonClearPanelMsg");
                Click(panel, "buttonCheckGrid");
                Assert.Contains("[888] Grid检查错误", Msg(panel));
                Assert.Contains("结果正确", Msg(panel));
            });
        }

        [Fact]
        public void P8_GridPropertiesAreSetOnAnIndexRangeAndLotsSpreadFromTheAccountLimit()
        {
            Run("PJ6", (t, panel) =>
            {
                // Makes 888 the selected account for the grid jobs below.
                SelectAccount(panel);
                Set(panel, "textBoxResetGridUpGridIndex", "0");
                Set(panel, "textBoxResetGridLowGridIndex", "4");
                Set(panel, "textBoxResetGridValue", "3");
                Set(panel, "textBoxResetGridValueInterval", "1");
                // Range 0 to 4, value 3, interval 1: the expected list has 3 on grids 0, 2 and 4
                // and keeps 1 on grids 1, 3 and 5.
                Answer(() => Click(panel, "buttonResetLotsLimit"), OK);
                Assert.Equal(new[] { 3, 1, 3, 1, 3, 1 }, t.Account.Grids.List.Take(6).Select(g => g.GridLotsLimit));

                // A non-numeric index shows one input-error box and leaves every TP at 4.
                Set(panel, "textBoxResetGridLowGridIndex", "x");
                Assert.Contains("参数输入有误", Answer(() => Click(panel, "buttonResetTPPoints"), OK).Single());
                Assert.All(t.Account.Grids.List, g => Assert.Equal(4, g.TPPoints));

                // A range past the last grid is refused before any limit is zeroed.
                Set(panel, "textBoxResetGridLowGridIndex", t.Account.Grids.Count.ToString());
                Assert.Empty(Answer(() => Click(panel, "buttonResetCertainLotsLimitByAccountInfo"), OK));
                Assert.Equal(new[] { 3, 1, 3, 1, 3, 1 }, t.Account.Grids.List.Take(6).Select(g => g.GridLotsLimit));

                // The low index is still past the last grid, yet reset-all sets every grid to the
                // account limit of 2, so it does not use the range.
                t.Account.AccInfo.GridLotsLimit = 2;
                Answer(() => Click(panel, "buttonResetAllLotsLimitByAccountInfo"), OK);
                Assert.All(t.Account.Grids.List, g => Assert.Equal(2, g.GridLotsLimit));

                // Limit 3 spread over each whole period of 4 grids in 10-17.
                t.Account.AccInfo.GridLotsLimit = 3;
                Set(panel, "textBoxResetGridUpGridIndex", "10");
                Set(panel, "textBoxResetGridLowGridIndex", "17");
                Set(panel, "textBoxRepeatGridNumber", "4");
                Answer(() => Click(panel, "buttonResetCertainLotsLimitByAccountInfoRepeatly"), OK);
                // The repeat period typed in is stored in GRID_SET_LOTS_REPEAT_PERIOD.
                Assert.Equal(4, t.GT.TraderParam.GRID_SET_LOTS_REPEAT_PERIOD);
                var limits = t.Account.Grids.List.Select(g => g.GridLotsLimit).ToList();
                // The periods 10-13 and 14-17 each sum to the limit 3. Grids 9 and 18, outside the
                // range, keep the 2 from reset-all.
                Assert.Equal(new[] { 3, 3 }, new[] { limits.Skip(10).Take(4).Sum(), limits.Skip(14).Take(4).Sum() });
                Assert.Equal(new[] { 2, 2 }, new[] { limits[9], limits[18] });

                // Method "4" deals more lots than the band has grids round after round.
                var band = t.Account.Grids.List.Skip(10).Take(3).ToList();
                // The band is zeroed so only what SetLotsToGrid2 deals shows. It is called for
                // grids 10 to 12 with 5 lots: the first round gives each grid 1, then the 2 left
                // go to grids 10 and 12, giving 2, 1, 2.
                band.ForEach(g => g.GridLotsLimit = 0);
                typeof(GeneralTraderPanel).GetMethod("SetLotsToGrid2", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { t.Account.Grids.List, 10, 12, 5, "4" });
                Assert.Equal(new[] { 2, 1, 2 }, band.Select(g => g.GridLotsLimit));
            });
        }

        [Fact]
        public void P8_PreSetupPairsTheirTPPointsAndExtendedGridsKeepThePairsOnTheirSpread()
        {
            Run("PJ7", (t, panel) =>
            {
                SelectAccount(panel);
                // With GRID_PRESETUP_NUMBER 1 the pre-setup makes one short and one long pair,
                // both WaitTP on grid 20, which then holds one lot each way.
                t.GT.TraderParam.GRID_PRESETUP_NUMBER = 1;
                Answer(() => Click(panel, "buttonPreSetupPairs"), OK);
                var pairs = t.Account.Pairs.List;
                Assert.Equal("Short,Long", string.Join(",", pairs.Select(p => p.Side)));
                Assert.All(pairs, p => Assert.Equal(new object[] { PairStatus.WaitTP, 20 }, new object[] { p.PairStatus, p.GridIndex }));
                Assert.Equal(new[] { 1, 1 }, new[] { t.Account.Grids[20].LongLots, t.Account.Grids[20].ShortLots });

                // The range 20 to 20 with value 7 and interval 0 sets the TP points of both pairs
                // on grid 20.
                Set(panel, "textBoxResetGridUpGridIndex", "20");
                Set(panel, "textBoxResetGridLowGridIndex", "20");
                Set(panel, "textBoxResetGridValue", "7");
                Set(panel, "textBoxResetGridValueInterval", "0");
                Answer(() => Click(panel, "buttonResetPairTPPoints"), OK);
                Assert.All(pairs, p => Assert.Equal(7, p.TPPoints));

                // Extending grows the list to 81 grids with limit number 40. The pairs move from
                // index 20 to 40, whose entry spread is 50.
                Answer(() => Click(panel, "buttonExtendGrids"), OK);
                var grids = t.Account.Grids;
                Assert.Equal(new[] { 81, 40 }, new[] { grids.Count, grids.GridLimitNumber });
                Assert.All(pairs, p => Assert.Equal(40, p.GridIndex));
                Assert.Equal(new object[] { 50.0, 1, 1 }, new object[] { grids[40].EntrySpread, grids[40].LongLots, grids[40].ShortLots });
            });
        }

        [Fact]
        public void P9_AClosingPairWithARejectedHedgeLegIsShownWithTheTradeToUndoAndRecoveredToCancelled()
        {
            Run("PJ8", (t, panel) =>
            {
                // After the open pair, a spread of 49 creates the closing pair. Its first leg
                // Sent[2] fills and its hedge Sent[3] is rejected, leaving one leg's trade to
                // undo.
                var open = FilledShortPair(t);
                t.Quotes(3550, 3501);
                var close = t.Account.Pairs.List.Last();
                t.Broker.Fill(t.Broker.Sent[2], t.Broker.Sent[2].Price);
                t.Broker.Sent[3].OnExecutionReport(new ExecutionReport(Clock.Now, ExecutionReportType.Rejected, OrderStatus.Rejected, 1, 0, 1, 0, 0, 0, "rejected"));

                // The refresh lists the one rejected pair in light pink and writes the suggested
                // undo trade on 888's rb2505.
                Click(panel, "buttonRefreshRejectedPairs");
                var view = Field<DataGridView>(panel, "dataGridViewRejectedPairs");
                Assert.Equal(Color.LightPink, view.Rows.Cast<DataGridViewRow>().Single(r => !r.IsNewRow).DefaultCellStyle.BackColor);
                Assert.Contains("Account_Symbol=888_rb2505,平仓方向=Buy,数量=1", Msg(panel));

                // Recovery returns the open pair to WaitTP and cancels the closing pair, leaving
                // no pending lots and a healthy grid.
                Answer(() => Click(panel, "buttonRecoverGridsAfterManualClose"), OK);
                Assert.Equal(new[] { PairStatus.WaitTP, PairStatus.Cancelled }, new[] { open.PairStatus, close.PairStatus });
                Assert.Equal(0, t.Account.Grids.GetPendingLots());
                Assert.True(IsHealthy(t));

                // Clearing done pairs leaves only the closing pair in history; clearing history
                // then empties it.
                Click(panel, "buttonClearDonePair");
                Assert.Equal(new[] { close }, t.Account.Pairs.HistoryList);
                Click(panel, "buttonClearHistoryPair");
                Assert.Empty(t.Account.Pairs.HistoryList);

                // A partly filled leg of a rejected pair counts in the suggested closes too.
                t.GT.Strategy.IsOrderRejected = false;
                // Orders are allowed again, and the pair and grid limits raised to 2, so the
                // spread 3557 - 3501 = 56 opens a pair that can hold two lots.
                t.Account.AccInfo.MaxLotsPerPair = 2;
                t.Account.Grids.List.ForEach(g => g.GridLotsLimit = 2);
                t.Quotes(3557, 3501);
                t.Broker.Fill(t.Broker.Sent.Last(), 3501);
                var hedge = t.Broker.Sent.Last();
                // The hedge reports a partial fill and then a rejection; its filled part on rb2501
                // appears as a suggested Buy of 1.
                hedge.OnExecutionReport(new ExecutionReport(Clock.Now, ExecutionReportType.PartiallyFilled, OrderStatus.PartiallyFilled, 2, 1, 1, 1, 3556, 3556, "partly"));
                hedge.OnExecutionReport(new ExecutionReport(Clock.Now, ExecutionReportType.Rejected, OrderStatus.Rejected, 2, 1, 1, 0, 0, 3556, "rejected"));
                Click(panel, "buttonRefreshRejectedPairs");
                Assert.Contains("Account_Symbol=888_rb2501,平仓方向=Buy,数量=1", Msg(panel));
            });
        }

        [Fact]
        public void P9_ARestingPairConvertsToRejectedAndAHangingOneIsListedAndRecoveredAsFilled()
        {
            Run("PJ9", (t, panel) =>
            {
                t.Quotes(3555, 3501);
                var resting = t.Account.Pairs.List.Single();
                // Converting asks first: Cancel leaves the resting pair as it is, OK makes it
                // Rejected.
                Assert.Single(Answer(() => Click(panel, "buttonConvertNewToRejected"), DialogResult.Cancel));
                Assert.NotEqual(PairStatus.Rejected, resting.PairStatus);
                Assert.Single(Answer(() => Click(panel, "buttonConvertNewToRejected"), OK));
                Assert.Equal(PairStatus.Rejected, resting.PairStatus);

                // 3557 opens a new pair whose first leg fills, leaving it hanging on its hedge.
                t.Quotes(3557, 3501);
                t.Broker.Fill(t.Broker.Sent.Last(), 3501);
                var hanging = t.Account.Pairs.List.Last();
                Click(panel, "buttonRefreshPendingPairs");
                var view = Field<DataGridView>(panel, "dataGridViewRejectedPairs");
                // The pending refresh binds the rejected pair and the hanging pair, in that order,
                // as the view's data source.
                Assert.Equal(new[] { resting, hanging }, (List<Pair>)view.DataSource);
                // Only row 1, the hanging pair, is selected, so the recovery acts on it alone.
                view.ClearSelection();
                view.Rows[1].Selected = true;
                Answer(() => Click(panel, "buttonRecoverWaitSet"), OK);
                Assert.Equal(PairStatus.WaitTP, hanging.PairStatus);
                Assert.Equal(1, t.Account.Grids[hanging.GridIndex].ShortLots);

                // The recovered pair takes profit like any filled one.
                t.Quotes(3551, 3501);
                // 3551 - 3501 = 50 then brings a closing pair for the recovered pair.
                Assert.Contains(t.Account.Pairs.List, p => p.PairOffset == PairOffset.Close && p.OpenPairID == hanging.ID);
            });
        }

        [Fact]
        public void P11_ManualHedgeMergeAndHedgeByLotsWorkOnlyOnATradeDisabledAccount()
        {
            Run("PJ10", (t, panel) =>
            {
                SelectAccount(panel);
                // Two pre-setup presses with GRID_PRESETUP_NUMBER 2 build the pairs this test
                // hedges and merges.
                t.GT.TraderParam.GRID_PRESETUP_NUMBER = 2;
                Answer(() => { Click(panel, "buttonPreSetupPairs"); Click(panel, "buttonPreSetupPairs"); }, OK, OK);
                Set(panel, "textBoxHedgeLongGrid", "21");
                Set(panel, "textBoxHedgeShortGrid", "19");
                Set(panel, "textBoxHedgePairLots", "1");
                // A manual hedge of long grid 21 against short grid 19 is refused with one box
                // while trading is enabled.
                Assert.Contains("IsTradeDisable状态下才能ManualHedge", Answer(() => Click(panel, "buttonManualHedge"), OK).Single());

                t.Account.AccInfo.IsTradeDisable = true;
                // Once trading is disabled the hedge shows no box, leaves one long lot on 21 and
                // one short lot on 19, and puts two pairs into CancelingOpenOrder.
                Assert.Empty(Answer(() => Click(panel, "buttonManualHedge"), OK));
                Assert.Equal(new[] { 1, 1 }, new[] { t.Account.Grids[21].LongLots, t.Account.Grids[19].ShortLots });
                Assert.Equal(2, t.Account.Pairs.List.Count(p => p.PairStatus == PairStatus.CancelingOpenOrder));

                // Merging into 2 new lots leaves, among grid 20's long pairs, the first at 2 lots
                // in WaitTP and the second Hedged.
                Set(panel, "textBoxMergeNewLots", "2");
                Click(panel, "buttonMergeLots");
                var onBench = t.Account.Pairs.List.Where(p => p.GridIndex == 20 && p.Side == PositionSide.Long).ToList();
                Assert.Equal(new object[] { 2, PairStatus.WaitTP, PairStatus.Hedged }, new object[] { onBench[0].Lots, onBench[0].PairStatus, onBench[1].PairStatus });
                Assert.True(IsHealthy(t));

                // Hedge by lots takes both net positions to zero, again without a box.
                Assert.Empty(Answer(() => Click(panel, "buttonManualHedgeByLots"), OK));
                Assert.Equal(new[] { 0, 0 }, new[] { t.Account.Grids.Position.LongLots, t.Account.Grids.Position.ShortLots });
                Assert.True(IsHealthy(t));

                // A hedge file row of an unknown account is skipped; the rows after it are hedged.
                var pair = t.Account.Pairs.List.Last();
                FileToOpen = Path.Combine(t.Dir, "hedge.csv");
                // The file has a header row, a row for account 999, which is not loaded, and a row
                // for 888 with the last pair's ID.
                File.WriteAllText(FileToOpen, "_,AccountID,PairID\n_,999,1\n_,888," + pair.ID + "\n");
                // Run's timer fills the button's file dialog with FileToOpen.
                Click(panel, "buttonHedgeFromFile");
                Assert.Equal(PairStatus.HedgeReady, pair.PairStatus);
            });
        }

        [Fact]
        public void P12_AnAccountIsAddedWithItsParamSettingsSortedAndDeleted()
        {
            Run("PJ11", (t, panel) =>
            {
                // SharedData's private static registry is fetched so the 999 entry added below can
                // be removed in finally and not reach later tests.
                var registry = (List<SharedData>)typeof(SharedData).GetField("registry", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                var param = Path.Combine(t.Dir, "PJ11_rb.param");
                // The param file is rewritten to account 999 so the added account finds its
                // settings. Its grid lots limit then comes out 1, not the 5 set on the live
                // TraderParam.
                File.WriteAllText(param, File.ReadAllText(param).Replace("<AccountID>888</AccountID>", "<AccountID>999</AccountID>"));
                t.GT.TraderParam.GRID_LOTS_LIMIT = 5;
                SharedData.Add(new SharedData { ProviderName = "CTPFutureProvider", AccountID = "999" });
                try
                {
                    Set(panel, "comboBoxAddOrDeleteAccount", "999");
                    Answer(() => Click(panel, "buttonAddSubTrader"), OK);
                    Assert.Equal("888,999", t.GT.SubTraders.AccountIDs);
                    Assert.Equal(1, t.GT.SubTraders["999"].AccInfo.GridLotsLimit);

                    // SeqNo 1 on 888 sorts it after 999.
                    t.Account.AccInfo.SeqNo = 1;
                    Click(panel, "buttonSortSubTraders");
                    Assert.Equal("999,888", t.GT.SubTraders.AccountIDs);

                    Answer(() => Click(panel, "buttonDeleteSubTrader"), OK);
                    Assert.Equal("888", t.GT.SubTraders.AccountIDs);
                }
                finally
                {
                    registry.RemoveAll(d => d.AccountID == "999");
                }
            });
        }

        [Fact]
        public void P13_DailyResetClearsTheDailyStatisticsOnly()
        {
            Run("PJ12", (t, panel) =>
            {
                // One filled pair counts one setup lot both daily and in total; the reset zeroes
                // only the daily count.
                FilledShortPair(t);
                var statistics = t.Account.Statistics;
                Assert.Equal(new[] { 1, 1 }, new[] { statistics.DailySetupLots, statistics.TotalSetupLots });
                Answer(() => Click(panel, "buttonDailyResetStatistics"), OK);
                Assert.Equal(new[] { 0, 1 }, new[] { statistics.DailySetupLots, statistics.TotalSetupLots });
            });
        }

        [Fact]
        public void P14_TestToolsQueueAMessagePrintTheTimeTablesAndSendThenCancelOneOrder()
        {
            Run("PJ13", (t, panel) =>
            {
                // The test message lands on SharedData's error queue under the trader's strategy
                // name.
                Click(panel, "buttonSendTestErrorMsg");
                Assert.Contains(SharedData.ErrorMsgQueue, m => m.StrategyName == "PJ13_rb2505" && m.Message.StartsWith("Test ErrorMsg"));

                // The time-table print lists SHFE and the current execution provider's name.
                Click(panel, "buttonTestTradingTimeManager");
                Assert.Contains("SHFE", Msg(panel));
                Assert.Contains("Current ExecutionProvider.Name=TestBroker", Msg(panel));

                // The send-cancel test is set on rb2501 with count 2 and tick interval 1. After
                // two quote updates exactly one order is out, a buy at 3501 on account 888.
                Set(panel, "comboBoxSendCancelTestContract", "rb2501");
                Field<NumericUpDown>(panel, "numericUpDownSendCancelTest").Value = 2;
                Field<NumericUpDown>(panel, "numericUpDownSendCancelTestTickInterval").Value = 1;
                Answer(() => Click(panel, "buttonSendCancelTest"), OK);
                t.Quotes(3551, 3501);
                t.Quotes(3551, 3501);
                var order = t.Broker.Sent.Single();
                Assert.Equal(new object[] { "rb2501", OrderSide.Buy, 3501.0, "888" }, new object[] { order.Instrument.Symbol, order.Side, order.Price, order.Account });
                // The cancel goes out on a pool thread a second after the acknowledgement.
                Thread.Sleep(1200);
                // Deliver is pumped every 100 ms for up to 5 seconds until the cancel arrives.
                for (var until = DateTime.Now.AddSeconds(5); !order.IsCancelled && DateTime.Now < until; Thread.Sleep(100))
                    t.Broker.Deliver();
                Assert.True(order.IsCancelled);
            });
        }
    }
}
