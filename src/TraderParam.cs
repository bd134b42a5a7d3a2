/*
 * Holds the trader's tuning parameters with their defaults and keeps them in an XML file.
 * Properties carry Category and Description attributes for display. ParamValidationAttribute gives
 * an inclusive range, which ValidateValues checks through reflection. LoadFromFile deserializes a
 * fresh object and copies its members onto the current instance, and CopyValue copies properties
 * from another instance. Both overwrite in place, so code holding this object, such as
 * QuotaManager, sees the new values. PropertyItem is a plain record of a parameter's name, value,
 * type and category.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using DrameTro.OQ.Common;
using System.ComponentModel;
namespace DrameTro.OQ.GSP
{
    /// <summary>
    /// Param value in OQ GUI
    /// </summary>
    public class PropertyItem
    {
        public string Type;
        public string Category;
        public string Name;
        public object Value;

        /// <summary>
        /// A public parameterless constructor lets XmlSerializer create the object; every field
        /// starts null.
        /// </summary>
        public PropertyItem()
        {
        }

        public PropertyItem(string name, object value, string type, string category = "")
        {
            Type = type;
            Name = name;
            Value = value;
            Category = category;
        }
    }
    /// <summary>
    /// Marks a numeric member with an inclusive range. ValidateValues reads it only from
    /// properties, and the value must convert to double.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ParamValidationAttribute : Attribute
    {
        private double m_lowBound;
        private double m_upBound;

        public double LowBound
        {
            get { return m_lowBound; }
            set { m_lowBound = value; }
        }

        public double UpBound
        {
            get { return m_upBound; }
            set { m_upBound = value; }
        }

        public ParamValidationAttribute(double lowBound, double upBound)
        {
            this.LowBound = lowBound;
            this.UpBound = upBound;
        }
    }

    [Serializable]
    public class TraderParam
    {
        [Description("SpreadTickSize")]
        [Category("0.General")]
        public double SpreadTickSize { get; set; }

        [Description("SpreadOffset,用于期权合成期货时使用")]
        [Category("0.General")]
        public double SpreadOffset { get; set; }

        [Description("是否向DB写入Status信息")]
        [Category("0.General")]
        public bool IsWriteStatusToDB { get; set; }

        /// <summary>
        /// A zero-based index into the contracts; the constructor sets 1, which points at the
        /// second contract.
        /// </summary>
        [Description("第一腿是第几个合约,0表示第一个,1表示第二个,默认值为1")]
        [Category("0.General")]
        public int FirsetLegContactIndex { get; set; }


        [Description("是否只在LatestContract上响应")]
        [Category("0.General")]
        public bool IsOnlyTradeOnLatestContract { get; set; }
        [Category("0.General")]
        [Description("EmitPairInfo 消息")]
        public bool IsEmitPairInfo { get; set; }

        [Category("0.General")]
        [Description("交割月最小手数")]
        public int DeliveryMonthMinQty { get; set; }

        [Category("0.General")]
        [Description("closeToday/close手续费的阈值,超过此阈值说明太高,closeToday不合算,只能close或者开仓")]
        public double CloseTodayMaxDiscount { get; set; }

        [Category("1.NewFeature")]
        [Description("Grid映射功能,功能打开则新开Pair放在可开的较差Grid")]
        public bool GridAdjustEnable { get; set; }

        [Description("每日保存StrategyLog,功能打开则每日盘后定时保存")]
        [Category("1.NewFeature")]
        public bool StrategyLogEnable { get; set; }

        [Category("1.NewFeature")]
        [Description("FakeTickThreshold,检测HedgeLeg跳变的大于Tick阈值,设置为0则本功能关闭")]
        public int FakeTickThreshold { get; set; }

        [Description("对New状态的ClosePair进行检查,撤掉其中满足重发条件且BidAsk距离大于Tick阈值的,设置为0则本功能关闭,建议设置3以上")]
        [Category("1.NewFeature")]
        public int ResendNewClosePairBidAskThreshold { get; set; }

        [Category("1.NewFeature")]
        [Description("对New状态的OpenPair进行检查,撤掉其中满足重发条件且BidAsk距离大于Tick阈值的,设置为0则本功能关闭,建议设置3以上")]
        public int ResendNewOpenPairBidAskThreshold { get; set; }

        [Category("1.NewFeature")]
        [Description("Resend的信息是否Print到Console")]
        public bool IsPrintDebugInfo { get; set; }

        [Description("是否根据GridBench值来AdjustPairSpread")]
        [Category("1.NewFeature")]
        public bool AdjustPairSpreadEnable { get; set; }

        [Description("是否止损,置为True之前必须检查止损价差是否设置合理")]
        [Category("2.StopLoss")]
        public bool StopLossEnable { get; set; }
        [Description("止损价差")]
        [Category("2.StopLoss")]
        public double StopLossSpread { get; set; }

        [Category("2.StopLoss")]
        [Description("止损告警区间,接近止损价差多少个SpreadTick的时候发送Warning信息")]
        public double StopLossWarningSpreadTicks { get; set; }

        [Description("是否启用根据OrderDic进行Order数量控制的功能")]
        [Category("3.OrderDic")]
        public bool IS_ORDERNUMBER_CONTROL_ENABLE { get; set; }

        /// <summary>
        /// Values outside 1 to 10, ends included, make ValidateValues fail; the constructor default
        /// of 2 is inside.
        /// </summary>
        [ParamValidation(1, 10)]
        [Description("启用Order数量控制的功能时，设定的阈值，同一价格最大挂单数量")]
        [Category("3.OrderDic")]
        public int ORDERNUMBER_CONTROL_LIMIT { get; set; }

        /// <summary>
        /// Gets no constructor default, so it starts at 0, the lowest value its range allows.
        /// </summary>
        [Category("3.OrderDic")]
        [ParamValidation(0, 10)]
        [Description("Passive Order挂单价，检查几档是否满足挂单数量要求")]
        public int ORDERNUMBER_OFFSET { get; set; }

        [Description("是否允许Hedge Setup Pairs")]
        [Category("4.HedgeMerge")]
        public bool IS_PAIR_HEDGE_ENABLE { get; set; }

        [Category("4.HedgeMerge")]
        [Description("PairHedgeTickNumber")]
        public int PAIR_HEDGE_TICK_NO { get; set; }


        [Category("5.Risk")]
        [Description("账户中最小资金数")]
        public double MIN_ACCOUNT_AVAILABLE { get; set; }

        [Description("距离涨跌停价的停止交易的Tick数")]
        [Category("5.Risk")]
        public int CLOSE_TO_LIMIT_TICKNUMBER { get; set; }

        [Category("5.Risk")]
        [Description("撤单次数达到此数值停止交易")]
        public int MAX_CANCEL_NUMBER_STOP { get; set; }


        [Description("每个Pair的最大撤单次数")]
        [Category("5.Risk")]
        public int MAX_CANCEL_NUMBER_PER_PAIR { get; set; }

        [Description("可以允许的单方向最大Lots,用于初始化每个账户的MaxLotsTotal")]
        [Category("6.Lots")]
        public int MAX_LOTS_TOTAL { get; set; }

        [Category("6.Lots")]
        [Description("可以允许的每个Pair最大Lots")]
        public int MAX_LOTS_PER_PAIR { get; set; }

        [Category("7.Grid")]
        [Description("是否两侧开仓")]
        public bool TWO_ENDS_MODE { get; set; }

        [Category("7.Grid")]
        [Description("初始化Grid时的GridBench")]
        public double GRID_BENCH { get; set; }
        [Category("7.Grid")]
        [Description("初始化Grid时Grid方向为0的数量")]
        public int GRID_LINE_NUMBER { get; set; }

        [Category("7.Grid")]
        [Description("初始化Grid时Grid的间距")]
        public int GRID_SIZE_TICKNUMBER { get; set; }

        [Description("初始化Grid时每条Grid上的TP阈值")]
        [Category("7.Grid")]
        public double GRID_TP_TICKNUMBER { get; set; }

        [Category("7.Grid")]
        [Description("初始化Grid时Grid的总数量")]
        public int GRID_LIMIT_NUMBER { get; set; }


        [Description("初始化Grid时每条Grid上的Lots数量阈值")]
        [Category("7.Grid")]
        public int GRID_LOTS_LIMIT { get; set; }

        [Category("7.Grid")]
        [Description("初始化Grid时Presetup的数量")]
        public int GRID_PRESETUP_NUMBER { get; set; }

        [Description("SetGrid的重复周期")]
        [Category("5.Grid")]
        public int GRID_SET_LOTS_REPEAT_PERIOD { get; set; }

        /// <summary>
        /// QuotaManager subtracts this from MAX_CFFEX_OPEN_QTY to get the warning level. It gets no
        /// constructor default and starts at 0.
        /// </summary>
        [Category("8.CFFEXLimit")]
        [ParamValidation(0, 20)]
        [Description("当股指开仓手数达到此值时会有info产生")]
        public int ALERT_BEFORE_CFFEX_OPEN_QTY { get; set; }
        /// <summary>
        /// QuotaManager.IsAllowedTrade compares this with the lots opened today plus the lots an
        /// order would open, per instrument title. The constructor sets no default, so it stays 0
        /// until loaded or copied.
        /// </summary>
        [Category("8.CFFEXLimit")]
        [Description("股指单品种最大开仓数")]
        public int MAX_CFFEX_OPEN_QTY { get; set; }
        /// <summary>
        /// Members not set here keep their type defaults. For example, StopLossEnable and
        /// GridAdjustEnable start false, and StopLossSpread and MAX_CFFEX_OPEN_QTY start at 0.
        /// </summary>
        public TraderParam()
        {
            IsEmitPairInfo = false;
            SpreadTickSize = 0.01;
            SpreadOffset = 0.0;
            FirsetLegContactIndex = 1;
            IsWriteStatusToDB = true;

            //order control
            IS_ORDERNUMBER_CONTROL_ENABLE = true;
            ORDERNUMBER_CONTROL_LIMIT = 2;

            IsOnlyTradeOnLatestContract = true;

            //lots
            MAX_LOTS_TOTAL = 35;
            MAX_LOTS_PER_PAIR = 1;

            // hedge merge
            IS_PAIR_HEDGE_ENABLE = true;
            PAIR_HEDGE_TICK_NO = 3;

            //grid
            TWO_ENDS_MODE = true;
            GRID_SIZE_TICKNUMBER = 1;
            GRID_LINE_NUMBER = 4; // 因为是双侧的缘故,实际共有 2X4=8 条Grid
            GRID_LIMIT_NUMBER = 100;
            GRID_LOTS_LIMIT = 2;
            GRID_TP_TICKNUMBER = 4;

            // Risk
            MIN_ACCOUNT_AVAILABLE = 200000;
            CLOSE_TO_LIMIT_TICKNUMBER = 5;
            MAX_CANCEL_NUMBER_STOP = 490;
            MAX_CANCEL_NUMBER_PER_PAIR = 50;
            CloseTodayMaxDiscount = 1.0;
            //stop loss

            StopLossWarningSpreadTicks = 30;

        }

        /// <summary>
        /// Looks up each public property by name on the source's runtime type. It writes the value
        /// onto this instance when the types match, the target is writable and the source is
        /// readable. An exception from one property is swallowed, so the remaining properties are
        /// still copied.
        /// </summary>
        public void CopyValue(TraderParam source)
        {
            Type sourceType = source.GetType();
            foreach (var piSource in sourceType.GetProperties())
            {
                try
                {
                    var piTarget = sourceType.GetProperty(piSource.Name);
                    if (piTarget != null && piTarget.PropertyType == piSource.PropertyType)
                    {
                        if (piTarget.CanWrite && piSource.CanRead)
                        {
                            piTarget.SetValue(this, piSource.GetValue(source, null), null);
                        }
                    }
                }
                catch
                {

                }
            }
        }
        #region

        /// <summary>
        /// Builds one entry for each property whose value, converted to double, lies outside its
        /// attribute's inclusive range. Each entry has the form Name=value [low,up]. For example,
        /// ORDERNUMBER_CONTROL_LIMIT set to 12 gives ORDERNUMBER_CONTROL_LIMIT=12 [1,10]. msg stays
        /// empty and the result is true when every property passes.
        /// </summary>
        public bool ValidateValues(out String msg)
        {
            //validate
            msg = "";
            var type = this.GetType();
            // The query is deferred, so Count and the loop below each run the reflection and the
            // range test again.
            var validateList = type.GetProperties().Where(o => o.IsDefined(typeof(ParamValidationAttribute), true)).Select(o => new { field = o, att = (o.GetCustomAttributes(typeof(ParamValidationAttribute), true)[0]) as ParamValidationAttribute, value = (o.GetValue(this, null)) }).Where(o => Convert.ToDouble(o.value) < o.att.LowBound || Convert.ToDouble(o.value) > o.att.UpBound).Select(o => o.field.Name + "=" + o.value + " [" + o.att.LowBound + "," + o.att.UpBound + "]");
            if (validateList.Count() > 0)
            {
                foreach (var validateItem in validateList)
                {
                    // Entries are separated by CRLF, and msg also ends with one.
                    msg += validateItem + "\r\n";
                }
                return false;
            }
            else
            {
                return true;
            }

        }
        #endregion
        /// <summary>
        /// Reads the file, deserializes it into a new TraderParam, then copies its public fields
        /// and properties onto this instance. Members marked XmlIgnore are skipped. Copying rather
        /// than replacing keeps this instance in place for anything already holding it.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            var obj = Utility.Xml2Obj<TraderParam>(Utility.ReadFile(fileName));
            var type = this.GetType();
            foreach (var field in type.GetFields())
            {
                if (!field.IsDefined(typeof(XmlIgnoreAttribute), true))
                    field.SetValue(this, field.GetValue(obj));
            }
            foreach (var property in type.GetProperties())
            {
                if (!property.IsDefined(typeof(XmlIgnoreAttribute), true))
                    property.SetValue(this, property.GetValue(obj, null), null);
            }
        }

        public void SaveToFile(string fileName)
        {
            // FileMode.Create replaces any existing file at fileName.
            Utility.WriteFile(fileName, Utility.Obj2Xml<TraderParam>(this), System.IO.FileMode.Create);

        }

    }
}
