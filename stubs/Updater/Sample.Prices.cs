// Stand-in for the updater's price data beyond the base sample: the futures' aux fields, a
// suspended bar and bars older than a database's first date (registry dbfd).
using System;
using System.Collections.Generic;

namespace Updater
{
	public partial class Sample
	{
		/// <summary>
		/// KTNH25 (5001) and KTNM25 (5002): aux1 the delivery month (202503, 202506), aux2 the open
		/// interest (10000 on the first bar, 25 more each day). KRBX.au (3001) was suspended on
		/// 2024-08-14: its bar carries the previous close as open, high, low and close, with an
		/// off-market volume of 1200. WTLM.au (3002) has two bars, 2022-12-29 and 2022-12-30, from
		/// before StocksAustralia's first date 2023-01-01, and a 2-into-1 consolidation on Saturday
		/// 2024-08-17.
		/// </summary>
		partial void Prices()
		{
			foreach (var (id, month) in new[] { (5001, 202503), (5002, 202506) })
			{
				for (int i = 0; i < Bars[id].Count; i++)
				{
					Bars[id][i].Aux1 = month;
					Bars[id][i].Aux2 = 10000 + 25 * i;
				}
			}
			var bars = Bars[3001];
			int s = bars.FindIndex(b => b.Date == new DateTime(2024, 8, 14));
			double close = bars[s - 1].Close;
			bars[s] = new Bar { Date = bars[s].Date, Open = close, High = close, Low = close, Close = close, Volume = 1200 };
			double o = Bars[3002][0].Open;
			Func<double, double> at = d => Math.Round(o + d, 2);
			Bars[3002].InsertRange(0, new List<Bar>
			{
				new Bar { Date = new DateTime(2022, 12, 29), Open = o, High = at(0.2), Low = at(-0.1), Close = at(0.1), Volume = 400000 },
				new Bar { Date = new DateTime(2022, 12, 30), Open = at(0.1), High = at(0.15), Low = at(-0.2), Close = o, Volume = 350000 },
			});
			Dilutions[3002] = new List<Dilution> { new Dilution { ExDate = new DateTime(2024, 8, 17), Type = 11, Value = 0.5 } };
		}
	}
}
