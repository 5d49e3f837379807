using Dorroro.Utilities.Extensions;
using Xunit;

namespace Dorroro.Tests.Utilities
{
    public class StringExtensionsTests
    {
        [Theory]
        [InlineData("6es7 151-3ba23", "6ES7151-3BA23", true)]
        [InlineData("6ES7151-3BA23", "6ES7151-3BA24", false)]
        [InlineData("", "", false)]
        [InlineData(null, "6ES7151-3BA23", false)]
        public void OrderNumbersAreComparedWithoutSpacesAndCase(string first, string second, bool equal)
        {
            // A null receiver must return false rather than throw, and two empty strings count as
            // unequal.
            Assert.Equal(equal, first.IsOrderNumberEqualTo(second));
        }
    }
}
