using System.Globalization;
using EllaRel.DataAccess;
using Xunit;

namespace EllaRel.Tests
{
	public class RulesTests
	{
		[Fact]
		public void SharedResultsKeepTheirMessageAndCompareByStatus()
		{
			var rc = OperationResult.AccessDenied;
			rc.ErrorMessage = "no access";
			Assert.Null(OperationResult.AccessDenied.ErrorMessage);
			Assert.True(rc == OperationResult.AccessDenied);
			Assert.False(rc.IsSuccess());
			Assert.False(OperationResult.Warning.IsSuccess());
			Assert.True(OperationResult.Success.IsSuccess());
		}

		[Fact]
		public void FilterDependenciesMarkExcludedIds()
		{
			var list = new FilterDependencyList("12,!7");
			Assert.True(list[12]);
			Assert.False(list[7]);
			Assert.Empty(new FilterDependencyList(""));
			Assert.ThrowsAny<System.ArgumentException>(() => new FilterDependencyList("3,!3"));
		}

		[Fact]
		public void FuturesPricesShowFractionsOrTickRoundedDecimals()
		{
			var nfi = CultureInfo.InvariantCulture.NumberFormat;
			var frac = new PriceDisplayController { TickSize = 1.0 / 32, ShowAsFractional = true, FractionalBase = 32, ConversionFactor = 32 };
			Assert.Equal("113^12", frac.FormattedPrice(113.375f, true, nfi));
			var dec = new PriceDisplayController { TickSize = 0.25, FractionDisplayedID = -4 };
			Assert.Equal("10.5", dec.FormattedPrice(10.4f, true, nfi));
			Assert.Equal("NULL", dec.FormattedPrice(null, true, nfi));
		}
	}
}
