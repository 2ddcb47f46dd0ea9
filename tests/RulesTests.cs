/*
 * Checks two rules without sample data: a filter dependency list, where "!" excludes an id and
 * naming one id both ways throws, and decimal futures prices rounded to the tick.
 */
using System.Globalization;
using EllaRel.DataAccess;
using Xunit;

namespace EllaRel.Tests
{
	public class RulesTests
	{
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
		public void FuturesPricesShowTickRoundedDecimals()
		{
			var nfi = CultureInfo.InvariantCulture.NumberFormat;
			var dec = new PriceDisplayController { TickSize = 0.25, FractionDisplayedID = -4 };
			// 10.4 snaps to the nearer 0.25 tick, which is 10.5.
			Assert.Equal("10.5", dec.FormattedPrice(10.4f, true, nfi));
			Assert.Equal("NULL", dec.FormattedPrice(null, true, nfi));
		}
	}
}
