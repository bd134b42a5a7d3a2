/*
 * Keeps the list of SubTrader instances, one per account, and lets callers find them by account ID
 * or by position, or enumerate them. Initialize builds a new trader for each shared-data entry,
 * pairing it with the default AccountInfo that has the same account ID. InitializeAfterDeserialize
 * instead rebinds traders already in the list to their shared data, and marks any trader without a
 * match as untradeable. Sort reorders the list by SeqNo and then AccountID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DrameTro.OQ.Share;
using OpenQuant.API;
using DrameTro.OQ.StrategyBase;

namespace DrameTro.OQ.GSP
{
	/// <summary>
    /// 有专门类来管理SubTrader
	/// </summary>
    public class SubTraderManager : IEnumerable<SubTrader>
	{
        /// <summary>
        /// The traders in the order they were added, until Sort() orders them by SeqNo and AccountID.
        /// </summary>
        public List<SubTrader> SubTraders = new List<SubTrader>();
		public string AccountIDs
		{
            // Joins the account IDs in current list order, e.g. accounts A then B give "A,B"; an
            // empty list gives an empty string.
            get { return String.Join(",", SubTraders.ConvertAll<string>(t => t.AccountID)); }
		}
        public IEnumerator<SubTrader> GetEnumerator()
        {
            return SubTraders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return SubTraders.GetEnumerator();
        }

        public void Sort() // 让代理商之间的顺序稳定
        {
            // Assigns a new list, so a reference to SubTraders taken before Sort keeps the old
            // order.
            SubTraders = SubTraders.OrderBy(t => t.AccInfo.SeqNo).ThenBy(t => t.AccountID).ToList();
        }
		/// <summary>
		/// 添加SubTrader
		/// </summary>
        public void Add(SubTrader subTrader)
        {
            SubTraders.Add(subTrader);
        }
		/// <summary>
		/// 移除一个实例
		/// </summary>
        public void Remove(string accountID)
        {
			// Looks up the first trader with this AccountID; an unknown ID leaves the list
			// unchanged.
			SubTrader trader = this[accountID];
			if (trader != null)
			{
				SubTraders.Remove(trader);
			}
        }
		/// <summary>
		/// 返回Subrader的长度
		/// </summary>
        public int Count
        {
            get { return SubTraders.Count; }
        }
		/// <summary>
		/// 使用账号获取SubTrader的实例
		/// </summary>
        public SubTrader this[string accountID]
        {
            get
            {
				// Linear search that returns the first match, or null when none matches.
				foreach (SubTrader t in SubTraders)
				{
					if (t.AccountID == accountID) return t;
				}
				return null;
            }
        }
		/// <summary>
		/// 使用索引获取SubTrader的实例
		/// </summary>
        public SubTrader this[int index]
        {
            get
            {
				// Unlike the string indexer, an out-of-range index throws instead of returning
				// null.
				return SubTraders[index];
            }
        }
		/// <summary>
		/// 代理商管理类初始化方法，当插件初始化时调用该方法
		/// </summary>
        public void Initialize(GeneralTrader gTrader, List<SharedData> sharedDatas, List<AccountInfo> defaultAccountInfos)
        {
            foreach (var sharedData in sharedDatas)
            {
                SubTrader subTrader = new SubTrader();
                // defaultSetting is null when no default AccountInfo has this account ID, and that
                // null is passed on to SubTrader.Initialize.
                var defaultSetting = defaultAccountInfos.Where(i => i.AccountID == sharedData.AccountID).FirstOrDefault();
                subTrader.Initialize(gTrader, sharedData, defaultSetting);
                SubTraders.Add(subTrader);
            }
        }
		/// <summary>
		/// 代理商管理类反序列化初始化方法,如果有本地DAT文件，则从本地DAT文件中提取信息
		/// 否则，当插件启动时调用该方法
		/// </summary>
        public void InitializeAfterDeserialize(GeneralTrader gTrader, List<SharedData> sharedDatas)
        {
            foreach (SubTrader t in SubTraders)
            {
                SharedData data = sharedDatas.Where(sd => sd.AccountID == t.AccountID).FirstOrDefault();
                if (data != null)
                {
                    t.InitializeAfterDeserialize(gTrader, data);
                }
                else
                {
                    // A saved trader with no matching shared data stays in the list but cannot
                    // trade, and one message box is shown for each such trader.
                    t.AccInfo.IsUnTradeable = true;
                    string message = String.Format("保存文件中的SubTrader[{0}]无法反序列化,Provider中没有配置相应的账号", t.AccountID);
                    System.Windows.Forms.MessageBox.Show(message);
                }
            }
        }

    }
}
