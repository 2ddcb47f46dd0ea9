using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace EllaRel.DataAccess
{
	internal partial class DBBase
	{
		internal (OperationResult, string) GetClassification(int assetId, ClassificationScheme cs, ClassificationResult res)
		{
			throw new NotImplementedException("A5");
		}

		internal string GetClassificationPRELOAD(int assetId, ClassificationScheme cs, ClassificationResult res, bool doRefresh)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, string) GetClassificationAtLevel(int assetId, ClassificationScheme cs, ClassificationResult res, int level)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, string) CorrespondingIndustryIndex(int index, int ttntrsuffix, int level, ClassificationScheme scheme, string classval, int ttntr)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<AggregatedDividendInfo>) GetAggregatedDividendInfo(int assetId)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<RecIndicator>) GetDividendTimeSeries(int assetId, DateTime startDate, DateTime endDate)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<DividendInfo>) GetUnadjustedDividendList(int assetId, DateTime startDate, DateTime endDate, bool showUpcomingDividends)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<DilutionInfo>) GetDilutionInfo(int assetId)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<DividendInfo>) GetRealTestD2(int assetId)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<RecIndicator>) GetDividendYieldTimeSeries(int assetId, DateTime startdate, DateTime enddate, PaddingType paddingSetting, int limit)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, double?, DateTime?) GetFundamentalsData(int assetId, string field)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<RecIndicator>) GetIndexConstituentTimeSeries(int assetId, string indexName, List<RecIndicator> validDates)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<RecIndicator>) GetPaddingStatusTimeSeries(int assetId, List<RecIndicator> validDates, PaddingType paddingSetting)
		{
			throw new NotImplementedException("A5");
		}

		internal (OperationResult, List<RecIndicator>) GetCapitalEventTimeSeries(int assetId, List<RecIndicator> validDates)
		{
			throw new NotImplementedException("A5");
		}
	}
}
