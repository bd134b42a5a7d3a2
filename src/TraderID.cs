/*
 * Carries descriptive fields that identify one trader, such as account, strategy, instrument, file
 * path and database host, plus a list of change notes that the constructor fills each time an
 * instance is created.
 */
using System;
using System.Collections.Generic;
using DrameTro.OQ.Pairs;

namespace DrameTro.OQ.GSP
{
  /// <summary> 交易员描述信息，用于查看与Key-Value数据库里的登记信息显示是否一致 </summary>
  public class TraderID
  {
    // Revision Logs
    public List<string> RevisionLogs = new List<string>();

    public String AccountID; 
    public String StrategyName;
    public String StrategyTitle = "";
    /// <summary>
    /// Defaults to GSP unless a caller overwrites it.
    /// </summary>
    public String StrategyType = "GSP";
    public String InstrumentTitle;
    public String FilePath;
    public String DBHost;
    /// <summary>
    /// Because it is private, Memo is skipped by XmlSerializer and by any other serializer that
    /// reads only public members.
    /// </summary>
    private String Memo = "";
    public String Version = "20200409.10";

    public TraderID()
		{
      RevisionLogs.Add("2019-05-17 修改了PairBT的IsCTPOrderCancellable的判断,兼容simulator,调整了DayEnd和NightEnd的触发逻辑,在两个合约上都触发");
      RevisionLogs.Add("2019-05-23  TryResendlNewOpenPair增加了限制,oldPair必须撤单确实发出了才能sendNewPair,且leavesLots == 0才调用,TryResendlNewClosePair做类似修改");
      RevisionLogs.Add("2019-05-24  把RGSP的SetGrid移植过来");
      RevisionLogs.Add("2019-06-04  对于把策略名称后面加上腿数");
      RevisionLogs.Add("2020-03-12  在Pair中修改WaitSetup撤单逻辑,去掉了isOpSizeSmall的逻辑,增加了小节休息和中午撤单");
      RevisionLogs.Add("2020-03-23  增加了不重启修改FirstLegContract的功能");
      RevisionLogs.Add("2020-03-31  增加15:20保存的功能,增加StgyInfo显示grid的-1和1的位置");
      RevisionLogs.Add("2020-04-07  增加在涨跌停时自动切换firstlegContract的功能");
      RevisionLogs.Add("2020-04-22  增加对单个pair自成交改价和按行情cancel的次数限制");
		}
  }

}
