// Api.Futures.cs names the enum Enumerations.Database; every other file names it Database, through this
// global alias.
global using Database = EllaRel.Storage.Base.Enumerations.Database;
using System.ComponentModel;

namespace EllaRel.Storage.Base
{
	public static class Enumerations
	{
		/// <summary>
		/// The databases of the data folder. A member's name is the stem of its files
		/// (core_&lt;name&gt;.ngdb, &lt;name&gt;.price.data.cobra, ...) and the name codemap.cobra and
		/// the nav tree use; its description is the name the Api shows.
		/// </summary>
		public enum Database
		{
			[Description("Undefined Database")] UndefinedDatabase,
			[Description("Unknown")] Unknown,
			[Description("US Stocks")] StocksUSA,
			[Description("UK Stocks")] StocksUK,
			[Description("Japanese Stocks")] StocksJapan,
			[Description("Hong Kong Stocks")] StocksHongkong,
			[Description("Global Stocks")] StocksGlobal,
			[Description("European Stocks")] StocksEurope,
			[Description("Canadian Stocks")] StocksCanada,
			[Description("Australian Stocks")] StocksAustralia,
			[Description("ETFs")] ETF,
			[Description("US Indices")] IndicesUS,
			[Description("Global Indices")] IndicesGlobal,
			[Description("Indices")] IndicesEOD,
			[Description("Futures")] FuturesEOD,
			[Description("Futures Cash Settled")] FuturesCS,
			[Description("Futures CFD")] FuturesCFD,
			[Description("Futures Ag Spot")] FuturesAgSpot,
			[Description("Future Indices")] FutureIndicesEOD,
			[Description("Spot")] SpotEOD,
			[Description("CFD")] CFD,
			[Description("CFD EOD")] CFDEOD,
			[Description("CSI Futures")] CSIFuturesData,
			[Description("Reuters Continuous Futures")] ReutersContinuousFutures,
			[Description("Continous Futures")] continousfutures,
			[Description("US History")] ushistorix,
			[Description("US Delisted")] usdelisted,
			[Description("US All")] uall,
			[Description("Canada History")] canadahistorix,
			[Description("Canada Delisted")] candelisted,
			[Description("Canada All")] ca_all,
			[Description("Australia History")] auhistorix,
			[Description("Australia Delisted")] audelisted,
			[Description("Australia All")] auall,
		}
	}
}
