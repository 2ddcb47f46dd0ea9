using System;
using System.Collections.Generic;
using System.Globalization;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// Security details (assetdetail, exchange) and futures details (futuresmarket through the issuer,
	/// futuressession, futurescontract) from core_&lt;db&gt;.ngdb. An asset this database lacks, or a
	/// futures value of an asset that is no contract, gives ErrorAccessingItem; an unknown market or
	/// session symbol gives AccessDenied, as an unknown symbol does in Api. A text the asset lacks is
	/// null with Success (business summary "N/A", financial summary and its date ""), and so is a
	/// notice date of an asset without one.
	/// </summary>
	internal partial class DBBase
	{
		private const string Detail = "SELECT {0} FROM asset a LEFT JOIN assetdetail d ON d.assetid=a.assetid LEFT JOIN exchange e ON e.exchangeid=d.exchangeid";
		private const string Market = "SELECT {0} FROM futuresmarket fm JOIN issuerfuturesdetail ifd ON fm.futuresmarketid = ifd.futuresmarketid JOIN asset a ON a.issuerid = ifd.issuerid WHERE a.assetid=?";
		private const string Session = "SELECT {0} FROM futurescontract c JOIN futuressession s ON s.sessionsymbol=c.sessionsymbol";
		private const string Contract = "SELECT {0} FROM asset a LEFT JOIN futurescontract c ON c.assetid=a.assetid WHERE a.assetid=?";

		/// <summary>Filled on first use and on doRefresh: asset id to exchange full name, and contract id to session name.</summary>
		private Dictionary<int, string> exchangeNamesFull, sessionNames;

		/// <summary>The first column of sql's first row (? = key): (notFound, null) without a row, else Success and the value (null for NULL).</summary>
		private (OperationResult, object) Value(string sql, object key, OperationResult notFound)
		{
			var rows = Rows(sql, key);
			return rows.Count == 0 ? (notFound, null) : (OperationResult.Success, Convert.IsDBNull(rows[0][0]) ? null : rows[0][0]);
		}

		private (OperationResult, string) Text(string sql, object key, OperationResult notFound, string missing = null)
		{
			var (res, v) = Value(sql, key, notFound);
			return (res, v == null ? missing : Convert.ToString(v, CultureInfo.InvariantCulture));
		}

		/// <summary>A number is never made up: a NULL gives ErrorAccessingItem and 0.</summary>
		private (OperationResult, double) Number(string sql, object key, OperationResult notFound)
		{
			var (res, v) = Value(sql, key, notFound);
			return v == null ? (res.IsSuccess() ? OperationResult.ErrorAccessingItem : res, 0.0) : (res, Convert.ToDouble(v));
		}

		private (OperationResult, string) AssetText(int assetId, string column, string missing = null) => Text(string.Format(Detail, column) + " WHERE a.assetid=?", assetId, OperationResult.ErrorAccessingItem, missing);

		private (OperationResult, string) SessionText(int assetId, string column) => Text(string.Format(Session, column) + " WHERE c.assetid=?", assetId, OperationResult.ErrorAccessingItem);

		private (OperationResult, double) MarketNumber(int assetId, string column) => Number(string.Format(Market, column), assetId, OperationResult.ErrorAccessingItem);

		private (OperationResult, double) MarketNumber(string futuresMarketSymbol, string column) => Number("SELECT " + column + " FROM futuresmarket WHERE symbol=?", futuresMarketSymbol, OperationResult.AccessDenied);

		private List<string> Strings(string sql, params object[] values) => Rows(sql, values).ConvertAll(r => (string)r[0]);

		private Dictionary<int, string> Preload(ref Dictionary<int, string> cache, bool doRefresh, string sql)
		{
			if (cache != null && !doRefresh)
				return cache;
			var all = new Dictionary<int, string>();
			foreach (var r in Rows(sql))
				all[Convert.ToInt32(r[0])] = Convert.IsDBNull(r[1]) ? null : (string)r[1];
			return cache = all;
		}

		internal (OperationResult, double) GetTickSize(int assetId) => MarketNumber(assetId, "fm.ticksize");

		internal (OperationResult, double) GetLowestEverTickSize(int assetId) => MarketNumber(assetId, "fm.lowestticksize");

		internal (OperationResult, double) GetPointValue(int assetId) => MarketNumber(assetId, "fm.pointvalue");

		internal (OperationResult, double) GetFuturesMargin(int assetId) => MarketNumber(assetId, "fm.margin");

		internal (OperationResult, double) GetFuturesMarketTickSize(string futuresMarketSymbol) => MarketNumber(futuresMarketSymbol, "ticksize");

		internal (OperationResult, double) GetFuturesMarketLowestEverTickSize(string futuresMarketSymbol) => MarketNumber(futuresMarketSymbol, "lowestticksize");

		internal (OperationResult, double) GetFuturesMarketPointValue(string futuresMarketSymbol) => MarketNumber(futuresMarketSymbol, "pointvalue");

		internal (OperationResult, double) GetFuturesMarketMargin(string futuresMarketSymbol) => MarketNumber(futuresMarketSymbol, "margin");

		internal (OperationResult, string) GetFuturesMarketSymbol(int assetId) => Text(string.Format(Market, "fm.symbol"), assetId, OperationResult.ErrorAccessingItem);

		internal (OperationResult, string) GetFuturesMarketName(int assetId) => Text(string.Format(Market, "fm.name"), assetId, OperationResult.ErrorAccessingItem);

		internal (OperationResult, string) GetFuturesMarketName(string futuresMarketSymbol) => Text("SELECT name FROM futuresmarket WHERE symbol=?", futuresMarketSymbol, OperationResult.AccessDenied);

		internal (OperationResult, string) GetFuturesMarketSessionSymbol(int assetId) => SessionText(assetId, "s.sessionsymbol");

		internal (OperationResult, string) GetSessionType(int assetId) => SessionText(assetId, "s.sessiontype");

		internal (OperationResult, string) GetFuturesMarketSessionName(int assetId) => SessionText(assetId, "s.sessionname");

		/// <summary>By session symbol: a market's sessions each have their own.</summary>
		internal (OperationResult, string) GetFuturesMarketSessionType(string sessionSymbol) => Text("SELECT sessiontype FROM futuressession WHERE sessionsymbol=?", sessionSymbol, OperationResult.AccessDenied);

		internal (OperationResult, string) GetFuturesMarketSessionName(string sessionSymbol) => Text("SELECT sessionname FROM futuressession WHERE sessionsymbol=?", sessionSymbol, OperationResult.AccessDenied);

		internal (OperationResult, string) GetFuturesMarketSessionNamePRELOADED(int assetId, bool doRefresh)
		{
			return Preload(ref sessionNames, doRefresh, string.Format(Session, "c.assetid,s.sessionname")).TryGetValue(assetId, out string name)
				? (OperationResult.Success, name) : (OperationResult.ErrorAccessingItem, null);
		}

		internal (OperationResult, List<string>) GetFuturesMarketSessionSymbols() => (OperationResult.Success, Strings("SELECT sessionsymbol FROM futuressession ORDER BY sessionsymbol"));

		internal (OperationResult, List<string>) GetFuturesMarketSymbols() => (OperationResult.Success, Strings("SELECT symbol FROM futuresmarket WHERE symbol IS NOT NULL ORDER BY symbol"));

		/// <summary>The symbols of the session's contracts in asset id order.</summary>
		internal (OperationResult, List<string>) GetFuturesMarketSessionContracts(string sessionSymbol)
		{
			if (!Value("SELECT 1 FROM futuressession WHERE sessionsymbol=?", sessionSymbol, OperationResult.AccessDenied).Item1.IsSuccess())
				return (OperationResult.AccessDenied, null);
			return (OperationResult.Success, Strings("SELECT a.symbol FROM futurescontract c JOIN asset a ON a.assetid=c.assetid WHERE c.sessionsymbol=? ORDER BY a.assetid", sessionSymbol));
		}

		internal (OperationResult, string) GetExchangeName(int assetId) => AssetText(assetId, "e.exchangename");

		internal (OperationResult, string) GetExchangeNameFull(int assetId) => AssetText(assetId, "e.exchangenamefull");

		internal (OperationResult, string) GetExchangeNameFullPRELOAD(int assetId, bool doRefresh)
		{
			return Preload(ref exchangeNamesFull, doRefresh, string.Format(Detail, "a.assetid,e.exchangenamefull")).TryGetValue(assetId, out string name)
				? (OperationResult.Success, name) : (OperationResult.ErrorAccessingItem, null);
		}

		internal (OperationResult, string) GetCurrency(int assetId) => AssetText(assetId, "d.currency");

		internal (OperationResult, string) GetReportingCurrency(int assetId) => AssetText(assetId, "d.reportingcurrency");

		internal (OperationResult, string) GetListingType(int assetId) => AssetText(assetId, "d.listingtype");

		internal (OperationResult, string) GetEquityType(int assetId) => AssetText(assetId, "d.equitytype");

		internal (OperationResult, string) GetBaseType(int assetId) => AssetTypeName(assetId, "basetype");

		internal (OperationResult, string) GetSubType1(int assetId) => AssetTypeName(assetId, "subtype1");

		internal (OperationResult, string) GetSubType2(int assetId) => AssetTypeName(assetId, "subtype2");

		internal (OperationResult, string) GetSubType3(int assetId) => AssetTypeName(assetId, "subtype3");

		/// <summary>The name (Api.GetAssetTypeList: core.ngdb's assettype) of the asset's type in column; null for none (0).</summary>
		private (OperationResult, string) AssetTypeName(int assetId, string column)
		{
			var (res, id) = Value("SELECT " + column + " FROM asset WHERE assetid=?", assetId, OperationResult.ErrorAccessingItem);
			if (!res.IsSuccess() || id == null || Convert.ToInt32(id) == 0)
				return (res, null);
			var type = Api.GetAssetTypeList()?.Find(t => t.AssetTypeId == Convert.ToInt32(id));
			return type == null ? (OperationResult.ErrorAccessingItem, null) : (OperationResult.Success, type.AssetTypeName);
		}

		internal (OperationResult, DateTime?) GetFirstNoticeDate(int assetId) => ContractDate(assetId, "c.firstnoticedate");

		/// <summary>The first notice date the previous update held, when it was later than the present one (the date was brought forward); else null.</summary>
		internal (OperationResult, DateTime?) GetPriorDayFND(int assetId) => ContractDate(assetId, "CASE WHEN c.priordayfnd > c.firstnoticedate THEN c.priordayfnd END");

		private (OperationResult, DateTime?) ContractDate(int assetId, string column)
		{
			var (res, v) = Value(string.Format(Contract, column), assetId, OperationResult.ErrorAccessingItem);
			return (res, v == null ? (DateTime?)null : CobraDate(Convert.ToInt32(v)));
		}

		internal (OperationResult, string) GetWebSite(int assetId) => AssetText(assetId, "d.website");

		internal (OperationResult, string) GetDomicile(int assetId) => AssetText(assetId, "d.domicile");

		internal (OperationResult, string) GetBusinessSummary(int assetId) => AssetText(assetId, "d.businesssummary", "N/A");

		internal (OperationResult, string) GetFinancialSummary(int assetId) => AssetText(assetId, "d.financialsummary", "");

		internal (OperationResult, string) GetBusinessSummaryLastUpdate(int assetId) => AssetText(assetId, "d.summarylastupdate", "");

		/// <summary>
		/// What a symbol setup needs, as "key=value" (numbers and dates invariant): Symbol (as asked),
		/// Name, Exchange, Currency, and for a contract TickSize, PointValue, Margin, FirstNoticeDate.
		/// A value the asset lacks is left out; an asset this database lacks gives only Symbol.
		/// </summary>
		internal List<string> GetRightEdgeSymbolInfo(int assetId, string symbol)
		{
			var info = new List<string> { "Symbol=" + symbol };
			var values = new (string, (OperationResult, object))[] { ("Name", (OperationResult.Success, GetAssetInfo(assetId)?.Name)), ("Exchange", GetExchangeName(assetId)),
				("Currency", GetCurrency(assetId)), ("TickSize", GetTickSize(assetId)), ("PointValue", GetPointValue(assetId)), ("Margin", GetFuturesMargin(assetId)),
				("FirstNoticeDate", GetFirstNoticeDate(assetId)) };
			foreach (var (key, (res, v)) in values)
			{
				if (res.IsSuccess() && v != null)
					info.Add(key + "=" + (v is DateTime d ? d.ToString("yyyy-MM-dd") : Convert.ToString(v, CultureInfo.InvariantCulture)));
			}
			return info;
		}
	}
}
