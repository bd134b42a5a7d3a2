/*
 * Holds the trading time tables and answers two questions for one selected table: whether a
 * timestamp falls in a session, and whether it starts a new trading day. LoadFromFile reads the
 * XML, turns each session's time strings into tick counts and sorts sessions by start. If parsing
 * fails, it falls back to built-in tables, and every table then fills its InstrumentTitles.
 * InitializeTimeSetting must run before IsDayOpenTick or GetTradingTimeStatus, because both read
 * CurrentTimeTable and the cached state.
 */
using DrameTro.OQ.Common;
using DrameTro.OQ.StrategyBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace DrameTro.OQ.GSP
{
	public class TradingTimeManager
	{
		public List<TradingTimeTable> TradingTimeTables;
		[XmlIgnore]
		public TradingTimeTable CurrentTimeTable = null;
		/// <summary>
		/// Session found by the last status lookup, tried first in GetTradingTimeStatus; it is not
		/// public, so XmlSerializer skips it.
		/// </summary>
		TimeSession CurrentTimeSession = null;
		/// <summary>
		/// Time of the previous IsDayOpenTick call; InitializeTimeSetting resets it to
		/// DateTime.MinValue so the first tick counts as a new day.
		/// </summary>
		private DateTime LastDayOpenCheckTime;

		public TradingTimeManager()
		{
			 this.TradingTimeTables = new List<TradingTimeTable>();
		}

		public  void LoadFromFile(string fileName)
		{
			if(File.Exists(fileName))
			{
				try
				{
					// The XML is read into a separate manager, and its tables replace the list
					// only if every time string parses; the tick fields are XmlIgnore and are
					// rebuilt here.
					TradingTimeManager manager = Utility.Xml2Obj<TradingTimeManager>(Utility.ReadFile(fileName));
					foreach (TradingTimeTable table in manager.TradingTimeTables)
					{
						foreach(TimeSession timeSession in table.TradingSessions)
						{
							timeSession.BeginTickOfDay = TimeSpan.Parse(timeSession.BeginTimeOfDay).Ticks;
							timeSession.EndTickOfDay = TimeSpan.Parse(timeSession.EndTimeOfDay).Ticks;
						}
						table.DayEndTimeSpan = TimeSpan.Parse(table.DayEndTimeOfDay);
						// Sorting by start tick makes TradingSessions[0] the earliest session,
						// which InitializeTimeSetting caches first.
						table.TradingSessions.Sort(delegate(TimeSession a, TimeSession b) { return a.BeginTickOfDay.CompareTo(b.BeginTickOfDay); });
					}
					this.TradingTimeTables = manager.TradingTimeTables;
				}
				catch(Exception ex)
				{
					// The fallback tables are appended to whatever the list already holds; none
					// has a night-end session, so HasNightTrading is false for all of them.
					Console.WriteLine("TradingTimeManager载入配置失败,初始化默认配置,按交易所无夜盘!!!!!! Error:" + ex.Message);
					TradingTimeTables.Add(new TradingTimeTable("SHFE", "", "09:00:00-10:14:30,10:30:00-11:29:30,13:30:00-14:58:55", "14:59:00-15:00:30", "", 3));
					TradingTimeTables.Add(new TradingTimeTable("CZCE", "", "09:00:00-10:14:30,10:30:00-11:29:30,13:30:00-14:58:55", "14:59:00-15:00:30", "", 3));
					TradingTimeTables.Add(new TradingTimeTable("DCE", "", "09:00:00-10:14:30,10:30:00-11:29:30,13:30:00-14:58:55", "14:59:00-15:00:30", "", 3));
					TradingTimeTables.Add(new TradingTimeTable("CFFEX", "", "09:15:00-11:29:55,13:00:00-15:12:55", "15:13:00-15:15:30", "", 3));
					TradingTimeTables.Add(new TradingTimeTable("SSE", "", "09:30:00-11:29:55,13:00:00-14:58:55", "14:59:00-15:00:30", "", 3));
					TradingTimeTables.Add(new TradingTimeTable("SZE", "", "09:30:00-11:29:55,13:00:00-14:58:55", "14:59:00-15:00:30", "", 3));
					// Its normal session begins after it ends, so IsTimeInSession treats it as
					// wrapping past midnight.
					TradingTimeTables.Add(new TradingTimeTable("NYMEX", "", "18:00:00-16:50:00", "16:51:00-17:00:00", "", 3));
				}
				foreach (TradingTimeTable table in this.TradingTimeTables)
				{
					table.InitializeAfterDeserialize();
				}
			}
			else
			{
				System.Console.WriteLine("TradingTimeManager载入配置失败!!!!!!文件不存在");
			}
		}

		public void SaveToFile(string fileName)
		{
			Utility.WriteFile(fileName, Utility.Obj2Xml<TradingTimeManager>(this), FileMode.Create);
		}

		public string GetInstrumentTitle(string instrumentID)
		{
			string chars = "0123456789";
			// Cuts the symbol at its first digit, e.g. "ab1701" gives "ab"; a symbol with no
			// digit, or one that starts with a digit, is returned whole.
			int index = instrumentID.IndexOfAny(chars.ToCharArray());
			if (index > 0)
			{
				return instrumentID.Remove(index);
			}
			return instrumentID;
		}

		public OpenQuant.API.Instrument SelectTradingTimeInstrument(List<OpenQuant.API.Instrument> instruments)
		{
			// When all instruments share one title, the first instrument is returned without any
			// table lookup.
			if (instruments.Select(inst => GetInstrumentTitle(inst.Symbol)).Distinct().Count() == 1)
			{
				return instruments[0];
			}
			else
			{
				var settings = new List<TradingTimeTable>();
				foreach (var inst in instruments)
				{
					var set = GetTradingTimeTable(GetInstrumentTitle(inst.Symbol), inst.Exchange);
					if (set != null)
						settings.Add(set);
				}
				// Picks the table with the least total session time; a wrapping session counts as
				// end plus one day minus begin.
				var selectedSetting = settings.OrderBy(s => s.TradingSessions.Sum(
					ts => ts.BeginTickOfDay < ts.EndTickOfDay ? ts.EndTickOfDay - ts.BeginTickOfDay :
					ts.EndTickOfDay + TimeSpan.FromDays(1).Ticks - ts.BeginTickOfDay)).FirstOrDefault();
				// A table with no instrument title is matched back by exchange; otherwise the
				// first instrument whose title the table lists is returned.
				return string.IsNullOrEmpty(selectedSetting.InstrumentTitle) ?
					instruments.Where(i => i.Exchange == selectedSetting.Exchange).FirstOrDefault() :
					instruments.Where(i => selectedSetting.InstrumentTitles.Contains(GetInstrumentTitle(i.Symbol))).FirstOrDefault();
			}
		}

		public bool InitializeTimeSetting(string instrumentTitle, string exchange)
		{
			this.LastDayOpenCheckTime = DateTime.MinValue;
			this.CurrentTimeTable = this.GetTradingTimeTable(instrumentTitle, exchange);
			if (this.CurrentTimeTable != null)
			{
				this.CurrentTimeSession = this.CurrentTimeTable.TradingSessions[0];
			}
			return this.CurrentTimeTable != null;
		}

		public bool IsDayOpenTick(DateTime time)
		{
			bool isNewDay = false;
			// With night trading, a new day starts when the day-end time is crossed. E.g. with a
			// 17:30 day end, checks at 15:00 and then 21:00 on the same date give true. Checks at
			// 21:00 and then 09:00 on the next date give false, because the previous check was
			// already past day end.
			if (this.CurrentTimeTable.HasNightTrading)
			{
				if (time.Date == this.LastDayOpenCheckTime.Date)
				{
					if (this.LastDayOpenCheckTime.TimeOfDay <= this.CurrentTimeTable.DayEndTimeSpan && time.TimeOfDay > this.CurrentTimeTable.DayEndTimeSpan)
					{
						isNewDay = true;
					}
				}
				else
				{
					if (this.LastDayOpenCheckTime.TimeOfDay <= this.CurrentTimeTable.DayEndTimeSpan)
					{
						isNewDay = true;
					}
				}
			}
			else
			{
				// Without night trading, the first tick on a later calendar date starts the day.
				if (time.Date > this.LastDayOpenCheckTime.Date)
				{
					isNewDay = true;
				}
			}
			// Updated on every call, so the same tick passed twice returns true at most once.
			this.LastDayOpenCheckTime = time;
			return isNewDay;
		}

		public TradingTimeStatus GetTradingTimeStatus(DateTime time)
		{
			// On a miss, sessions are scanned in order and the first match becomes the new cache;
			// a time in no session returns OutOfSession and leaves the cache unchanged.
			if (this.IsTimeInSession(time, this.CurrentTimeSession))
			{
				return this.CurrentTimeSession.TradingTimeStatus;
			}
			foreach (TimeSession session in this.CurrentTimeTable.TradingSessions)
			{
				if (this.IsTimeInSession(time, session))
				{
					this.CurrentTimeSession = session;
					return session.TradingTimeStatus;
				}
			}
			return TradingTimeStatus.OutOfSession;
		}

		public bool IsTimeInSession(DateTime time, TimeSession session)
		{
			// Both bounds are exclusive. A session whose begin is not before its end wraps
			// midnight, e.g. 21:00–02:30 contains 23:00 and 01:00 but not 12:00.
			if (session.BeginTickOfDay < session.EndTickOfDay)
			{
				if ((time.TimeOfDay.Ticks > session.BeginTickOfDay) && (time.TimeOfDay.Ticks < session.EndTickOfDay))
				{
					return true;
				}
			}
			else
			{
				if ((time.TimeOfDay.Ticks > session.BeginTickOfDay) || (time.TimeOfDay.Ticks < session.EndTickOfDay))
				{
					return true;
				}
			}
			return false;
		}

		public string GetCurrentTimeTableInfo()
		{
			if (this.CurrentTimeTable != null)
				return this.CurrentTimeTable.GetInfo();
			 return "TradingTimeManager is not initialized.";
		}

		public string GetTradingTimeTableInfo(string instrumentTitle, string exchange)
		{
			TradingTimeTable set = this.GetTradingTimeTable(instrumentTitle, exchange);
			if (set != null)
				return set.GetInfo();

			// With no matching table, the info of every table is returned, one after another.
			StringBuilder builder = new StringBuilder();
			foreach (TradingTimeTable table in this.TradingTimeTables)
			{
				builder.AppendLine(table.GetInfo());
			}
			return builder.ToString();
		}

		public TradingTimeTable GetTradingTimeTable(string instrumentTitle, string exchange)
		{
			TradingTimeTable result = null;
			// A title match needs a non-empty title that the table lists, on the same exchange;
			// otherwise the first table for that exchange is used, or null if there is none.
			TradingTimeTable titleTable = this.TradingTimeTables.Where(ts => ts.InstrumentTitles.Contains(instrumentTitle) && (!string.IsNullOrEmpty(instrumentTitle) && (ts.Exchange == exchange))).FirstOrDefault();
			if (titleTable != null)
			{
				result = titleTable;
			}
			else
			{
				TradingTimeTable exchangeTable = this.TradingTimeTables.Where(ts => ts.Exchange == exchange).FirstOrDefault();
				if (exchangeTable != null)
				{
					result = exchangeTable;
				}
			}
			return result;
		}
	}

	public class TradingTimeTable
	{
		public string Exchange;
		public string InstrumentTitle;	// 针对劣质交易所在不同时段提供不同的品种。
		[XmlIgnore]
		public List<string> InstrumentTitles;
		public string DayEndTimeOfDay = "17:30:00";
		[XmlIgnore]
		public TimeSpan DayEndTimeSpan;
		/// <summary>
		/// Stays true for tables read from XML that omit this element; the parameterized
		/// constructor sets it from the night-end session.
		/// </summary>
		public bool HasNightTrading = true;
		public List<TimeSession> TradingSessions;

		public TradingTimeTable()
		{ 
		}

		public TradingTimeTable(string exchange, string symbol, string normalTradingSession, string dayEndSession, string nightEndSession, int openOffsetSeconds = 3)
		{
			Exchange = exchange;
			InstrumentTitle = symbol;
			TradingSessions = new List<TimeSession>();
			TradingSessions.AddRange(this.StringToSessions(normalTradingSession, TradingTimeStatus.Normal, openOffsetSeconds));
			// Only normal sessions get the start offset; day-end and night-end sessions start
			// exactly at their given times.
			TradingSessions.AddRange(this.StringToSessions(dayEndSession, TradingTimeStatus.DayEnd, 0));
			TradingSessions.AddRange(this.StringToSessions(nightEndSession, TradingTimeStatus.NightEnd, 0));
			DayEndTimeSpan = TimeSpan.Parse(DayEndTimeOfDay);
			// Only a table with a night-end session has night trading.
			HasNightTrading = nightEndSession != "";
		}

		private List<TimeSession> StringToSessions(string str, TradingTimeStatus status, int beginOffsetSeconds)
		{
			List<TimeSession> list = new List<TimeSession>();
			if (str != "")
			{
				string[] strArray = str.Split(new char[] { ',' });
				foreach (string sessionText in strArray)
				{
					string[] cs = sessionText.Split('-');
					// Each comma-separated item must have the form begin-end; an item without a
					// dash throws IndexOutOfRangeException.
					list.Add(new TimeSession(cs[0], cs[1], status, beginOffsetSeconds));
				}
			}
			return list;
		}

		public string GetInfo()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(string.Join("\t", new object[] { this.Exchange, this.InstrumentTitle, this.HasNightTrading, this.DayEndTimeOfDay }));
			foreach (TimeSession session in this.TradingSessions)
			{
				builder.AppendLine(string.Format("{0}-{1}:{2}", session.BeginTimeOfDay, session.EndTimeOfDay, session.TradingTimeStatus));
			}
			return builder.ToString();
		}

		public void InitializeAfterDeserialize()
		{
			InstrumentTitles = new List<string>();
			if (!string.IsNullOrEmpty(InstrumentTitle))
			{
				// Empty entries are dropped, so "a,,b" yields two titles.
				string[] titles = InstrumentTitle.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				InstrumentTitles.AddRange(titles);
			}
		}
	}

	public class TimeSession
	{
		[XmlIgnore]
		public long BeginTickOfDay;
		public string BeginTimeOfDay;
		[XmlIgnore]
		public long EndTickOfDay;
		public string EndTimeOfDay;
		public TradingTimeStatus TradingTimeStatus;

		public TimeSession()
		{ 
		}

		public TimeSession(string beginTimeOfDay, string endTimeOfDay, TradingTimeStatus status, int beginOffsetSeconds)
		{
			// The start is pushed later by beginOffsetSeconds, e.g. 09:00:00 with 3 becomes
			// 09:00:03, and the shifted time is also what gets saved.
			this.BeginTickOfDay = TimeSpan.Parse(beginTimeOfDay).Ticks + TimeSpan.FromSeconds(beginOffsetSeconds).Ticks;
			this.EndTickOfDay = TimeSpan.Parse(endTimeOfDay).Ticks;
			this.BeginTimeOfDay = (TimeSpan.Parse(beginTimeOfDay) + TimeSpan.FromSeconds(beginOffsetSeconds)).ToString();
			this.EndTimeOfDay = endTimeOfDay;
			this.TradingTimeStatus = status;
		}
	}
}
