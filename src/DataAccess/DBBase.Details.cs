using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace EllaRel.DataAccess
{
	internal partial class DBBase
	{
		internal (OperationResult, double) GetTickSize(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, double) GetLowestEverTickSize(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, double) GetPointValue(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, double) GetFuturesMargin(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, double) GetFuturesMarketTickSize(string futuresMarketSymbol)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, double) GetFuturesMarketLowestEverTickSize(string futuresMarketSymbol)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, double) GetFuturesMarketPointValue(string futuresMarketSymbol)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, double) GetFuturesMarketMargin(string futuresMarketSymbol)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFuturesMarketSymbol(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFuturesMarketSessionSymbol(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetSessionType(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFuturesMarketSessionType(string futuresMarketSymbol)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFuturesMarketName(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFuturesMarketName(string futuresMarketSymbol)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFuturesMarketSessionName(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFuturesMarketSessionName(string futuresMarketSymbol)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFuturesMarketSessionNamePRELOADED(int assetId, bool doRefresh)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, List<string>) GetFuturesMarketSessionSymbols()
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, List<string>) GetFuturesMarketSymbols()
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, List<string>) GetFuturesMarketSessionContracts(string sessionSymbol)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetExchangeName(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetExchangeNameFull(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetExchangeNameFullPRELOAD(int assetId, bool doRefresh)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetCurrency(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetReportingCurrency(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetListingType(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetEquityType(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetBaseType(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetSubType1(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetSubType2(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetSubType3(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, DateTime?) GetFirstNoticeDate(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, DateTime?) GetPriorDayFND(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetWebSite(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetDomicile(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetBusinessSummary(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetFinancialSummary(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal (OperationResult, string) GetBusinessSummaryLastUpdate(int assetId)
		{
			throw new NotImplementedException("A4");
		}

		internal List<string> GetRightEdgeSymbolInfo(int assetId, string symbol)
		{
			throw new NotImplementedException("A4");
		}
	}
}
