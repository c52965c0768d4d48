/*
 * Checks two formatting rules, each as a table of inputs and expected text: ordinal suffixes for
 * ranks, and short K, M and B forms for large amounts.
 */
using DalleVik;
using DalleVik.ValueConverters;
using Xunit;

// Xamarin.Forms state, the web client and the started app are process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalleVik.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData(0, "0")]
        [InlineData(1, "1st")]
        [InlineData(2, "2nd")]
        [InlineData(3, "3rd")]
        [InlineData(11, "11th")]
        [InlineData(21, "21st")]
        [InlineData(112, "112th")]
        public void RanksGetTheirOrdinal(int rank, string shown)
        {
            Assert.Equal(shown, NumberWithOrdinalIndicator.AddOrdinal(rank));
        }

        [Theory]
        [InlineData(9999, "9,999")]
        [InlineData(12345, "12.3K")]
        [InlineData(123456, "123K")]
        [InlineData(1200000, "1.2M")]
        [InlineData(12345678, "12M")]
        [InlineData(1000000000, "1B")]
        [InlineData(12345000000, "12B")]
        public void AmountsAreAbbreviated(long amount, string shown)
        {
            // Fixes the culture so separators match the expected text, for example 9999 showing as
            // "9,999" and 12345 as "12.3K".
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Assert.Equal(shown, ((decimal)amount).Abbreviated());
        }
    }
}
