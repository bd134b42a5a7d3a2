// Stand-in of the OpenQuant platform's API (OpenQuant.API.dll), written for this project.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace OpenQuant.API
{
    /// <summary>A named series of (time, value) points.</summary>
    public class TimeSeries
    {
        private readonly List<DateTime> dateTimes = new List<DateTime>();
        private readonly List<double> values = new List<double>();

        public TimeSeries(string name, Color color)
        {
            Name = name;
            Color = color;
        }

        public string Name { get; private set; }
        public Color Color { get; private set; }

        public int Count
        {
            get { return values.Count; }
        }

        public double Last
        {
            get { return values[values.Count - 1]; }
        }

        public void Add(DateTime dateTime, double value)
        {
            dateTimes.Add(dateTime);
            values.Add(value);
        }

        public DateTime GetDateTime(int index)
        {
            return dateTimes[index];
        }

        /// <summary>Median of the values at index1..index2 inclusive (even count: mean of the two middle ones).</summary>
        public double GetMedian(int index1, int index2)
        {
            List<double> range = values.GetRange(index1, index2 - index1 + 1);
            range.Sort();
            int mid = range.Count / 2;
            return range.Count % 2 == 1 ? range[mid] : (range[mid - 1] + range[mid]) / 2;
        }
    }

    public class QuoteSeries
    {
        private readonly List<Quote> list = new List<Quote>();

        public int Count
        {
            get { return list.Count; }
        }

        public Quote this[int index]
        {
            get { return list[index]; }
        }

        public void Add(Quote quote)
        {
            list.Add(quote);
        }

        public void Clear()
        {
            list.Clear();
        }
    }

    public class TradeSeries
    {
        private readonly List<Trade> list = new List<Trade>();

        public int Count
        {
            get { return list.Count; }
        }

        public Trade this[int index]
        {
            get { return list[index]; }
        }

        public void Add(Trade trade)
        {
            list.Add(trade);
        }

        public void Clear()
        {
            list.Clear();
        }
    }
}
