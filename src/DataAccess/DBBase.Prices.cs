using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace EllaRel.DataAccess
{
	internal partial class DBBase
	{
		internal (OperationResult, DateTime) GetPriceLastUpdated(int assetId)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, List<RecOHLC>) GetData(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, List<RecOHLC>) GetDataW(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, List<RecOHLC>) GetDataM(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, List<RecOHLC>) GetDataQ(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, List<RecOHLC>) GetDataY(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, int) GetRecordCount(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, List<RecIndicator>) GetAux1TimeSeries(int assetId, CobraDateTimeRecordstatus fromDate, CobraDateTimeRecordstatus toDate, PaddingType paddingSetting, int limit)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, DateTime) GetSecondLastQuotedDate(int assetId)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, DateTime) GetLastQuotedDate(int assetId)
		{
			throw new NotImplementedException("A3");
		}

		internal (OperationResult, DateTime) GetFirstQuotedDate(int assetId)
		{
			throw new NotImplementedException("A3");
		}

		internal void GetFirstdateLastdateReccount(int assetId, out DateTime firstDate, out DateTime lastDate, out int recordCount, PaddingType padtype, AdjustmentType adjtype)
		{
			throw new NotImplementedException("A3");
		}
	}
}
