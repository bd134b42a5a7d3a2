/*
 * Holds one trading account's per-account limits and modes, plus live status read from that
 * account's SharedData. The settings are saved through XmlSerializer, while runtime values marked
 * XmlIgnore are not. After construction, Initialize copies limits from a template AccountInfo or
 * from TraderParam. After loading from XML, InitializeAfterDeserialize reattaches SharedData
 * instead. Available and IsProviderHealthy read SharedData, so one of these two methods must run
 * before either property is used. Turning trading back on goes through the OnPropertyValidate
 * handlers.
 */
using System;
using System.Xml.Serialization;

namespace DrameTro.OQ.GSP
{
    using DrameTro.OQ.Share;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class AccountInfo
    {
        #region IsTradeDisable属性验证的事件
        public delegate bool PropertyValidateEvent(string propertyName, object propertyValue);
        #endregion

        private PropertyValidateEvent _onPropertyValidate;
        /// <summary>
        /// Uses explicit add/remove over a private delegate so the IsTradeDisable setter can call
        /// the handlers and read their bool result.
        /// </summary>
        public event PropertyValidateEvent OnPropertyValidate
        {
            add { _onPropertyValidate += value; }
            remove { _onPropertyValidate -= value; }
        }

        #region 属性相关
        /// <summary>
        /// Excluded from XML, so after deserialization this stays null until
        /// InitializeAfterDeserialize sets it.
        /// </summary>
        [XmlIgnore]
        public SharedData SharedData;

        [Description("期货账号")]
        public string AccountID { get; set; }

        [XmlIgnore]
        [Description("别名")]
        public string Alias { get; set; }

        [Browsable(false)]
        public int SubAccID { get; set; }

        /// <summary>
        /// 交易状态
        /// </summary>
        bool isTradeDisable = true;
        [Description("是否交易")]
        [XmlIgnore]
        public bool IsTradeDisable
        {
            get { return isTradeDisable; }
            // Setting true is always stored. Setting false is stored only when a handler is
            // attached and returns true. If a handler returns false, a message box names the
            // account and the flag stays true. With no handler attached, false is ignored without
            // notice.
            set
            {
                if (!value)
                {
                    if (_onPropertyValidate != null)
                    {
                        if (_onPropertyValidate("IsTradeDisable", value))
                        { isTradeDisable = value; }
                        else
                        { MessageBox.Show("[" + AccountID + "]设置IsTradeDisable时验证不正确,请检查后再操作"); }
                    }
                }
                else
                { isTradeDisable = value; }
            }
        }

        [Description("是否只平仓")]
        public bool IsOnlyClose { get; set; }

        /// <summary>
        /// 是否在0两侧开仓
        /// </summary>
        [Description("是否在0两侧开仓")]
        public bool TwoEndsMode { get; set; }

        [Description("净头寸方向")]
        public NetSide NetSide { get; set; }

        [Description("产品总金额W")]
        [XmlIgnore]
        public double Balance { get; set; }

        [Description("账号剩余金额W")]
        [XmlIgnore]
        public double Available
        {
            get
            {
                // Converts to units of ten thousand, rounded to a whole number. For example,
                // 1,234,567 gives 123.4567 and then 123. Math.Round uses banker's rounding by
                // default, so 12,345,000 gives exactly 1234.5 and then 1234.
                return Math.Round(SharedData.TradingAccount.Available / 10000, 0);
            }
        }

        [Description("最大总手数")]
        /// <summary>
        /// 最大总手数
        /// </summary>
        public int MaxLotsTotal { get; set; }

        /// <summary>
        /// 每个Pair手数
        /// </summary>
        [Description("每个Pair手数")]
        public int MaxLotsPerPair { get; set; }

        /// <summary>
        /// 最大累计下单数
        /// </summary>
        [Description("每个Pair手数")]
        public int GridLotsLimit { get; set; }

        /// <summary>
        /// 每个账号最小可用于和
        /// </summary>
        [Description("每个账号最小可用于和")]
        public double MinAccAvailable { get; set; }

        /// <summary>
        /// 自动进入onlyClose状态的手数
        /// </summary>
        [Description("自动进入onlyClose状态的手数")]
        public int IsOnlyCloseLots { get; set; }

        /// <summary>
        /// 状态摘要
        /// </summary>
        [XmlIgnore]
        public string Summary { get; set; }

        /// <summary>
        /// 是否运行状态不能交易
        /// </summary>
        [XmlIgnore]
        public bool IsUnTradeable { get; set; }

        /// <summary>
        /// 是否已经止损完成
        /// </summary>
        [XmlIgnore]
        public bool IsStopLossDone { get; set; }

        /// <summary>
        /// 指交易通道是否健康
        /// </summary>
        [XmlIgnore]
        public bool IsProviderHealthy
        {
            get
            {
                SharedData sd = SharedData;

                // Healthy only when connected and initialized, with trading not suspended and
                // orders not on hold. Any one failing condition gives false.
                bool isHealthy = sd.IsTradeConnected && sd.IsInitialized
                    && !sd.IsTradeSuspend && !sd.IsOrderHold;
                return isHealthy;
            }
        }
        #endregion

        public AccountInfo()
        {
            // XmlSerializer calls this constructor and then overwrites TwoEndsMode only if the XML
            // contains it. Older files without the element therefore default to true.
            TwoEndsMode = true;
        }

        public void Initialize(SharedData sd, TraderParam traderParam, AccountInfo defaultAccountInfo = null)
        {
            SharedData = sd;

            AccountID = sd.AccountID;
            Alias = sd.Alias;

            // Without a template, limits come from TraderParam and NetSide becomes Both.
            // IsOnlyCloseLots is copied only from a template, so in this branch it keeps its
            // current value, 0 for a new object. IsOnlyClose is set in neither branch.
            if (defaultAccountInfo == null)
            {
                NetSide = NetSide.Both;
                MaxLotsTotal = traderParam.MAX_LOTS_TOTAL;
                MaxLotsPerPair = traderParam.MAX_LOTS_PER_PAIR;
                TwoEndsMode = traderParam.TWO_ENDS_MODE;
                MinAccAvailable = traderParam.MIN_ACCOUNT_AVAILABLE;
                GridLotsLimit = traderParam.GRID_LOTS_LIMIT;
            }
            else
            {
                NetSide = defaultAccountInfo.NetSide;
                MaxLotsTotal = defaultAccountInfo.MaxLotsTotal;
                MaxLotsPerPair = defaultAccountInfo.MaxLotsPerPair;
                TwoEndsMode = defaultAccountInfo.TwoEndsMode;
                MinAccAvailable = defaultAccountInfo.MinAccAvailable;
                GridLotsLimit = defaultAccountInfo.GridLotsLimit;
                IsOnlyCloseLots = defaultAccountInfo.IsOnlyCloseLots;
            }
        }

        /// <summary>
        /// AccountID and the limits come back from XML. Only the XmlIgnore members SharedData and
        /// Alias need restoring here.
        /// </summary>
        public void InitializeAfterDeserialize(SharedData sd)
        {
            SharedData = sd;
            Alias = sd.Alias;
        }


        public int SeqNo { get; set; }
    }

}
