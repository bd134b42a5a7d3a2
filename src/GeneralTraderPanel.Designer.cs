namespace DrameTro.OQ.GSP
{
    public partial class GeneralTraderPanel : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TabPage tabPageMonitor;
        private System.Windows.Forms.CheckBox checkBoxShowStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBoxAutoUpdateMsg;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.CheckBox checkBoxIsOrderRejected;
        private System.Windows.Forms.TextBox textBoxMonitorMsg;
        private System.Windows.Forms.TabPage tabPageEditor;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.DataGridView dataGridViewGrid;
        private System.Windows.Forms.DataGridView dataGridViewPair;
        private System.Windows.Forms.Button buttonCheckGrid;
        private System.Windows.Forms.DataGridView dataGridViewPositionManagers;
        private System.Windows.Forms.TextBox textBoxPanelMsg;
        private System.Windows.Forms.Button buttonSaveAsDefaultParam;
        private System.Windows.Forms.CheckBox checkBoxShowTime;
        public System.Windows.Forms.TabControl tabControlMain;
        protected System.Windows.Forms.PropertyGrid propertyGridTraderParam;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBoxResetGridLowGridIndex;
        private System.Windows.Forms.TextBox textBoxResetGridUpGridIndex;
        private System.Windows.Forms.TextBox textBoxResetGridValue;
        private System.Windows.Forms.TabPage tabPage9;
        private System.Windows.Forms.Button buttonValidateParam;
        private System.Windows.Forms.NumericUpDown numericUpDownRefreshInterval;
        private System.Windows.Forms.ComboBox comboBoxSelectContract;
        private System.Windows.Forms.PropertyGrid propertyGridContract;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.CheckBox checkBoxShowContract;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button buttonResetLotsLimit;
        private System.Windows.Forms.Button buttonResetTPPoints;
        private System.Windows.Forms.Button buttonSaveStrategyLog;
        private System.Windows.Forms.SplitContainer splitContainer5;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button buttonStartStrategy;
        private System.Windows.Forms.Button buttonStopStrategy;
        private System.Windows.Forms.PropertyGrid propertyGridPairParam;
        private System.Windows.Forms.Button buttonSaveTradeData;
        private System.Windows.Forms.Button buttonResendAllWaitSetupPair;
        private System.Windows.Forms.CheckBox checkBoxShowOrderDic;
        private System.Windows.Forms.TabPage tabPage8;
        private System.Windows.Forms.Button buttonSaveQuoteAndTrade;
        private System.Windows.Forms.Button buttonSendTestErrorMsg;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button buttonClearDonePair;
        private System.Windows.Forms.Button buttonPrintSetupPairs;
        private System.Windows.Forms.Button buttonSaveOrderLog;
        private System.Windows.Forms.TabControl tabControl3;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.TabPage tabPage10;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Button buttonDailyResetStatistics;
        private System.Windows.Forms.Button buttonRefreshStatistics;
        private System.Windows.Forms.Button buttonCheckContractPosWithProvider;
        private System.Windows.Forms.Button buttonGarbageCollect;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TabPage tabPage12;
        private System.Windows.Forms.ComboBox comboBoxSelectSubGrid;
        private System.Windows.Forms.TabPage tabPage13;
        private System.Windows.Forms.Button buttonRefreshRejectedPairs;
        private System.Windows.Forms.DataGridView dataGridViewRejectedPairs;
        private System.Windows.Forms.Button buttonRecoverGridsAfterManualClose;
        private System.Windows.Forms.TabPage tabPage14;
        private System.Windows.Forms.Button buttonShowTraderFileInfo;
        private System.Windows.Forms.Button buttonShowPairsInfo;
        private System.Windows.Forms.Button buttonConvertNewToRejected;
        private System.Windows.Forms.Button buttonRefreshPendingPairs;
        private System.Windows.Forms.Button buttonResetDirection;
        private System.Windows.Forms.Button buttonSaveTraderFileSnapshot;
        private System.Windows.Forms.DataGridView dataGridViewSubTraderAccInfo;
        private System.Windows.Forms.SplitContainer splitContainer6;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label labelGridInfo;
        private System.Windows.Forms.Button buttonRefreshGridsAndPairs;
        private System.Windows.Forms.TabControl tabControl4;
        private System.Windows.Forms.TabPage tabPageGridsAndPairsEditor;
        private System.Windows.Forms.TabPage tabPageStatistics;
        private System.Windows.Forms.DataGridView dataGridViewStatistics;
        private System.Windows.Forms.TabPage tabPagePnL;
        private System.Windows.Forms.DataGridView dataGridViewAccountContractPnL;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.SplitContainer splitContainer7;
        private System.Windows.Forms.TextBox textBoxImportFileInfo;
        private System.Windows.Forms.DataGridView dataGridViewImportFile;
        private System.Windows.Forms.RadioButton radioButtonImportPbak;
        private System.Windows.Forms.RadioButton radioButtonImportExport;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Button buttonSelectImportFile;
        private System.Windows.Forms.TextBox textBoxImportFileName;
        private System.Windows.Forms.Button buttonImportFile;
        private System.Windows.Forms.Button buttonManualHedge;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox textBoxHedgePairLots;
        private System.Windows.Forms.TextBox textBoxHedgeShortGrid;
        private System.Windows.Forms.TextBox textBoxHedgeLongGrid;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Button buttonMergeLots;
        private System.Windows.Forms.TextBox textBoxMergeNewLots;
        private System.Windows.Forms.Label labelAccountStatus;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Button buttonWriteSettingToFile;
        private System.Windows.Forms.CheckBox checkBoxIsAllTradeDisable;
        private System.Windows.Forms.Button buttonRefreshAccounts;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBoxAddOrDeleteAccount;
        private System.Windows.Forms.Button buttonAddSubTrader;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonDeleteSubTrader;
        private System.Windows.Forms.Button buttonCopyFromImport;
        private System.Windows.Forms.Button buttonEnableAllSubTrader;
        private System.Windows.Forms.Button buttonSavePairLog;
        private System.Windows.Forms.Button buttonRecoverWaitSet;
        private System.Windows.Forms.Button buttonSortSubTraders;
        private System.Windows.Forms.CheckBox checkBoxAdjustPairGridIndex;
        private System.Windows.Forms.Button buttonSaveAllTradeData;
        private System.Windows.Forms.Button buttonRefreshAccount6_10;
        private System.Windows.Forms.Button buttonRefreshAccount1_5;
        private System.Windows.Forms.Button buttonRefreshAccount11_15;
        private System.Windows.Forms.Button buttonResetPairTPPoints;
        private System.Windows.Forms.Button buttonPreSetupPairs;
        private System.Windows.Forms.Button buttonClearHistoryPair;
        private System.Windows.Forms.Button buttonHedgeFromFile;
        private System.Windows.Forms.TextBox textBoxFixFileName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button buttonFixGridFromFile;
        private System.Windows.Forms.Button buttonDisableAllStrategy;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button buttonHedgeAfterImportPbak;
        private System.Windows.Forms.CheckBox checkBoxImportFromLastSaveTime;
        private System.Windows.Forms.Button buttonExtendGrids;
        private System.Windows.Forms.Button buttonCheckLotsWithAccountInfo;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.Button buttonManualHedgeBySpread;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxManualHedgeBySpreadTickNum;
        private System.Windows.Forms.Button buttonNewClosePairs;
        private System.Windows.Forms.GroupBox groupBox10;
        private System.Windows.Forms.Button buttonManualHedgeByLots;
        private System.Windows.Forms.Button buttonCancelAllOrder;
        private System.Windows.Forms.Button buttonClearPanelMsg;
        private System.Windows.Forms.Button buttonResetAllLotsLimitByAccountInfo;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxResetGridValueInterval;
        private System.Windows.Forms.Button buttonLoadLotsFromAccountInfo;
        private System.Windows.Forms.Button buttonSaveDefaultParamFile;
        private System.Windows.Forms.Button buttonOnlyCloseAll;
        private System.Windows.Forms.Button buttonTestWorkingOrderDic;
        private System.Windows.Forms.Button buttonAdjustGridLotsLimit;
        private System.Windows.Forms.TextBox textBoxAdjustGridLotsLimit;
        private System.Windows.Forms.SplitContainer splitContainerDown;
        private System.Windows.Forms.SplitContainer splitContainer9;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxAdjustMaxLotsTotal;
        private System.Windows.Forms.Button buttonAdjustMaxLotsTotal;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button buttonSavePairsToDB;
        private System.Windows.Forms.Button buttonResetCertainLotsLimitByAccountInfo;
        private System.Windows.Forms.Button buttonTestTradingTimeManager;
        private System.Windows.Forms.Button buttonLargeMemoryTest;
        private System.Windows.Forms.Button buttonSendCancelTest;
        private System.Windows.Forms.ComboBox comboBoxSendCancelTestContract;
        private System.Windows.Forms.NumericUpDown numericUpDownSendCancelTest;
        private System.Windows.Forms.NumericUpDown numericUpDownSendCancelTestTickInterval;
        private System.Windows.Forms.Button buttonPrintRevisionLogs;
        private System.Windows.Forms.TextBox textBoxRepeatGridNumber;
        private System.Windows.Forms.Button buttonResetCertainLotsLimitByAccountInfoRepeatly;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button buttonResetFirstLegContractIndex;
        protected GeneralTrader Trader;
        protected System.Timers.Timer timerAutoUpdateMsg;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放受管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer9 = new System.Windows.Forms.SplitContainer();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageMonitor = new System.Windows.Forms.TabPage();
            this.splitContainer5 = new System.Windows.Forms.SplitContainer();
            this.buttonStartStrategy = new System.Windows.Forms.Button();
            this.checkBoxAutoUpdateMsg = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownRefreshInterval = new System.Windows.Forms.NumericUpDown();
            this.checkBoxIsOrderRejected = new System.Windows.Forms.CheckBox();
            this.checkBoxIsAllTradeDisable = new System.Windows.Forms.CheckBox();
            this.buttonStopStrategy = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxShowStatus = new System.Windows.Forms.CheckBox();
            this.checkBoxShowTime = new System.Windows.Forms.CheckBox();
            this.checkBoxShowContract = new System.Windows.Forms.CheckBox();
            this.checkBoxShowOrderDic = new System.Windows.Forms.CheckBox();
            this.labelVersion = new System.Windows.Forms.Label();
            this.textBoxMonitorMsg = new System.Windows.Forms.TextBox();
            this.tabPageEditor = new System.Windows.Forms.TabPage();
            this.tabControl3 = new System.Windows.Forms.TabControl();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxResetGridUpGridIndex = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.textBoxResetGridLowGridIndex = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.textBoxResetGridValue = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxResetGridValueInterval = new System.Windows.Forms.TextBox();
            this.buttonResetLotsLimit = new System.Windows.Forms.Button();
            this.buttonResetTPPoints = new System.Windows.Forms.Button();
            this.buttonResetDirection = new System.Windows.Forms.Button();
            this.buttonResetPairTPPoints = new System.Windows.Forms.Button();
            this.buttonResetAllLotsLimitByAccountInfo = new System.Windows.Forms.Button();
            this.buttonResetCertainLotsLimitByAccountInfo = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxRepeatGridNumber = new System.Windows.Forms.TextBox();
            this.buttonResetCertainLotsLimitByAccountInfoRepeatly = new System.Windows.Forms.Button();
            this.buttonExtendGrids = new System.Windows.Forms.Button();
            this.checkBoxAdjustPairGridIndex = new System.Windows.Forms.CheckBox();
            this.tabPage10 = new System.Windows.Forms.TabPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.label16 = new System.Windows.Forms.Label();
            this.textBoxHedgeLongGrid = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.textBoxHedgeShortGrid = new System.Windows.Forms.TextBox();
            this.label32 = new System.Windows.Forms.Label();
            this.textBoxHedgePairLots = new System.Windows.Forms.TextBox();
            this.buttonManualHedge = new System.Windows.Forms.Button();
            this.label15 = new System.Windows.Forms.Label();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.label29 = new System.Windows.Forms.Label();
            this.textBoxMergeNewLots = new System.Windows.Forms.TextBox();
            this.buttonMergeLots = new System.Windows.Forms.Button();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxManualHedgeBySpreadTickNum = new System.Windows.Forms.TextBox();
            this.buttonManualHedgeBySpread = new System.Windows.Forms.Button();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.buttonManualHedgeByLots = new System.Windows.Forms.Button();
            this.buttonNewClosePairs = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxFixFileName = new System.Windows.Forms.TextBox();
            this.buttonHedgeFromFile = new System.Windows.Forms.Button();
            this.buttonFixGridFromFile = new System.Windows.Forms.Button();
            this.tabPage13 = new System.Windows.Forms.TabPage();
            this.dataGridViewRejectedPairs = new System.Windows.Forms.DataGridView();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.buttonRefreshRejectedPairs = new System.Windows.Forms.Button();
            this.buttonRefreshPendingPairs = new System.Windows.Forms.Button();
            this.buttonConvertNewToRejected = new System.Windows.Forms.Button();
            this.buttonRecoverGridsAfterManualClose = new System.Windows.Forms.Button();
            this.buttonRecoverWaitSet = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.comboBoxSelectSubGrid = new System.Windows.Forms.ComboBox();
            this.buttonRefreshGridsAndPairs = new System.Windows.Forms.Button();
            this.buttonRefreshAccount1_5 = new System.Windows.Forms.Button();
            this.buttonRefreshAccount6_10 = new System.Windows.Forms.Button();
            this.buttonRefreshAccount11_15 = new System.Windows.Forms.Button();
            this.buttonCheckGrid = new System.Windows.Forms.Button();
            this.buttonPreSetupPairs = new System.Windows.Forms.Button();
            this.buttonPrintSetupPairs = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.propertyGridTraderParam = new System.Windows.Forms.PropertyGrid();
            this.propertyGridPairParam = new System.Windows.Forms.PropertyGrid();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonValidateParam = new System.Windows.Forms.Button();
            this.buttonSaveAsDefaultParam = new System.Windows.Forms.Button();
            this.buttonSaveDefaultParamFile = new System.Windows.Forms.Button();
            this.buttonCheckLotsWithAccountInfo = new System.Windows.Forms.Button();
            this.buttonLoadLotsFromAccountInfo = new System.Windows.Forms.Button();
            this.buttonResetFirstLegContractIndex = new System.Windows.Forms.Button();
            this.label17 = new System.Windows.Forms.Label();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.buttonSaveTradeData = new System.Windows.Forms.Button();
            this.buttonSaveAllTradeData = new System.Windows.Forms.Button();
            this.buttonSaveTraderFileSnapshot = new System.Windows.Forms.Button();
            this.buttonShowTraderFileInfo = new System.Windows.Forms.Button();
            this.buttonWriteSettingToFile = new System.Windows.Forms.Button();
            this.buttonSavePairsToDB = new System.Windows.Forms.Button();
            this.buttonSaveStrategyLog = new System.Windows.Forms.Button();
            this.buttonSaveOrderLog = new System.Windows.Forms.Button();
            this.buttonSaveQuoteAndTrade = new System.Windows.Forms.Button();
            this.buttonSavePairLog = new System.Windows.Forms.Button();
            this.buttonShowPairsInfo = new System.Windows.Forms.Button();
            this.buttonCheckContractPosWithProvider = new System.Windows.Forms.Button();
            this.buttonResendAllWaitSetupPair = new System.Windows.Forms.Button();
            this.buttonClearDonePair = new System.Windows.Forms.Button();
            this.buttonClearHistoryPair = new System.Windows.Forms.Button();
            this.buttonCancelAllOrder = new System.Windows.Forms.Button();
            this.buttonDailyResetStatistics = new System.Windows.Forms.Button();
            this.buttonRefreshStatistics = new System.Windows.Forms.Button();
            this.tabPage9 = new System.Windows.Forms.TabPage();
            this.propertyGridContract = new System.Windows.Forms.PropertyGrid();
            this.comboBoxSelectContract = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.tabPage12 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxAddOrDeleteAccount = new System.Windows.Forms.ComboBox();
            this.buttonAddSubTrader = new System.Windows.Forms.Button();
            this.buttonDeleteSubTrader = new System.Windows.Forms.Button();
            this.buttonSortSubTraders = new System.Windows.Forms.Button();
            this.buttonEnableAllSubTrader = new System.Windows.Forms.Button();
            this.buttonOnlyCloseAll = new System.Windows.Forms.Button();
            this.buttonDisableAllStrategy = new System.Windows.Forms.Button();
            this.tabPage14 = new System.Windows.Forms.TabPage();
            this.buttonSendTestErrorMsg = new System.Windows.Forms.Button();
            this.buttonTestWorkingOrderDic = new System.Windows.Forms.Button();
            this.buttonLargeMemoryTest = new System.Windows.Forms.Button();
            this.buttonTestTradingTimeManager = new System.Windows.Forms.Button();
            this.buttonGarbageCollect = new System.Windows.Forms.Button();
            this.buttonPrintRevisionLogs = new System.Windows.Forms.Button();
            this.label33 = new System.Windows.Forms.Label();
            this.comboBoxSendCancelTestContract = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.numericUpDownSendCancelTest = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownSendCancelTestTickInterval = new System.Windows.Forms.NumericUpDown();
            this.buttonSendCancelTest = new System.Windows.Forms.Button();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.splitContainer7 = new System.Windows.Forms.SplitContainer();
            this.textBoxImportFileInfo = new System.Windows.Forms.TextBox();
            this.dataGridViewImportFile = new System.Windows.Forms.DataGridView();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label22 = new System.Windows.Forms.Label();
            this.radioButtonImportExport = new System.Windows.Forms.RadioButton();
            this.radioButtonImportPbak = new System.Windows.Forms.RadioButton();
            this.checkBoxImportFromLastSaveTime = new System.Windows.Forms.CheckBox();
            this.buttonCopyFromImport = new System.Windows.Forms.Button();
            this.buttonHedgeAfterImportPbak = new System.Windows.Forms.Button();
            this.label21 = new System.Windows.Forms.Label();
            this.textBoxImportFileName = new System.Windows.Forms.TextBox();
            this.buttonSelectImportFile = new System.Windows.Forms.Button();
            this.buttonImportFile = new System.Windows.Forms.Button();
            this.splitContainerDown = new System.Windows.Forms.SplitContainer();
            this.tabControl4 = new System.Windows.Forms.TabControl();
            this.tabPageGridsAndPairsEditor = new System.Windows.Forms.TabPage();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.dataGridViewGrid = new System.Windows.Forms.DataGridView();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.dataGridViewPositionManagers = new System.Windows.Forms.DataGridView();
            this.dataGridViewPair = new System.Windows.Forms.DataGridView();
            this.labelGridInfo = new System.Windows.Forms.Label();
            this.tabPageStatistics = new System.Windows.Forms.TabPage();
            this.dataGridViewStatistics = new System.Windows.Forms.DataGridView();
            this.tabPagePnL = new System.Windows.Forms.TabPage();
            this.dataGridViewAccountContractPnL = new System.Windows.Forms.DataGridView();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.textBoxPanelMsg = new System.Windows.Forms.TextBox();
            this.buttonClearPanelMsg = new System.Windows.Forms.Button();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.splitContainer6 = new System.Windows.Forms.SplitContainer();
            this.buttonRefreshAccounts = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxAdjustGridLotsLimit = new System.Windows.Forms.TextBox();
            this.buttonAdjustGridLotsLimit = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxAdjustMaxLotsTotal = new System.Windows.Forms.TextBox();
            this.buttonAdjustMaxLotsTotal = new System.Windows.Forms.Button();
            this.dataGridViewSubTraderAccInfo = new System.Windows.Forms.DataGridView();
            this.labelAccountStatus = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer9)).BeginInit();
            this.splitContainer9.Panel1.SuspendLayout();
            this.splitContainer9.Panel2.SuspendLayout();
            this.splitContainer9.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPageMonitor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer5)).BeginInit();
            this.splitContainer5.Panel1.SuspendLayout();
            this.splitContainer5.Panel2.SuspendLayout();
            this.splitContainer5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRefreshInterval)).BeginInit();
            this.tabPageEditor.SuspendLayout();
            this.tabControl3.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.tabPage10.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tabPage13.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRejectedPairs)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.tabPage9.SuspendLayout();
            this.tabPage12.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSendCancelTest)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSendCancelTestTickInterval)).BeginInit();
            this.tabPage8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer7)).BeginInit();
            this.splitContainer7.Panel1.SuspendLayout();
            this.splitContainer7.Panel2.SuspendLayout();
            this.splitContainer7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewImportFile)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerDown)).BeginInit();
            this.splitContainerDown.Panel1.SuspendLayout();
            this.splitContainerDown.Panel2.SuspendLayout();
            this.splitContainerDown.SuspendLayout();
            this.tabControl4.SuspendLayout();
            this.tabPageGridsAndPairsEditor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).BeginInit();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPositionManagers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPair)).BeginInit();
            this.tabPageStatistics.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewStatistics)).BeginInit();
            this.tabPagePnL.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAccountContractPnL)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer6)).BeginInit();
            this.splitContainer6.Panel1.SuspendLayout();
            this.splitContainer6.Panel2.SuspendLayout();
            this.splitContainer6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSubTraderAccInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer9
            // 
            this.splitContainer9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer9.Location = new System.Drawing.Point(0, 20);
            this.splitContainer9.Name = "splitContainer9";
            this.splitContainer9.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer9.Panel1
            // 
            this.splitContainer9.Panel1.Controls.Add(this.tabControlMain);
            // 
            // splitContainer9.Panel2
            // 
            this.splitContainer9.Panel2.Controls.Add(this.splitContainerDown);
            this.splitContainer9.Size = new System.Drawing.Size(1280, 780);
            this.splitContainer9.SplitterDistance = 360;
            this.splitContainer9.TabIndex = 0;
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPageMonitor);
            this.tabControlMain.Controls.Add(this.tabPageEditor);
            this.tabControlMain.Controls.Add(this.tabPage2);
            this.tabControlMain.Controls.Add(this.tabPage4);
            this.tabControlMain.Controls.Add(this.tabPage8);
            this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlMain.Location = new System.Drawing.Point(0, 0);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(1280, 360);
            this.tabControlMain.TabIndex = 0;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
            // 
            // tabPageMonitor
            // 
            this.tabPageMonitor.Controls.Add(this.splitContainer5);
            this.tabPageMonitor.Location = new System.Drawing.Point(4, 22);
            this.tabPageMonitor.Name = "tabPageMonitor";
            this.tabPageMonitor.Size = new System.Drawing.Size(1272, 334);
            this.tabPageMonitor.TabIndex = 0;
            this.tabPageMonitor.Text = "Monitor";
            this.tabPageMonitor.UseVisualStyleBackColor = true;
            // 
            // splitContainer5
            // 
            this.splitContainer5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer5.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer5.Location = new System.Drawing.Point(0, 0);
            this.splitContainer5.Name = "splitContainer5";
            this.splitContainer5.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer5.Panel1
            // 
            this.splitContainer5.Panel1.Controls.Add(this.buttonStartStrategy);
            this.splitContainer5.Panel1.Controls.Add(this.checkBoxAutoUpdateMsg);
            this.splitContainer5.Panel1.Controls.Add(this.label1);
            this.splitContainer5.Panel1.Controls.Add(this.numericUpDownRefreshInterval);
            this.splitContainer5.Panel1.Controls.Add(this.checkBoxIsOrderRejected);
            this.splitContainer5.Panel1.Controls.Add(this.checkBoxIsAllTradeDisable);
            this.splitContainer5.Panel1.Controls.Add(this.buttonStopStrategy);
            this.splitContainer5.Panel1.Controls.Add(this.label3);
            this.splitContainer5.Panel1.Controls.Add(this.checkBoxShowStatus);
            this.splitContainer5.Panel1.Controls.Add(this.checkBoxShowTime);
            this.splitContainer5.Panel1.Controls.Add(this.checkBoxShowContract);
            this.splitContainer5.Panel1.Controls.Add(this.checkBoxShowOrderDic);
            this.splitContainer5.Panel1.Controls.Add(this.labelVersion);
            // 
            // splitContainer5.Panel2
            // 
            this.splitContainer5.Panel2.Controls.Add(this.textBoxMonitorMsg);
            this.splitContainer5.Size = new System.Drawing.Size(1272, 334);
            this.splitContainer5.SplitterDistance = 62;
            this.splitContainer5.TabIndex = 0;
            // 
            // buttonStartStrategy
            // 
            this.buttonStartStrategy.Location = new System.Drawing.Point(6, 6);
            this.buttonStartStrategy.Name = "buttonStartStrategy";
            this.buttonStartStrategy.Size = new System.Drawing.Size(110, 23);
            this.buttonStartStrategy.TabIndex = 0;
            this.buttonStartStrategy.Text = "Start strategy";
            this.buttonStartStrategy.UseVisualStyleBackColor = true;
            this.buttonStartStrategy.Click += new System.EventHandler(this.buttonStartStrategy_Click);
            // 
            // checkBoxAutoUpdateMsg
            // 
            this.checkBoxAutoUpdateMsg.AutoSize = true;
            this.checkBoxAutoUpdateMsg.Checked = true;
            this.checkBoxAutoUpdateMsg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAutoUpdateMsg.Location = new System.Drawing.Point(130, 10);
            this.checkBoxAutoUpdateMsg.Name = "checkBoxAutoUpdateMsg";
            this.checkBoxAutoUpdateMsg.Size = new System.Drawing.Size(90, 16);
            this.checkBoxAutoUpdateMsg.TabIndex = 1;
            this.checkBoxAutoUpdateMsg.Text = "Auto update";
            this.checkBoxAutoUpdateMsg.UseVisualStyleBackColor = true;
            this.checkBoxAutoUpdateMsg.CheckedChanged += new System.EventHandler(this.checkBoxAutoUpdateMsg_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(230, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "Refresh (s)";
            // 
            // numericUpDownRefreshInterval
            // 
            this.numericUpDownRefreshInterval.Location = new System.Drawing.Point(305, 8);
            this.numericUpDownRefreshInterval.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.numericUpDownRefreshInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownRefreshInterval.Name = "numericUpDownRefreshInterval";
            this.numericUpDownRefreshInterval.Size = new System.Drawing.Size(50, 21);
            this.numericUpDownRefreshInterval.TabIndex = 3;
            this.numericUpDownRefreshInterval.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownRefreshInterval.ValueChanged += new System.EventHandler(this.numericUpDownRefreshInterval_ValueChanged);
            // 
            // checkBoxIsOrderRejected
            // 
            this.checkBoxIsOrderRejected.AutoSize = true;
            this.checkBoxIsOrderRejected.Location = new System.Drawing.Point(375, 10);
            this.checkBoxIsOrderRejected.Name = "checkBoxIsOrderRejected";
            this.checkBoxIsOrderRejected.Size = new System.Drawing.Size(114, 16);
            this.checkBoxIsOrderRejected.TabIndex = 4;
            this.checkBoxIsOrderRejected.Text = "IsOrderRejected";
            this.checkBoxIsOrderRejected.UseVisualStyleBackColor = true;
            this.checkBoxIsOrderRejected.CheckedChanged += new System.EventHandler(this.checkBoxIsOrderRejected_CheckedChanged);
            // 
            // checkBoxIsAllTradeDisable
            // 
            this.checkBoxIsAllTradeDisable.AutoSize = true;
            this.checkBoxIsAllTradeDisable.Location = new System.Drawing.Point(505, 10);
            this.checkBoxIsAllTradeDisable.Name = "checkBoxIsAllTradeDisable";
            this.checkBoxIsAllTradeDisable.Size = new System.Drawing.Size(126, 16);
            this.checkBoxIsAllTradeDisable.TabIndex = 5;
            this.checkBoxIsAllTradeDisable.Text = "IsAllTradeDisable";
            this.checkBoxIsAllTradeDisable.UseVisualStyleBackColor = true;
            this.checkBoxIsAllTradeDisable.CheckedChanged += new System.EventHandler(this.checkBoxIsAllTradeDisable_CheckedChanged);
            // 
            // buttonStopStrategy
            // 
            this.buttonStopStrategy.Location = new System.Drawing.Point(6, 34);
            this.buttonStopStrategy.Name = "buttonStopStrategy";
            this.buttonStopStrategy.Size = new System.Drawing.Size(110, 23);
            this.buttonStopStrategy.TabIndex = 6;
            this.buttonStopStrategy.Text = "Stop strategy";
            this.buttonStopStrategy.UseVisualStyleBackColor = true;
            this.buttonStopStrategy.Click += new System.EventHandler(this.buttonStopStrategy_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(130, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(30, 12);
            this.label3.TabIndex = 7;
            this.label3.Text = "Show:";
            // 
            // checkBoxShowStatus
            // 
            this.checkBoxShowStatus.AutoSize = true;
            this.checkBoxShowStatus.Checked = true;
            this.checkBoxShowStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShowStatus.Location = new System.Drawing.Point(170, 37);
            this.checkBoxShowStatus.Name = "checkBoxShowStatus";
            this.checkBoxShowStatus.Size = new System.Drawing.Size(60, 16);
            this.checkBoxShowStatus.TabIndex = 8;
            this.checkBoxShowStatus.Text = "Status";
            this.checkBoxShowStatus.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowTime
            // 
            this.checkBoxShowTime.AutoSize = true;
            this.checkBoxShowTime.Location = new System.Drawing.Point(240, 37);
            this.checkBoxShowTime.Name = "checkBoxShowTime";
            this.checkBoxShowTime.Size = new System.Drawing.Size(48, 16);
            this.checkBoxShowTime.TabIndex = 9;
            this.checkBoxShowTime.Text = "Time";
            this.checkBoxShowTime.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowContract
            // 
            this.checkBoxShowContract.AutoSize = true;
            this.checkBoxShowContract.Location = new System.Drawing.Point(300, 37);
            this.checkBoxShowContract.Name = "checkBoxShowContract";
            this.checkBoxShowContract.Size = new System.Drawing.Size(72, 16);
            this.checkBoxShowContract.TabIndex = 10;
            this.checkBoxShowContract.Text = "Contract";
            this.checkBoxShowContract.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowOrderDic
            // 
            this.checkBoxShowOrderDic.AutoSize = true;
            this.checkBoxShowOrderDic.Location = new System.Drawing.Point(380, 37);
            this.checkBoxShowOrderDic.Name = "checkBoxShowOrderDic";
            this.checkBoxShowOrderDic.Size = new System.Drawing.Size(72, 16);
            this.checkBoxShowOrderDic.TabIndex = 11;
            this.checkBoxShowOrderDic.Text = "OrderDic";
            this.checkBoxShowOrderDic.UseVisualStyleBackColor = true;
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(700, 6);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(42, 12);
            this.labelVersion.TabIndex = 12;
            this.labelVersion.Text = "Version";
            // 
            // textBoxMonitorMsg
            // 
            this.textBoxMonitorMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxMonitorMsg.Location = new System.Drawing.Point(0, 0);
            this.textBoxMonitorMsg.Multiline = true;
            this.textBoxMonitorMsg.Name = "textBoxMonitorMsg";
            this.textBoxMonitorMsg.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxMonitorMsg.Size = new System.Drawing.Size(1272, 268);
            this.textBoxMonitorMsg.TabIndex = 0;
            this.textBoxMonitorMsg.WordWrap = false;
            // 
            // tabPageEditor
            // 
            this.tabPageEditor.Controls.Add(this.tabControl3);
            this.tabPageEditor.Controls.Add(this.groupBox5);
            this.tabPageEditor.Location = new System.Drawing.Point(4, 22);
            this.tabPageEditor.Name = "tabPageEditor";
            this.tabPageEditor.Size = new System.Drawing.Size(1272, 334);
            this.tabPageEditor.TabIndex = 1;
            this.tabPageEditor.Text = "Editor";
            this.tabPageEditor.UseVisualStyleBackColor = true;
            // 
            // tabControl3
            // 
            this.tabControl3.Controls.Add(this.tabPage6);
            this.tabControl3.Controls.Add(this.tabPage10);
            this.tabControl3.Controls.Add(this.tabPage13);
            this.tabControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl3.Location = new System.Drawing.Point(0, 50);
            this.tabControl3.Name = "tabControl3";
            this.tabControl3.SelectedIndex = 0;
            this.tabControl3.Size = new System.Drawing.Size(1272, 284);
            this.tabControl3.TabIndex = 0;
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.label13);
            this.tabPage6.Controls.Add(this.textBoxResetGridUpGridIndex);
            this.tabPage6.Controls.Add(this.label14);
            this.tabPage6.Controls.Add(this.textBoxResetGridLowGridIndex);
            this.tabPage6.Controls.Add(this.label12);
            this.tabPage6.Controls.Add(this.textBoxResetGridValue);
            this.tabPage6.Controls.Add(this.label6);
            this.tabPage6.Controls.Add(this.textBoxResetGridValueInterval);
            this.tabPage6.Controls.Add(this.buttonResetLotsLimit);
            this.tabPage6.Controls.Add(this.buttonResetTPPoints);
            this.tabPage6.Controls.Add(this.buttonResetDirection);
            this.tabPage6.Controls.Add(this.buttonResetPairTPPoints);
            this.tabPage6.Controls.Add(this.buttonResetAllLotsLimitByAccountInfo);
            this.tabPage6.Controls.Add(this.buttonResetCertainLotsLimitByAccountInfo);
            this.tabPage6.Controls.Add(this.label9);
            this.tabPage6.Controls.Add(this.textBoxRepeatGridNumber);
            this.tabPage6.Controls.Add(this.buttonResetCertainLotsLimitByAccountInfoRepeatly);
            this.tabPage6.Controls.Add(this.buttonExtendGrids);
            this.tabPage6.Controls.Add(this.checkBoxAdjustPairGridIndex);
            this.tabPage6.Location = new System.Drawing.Point(4, 22);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(1264, 258);
            this.tabPage6.TabIndex = 0;
            this.tabPage6.Text = "Set grid";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 14);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(66, 12);
            this.label13.TabIndex = 0;
            this.label13.Text = "UpGridIndex";
            // 
            // textBoxResetGridUpGridIndex
            // 
            this.textBoxResetGridUpGridIndex.Location = new System.Drawing.Point(90, 10);
            this.textBoxResetGridUpGridIndex.Name = "textBoxResetGridUpGridIndex";
            this.textBoxResetGridUpGridIndex.Size = new System.Drawing.Size(50, 21);
            this.textBoxResetGridUpGridIndex.TabIndex = 1;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(155, 14);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(72, 12);
            this.label14.TabIndex = 2;
            this.label14.Text = "LowGridIndex";
            // 
            // textBoxResetGridLowGridIndex
            // 
            this.textBoxResetGridLowGridIndex.Location = new System.Drawing.Point(240, 10);
            this.textBoxResetGridLowGridIndex.Name = "textBoxResetGridLowGridIndex";
            this.textBoxResetGridLowGridIndex.Size = new System.Drawing.Size(50, 21);
            this.textBoxResetGridLowGridIndex.TabIndex = 3;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(305, 14);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(30, 12);
            this.label12.TabIndex = 4;
            this.label12.Text = "Value";
            // 
            // textBoxResetGridValue
            // 
            this.textBoxResetGridValue.Location = new System.Drawing.Point(350, 10);
            this.textBoxResetGridValue.Name = "textBoxResetGridValue";
            this.textBoxResetGridValue.Size = new System.Drawing.Size(50, 21);
            this.textBoxResetGridValue.TabIndex = 5;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(415, 14);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 12);
            this.label6.TabIndex = 6;
            this.label6.Text = "Interval";
            // 
            // textBoxResetGridValueInterval
            // 
            this.textBoxResetGridValueInterval.Location = new System.Drawing.Point(475, 10);
            this.textBoxResetGridValueInterval.Name = "textBoxResetGridValueInterval";
            this.textBoxResetGridValueInterval.Size = new System.Drawing.Size(50, 21);
            this.textBoxResetGridValueInterval.TabIndex = 7;
            this.textBoxResetGridValueInterval.Text = "0";
            // 
            // buttonResetLotsLimit
            // 
            this.buttonResetLotsLimit.Location = new System.Drawing.Point(6, 40);
            this.buttonResetLotsLimit.Name = "buttonResetLotsLimit";
            this.buttonResetLotsLimit.Size = new System.Drawing.Size(154, 23);
            this.buttonResetLotsLimit.TabIndex = 8;
            this.buttonResetLotsLimit.Text = "Set GridLotsLimit";
            this.buttonResetLotsLimit.UseVisualStyleBackColor = true;
            this.buttonResetLotsLimit.Click += new System.EventHandler(this.buttonResetLotsLimit_Click);
            // 
            // buttonResetTPPoints
            // 
            this.buttonResetTPPoints.Location = new System.Drawing.Point(166, 40);
            this.buttonResetTPPoints.Name = "buttonResetTPPoints";
            this.buttonResetTPPoints.Size = new System.Drawing.Size(154, 23);
            this.buttonResetTPPoints.TabIndex = 9;
            this.buttonResetTPPoints.Text = "Set TPPoints";
            this.buttonResetTPPoints.UseVisualStyleBackColor = true;
            this.buttonResetTPPoints.Click += new System.EventHandler(this.buttonResetTPPoints_Click);
            // 
            // buttonResetDirection
            // 
            this.buttonResetDirection.Location = new System.Drawing.Point(326, 40);
            this.buttonResetDirection.Name = "buttonResetDirection";
            this.buttonResetDirection.Size = new System.Drawing.Size(154, 23);
            this.buttonResetDirection.TabIndex = 10;
            this.buttonResetDirection.Text = "Set Direction";
            this.buttonResetDirection.UseVisualStyleBackColor = true;
            this.buttonResetDirection.Click += new System.EventHandler(this.buttonResetDirection_Click);
            // 
            // buttonResetPairTPPoints
            // 
            this.buttonResetPairTPPoints.Location = new System.Drawing.Point(486, 40);
            this.buttonResetPairTPPoints.Name = "buttonResetPairTPPoints";
            this.buttonResetPairTPPoints.Size = new System.Drawing.Size(154, 23);
            this.buttonResetPairTPPoints.TabIndex = 11;
            this.buttonResetPairTPPoints.Text = "Set pair TPPoints";
            this.buttonResetPairTPPoints.UseVisualStyleBackColor = true;
            this.buttonResetPairTPPoints.Click += new System.EventHandler(this.buttonResetPairTPPoints_Click);
            // 
            // buttonResetAllLotsLimitByAccountInfo
            // 
            this.buttonResetAllLotsLimitByAccountInfo.Location = new System.Drawing.Point(6, 70);
            this.buttonResetAllLotsLimitByAccountInfo.Name = "buttonResetAllLotsLimitByAccountInfo";
            this.buttonResetAllLotsLimitByAccountInfo.Size = new System.Drawing.Size(200, 23);
            this.buttonResetAllLotsLimitByAccountInfo.TabIndex = 12;
            this.buttonResetAllLotsLimitByAccountInfo.Text = "All GridLotsLimit by AccInfo";
            this.buttonResetAllLotsLimitByAccountInfo.UseVisualStyleBackColor = true;
            this.buttonResetAllLotsLimitByAccountInfo.Click += new System.EventHandler(this.buttonResetAllLotsLimitByAccountInfo_Click);
            // 
            // buttonResetCertainLotsLimitByAccountInfo
            // 
            this.buttonResetCertainLotsLimitByAccountInfo.Location = new System.Drawing.Point(212, 70);
            this.buttonResetCertainLotsLimitByAccountInfo.Name = "buttonResetCertainLotsLimitByAccountInfo";
            this.buttonResetCertainLotsLimitByAccountInfo.Size = new System.Drawing.Size(200, 23);
            this.buttonResetCertainLotsLimitByAccountInfo.TabIndex = 13;
            this.buttonResetCertainLotsLimitByAccountInfo.Text = "Range GridLotsLimit by AccInfo";
            this.buttonResetCertainLotsLimitByAccountInfo.UseVisualStyleBackColor = true;
            this.buttonResetCertainLotsLimitByAccountInfo.Click += new System.EventHandler(this.buttonResetCertainLotsLimitByAccountInfo_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(420, 75);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(78, 12);
            this.label9.TabIndex = 14;
            this.label9.Text = "Repeat period";
            // 
            // textBoxRepeatGridNumber
            // 
            this.textBoxRepeatGridNumber.Location = new System.Drawing.Point(510, 71);
            this.textBoxRepeatGridNumber.Name = "textBoxRepeatGridNumber";
            this.textBoxRepeatGridNumber.Size = new System.Drawing.Size(50, 21);
            this.textBoxRepeatGridNumber.TabIndex = 15;
            // 
            // buttonResetCertainLotsLimitByAccountInfoRepeatly
            // 
            this.buttonResetCertainLotsLimitByAccountInfoRepeatly.Location = new System.Drawing.Point(566, 70);
            this.buttonResetCertainLotsLimitByAccountInfoRepeatly.Name = "buttonResetCertainLotsLimitByAccountInfoRepeatly";
            this.buttonResetCertainLotsLimitByAccountInfoRepeatly.Size = new System.Drawing.Size(200, 23);
            this.buttonResetCertainLotsLimitByAccountInfoRepeatly.TabIndex = 16;
            this.buttonResetCertainLotsLimitByAccountInfoRepeatly.Text = "Repeat GridLotsLimit by AccInfo";
            this.buttonResetCertainLotsLimitByAccountInfoRepeatly.UseVisualStyleBackColor = true;
            this.buttonResetCertainLotsLimitByAccountInfoRepeatly.Click += new System.EventHandler(this.buttonResetCertainLotsLimitByAccountInfoRepeatly_Click);
            // 
            // buttonExtendGrids
            // 
            this.buttonExtendGrids.Location = new System.Drawing.Point(6, 100);
            this.buttonExtendGrids.Name = "buttonExtendGrids";
            this.buttonExtendGrids.Size = new System.Drawing.Size(200, 23);
            this.buttonExtendGrids.TabIndex = 17;
            this.buttonExtendGrids.Text = "Extend grids x2";
            this.buttonExtendGrids.UseVisualStyleBackColor = true;
            this.buttonExtendGrids.Click += new System.EventHandler(this.buttonExtendGrids_Click);
            // 
            // checkBoxAdjustPairGridIndex
            // 
            this.checkBoxAdjustPairGridIndex.AutoSize = true;
            this.checkBoxAdjustPairGridIndex.Location = new System.Drawing.Point(212, 104);
            this.checkBoxAdjustPairGridIndex.Name = "checkBoxAdjustPairGridIndex";
            this.checkBoxAdjustPairGridIndex.Size = new System.Drawing.Size(150, 16);
            this.checkBoxAdjustPairGridIndex.TabIndex = 18;
            this.checkBoxAdjustPairGridIndex.Text = "Adjust pair GridIndex";
            this.checkBoxAdjustPairGridIndex.UseVisualStyleBackColor = true;
            // 
            // tabPage10
            // 
            this.tabPage10.Controls.Add(this.groupBox7);
            this.tabPage10.Controls.Add(this.groupBox8);
            this.tabPage10.Controls.Add(this.groupBox9);
            this.tabPage10.Controls.Add(this.groupBox10);
            this.tabPage10.Controls.Add(this.groupBox6);
            this.tabPage10.Location = new System.Drawing.Point(4, 22);
            this.tabPage10.Name = "tabPage10";
            this.tabPage10.Size = new System.Drawing.Size(1264, 258);
            this.tabPage10.TabIndex = 1;
            this.tabPage10.Text = "Hedge";
            this.tabPage10.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.label16);
            this.groupBox7.Controls.Add(this.textBoxHedgeLongGrid);
            this.groupBox7.Controls.Add(this.label31);
            this.groupBox7.Controls.Add(this.textBoxHedgeShortGrid);
            this.groupBox7.Controls.Add(this.label32);
            this.groupBox7.Controls.Add(this.textBoxHedgePairLots);
            this.groupBox7.Controls.Add(this.buttonManualHedge);
            this.groupBox7.Controls.Add(this.label15);
            this.groupBox7.Location = new System.Drawing.Point(6, 6);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(250, 110);
            this.groupBox7.TabIndex = 0;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Hedge by grid";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(8, 24);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(48, 12);
            this.label16.TabIndex = 0;
            this.label16.Text = "LongGrid";
            // 
            // textBoxHedgeLongGrid
            // 
            this.textBoxHedgeLongGrid.Location = new System.Drawing.Point(80, 20);
            this.textBoxHedgeLongGrid.Name = "textBoxHedgeLongGrid";
            this.textBoxHedgeLongGrid.Size = new System.Drawing.Size(60, 21);
            this.textBoxHedgeLongGrid.TabIndex = 1;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(8, 50);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(54, 12);
            this.label31.TabIndex = 2;
            this.label31.Text = "ShortGrid";
            // 
            // textBoxHedgeShortGrid
            // 
            this.textBoxHedgeShortGrid.Location = new System.Drawing.Point(80, 46);
            this.textBoxHedgeShortGrid.Name = "textBoxHedgeShortGrid";
            this.textBoxHedgeShortGrid.Size = new System.Drawing.Size(60, 21);
            this.textBoxHedgeShortGrid.TabIndex = 3;
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(8, 76);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(24, 12);
            this.label32.TabIndex = 4;
            this.label32.Text = "Lots";
            // 
            // textBoxHedgePairLots
            // 
            this.textBoxHedgePairLots.Location = new System.Drawing.Point(80, 72);
            this.textBoxHedgePairLots.Name = "textBoxHedgePairLots";
            this.textBoxHedgePairLots.Size = new System.Drawing.Size(60, 21);
            this.textBoxHedgePairLots.TabIndex = 5;
            // 
            // buttonManualHedge
            // 
            this.buttonManualHedge.Location = new System.Drawing.Point(150, 19);
            this.buttonManualHedge.Name = "buttonManualHedge";
            this.buttonManualHedge.Size = new System.Drawing.Size(90, 23);
            this.buttonManualHedge.TabIndex = 6;
            this.buttonManualHedge.Text = "Hedge";
            this.buttonManualHedge.UseVisualStyleBackColor = true;
            this.buttonManualHedge.Click += new System.EventHandler(this.buttonManualHedge_Click);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(150, 50);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(102, 12);
            this.label15.TabIndex = 7;
            this.label15.Text = "TradeDisable only";
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.label29);
            this.groupBox8.Controls.Add(this.textBoxMergeNewLots);
            this.groupBox8.Controls.Add(this.buttonMergeLots);
            this.groupBox8.Location = new System.Drawing.Point(262, 6);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(200, 110);
            this.groupBox8.TabIndex = 1;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Merge lots";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(8, 24);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(48, 12);
            this.label29.TabIndex = 0;
            this.label29.Text = "New lots";
            // 
            // textBoxMergeNewLots
            // 
            this.textBoxMergeNewLots.Location = new System.Drawing.Point(70, 20);
            this.textBoxMergeNewLots.Name = "textBoxMergeNewLots";
            this.textBoxMergeNewLots.Size = new System.Drawing.Size(50, 21);
            this.textBoxMergeNewLots.TabIndex = 1;
            // 
            // buttonMergeLots
            // 
            this.buttonMergeLots.Location = new System.Drawing.Point(8, 50);
            this.buttonMergeLots.Name = "buttonMergeLots";
            this.buttonMergeLots.Size = new System.Drawing.Size(150, 23);
            this.buttonMergeLots.TabIndex = 2;
            this.buttonMergeLots.Text = "Merge lots";
            this.buttonMergeLots.UseVisualStyleBackColor = true;
            this.buttonMergeLots.Click += new System.EventHandler(this.buttonMergeLots_Click);
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.label5);
            this.groupBox9.Controls.Add(this.textBoxManualHedgeBySpreadTickNum);
            this.groupBox9.Controls.Add(this.buttonManualHedgeBySpread);
            this.groupBox9.Location = new System.Drawing.Point(468, 6);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(200, 110);
            this.groupBox9.TabIndex = 2;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "Hedge by spread";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 12);
            this.label5.TabIndex = 0;
            this.label5.Text = "Tick num";
            // 
            // textBoxManualHedgeBySpreadTickNum
            // 
            this.textBoxManualHedgeBySpreadTickNum.Location = new System.Drawing.Point(70, 20);
            this.textBoxManualHedgeBySpreadTickNum.Name = "textBoxManualHedgeBySpreadTickNum";
            this.textBoxManualHedgeBySpreadTickNum.Size = new System.Drawing.Size(50, 21);
            this.textBoxManualHedgeBySpreadTickNum.TabIndex = 1;
            // 
            // buttonManualHedgeBySpread
            // 
            this.buttonManualHedgeBySpread.Location = new System.Drawing.Point(8, 50);
            this.buttonManualHedgeBySpread.Name = "buttonManualHedgeBySpread";
            this.buttonManualHedgeBySpread.Size = new System.Drawing.Size(150, 23);
            this.buttonManualHedgeBySpread.TabIndex = 2;
            this.buttonManualHedgeBySpread.Text = "Hedge by spread";
            this.buttonManualHedgeBySpread.UseVisualStyleBackColor = true;
            this.buttonManualHedgeBySpread.Click += new System.EventHandler(this.buttonManualHedgeBySpread_Click);
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.buttonManualHedgeByLots);
            this.groupBox10.Controls.Add(this.buttonNewClosePairs);
            this.groupBox10.Location = new System.Drawing.Point(674, 6);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new System.Drawing.Size(200, 110);
            this.groupBox10.TabIndex = 3;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "Hedge by lots";
            // 
            // buttonManualHedgeByLots
            // 
            this.buttonManualHedgeByLots.Location = new System.Drawing.Point(8, 20);
            this.buttonManualHedgeByLots.Name = "buttonManualHedgeByLots";
            this.buttonManualHedgeByLots.Size = new System.Drawing.Size(150, 23);
            this.buttonManualHedgeByLots.TabIndex = 0;
            this.buttonManualHedgeByLots.Text = "Hedge by lots";
            this.buttonManualHedgeByLots.UseVisualStyleBackColor = true;
            this.buttonManualHedgeByLots.Click += new System.EventHandler(this.buttonManualHedgeByLots_Click);
            // 
            // buttonNewClosePairs
            // 
            this.buttonNewClosePairs.Location = new System.Drawing.Point(8, 50);
            this.buttonNewClosePairs.Name = "buttonNewClosePairs";
            this.buttonNewClosePairs.Size = new System.Drawing.Size(150, 23);
            this.buttonNewClosePairs.TabIndex = 1;
            this.buttonNewClosePairs.Text = "Print new pairs";
            this.buttonNewClosePairs.UseVisualStyleBackColor = true;
            this.buttonNewClosePairs.Click += new System.EventHandler(this.buttonNewClosePairs_Click);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label4);
            this.groupBox6.Controls.Add(this.textBoxFixFileName);
            this.groupBox6.Controls.Add(this.buttonHedgeFromFile);
            this.groupBox6.Controls.Add(this.buttonFixGridFromFile);
            this.groupBox6.Location = new System.Drawing.Point(6, 120);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(560, 80);
            this.groupBox6.TabIndex = 4;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "From file";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(24, 12);
            this.label4.TabIndex = 0;
            this.label4.Text = "File";
            // 
            // textBoxFixFileName
            // 
            this.textBoxFixFileName.Location = new System.Drawing.Point(50, 20);
            this.textBoxFixFileName.Name = "textBoxFixFileName";
            this.textBoxFixFileName.Size = new System.Drawing.Size(500, 21);
            this.textBoxFixFileName.TabIndex = 1;
            // 
            // buttonHedgeFromFile
            // 
            this.buttonHedgeFromFile.Location = new System.Drawing.Point(8, 48);
            this.buttonHedgeFromFile.Name = "buttonHedgeFromFile";
            this.buttonHedgeFromFile.Size = new System.Drawing.Size(150, 23);
            this.buttonHedgeFromFile.TabIndex = 2;
            this.buttonHedgeFromFile.Text = "Hedge pairs from file";
            this.buttonHedgeFromFile.UseVisualStyleBackColor = true;
            this.buttonHedgeFromFile.Click += new System.EventHandler(this.buttonHedgeFromFile_Click);
            // 
            // buttonFixGridFromFile
            // 
            this.buttonFixGridFromFile.Location = new System.Drawing.Point(164, 48);
            this.buttonFixGridFromFile.Name = "buttonFixGridFromFile";
            this.buttonFixGridFromFile.Size = new System.Drawing.Size(150, 23);
            this.buttonFixGridFromFile.TabIndex = 3;
            this.buttonFixGridFromFile.Text = "Fix grids from file";
            this.buttonFixGridFromFile.UseVisualStyleBackColor = true;
            this.buttonFixGridFromFile.Click += new System.EventHandler(this.buttonFixGridFromFile_Click);
            // 
            // tabPage13
            // 
            this.tabPage13.Controls.Add(this.dataGridViewRejectedPairs);
            this.tabPage13.Controls.Add(this.groupBox4);
            this.tabPage13.Location = new System.Drawing.Point(4, 22);
            this.tabPage13.Name = "tabPage13";
            this.tabPage13.Size = new System.Drawing.Size(1264, 258);
            this.tabPage13.TabIndex = 2;
            this.tabPage13.Text = "Rejected pairs";
            this.tabPage13.UseVisualStyleBackColor = true;
            // 
            // dataGridViewRejectedPairs
            // 
            this.dataGridViewRejectedPairs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewRejectedPairs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewRejectedPairs.Location = new System.Drawing.Point(0, 50);
            this.dataGridViewRejectedPairs.Name = "dataGridViewRejectedPairs";
            this.dataGridViewRejectedPairs.RowTemplate.Height = 23;
            this.dataGridViewRejectedPairs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewRejectedPairs.Size = new System.Drawing.Size(1264, 208);
            this.dataGridViewRejectedPairs.TabIndex = 0;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.buttonRefreshRejectedPairs);
            this.groupBox4.Controls.Add(this.buttonRefreshPendingPairs);
            this.groupBox4.Controls.Add(this.buttonConvertNewToRejected);
            this.groupBox4.Controls.Add(this.buttonRecoverGridsAfterManualClose);
            this.groupBox4.Controls.Add(this.buttonRecoverWaitSet);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox4.Location = new System.Drawing.Point(0, 0);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(1264, 50);
            this.groupBox4.TabIndex = 1;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Pairs to recover";
            // 
            // buttonRefreshRejectedPairs
            // 
            this.buttonRefreshRejectedPairs.Location = new System.Drawing.Point(6, 18);
            this.buttonRefreshRejectedPairs.Name = "buttonRefreshRejectedPairs";
            this.buttonRefreshRejectedPairs.Size = new System.Drawing.Size(154, 23);
            this.buttonRefreshRejectedPairs.TabIndex = 0;
            this.buttonRefreshRejectedPairs.Text = "Rejected pairs";
            this.buttonRefreshRejectedPairs.UseVisualStyleBackColor = true;
            this.buttonRefreshRejectedPairs.Click += new System.EventHandler(this.buttonRefreshRejectedPairs_Click);
            // 
            // buttonRefreshPendingPairs
            // 
            this.buttonRefreshPendingPairs.Location = new System.Drawing.Point(166, 18);
            this.buttonRefreshPendingPairs.Name = "buttonRefreshPendingPairs";
            this.buttonRefreshPendingPairs.Size = new System.Drawing.Size(154, 23);
            this.buttonRefreshPendingPairs.TabIndex = 1;
            this.buttonRefreshPendingPairs.Text = "Pending pairs";
            this.buttonRefreshPendingPairs.UseVisualStyleBackColor = true;
            this.buttonRefreshPendingPairs.Click += new System.EventHandler(this.buttonRefreshPendingPairs_Click);
            // 
            // buttonConvertNewToRejected
            // 
            this.buttonConvertNewToRejected.Location = new System.Drawing.Point(326, 18);
            this.buttonConvertNewToRejected.Name = "buttonConvertNewToRejected";
            this.buttonConvertNewToRejected.Size = new System.Drawing.Size(154, 23);
            this.buttonConvertNewToRejected.TabIndex = 2;
            this.buttonConvertNewToRejected.Text = "New -> Rejected";
            this.buttonConvertNewToRejected.UseVisualStyleBackColor = true;
            this.buttonConvertNewToRejected.Click += new System.EventHandler(this.buttonConvertNewToRejected_Click);
            // 
            // buttonRecoverGridsAfterManualClose
            // 
            this.buttonRecoverGridsAfterManualClose.Location = new System.Drawing.Point(486, 18);
            this.buttonRecoverGridsAfterManualClose.Name = "buttonRecoverGridsAfterManualClose";
            this.buttonRecoverGridsAfterManualClose.Size = new System.Drawing.Size(154, 23);
            this.buttonRecoverGridsAfterManualClose.TabIndex = 3;
            this.buttonRecoverGridsAfterManualClose.Text = "Rejected -> Cancelled";
            this.buttonRecoverGridsAfterManualClose.UseVisualStyleBackColor = true;
            this.buttonRecoverGridsAfterManualClose.Click += new System.EventHandler(this.buttonRecoverGridsAfterManualClose_Click);
            // 
            // buttonRecoverWaitSet
            // 
            this.buttonRecoverWaitSet.Location = new System.Drawing.Point(646, 18);
            this.buttonRecoverWaitSet.Name = "buttonRecoverWaitSet";
            this.buttonRecoverWaitSet.Size = new System.Drawing.Size(154, 23);
            this.buttonRecoverWaitSet.TabIndex = 4;
            this.buttonRecoverWaitSet.Text = "Recover WaitSet";
            this.buttonRecoverWaitSet.UseVisualStyleBackColor = true;
            this.buttonRecoverWaitSet.Click += new System.EventHandler(this.buttonRecoverWaitSet_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label18);
            this.groupBox5.Controls.Add(this.comboBoxSelectSubGrid);
            this.groupBox5.Controls.Add(this.buttonRefreshGridsAndPairs);
            this.groupBox5.Controls.Add(this.buttonRefreshAccount1_5);
            this.groupBox5.Controls.Add(this.buttonRefreshAccount6_10);
            this.groupBox5.Controls.Add(this.buttonRefreshAccount11_15);
            this.groupBox5.Controls.Add(this.buttonCheckGrid);
            this.groupBox5.Controls.Add(this.buttonPreSetupPairs);
            this.groupBox5.Controls.Add(this.buttonPrintSetupPairs);
            this.groupBox5.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox5.Location = new System.Drawing.Point(0, 0);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(1272, 50);
            this.groupBox5.TabIndex = 1;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Account";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 22);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(42, 12);
            this.label18.TabIndex = 0;
            this.label18.Text = "Account";
            // 
            // comboBoxSelectSubGrid
            // 
            this.comboBoxSelectSubGrid.FormattingEnabled = true;
            this.comboBoxSelectSubGrid.Location = new System.Drawing.Point(60, 18);
            this.comboBoxSelectSubGrid.Name = "comboBoxSelectSubGrid";
            this.comboBoxSelectSubGrid.Size = new System.Drawing.Size(120, 20);
            this.comboBoxSelectSubGrid.TabIndex = 1;
            this.comboBoxSelectSubGrid.DropDown += new System.EventHandler(this.comboBoxSelectSubGrid_DropDown);
            this.comboBoxSelectSubGrid.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectSubGrid_SelectedIndexChanged);
            // 
            // buttonRefreshGridsAndPairs
            // 
            this.buttonRefreshGridsAndPairs.Location = new System.Drawing.Point(190, 17);
            this.buttonRefreshGridsAndPairs.Name = "buttonRefreshGridsAndPairs";
            this.buttonRefreshGridsAndPairs.Size = new System.Drawing.Size(90, 23);
            this.buttonRefreshGridsAndPairs.TabIndex = 2;
            this.buttonRefreshGridsAndPairs.Text = "Refresh";
            this.buttonRefreshGridsAndPairs.UseVisualStyleBackColor = true;
            this.buttonRefreshGridsAndPairs.Click += new System.EventHandler(this.buttonRefreshGridsAndPairs_Click);
            // 
            // buttonRefreshAccount1_5
            // 
            this.buttonRefreshAccount1_5.Location = new System.Drawing.Point(286, 17);
            this.buttonRefreshAccount1_5.Name = "buttonRefreshAccount1_5";
            this.buttonRefreshAccount1_5.Size = new System.Drawing.Size(60, 23);
            this.buttonRefreshAccount1_5.TabIndex = 3;
            this.buttonRefreshAccount1_5.Text = "1-5";
            this.buttonRefreshAccount1_5.UseVisualStyleBackColor = true;
            this.buttonRefreshAccount1_5.Click += new System.EventHandler(this.buttonRefreshAccount1_5_Click);
            // 
            // buttonRefreshAccount6_10
            // 
            this.buttonRefreshAccount6_10.Location = new System.Drawing.Point(352, 17);
            this.buttonRefreshAccount6_10.Name = "buttonRefreshAccount6_10";
            this.buttonRefreshAccount6_10.Size = new System.Drawing.Size(60, 23);
            this.buttonRefreshAccount6_10.TabIndex = 4;
            this.buttonRefreshAccount6_10.Text = "6-10";
            this.buttonRefreshAccount6_10.UseVisualStyleBackColor = true;
            this.buttonRefreshAccount6_10.Click += new System.EventHandler(this.buttonRefreshAccount6_10_Click);
            // 
            // buttonRefreshAccount11_15
            // 
            this.buttonRefreshAccount11_15.Location = new System.Drawing.Point(418, 17);
            this.buttonRefreshAccount11_15.Name = "buttonRefreshAccount11_15";
            this.buttonRefreshAccount11_15.Size = new System.Drawing.Size(60, 23);
            this.buttonRefreshAccount11_15.TabIndex = 5;
            this.buttonRefreshAccount11_15.Text = "11-15";
            this.buttonRefreshAccount11_15.UseVisualStyleBackColor = true;
            // 
            // buttonCheckGrid
            // 
            this.buttonCheckGrid.Location = new System.Drawing.Point(490, 17);
            this.buttonCheckGrid.Name = "buttonCheckGrid";
            this.buttonCheckGrid.Size = new System.Drawing.Size(90, 23);
            this.buttonCheckGrid.TabIndex = 6;
            this.buttonCheckGrid.Text = "Check grid";
            this.buttonCheckGrid.UseVisualStyleBackColor = true;
            this.buttonCheckGrid.Click += new System.EventHandler(this.buttonCheckGrid_Click);
            // 
            // buttonPreSetupPairs
            // 
            this.buttonPreSetupPairs.Location = new System.Drawing.Point(586, 17);
            this.buttonPreSetupPairs.Name = "buttonPreSetupPairs";
            this.buttonPreSetupPairs.Size = new System.Drawing.Size(110, 23);
            this.buttonPreSetupPairs.TabIndex = 7;
            this.buttonPreSetupPairs.Text = "PreSetup pairs";
            this.buttonPreSetupPairs.UseVisualStyleBackColor = true;
            this.buttonPreSetupPairs.Click += new System.EventHandler(this.buttonPreSetupPairs_Click);
            // 
            // buttonPrintSetupPairs
            // 
            this.buttonPrintSetupPairs.Location = new System.Drawing.Point(702, 17);
            this.buttonPrintSetupPairs.Name = "buttonPrintSetupPairs";
            this.buttonPrintSetupPairs.Size = new System.Drawing.Size(120, 23);
            this.buttonPrintSetupPairs.TabIndex = 8;
            this.buttonPrintSetupPairs.Text = "Print setup pairs";
            this.buttonPrintSetupPairs.UseVisualStyleBackColor = true;
            this.buttonPrintSetupPairs.Click += new System.EventHandler(this.buttonPrintSetupPairs_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.splitContainer2);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(1272, 334);
            this.tabPage2.TabIndex = 2;
            this.tabPage2.Text = "Param";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 50);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.propertyGridTraderParam);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.propertyGridPairParam);
            this.splitContainer2.Size = new System.Drawing.Size(1272, 284);
            this.splitContainer2.SplitterDistance = 636;
            this.splitContainer2.TabIndex = 0;
            // 
            // propertyGridTraderParam
            // 
            this.propertyGridTraderParam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridTraderParam.Location = new System.Drawing.Point(0, 0);
            this.propertyGridTraderParam.Name = "propertyGridTraderParam";
            this.propertyGridTraderParam.Size = new System.Drawing.Size(636, 284);
            this.propertyGridTraderParam.TabIndex = 0;
            // 
            // propertyGridPairParam
            // 
            this.propertyGridPairParam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridPairParam.Location = new System.Drawing.Point(0, 0);
            this.propertyGridPairParam.Name = "propertyGridPairParam";
            this.propertyGridPairParam.Size = new System.Drawing.Size(632, 284);
            this.propertyGridPairParam.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.buttonValidateParam);
            this.groupBox2.Controls.Add(this.buttonSaveAsDefaultParam);
            this.groupBox2.Controls.Add(this.buttonSaveDefaultParamFile);
            this.groupBox2.Controls.Add(this.buttonCheckLotsWithAccountInfo);
            this.groupBox2.Controls.Add(this.buttonLoadLotsFromAccountInfo);
            this.groupBox2.Controls.Add(this.buttonResetFirstLegContractIndex);
            this.groupBox2.Controls.Add(this.label17);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(1272, 50);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Default param";
            // 
            // buttonValidateParam
            // 
            this.buttonValidateParam.Location = new System.Drawing.Point(6, 18);
            this.buttonValidateParam.Name = "buttonValidateParam";
            this.buttonValidateParam.Size = new System.Drawing.Size(154, 23);
            this.buttonValidateParam.TabIndex = 0;
            this.buttonValidateParam.Text = "Check param";
            this.buttonValidateParam.UseVisualStyleBackColor = true;
            this.buttonValidateParam.Click += new System.EventHandler(this.buttonValidateParam_Click);
            // 
            // buttonSaveAsDefaultParam
            // 
            this.buttonSaveAsDefaultParam.Location = new System.Drawing.Point(166, 18);
            this.buttonSaveAsDefaultParam.Name = "buttonSaveAsDefaultParam";
            this.buttonSaveAsDefaultParam.Size = new System.Drawing.Size(154, 23);
            this.buttonSaveAsDefaultParam.TabIndex = 1;
            this.buttonSaveAsDefaultParam.Text = "Save as default";
            this.buttonSaveAsDefaultParam.UseVisualStyleBackColor = true;
            this.buttonSaveAsDefaultParam.Click += new System.EventHandler(this.buttonSaveAsDefaultParam_Click);
            // 
            // buttonSaveDefaultParamFile
            // 
            this.buttonSaveDefaultParamFile.Location = new System.Drawing.Point(326, 18);
            this.buttonSaveDefaultParamFile.Name = "buttonSaveDefaultParamFile";
            this.buttonSaveDefaultParamFile.Size = new System.Drawing.Size(154, 23);
            this.buttonSaveDefaultParamFile.TabIndex = 2;
            this.buttonSaveDefaultParamFile.Text = "Save default param file";
            this.buttonSaveDefaultParamFile.UseVisualStyleBackColor = true;
            this.buttonSaveDefaultParamFile.Click += new System.EventHandler(this.buttonSaveDefaultParamFile_Click);
            // 
            // buttonCheckLotsWithAccountInfo
            // 
            this.buttonCheckLotsWithAccountInfo.Location = new System.Drawing.Point(486, 18);
            this.buttonCheckLotsWithAccountInfo.Name = "buttonCheckLotsWithAccountInfo";
            this.buttonCheckLotsWithAccountInfo.Size = new System.Drawing.Size(154, 23);
            this.buttonCheckLotsWithAccountInfo.TabIndex = 3;
            this.buttonCheckLotsWithAccountInfo.Text = "Check lots with AccInfo";
            this.buttonCheckLotsWithAccountInfo.UseVisualStyleBackColor = true;
            this.buttonCheckLotsWithAccountInfo.Click += new System.EventHandler(this.buttonCheckLotsWithAccountInfo_Click);
            // 
            // buttonLoadLotsFromAccountInfo
            // 
            this.buttonLoadLotsFromAccountInfo.Location = new System.Drawing.Point(646, 18);
            this.buttonLoadLotsFromAccountInfo.Name = "buttonLoadLotsFromAccountInfo";
            this.buttonLoadLotsFromAccountInfo.Size = new System.Drawing.Size(154, 23);
            this.buttonLoadLotsFromAccountInfo.TabIndex = 4;
            this.buttonLoadLotsFromAccountInfo.Text = "Load lots from default";
            this.buttonLoadLotsFromAccountInfo.UseVisualStyleBackColor = true;
            this.buttonLoadLotsFromAccountInfo.Click += new System.EventHandler(this.buttonLoadLotsFromAccountInfo_Click);
            // 
            // buttonResetFirstLegContractIndex
            // 
            this.buttonResetFirstLegContractIndex.Location = new System.Drawing.Point(806, 18);
            this.buttonResetFirstLegContractIndex.Name = "buttonResetFirstLegContractIndex";
            this.buttonResetFirstLegContractIndex.Size = new System.Drawing.Size(154, 23);
            this.buttonResetFirstLegContractIndex.TabIndex = 5;
            this.buttonResetFirstLegContractIndex.Text = "Apply first leg index";
            this.buttonResetFirstLegContractIndex.UseVisualStyleBackColor = true;
            this.buttonResetFirstLegContractIndex.Click += new System.EventHandler(this.buttonResetFirstLegContractIndex_Click);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(970, 23);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(156, 12);
            this.label17.TabIndex = 6;
            this.label17.Text = "File: <Type>_<Title>.param";
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.tabControl2);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(1272, 334);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Tools";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // tabControl2
            // 
            this.tabControl2.Controls.Add(this.tabPage7);
            this.tabControl2.Controls.Add(this.tabPage9);
            this.tabControl2.Controls.Add(this.tabPage12);
            this.tabControl2.Controls.Add(this.tabPage14);
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl2.Location = new System.Drawing.Point(0, 0);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(1272, 334);
            this.tabControl2.TabIndex = 0;
            // 
            // tabPage7
            // 
            this.tabPage7.Controls.Add(this.buttonSaveTradeData);
            this.tabPage7.Controls.Add(this.buttonSaveAllTradeData);
            this.tabPage7.Controls.Add(this.buttonSaveTraderFileSnapshot);
            this.tabPage7.Controls.Add(this.buttonShowTraderFileInfo);
            this.tabPage7.Controls.Add(this.buttonWriteSettingToFile);
            this.tabPage7.Controls.Add(this.buttonSavePairsToDB);
            this.tabPage7.Controls.Add(this.buttonSaveStrategyLog);
            this.tabPage7.Controls.Add(this.buttonSaveOrderLog);
            this.tabPage7.Controls.Add(this.buttonSaveQuoteAndTrade);
            this.tabPage7.Controls.Add(this.buttonSavePairLog);
            this.tabPage7.Controls.Add(this.buttonShowPairsInfo);
            this.tabPage7.Controls.Add(this.buttonCheckContractPosWithProvider);
            this.tabPage7.Controls.Add(this.buttonResendAllWaitSetupPair);
            this.tabPage7.Controls.Add(this.buttonClearDonePair);
            this.tabPage7.Controls.Add(this.buttonClearHistoryPair);
            this.tabPage7.Controls.Add(this.buttonCancelAllOrder);
            this.tabPage7.Controls.Add(this.buttonDailyResetStatistics);
            this.tabPage7.Controls.Add(this.buttonRefreshStatistics);
            this.tabPage7.Location = new System.Drawing.Point(4, 22);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Size = new System.Drawing.Size(1264, 308);
            this.tabPage7.TabIndex = 0;
            this.tabPage7.Text = "Strategy";
            this.tabPage7.UseVisualStyleBackColor = true;
            // 
            // buttonSaveTradeData
            // 
            this.buttonSaveTradeData.Location = new System.Drawing.Point(6, 8);
            this.buttonSaveTradeData.Name = "buttonSaveTradeData";
            this.buttonSaveTradeData.Size = new System.Drawing.Size(154, 25);
            this.buttonSaveTradeData.TabIndex = 0;
            this.buttonSaveTradeData.Text = "Save trade data";
            this.buttonSaveTradeData.UseVisualStyleBackColor = true;
            this.buttonSaveTradeData.Click += new System.EventHandler(this.buttonSaveTradeData_Click);
            // 
            // buttonSaveAllTradeData
            // 
            this.buttonSaveAllTradeData.Location = new System.Drawing.Point(166, 8);
            this.buttonSaveAllTradeData.Name = "buttonSaveAllTradeData";
            this.buttonSaveAllTradeData.Size = new System.Drawing.Size(154, 25);
            this.buttonSaveAllTradeData.TabIndex = 1;
            this.buttonSaveAllTradeData.Text = "Save all traders";
            this.buttonSaveAllTradeData.UseVisualStyleBackColor = true;
            this.buttonSaveAllTradeData.Click += new System.EventHandler(this.buttonSaveAllTradeData_Click);
            // 
            // buttonSaveTraderFileSnapshot
            // 
            this.buttonSaveTraderFileSnapshot.Location = new System.Drawing.Point(326, 8);
            this.buttonSaveTraderFileSnapshot.Name = "buttonSaveTraderFileSnapshot";
            this.buttonSaveTraderFileSnapshot.Size = new System.Drawing.Size(154, 25);
            this.buttonSaveTraderFileSnapshot.TabIndex = 2;
            this.buttonSaveTraderFileSnapshot.Text = "Save snapshot";
            this.buttonSaveTraderFileSnapshot.UseVisualStyleBackColor = true;
            this.buttonSaveTraderFileSnapshot.Click += new System.EventHandler(this.buttonSaveTraderFileSnapshot_Click);
            // 
            // buttonShowTraderFileInfo
            // 
            this.buttonShowTraderFileInfo.Location = new System.Drawing.Point(486, 8);
            this.buttonShowTraderFileInfo.Name = "buttonShowTraderFileInfo";
            this.buttonShowTraderFileInfo.Size = new System.Drawing.Size(154, 25);
            this.buttonShowTraderFileInfo.TabIndex = 3;
            this.buttonShowTraderFileInfo.Text = "Trader file info";
            this.buttonShowTraderFileInfo.UseVisualStyleBackColor = true;
            this.buttonShowTraderFileInfo.Click += new System.EventHandler(this.buttonShowTraderFileInfo_Click);
            // 
            // buttonWriteSettingToFile
            // 
            this.buttonWriteSettingToFile.Location = new System.Drawing.Point(646, 8);
            this.buttonWriteSettingToFile.Name = "buttonWriteSettingToFile";
            this.buttonWriteSettingToFile.Size = new System.Drawing.Size(154, 25);
            this.buttonWriteSettingToFile.TabIndex = 4;
            this.buttonWriteSettingToFile.Text = "Write setting to DB";
            this.buttonWriteSettingToFile.UseVisualStyleBackColor = true;
            this.buttonWriteSettingToFile.Click += new System.EventHandler(this.buttonWriteSettingToFile_Click);
            // 
            // buttonSavePairsToDB
            // 
            this.buttonSavePairsToDB.Location = new System.Drawing.Point(806, 8);
            this.buttonSavePairsToDB.Name = "buttonSavePairsToDB";
            this.buttonSavePairsToDB.Size = new System.Drawing.Size(154, 25);
            this.buttonSavePairsToDB.TabIndex = 5;
            this.buttonSavePairsToDB.Text = "Save pairs to DB";
            this.buttonSavePairsToDB.UseVisualStyleBackColor = true;
            this.buttonSavePairsToDB.Click += new System.EventHandler(this.buttonSavePairsToDB_Click);
            // 
            // buttonSaveStrategyLog
            // 
            this.buttonSaveStrategyLog.Location = new System.Drawing.Point(6, 38);
            this.buttonSaveStrategyLog.Name = "buttonSaveStrategyLog";
            this.buttonSaveStrategyLog.Size = new System.Drawing.Size(154, 25);
            this.buttonSaveStrategyLog.TabIndex = 6;
            this.buttonSaveStrategyLog.Text = "Save strategy log";
            this.buttonSaveStrategyLog.UseVisualStyleBackColor = true;
            this.buttonSaveStrategyLog.Click += new System.EventHandler(this.buttonSaveStrategyLog_Click);
            // 
            // buttonSaveOrderLog
            // 
            this.buttonSaveOrderLog.Location = new System.Drawing.Point(166, 38);
            this.buttonSaveOrderLog.Name = "buttonSaveOrderLog";
            this.buttonSaveOrderLog.Size = new System.Drawing.Size(154, 25);
            this.buttonSaveOrderLog.TabIndex = 7;
            this.buttonSaveOrderLog.Text = "Save order log";
            this.buttonSaveOrderLog.UseVisualStyleBackColor = true;
            this.buttonSaveOrderLog.Click += new System.EventHandler(this.buttonSaveOrderLog_Click);
            // 
            // buttonSaveQuoteAndTrade
            // 
            this.buttonSaveQuoteAndTrade.Location = new System.Drawing.Point(326, 38);
            this.buttonSaveQuoteAndTrade.Name = "buttonSaveQuoteAndTrade";
            this.buttonSaveQuoteAndTrade.Size = new System.Drawing.Size(154, 25);
            this.buttonSaveQuoteAndTrade.TabIndex = 8;
            this.buttonSaveQuoteAndTrade.Text = "Save quotes and trades";
            this.buttonSaveQuoteAndTrade.UseVisualStyleBackColor = true;
            this.buttonSaveQuoteAndTrade.Click += new System.EventHandler(this.buttonSaveQuoteAndTrade_Click);
            // 
            // buttonSavePairLog
            // 
            this.buttonSavePairLog.Location = new System.Drawing.Point(486, 38);
            this.buttonSavePairLog.Name = "buttonSavePairLog";
            this.buttonSavePairLog.Size = new System.Drawing.Size(154, 25);
            this.buttonSavePairLog.TabIndex = 9;
            this.buttonSavePairLog.Text = "Save pair log";
            this.buttonSavePairLog.UseVisualStyleBackColor = true;
            this.buttonSavePairLog.Click += new System.EventHandler(this.buttonSavePairLog_Click);
            // 
            // buttonShowPairsInfo
            // 
            this.buttonShowPairsInfo.Location = new System.Drawing.Point(646, 38);
            this.buttonShowPairsInfo.Name = "buttonShowPairsInfo";
            this.buttonShowPairsInfo.Size = new System.Drawing.Size(154, 25);
            this.buttonShowPairsInfo.TabIndex = 10;
            this.buttonShowPairsInfo.Text = "Show pairs info";
            this.buttonShowPairsInfo.UseVisualStyleBackColor = true;
            this.buttonShowPairsInfo.Click += new System.EventHandler(this.buttonShowPairsInfo_Click);
            // 
            // buttonCheckContractPosWithProvider
            // 
            this.buttonCheckContractPosWithProvider.Location = new System.Drawing.Point(806, 38);
            this.buttonCheckContractPosWithProvider.Name = "buttonCheckContractPosWithProvider";
            this.buttonCheckContractPosWithProvider.Size = new System.Drawing.Size(154, 25);
            this.buttonCheckContractPosWithProvider.TabIndex = 11;
            this.buttonCheckContractPosWithProvider.Text = "Check positions";
            this.buttonCheckContractPosWithProvider.UseVisualStyleBackColor = true;
            this.buttonCheckContractPosWithProvider.Click += new System.EventHandler(this.buttonCheckContractPosWithProvider_Click);
            // 
            // buttonResendAllWaitSetupPair
            // 
            this.buttonResendAllWaitSetupPair.Location = new System.Drawing.Point(6, 68);
            this.buttonResendAllWaitSetupPair.Name = "buttonResendAllWaitSetupPair";
            this.buttonResendAllWaitSetupPair.Size = new System.Drawing.Size(154, 25);
            this.buttonResendAllWaitSetupPair.TabIndex = 12;
            this.buttonResendAllWaitSetupPair.Text = "Resend wait-setup pairs";
            this.buttonResendAllWaitSetupPair.UseVisualStyleBackColor = true;
            this.buttonResendAllWaitSetupPair.Click += new System.EventHandler(this.buttonResendAllWaitSetupPair_Click);
            // 
            // buttonClearDonePair
            // 
            this.buttonClearDonePair.Location = new System.Drawing.Point(166, 68);
            this.buttonClearDonePair.Name = "buttonClearDonePair";
            this.buttonClearDonePair.Size = new System.Drawing.Size(154, 25);
            this.buttonClearDonePair.TabIndex = 13;
            this.buttonClearDonePair.Text = "Clear done pairs";
            this.buttonClearDonePair.UseVisualStyleBackColor = true;
            this.buttonClearDonePair.Click += new System.EventHandler(this.buttonClearDonePair_Click);
            // 
            // buttonClearHistoryPair
            // 
            this.buttonClearHistoryPair.Location = new System.Drawing.Point(326, 68);
            this.buttonClearHistoryPair.Name = "buttonClearHistoryPair";
            this.buttonClearHistoryPair.Size = new System.Drawing.Size(154, 25);
            this.buttonClearHistoryPair.TabIndex = 14;
            this.buttonClearHistoryPair.Text = "Clear history pairs";
            this.buttonClearHistoryPair.UseVisualStyleBackColor = true;
            this.buttonClearHistoryPair.Click += new System.EventHandler(this.buttonClearHistoryPair_Click);
            // 
            // buttonCancelAllOrder
            // 
            this.buttonCancelAllOrder.Location = new System.Drawing.Point(486, 68);
            this.buttonCancelAllOrder.Name = "buttonCancelAllOrder";
            this.buttonCancelAllOrder.Size = new System.Drawing.Size(154, 25);
            this.buttonCancelAllOrder.TabIndex = 15;
            this.buttonCancelAllOrder.Text = "Cancel all orders";
            this.buttonCancelAllOrder.UseVisualStyleBackColor = true;
            this.buttonCancelAllOrder.Click += new System.EventHandler(this.buttonCancelAllOrder_Click);
            // 
            // buttonDailyResetStatistics
            // 
            this.buttonDailyResetStatistics.Location = new System.Drawing.Point(646, 68);
            this.buttonDailyResetStatistics.Name = "buttonDailyResetStatistics";
            this.buttonDailyResetStatistics.Size = new System.Drawing.Size(154, 25);
            this.buttonDailyResetStatistics.TabIndex = 16;
            this.buttonDailyResetStatistics.Text = "Daily reset statistics";
            this.buttonDailyResetStatistics.UseVisualStyleBackColor = true;
            this.buttonDailyResetStatistics.Click += new System.EventHandler(this.buttonDailyResetStatistics_Click);
            // 
            // buttonRefreshStatistics
            // 
            this.buttonRefreshStatistics.Location = new System.Drawing.Point(806, 68);
            this.buttonRefreshStatistics.Name = "buttonRefreshStatistics";
            this.buttonRefreshStatistics.Size = new System.Drawing.Size(154, 25);
            this.buttonRefreshStatistics.TabIndex = 17;
            this.buttonRefreshStatistics.Text = "Refresh statistics";
            this.buttonRefreshStatistics.UseVisualStyleBackColor = true;
            this.buttonRefreshStatistics.Click += new System.EventHandler(this.buttonRefreshStatistics_Click);
            // 
            // tabPage9
            // 
            this.tabPage9.Controls.Add(this.propertyGridContract);
            this.tabPage9.Controls.Add(this.comboBoxSelectContract);
            this.tabPage9.Controls.Add(this.label20);
            this.tabPage9.Location = new System.Drawing.Point(4, 22);
            this.tabPage9.Name = "tabPage9";
            this.tabPage9.Size = new System.Drawing.Size(1264, 308);
            this.tabPage9.TabIndex = 1;
            this.tabPage9.Text = "Contract";
            this.tabPage9.UseVisualStyleBackColor = true;
            // 
            // propertyGridContract
            // 
            this.propertyGridContract.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridContract.Location = new System.Drawing.Point(0, 0);
            this.propertyGridContract.Name = "propertyGridContract";
            this.propertyGridContract.Size = new System.Drawing.Size(1264, 268);
            this.propertyGridContract.TabIndex = 0;
            // 
            // comboBoxSelectContract
            // 
            this.comboBoxSelectContract.Dock = System.Windows.Forms.DockStyle.Top;
            this.comboBoxSelectContract.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectContract.FormattingEnabled = true;
            this.comboBoxSelectContract.Location = new System.Drawing.Point(0, 20);
            this.comboBoxSelectContract.Name = "comboBoxSelectContract";
            this.comboBoxSelectContract.Size = new System.Drawing.Size(1264, 20);
            this.comboBoxSelectContract.TabIndex = 1;
            this.comboBoxSelectContract.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectContract_SelectedIndexChanged);
            // 
            // label20
            // 
            this.label20.Dock = System.Windows.Forms.DockStyle.Top;
            this.label20.Location = new System.Drawing.Point(0, 0);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(1264, 20);
            this.label20.TabIndex = 2;
            this.label20.Text = "Contract";
            // 
            // tabPage12
            // 
            this.tabPage12.Controls.Add(this.groupBox1);
            this.tabPage12.Controls.Add(this.buttonSortSubTraders);
            this.tabPage12.Controls.Add(this.buttonEnableAllSubTrader);
            this.tabPage12.Controls.Add(this.buttonOnlyCloseAll);
            this.tabPage12.Controls.Add(this.buttonDisableAllStrategy);
            this.tabPage12.Location = new System.Drawing.Point(4, 22);
            this.tabPage12.Name = "tabPage12";
            this.tabPage12.Size = new System.Drawing.Size(1264, 308);
            this.tabPage12.TabIndex = 2;
            this.tabPage12.Text = "Accounts";
            this.tabPage12.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.comboBoxAddOrDeleteAccount);
            this.groupBox1.Controls.Add(this.buttonAddSubTrader);
            this.groupBox1.Controls.Add(this.buttonDeleteSubTrader);
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(400, 55);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Add / delete account";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(42, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "Account";
            // 
            // comboBoxAddOrDeleteAccount
            // 
            this.comboBoxAddOrDeleteAccount.FormattingEnabled = true;
            this.comboBoxAddOrDeleteAccount.Location = new System.Drawing.Point(60, 20);
            this.comboBoxAddOrDeleteAccount.Name = "comboBoxAddOrDeleteAccount";
            this.comboBoxAddOrDeleteAccount.Size = new System.Drawing.Size(140, 20);
            this.comboBoxAddOrDeleteAccount.TabIndex = 1;
            this.comboBoxAddOrDeleteAccount.DropDown += new System.EventHandler(this.comboBoxAddOrDeleteAccount_DropDown);
            // 
            // buttonAddSubTrader
            // 
            this.buttonAddSubTrader.Location = new System.Drawing.Point(210, 18);
            this.buttonAddSubTrader.Name = "buttonAddSubTrader";
            this.buttonAddSubTrader.Size = new System.Drawing.Size(85, 23);
            this.buttonAddSubTrader.TabIndex = 2;
            this.buttonAddSubTrader.Text = "Add";
            this.buttonAddSubTrader.UseVisualStyleBackColor = true;
            this.buttonAddSubTrader.Click += new System.EventHandler(this.buttonAddSubTrader_Click);
            // 
            // buttonDeleteSubTrader
            // 
            this.buttonDeleteSubTrader.Location = new System.Drawing.Point(301, 18);
            this.buttonDeleteSubTrader.Name = "buttonDeleteSubTrader";
            this.buttonDeleteSubTrader.Size = new System.Drawing.Size(85, 23);
            this.buttonDeleteSubTrader.TabIndex = 3;
            this.buttonDeleteSubTrader.Text = "Delete";
            this.buttonDeleteSubTrader.UseVisualStyleBackColor = true;
            this.buttonDeleteSubTrader.Click += new System.EventHandler(this.buttonDeleteSubTrader_Click);
            // 
            // buttonSortSubTraders
            // 
            this.buttonSortSubTraders.Location = new System.Drawing.Point(6, 70);
            this.buttonSortSubTraders.Name = "buttonSortSubTraders";
            this.buttonSortSubTraders.Size = new System.Drawing.Size(154, 25);
            this.buttonSortSubTraders.TabIndex = 1;
            this.buttonSortSubTraders.Text = "Sort accounts";
            this.buttonSortSubTraders.UseVisualStyleBackColor = true;
            this.buttonSortSubTraders.Click += new System.EventHandler(this.buttonSortSubTraders_Click);
            // 
            // buttonEnableAllSubTrader
            // 
            this.buttonEnableAllSubTrader.Location = new System.Drawing.Point(166, 70);
            this.buttonEnableAllSubTrader.Name = "buttonEnableAllSubTrader";
            this.buttonEnableAllSubTrader.Size = new System.Drawing.Size(154, 25);
            this.buttonEnableAllSubTrader.TabIndex = 2;
            this.buttonEnableAllSubTrader.Text = "Enable all accounts";
            this.buttonEnableAllSubTrader.UseVisualStyleBackColor = true;
            this.buttonEnableAllSubTrader.Click += new System.EventHandler(this.buttonEnableAllSubTrader_Click);
            // 
            // buttonOnlyCloseAll
            // 
            this.buttonOnlyCloseAll.Location = new System.Drawing.Point(326, 70);
            this.buttonOnlyCloseAll.Name = "buttonOnlyCloseAll";
            this.buttonOnlyCloseAll.Size = new System.Drawing.Size(154, 25);
            this.buttonOnlyCloseAll.TabIndex = 3;
            this.buttonOnlyCloseAll.Text = "Only close all";
            this.buttonOnlyCloseAll.UseVisualStyleBackColor = true;
            this.buttonOnlyCloseAll.Click += new System.EventHandler(this.buttonOnlyCloseAll_Click);
            // 
            // buttonDisableAllStrategy
            // 
            this.buttonDisableAllStrategy.Location = new System.Drawing.Point(486, 70);
            this.buttonDisableAllStrategy.Name = "buttonDisableAllStrategy";
            this.buttonDisableAllStrategy.Size = new System.Drawing.Size(154, 25);
            this.buttonDisableAllStrategy.TabIndex = 4;
            this.buttonDisableAllStrategy.Text = "Disable all strategies";
            this.buttonDisableAllStrategy.UseVisualStyleBackColor = true;
            this.buttonDisableAllStrategy.Click += new System.EventHandler(this.buttonDisableAllStrategy_Click);
            // 
            // tabPage14
            // 
            this.tabPage14.Controls.Add(this.buttonSendTestErrorMsg);
            this.tabPage14.Controls.Add(this.buttonTestWorkingOrderDic);
            this.tabPage14.Controls.Add(this.buttonLargeMemoryTest);
            this.tabPage14.Controls.Add(this.buttonTestTradingTimeManager);
            this.tabPage14.Controls.Add(this.buttonGarbageCollect);
            this.tabPage14.Controls.Add(this.buttonPrintRevisionLogs);
            this.tabPage14.Controls.Add(this.label33);
            this.tabPage14.Controls.Add(this.comboBoxSendCancelTestContract);
            this.tabPage14.Controls.Add(this.label19);
            this.tabPage14.Controls.Add(this.numericUpDownSendCancelTest);
            this.tabPage14.Controls.Add(this.numericUpDownSendCancelTestTickInterval);
            this.tabPage14.Controls.Add(this.buttonSendCancelTest);
            this.tabPage14.Location = new System.Drawing.Point(4, 22);
            this.tabPage14.Name = "tabPage14";
            this.tabPage14.Size = new System.Drawing.Size(1264, 308);
            this.tabPage14.TabIndex = 3;
            this.tabPage14.Text = "Test";
            this.tabPage14.UseVisualStyleBackColor = true;
            // 
            // buttonSendTestErrorMsg
            // 
            this.buttonSendTestErrorMsg.Location = new System.Drawing.Point(6, 8);
            this.buttonSendTestErrorMsg.Name = "buttonSendTestErrorMsg";
            this.buttonSendTestErrorMsg.Size = new System.Drawing.Size(154, 25);
            this.buttonSendTestErrorMsg.TabIndex = 0;
            this.buttonSendTestErrorMsg.Text = "Send test error msg";
            this.buttonSendTestErrorMsg.UseVisualStyleBackColor = true;
            this.buttonSendTestErrorMsg.Click += new System.EventHandler(this.buttonSendTestErrorMsg_Click);
            // 
            // buttonTestWorkingOrderDic
            // 
            this.buttonTestWorkingOrderDic.Location = new System.Drawing.Point(166, 8);
            this.buttonTestWorkingOrderDic.Name = "buttonTestWorkingOrderDic";
            this.buttonTestWorkingOrderDic.Size = new System.Drawing.Size(154, 25);
            this.buttonTestWorkingOrderDic.TabIndex = 1;
            this.buttonTestWorkingOrderDic.Text = "Test working order dic";
            this.buttonTestWorkingOrderDic.UseVisualStyleBackColor = true;
            this.buttonTestWorkingOrderDic.Click += new System.EventHandler(this.buttonTestWorkingOrderDic_Click);
            // 
            // buttonLargeMemoryTest
            // 
            this.buttonLargeMemoryTest.Location = new System.Drawing.Point(326, 8);
            this.buttonLargeMemoryTest.Name = "buttonLargeMemoryTest";
            this.buttonLargeMemoryTest.Size = new System.Drawing.Size(154, 25);
            this.buttonLargeMemoryTest.TabIndex = 2;
            this.buttonLargeMemoryTest.Text = "Large memory test";
            this.buttonLargeMemoryTest.UseVisualStyleBackColor = true;
            this.buttonLargeMemoryTest.Click += new System.EventHandler(this.buttonLargeMemoryTest_Click);
            // 
            // buttonTestTradingTimeManager
            // 
            this.buttonTestTradingTimeManager.Location = new System.Drawing.Point(486, 8);
            this.buttonTestTradingTimeManager.Name = "buttonTestTradingTimeManager";
            this.buttonTestTradingTimeManager.Size = new System.Drawing.Size(154, 25);
            this.buttonTestTradingTimeManager.TabIndex = 3;
            this.buttonTestTradingTimeManager.Text = "Test trading time";
            this.buttonTestTradingTimeManager.UseVisualStyleBackColor = true;
            this.buttonTestTradingTimeManager.Click += new System.EventHandler(this.buttonTestTradingTimeManager_Click);
            // 
            // buttonGarbageCollect
            // 
            this.buttonGarbageCollect.Location = new System.Drawing.Point(646, 8);
            this.buttonGarbageCollect.Name = "buttonGarbageCollect";
            this.buttonGarbageCollect.Size = new System.Drawing.Size(154, 25);
            this.buttonGarbageCollect.TabIndex = 4;
            this.buttonGarbageCollect.Text = "Garbage collect";
            this.buttonGarbageCollect.UseVisualStyleBackColor = true;
            this.buttonGarbageCollect.Click += new System.EventHandler(this.buttonGarbageCollect_Click);
            // 
            // buttonPrintRevisionLogs
            // 
            this.buttonPrintRevisionLogs.Location = new System.Drawing.Point(806, 8);
            this.buttonPrintRevisionLogs.Name = "buttonPrintRevisionLogs";
            this.buttonPrintRevisionLogs.Size = new System.Drawing.Size(154, 25);
            this.buttonPrintRevisionLogs.TabIndex = 5;
            this.buttonPrintRevisionLogs.Text = "Print revision logs";
            this.buttonPrintRevisionLogs.UseVisualStyleBackColor = true;
            this.buttonPrintRevisionLogs.Click += new System.EventHandler(this.buttonPrintRevisionLogs_Click);
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(6, 47);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(48, 12);
            this.label33.TabIndex = 6;
            this.label33.Text = "Contract";
            // 
            // comboBoxSendCancelTestContract
            // 
            this.comboBoxSendCancelTestContract.FormattingEnabled = true;
            this.comboBoxSendCancelTestContract.Location = new System.Drawing.Point(66, 43);
            this.comboBoxSendCancelTestContract.Name = "comboBoxSendCancelTestContract";
            this.comboBoxSendCancelTestContract.Size = new System.Drawing.Size(120, 20);
            this.comboBoxSendCancelTestContract.TabIndex = 7;
            this.comboBoxSendCancelTestContract.DropDown += new System.EventHandler(this.comboBoxSendCancelTestContract_DropDown);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(200, 47);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(114, 12);
            this.label19.TabIndex = 8;
            this.label19.Text = "Ticks total / every";
            // 
            // numericUpDownSendCancelTest
            // 
            this.numericUpDownSendCancelTest.Location = new System.Drawing.Point(320, 43);
            this.numericUpDownSendCancelTest.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownSendCancelTest.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numericUpDownSendCancelTest.Name = "numericUpDownSendCancelTest";
            this.numericUpDownSendCancelTest.Size = new System.Drawing.Size(70, 21);
            this.numericUpDownSendCancelTest.TabIndex = 9;
            this.numericUpDownSendCancelTest.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // numericUpDownSendCancelTestTickInterval
            // 
            this.numericUpDownSendCancelTestTickInterval.Location = new System.Drawing.Point(396, 43);
            this.numericUpDownSendCancelTestTickInterval.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownSendCancelTestTickInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownSendCancelTestTickInterval.Name = "numericUpDownSendCancelTestTickInterval";
            this.numericUpDownSendCancelTestTickInterval.Size = new System.Drawing.Size(60, 21);
            this.numericUpDownSendCancelTestTickInterval.TabIndex = 10;
            this.numericUpDownSendCancelTestTickInterval.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // buttonSendCancelTest
            // 
            this.buttonSendCancelTest.Location = new System.Drawing.Point(470, 41);
            this.buttonSendCancelTest.Name = "buttonSendCancelTest";
            this.buttonSendCancelTest.Size = new System.Drawing.Size(154, 25);
            this.buttonSendCancelTest.TabIndex = 11;
            this.buttonSendCancelTest.Text = "SendCancel_开始";
            this.buttonSendCancelTest.UseVisualStyleBackColor = true;
            this.buttonSendCancelTest.Click += new System.EventHandler(this.buttonSendCancelTest_Click);
            // 
            // tabPage8
            // 
            this.tabPage8.Controls.Add(this.splitContainer7);
            this.tabPage8.Controls.Add(this.groupBox3);
            this.tabPage8.Location = new System.Drawing.Point(4, 22);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Size = new System.Drawing.Size(1272, 334);
            this.tabPage8.TabIndex = 4;
            this.tabPage8.Text = "Import";
            this.tabPage8.UseVisualStyleBackColor = true;
            // 
            // splitContainer7
            // 
            this.splitContainer7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer7.Location = new System.Drawing.Point(0, 80);
            this.splitContainer7.Name = "splitContainer7";
            // 
            // splitContainer7.Panel1
            // 
            this.splitContainer7.Panel1.Controls.Add(this.textBoxImportFileInfo);
            // 
            // splitContainer7.Panel2
            // 
            this.splitContainer7.Panel2.Controls.Add(this.dataGridViewImportFile);
            this.splitContainer7.Size = new System.Drawing.Size(1272, 254);
            this.splitContainer7.SplitterDistance = 400;
            this.splitContainer7.TabIndex = 0;
            // 
            // textBoxImportFileInfo
            // 
            this.textBoxImportFileInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxImportFileInfo.Location = new System.Drawing.Point(0, 0);
            this.textBoxImportFileInfo.Multiline = true;
            this.textBoxImportFileInfo.Name = "textBoxImportFileInfo";
            this.textBoxImportFileInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxImportFileInfo.Size = new System.Drawing.Size(400, 254);
            this.textBoxImportFileInfo.TabIndex = 0;
            this.textBoxImportFileInfo.WordWrap = false;
            // 
            // dataGridViewImportFile
            // 
            this.dataGridViewImportFile.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewImportFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewImportFile.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewImportFile.Name = "dataGridViewImportFile";
            this.dataGridViewImportFile.RowTemplate.Height = 23;
            this.dataGridViewImportFile.Size = new System.Drawing.Size(868, 254);
            this.dataGridViewImportFile.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label22);
            this.groupBox3.Controls.Add(this.radioButtonImportExport);
            this.groupBox3.Controls.Add(this.radioButtonImportPbak);
            this.groupBox3.Controls.Add(this.checkBoxImportFromLastSaveTime);
            this.groupBox3.Controls.Add(this.buttonCopyFromImport);
            this.groupBox3.Controls.Add(this.buttonHedgeAfterImportPbak);
            this.groupBox3.Controls.Add(this.label21);
            this.groupBox3.Controls.Add(this.textBoxImportFileName);
            this.groupBox3.Controls.Add(this.buttonSelectImportFile);
            this.groupBox3.Controls.Add(this.buttonImportFile);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Location = new System.Drawing.Point(0, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(1272, 80);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Import pairs";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(8, 24);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(24, 12);
            this.label22.TabIndex = 0;
            this.label22.Text = "Type";
            // 
            // radioButtonImportExport
            // 
            this.radioButtonImportExport.AutoSize = true;
            this.radioButtonImportExport.Checked = true;
            this.radioButtonImportExport.Location = new System.Drawing.Point(50, 22);
            this.radioButtonImportExport.Name = "radioButtonImportExport";
            this.radioButtonImportExport.Size = new System.Drawing.Size(66, 16);
            this.radioButtonImportExport.TabIndex = 1;
            this.radioButtonImportExport.TabStop = true;
            this.radioButtonImportExport.Text = ".export";
            this.radioButtonImportExport.UseVisualStyleBackColor = true;
            // 
            // radioButtonImportPbak
            // 
            this.radioButtonImportPbak.AutoSize = true;
            this.radioButtonImportPbak.Location = new System.Drawing.Point(130, 22);
            this.radioButtonImportPbak.Name = "radioButtonImportPbak";
            this.radioButtonImportPbak.Size = new System.Drawing.Size(54, 16);
            this.radioButtonImportPbak.TabIndex = 2;
            this.radioButtonImportPbak.Text = ".pbak";
            this.radioButtonImportPbak.UseVisualStyleBackColor = true;
            // 
            // checkBoxImportFromLastSaveTime
            // 
            this.checkBoxImportFromLastSaveTime.AutoSize = true;
            this.checkBoxImportFromLastSaveTime.Location = new System.Drawing.Point(200, 22);
            this.checkBoxImportFromLastSaveTime.Name = "checkBoxImportFromLastSaveTime";
            this.checkBoxImportFromLastSaveTime.Size = new System.Drawing.Size(138, 16);
            this.checkBoxImportFromLastSaveTime.TabIndex = 3;
            this.checkBoxImportFromLastSaveTime.Text = "From last save time";
            this.checkBoxImportFromLastSaveTime.UseVisualStyleBackColor = true;
            // 
            // buttonCopyFromImport
            // 
            this.buttonCopyFromImport.Location = new System.Drawing.Point(380, 18);
            this.buttonCopyFromImport.Name = "buttonCopyFromImport";
            this.buttonCopyFromImport.Size = new System.Drawing.Size(154, 23);
            this.buttonCopyFromImport.TabIndex = 4;
            this.buttonCopyFromImport.Text = "Copy param from export";
            this.buttonCopyFromImport.UseVisualStyleBackColor = true;
            this.buttonCopyFromImport.Click += new System.EventHandler(this.buttonCopyFromImport_Click);
            // 
            // buttonHedgeAfterImportPbak
            // 
            this.buttonHedgeAfterImportPbak.Location = new System.Drawing.Point(540, 18);
            this.buttonHedgeAfterImportPbak.Name = "buttonHedgeAfterImportPbak";
            this.buttonHedgeAfterImportPbak.Size = new System.Drawing.Size(154, 23);
            this.buttonHedgeAfterImportPbak.TabIndex = 5;
            this.buttonHedgeAfterImportPbak.Text = "Hedge after pbak import";
            this.buttonHedgeAfterImportPbak.UseVisualStyleBackColor = true;
            this.buttonHedgeAfterImportPbak.Click += new System.EventHandler(this.buttonHedgeAfterImportPbak_Click);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(8, 52);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(24, 12);
            this.label21.TabIndex = 6;
            this.label21.Text = "File";
            // 
            // textBoxImportFileName
            // 
            this.textBoxImportFileName.Location = new System.Drawing.Point(50, 48);
            this.textBoxImportFileName.Name = "textBoxImportFileName";
            this.textBoxImportFileName.Size = new System.Drawing.Size(600, 21);
            this.textBoxImportFileName.TabIndex = 7;
            // 
            // buttonSelectImportFile
            // 
            this.buttonSelectImportFile.Location = new System.Drawing.Point(656, 47);
            this.buttonSelectImportFile.Name = "buttonSelectImportFile";
            this.buttonSelectImportFile.Size = new System.Drawing.Size(90, 23);
            this.buttonSelectImportFile.TabIndex = 8;
            this.buttonSelectImportFile.Text = "Select...";
            this.buttonSelectImportFile.UseVisualStyleBackColor = true;
            this.buttonSelectImportFile.Click += new System.EventHandler(this.buttonSelectImportFile_Click);
            // 
            // buttonImportFile
            // 
            this.buttonImportFile.Location = new System.Drawing.Point(752, 47);
            this.buttonImportFile.Name = "buttonImportFile";
            this.buttonImportFile.Size = new System.Drawing.Size(90, 23);
            this.buttonImportFile.TabIndex = 9;
            this.buttonImportFile.Text = "Import";
            this.buttonImportFile.UseVisualStyleBackColor = true;
            this.buttonImportFile.Click += new System.EventHandler(this.buttonImportFile_Click);
            // 
            // splitContainerDown
            // 
            this.splitContainerDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerDown.Location = new System.Drawing.Point(0, 0);
            this.splitContainerDown.Name = "splitContainerDown";
            // 
            // splitContainerDown.Panel1
            // 
            this.splitContainerDown.Panel1.Controls.Add(this.tabControl4);
            // 
            // splitContainerDown.Panel2
            // 
            this.splitContainerDown.Panel2.Controls.Add(this.tabControl1);
            this.splitContainerDown.Size = new System.Drawing.Size(1280, 416);
            this.splitContainerDown.SplitterDistance = 800;
            this.splitContainerDown.TabIndex = 0;
            // 
            // tabControl4
            // 
            this.tabControl4.Controls.Add(this.tabPageGridsAndPairsEditor);
            this.tabControl4.Controls.Add(this.tabPageStatistics);
            this.tabControl4.Controls.Add(this.tabPagePnL);
            this.tabControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl4.Location = new System.Drawing.Point(0, 0);
            this.tabControl4.Name = "tabControl4";
            this.tabControl4.SelectedIndex = 0;
            this.tabControl4.Size = new System.Drawing.Size(800, 416);
            this.tabControl4.TabIndex = 0;
            // 
            // tabPageGridsAndPairsEditor
            // 
            this.tabPageGridsAndPairsEditor.Controls.Add(this.splitContainer3);
            this.tabPageGridsAndPairsEditor.Controls.Add(this.labelGridInfo);
            this.tabPageGridsAndPairsEditor.Location = new System.Drawing.Point(4, 22);
            this.tabPageGridsAndPairsEditor.Name = "tabPageGridsAndPairsEditor";
            this.tabPageGridsAndPairsEditor.Size = new System.Drawing.Size(792, 390);
            this.tabPageGridsAndPairsEditor.TabIndex = 0;
            this.tabPageGridsAndPairsEditor.Text = "Grids and Pairs";
            this.tabPageGridsAndPairsEditor.UseVisualStyleBackColor = true;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 30);
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.dataGridViewGrid);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.splitContainer4);
            this.splitContainer3.Size = new System.Drawing.Size(792, 360);
            this.splitContainer3.SplitterDistance = 420;
            this.splitContainer3.TabIndex = 0;
            // 
            // dataGridViewGrid
            // 
            this.dataGridViewGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewGrid.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewGrid.Name = "dataGridViewGrid";
            this.dataGridViewGrid.RowTemplate.Height = 23;
            this.dataGridViewGrid.Size = new System.Drawing.Size(420, 360);
            this.dataGridViewGrid.TabIndex = 0;
            // 
            // splitContainer4
            // 
            this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer4.Location = new System.Drawing.Point(0, 0);
            this.splitContainer4.Name = "splitContainer4";
            this.splitContainer4.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer4.Panel1
            // 
            this.splitContainer4.Panel1.Controls.Add(this.dataGridViewPositionManagers);
            // 
            // splitContainer4.Panel2
            // 
            this.splitContainer4.Panel2.Controls.Add(this.dataGridViewPair);
            this.splitContainer4.Size = new System.Drawing.Size(368, 360);
            this.splitContainer4.SplitterDistance = 110;
            this.splitContainer4.TabIndex = 0;
            // 
            // dataGridViewPositionManagers
            // 
            this.dataGridViewPositionManagers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewPositionManagers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewPositionManagers.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewPositionManagers.Name = "dataGridViewPositionManagers";
            this.dataGridViewPositionManagers.RowHeadersWidth = 120;
            this.dataGridViewPositionManagers.RowTemplate.Height = 23;
            this.dataGridViewPositionManagers.Size = new System.Drawing.Size(368, 110);
            this.dataGridViewPositionManagers.TabIndex = 0;
            // 
            // dataGridViewPair
            // 
            this.dataGridViewPair.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewPair.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewPair.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewPair.Name = "dataGridViewPair";
            this.dataGridViewPair.RowTemplate.Height = 23;
            this.dataGridViewPair.Size = new System.Drawing.Size(368, 246);
            this.dataGridViewPair.TabIndex = 0;
            // 
            // labelGridInfo
            // 
            this.labelGridInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelGridInfo.Location = new System.Drawing.Point(0, 0);
            this.labelGridInfo.Name = "labelGridInfo";
            this.labelGridInfo.Size = new System.Drawing.Size(792, 30);
            this.labelGridInfo.TabIndex = 1;
            this.labelGridInfo.Text = "GridInfo";
            // 
            // tabPageStatistics
            // 
            this.tabPageStatistics.Controls.Add(this.dataGridViewStatistics);
            this.tabPageStatistics.Location = new System.Drawing.Point(4, 22);
            this.tabPageStatistics.Name = "tabPageStatistics";
            this.tabPageStatistics.Size = new System.Drawing.Size(792, 390);
            this.tabPageStatistics.TabIndex = 1;
            this.tabPageStatistics.Text = "Statistics";
            this.tabPageStatistics.UseVisualStyleBackColor = true;
            // 
            // dataGridViewStatistics
            // 
            this.dataGridViewStatistics.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewStatistics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewStatistics.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewStatistics.Name = "dataGridViewStatistics";
            this.dataGridViewStatistics.RowHeadersWidth = 120;
            this.dataGridViewStatistics.RowTemplate.Height = 23;
            this.dataGridViewStatistics.Size = new System.Drawing.Size(792, 390);
            this.dataGridViewStatistics.TabIndex = 0;
            // 
            // tabPagePnL
            // 
            this.tabPagePnL.Controls.Add(this.dataGridViewAccountContractPnL);
            this.tabPagePnL.Location = new System.Drawing.Point(4, 22);
            this.tabPagePnL.Name = "tabPagePnL";
            this.tabPagePnL.Size = new System.Drawing.Size(792, 390);
            this.tabPagePnL.TabIndex = 2;
            this.tabPagePnL.Text = "PnL";
            this.tabPagePnL.UseVisualStyleBackColor = true;
            // 
            // dataGridViewAccountContractPnL
            // 
            this.dataGridViewAccountContractPnL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAccountContractPnL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewAccountContractPnL.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewAccountContractPnL.Name = "dataGridViewAccountContractPnL";
            this.dataGridViewAccountContractPnL.RowTemplate.Height = 23;
            this.dataGridViewAccountContractPnL.Size = new System.Drawing.Size(792, 390);
            this.dataGridViewAccountContractPnL.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(476, 416);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.textBoxPanelMsg);
            this.tabPage1.Controls.Add(this.buttonClearPanelMsg);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(468, 390);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Messages";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // textBoxPanelMsg
            // 
            this.textBoxPanelMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxPanelMsg.Location = new System.Drawing.Point(0, 0);
            this.textBoxPanelMsg.Multiline = true;
            this.textBoxPanelMsg.Name = "textBoxPanelMsg";
            this.textBoxPanelMsg.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxPanelMsg.Size = new System.Drawing.Size(468, 367);
            this.textBoxPanelMsg.TabIndex = 0;
            this.textBoxPanelMsg.WordWrap = false;
            // 
            // buttonClearPanelMsg
            // 
            this.buttonClearPanelMsg.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonClearPanelMsg.Location = new System.Drawing.Point(0, 367);
            this.buttonClearPanelMsg.Name = "buttonClearPanelMsg";
            this.buttonClearPanelMsg.Size = new System.Drawing.Size(468, 23);
            this.buttonClearPanelMsg.TabIndex = 1;
            this.buttonClearPanelMsg.Text = "Clear messages";
            this.buttonClearPanelMsg.UseVisualStyleBackColor = true;
            this.buttonClearPanelMsg.Click += new System.EventHandler(this.buttonClearPanelMsg_Click);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.splitContainer6);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(468, 390);
            this.tabPage5.TabIndex = 1;
            this.tabPage5.Text = "AccInfo";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // splitContainer6
            // 
            this.splitContainer6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer6.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer6.Location = new System.Drawing.Point(0, 0);
            this.splitContainer6.Name = "splitContainer6";
            this.splitContainer6.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer6.Panel1
            // 
            this.splitContainer6.Panel1.Controls.Add(this.buttonRefreshAccounts);
            this.splitContainer6.Panel1.Controls.Add(this.label7);
            this.splitContainer6.Panel1.Controls.Add(this.textBoxAdjustGridLotsLimit);
            this.splitContainer6.Panel1.Controls.Add(this.buttonAdjustGridLotsLimit);
            this.splitContainer6.Panel1.Controls.Add(this.label8);
            this.splitContainer6.Panel1.Controls.Add(this.textBoxAdjustMaxLotsTotal);
            this.splitContainer6.Panel1.Controls.Add(this.buttonAdjustMaxLotsTotal);
            // 
            // splitContainer6.Panel2
            // 
            this.splitContainer6.Panel2.Controls.Add(this.dataGridViewSubTraderAccInfo);
            this.splitContainer6.Size = new System.Drawing.Size(468, 390);
            this.splitContainer6.SplitterDistance = 62;
            this.splitContainer6.TabIndex = 0;
            // 
            // buttonRefreshAccounts
            // 
            this.buttonRefreshAccounts.Location = new System.Drawing.Point(6, 6);
            this.buttonRefreshAccounts.Name = "buttonRefreshAccounts";
            this.buttonRefreshAccounts.Size = new System.Drawing.Size(100, 23);
            this.buttonRefreshAccounts.TabIndex = 0;
            this.buttonRefreshAccounts.Text = "Refresh";
            this.buttonRefreshAccounts.UseVisualStyleBackColor = true;
            this.buttonRefreshAccounts.Click += new System.EventHandler(this.buttonRefreshAccounts_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(112, 11);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(108, 12);
            this.label7.TabIndex = 1;
            this.label7.Text = "GridLots=Balance /";
            // 
            // textBoxAdjustGridLotsLimit
            // 
            this.textBoxAdjustGridLotsLimit.Location = new System.Drawing.Point(230, 7);
            this.textBoxAdjustGridLotsLimit.Name = "textBoxAdjustGridLotsLimit";
            this.textBoxAdjustGridLotsLimit.Size = new System.Drawing.Size(50, 21);
            this.textBoxAdjustGridLotsLimit.TabIndex = 2;
            // 
            // buttonAdjustGridLotsLimit
            // 
            this.buttonAdjustGridLotsLimit.Location = new System.Drawing.Point(286, 6);
            this.buttonAdjustGridLotsLimit.Name = "buttonAdjustGridLotsLimit";
            this.buttonAdjustGridLotsLimit.Size = new System.Drawing.Size(150, 23);
            this.buttonAdjustGridLotsLimit.TabIndex = 3;
            this.buttonAdjustGridLotsLimit.Text = "Adjust GridLotsLimit";
            this.buttonAdjustGridLotsLimit.UseVisualStyleBackColor = true;
            this.buttonAdjustGridLotsLimit.Click += new System.EventHandler(this.buttonAdjustGridLotsLimit_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(112, 39);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(108, 12);
            this.label8.TabIndex = 4;
            this.label8.Text = "MaxLots=GridLots x";
            // 
            // textBoxAdjustMaxLotsTotal
            // 
            this.textBoxAdjustMaxLotsTotal.Location = new System.Drawing.Point(230, 35);
            this.textBoxAdjustMaxLotsTotal.Name = "textBoxAdjustMaxLotsTotal";
            this.textBoxAdjustMaxLotsTotal.Size = new System.Drawing.Size(50, 21);
            this.textBoxAdjustMaxLotsTotal.TabIndex = 5;
            // 
            // buttonAdjustMaxLotsTotal
            // 
            this.buttonAdjustMaxLotsTotal.Location = new System.Drawing.Point(286, 34);
            this.buttonAdjustMaxLotsTotal.Name = "buttonAdjustMaxLotsTotal";
            this.buttonAdjustMaxLotsTotal.Size = new System.Drawing.Size(150, 23);
            this.buttonAdjustMaxLotsTotal.TabIndex = 6;
            this.buttonAdjustMaxLotsTotal.Text = "Adjust MaxLotsTotal";
            this.buttonAdjustMaxLotsTotal.UseVisualStyleBackColor = true;
            this.buttonAdjustMaxLotsTotal.Click += new System.EventHandler(this.buttonAdjustMaxLotsTotal_Click);
            // 
            // dataGridViewSubTraderAccInfo
            // 
            this.dataGridViewSubTraderAccInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewSubTraderAccInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewSubTraderAccInfo.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewSubTraderAccInfo.Name = "dataGridViewSubTraderAccInfo";
            this.dataGridViewSubTraderAccInfo.RowTemplate.Height = 23;
            this.dataGridViewSubTraderAccInfo.Size = new System.Drawing.Size(468, 324);
            this.dataGridViewSubTraderAccInfo.TabIndex = 0;
            // 
            // labelAccountStatus
            // 
            this.labelAccountStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelAccountStatus.Location = new System.Drawing.Point(0, 0);
            this.labelAccountStatus.Name = "labelAccountStatus";
            this.labelAccountStatus.Size = new System.Drawing.Size(1280, 20);
            this.labelAccountStatus.TabIndex = 1;
            this.labelAccountStatus.Text = "AccountStatus";
            // 
            // GeneralTraderPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1280, 800);
            this.Controls.Add(this.splitContainer9);
            this.Controls.Add(this.labelAccountStatus);
            this.Name = "GeneralTraderPanel";
            this.Text = "GeneralTraderPanel";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ArbiPanel_FormClosing);
            this.Load += new System.EventHandler(this.ArbiPanel_Load);
            this.splitContainer9.Panel1.ResumeLayout(false);
            this.splitContainer9.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer9)).EndInit();
            this.splitContainer9.ResumeLayout(false);
            this.tabControlMain.ResumeLayout(false);
            this.tabPageMonitor.ResumeLayout(false);
            this.splitContainer5.Panel1.ResumeLayout(false);
            this.splitContainer5.Panel1.PerformLayout();
            this.splitContainer5.Panel2.ResumeLayout(false);
            this.splitContainer5.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer5)).EndInit();
            this.splitContainer5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRefreshInterval)).EndInit();
            this.tabPageEditor.ResumeLayout(false);
            this.tabControl3.ResumeLayout(false);
            this.tabPage6.ResumeLayout(false);
            this.tabPage6.PerformLayout();
            this.tabPage10.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.groupBox10.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.tabPage13.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRejectedPairs)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabControl2.ResumeLayout(false);
            this.tabPage7.ResumeLayout(false);
            this.tabPage9.ResumeLayout(false);
            this.tabPage9.PerformLayout();
            this.tabPage12.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage14.ResumeLayout(false);
            this.tabPage14.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSendCancelTest)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSendCancelTestTickInterval)).EndInit();
            this.tabPage8.ResumeLayout(false);
            this.splitContainer7.Panel1.ResumeLayout(false);
            this.splitContainer7.Panel1.PerformLayout();
            this.splitContainer7.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer7)).EndInit();
            this.splitContainer7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewImportFile)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.splitContainerDown.Panel1.ResumeLayout(false);
            this.splitContainerDown.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerDown)).EndInit();
            this.splitContainerDown.ResumeLayout(false);
            this.tabControl4.ResumeLayout(false);
            this.tabPageGridsAndPairsEditor.ResumeLayout(false);
            this.tabPageGridsAndPairsEditor.PerformLayout();
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGrid)).EndInit();
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).EndInit();
            this.splitContainer4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPositionManagers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPair)).EndInit();
            this.tabPageStatistics.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewStatistics)).EndInit();
            this.tabPagePnL.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAccountContractPnL)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.splitContainer6.Panel1.ResumeLayout(false);
            this.splitContainer6.Panel1.PerformLayout();
            this.splitContainer6.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer6)).EndInit();
            this.splitContainer6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSubTraderAccInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
