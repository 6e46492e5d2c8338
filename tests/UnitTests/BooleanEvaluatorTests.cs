using JalraLia.NET.Common.Utils;
using Xunit;

namespace UnitTests
{
    public class BooleanEvaluatorTests
    {
        [Theory]
        [InlineData("True || False && False", false)] // strictly left to right: (T|F)&F
        [InlineData("False && (True || True)", false)]
        [InlineData("True && (False || True)", true)]
        [InlineData("!True", false)]
        [InlineData("!(False || False)", true)]
        [InlineData("!!False", false)]
        public void Evaluates(string expression, bool expected)
        {
            Assert.Equal(expected, BooleanEvaluator.Evaluate(expression));
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("True &&", true)] // a dangling operator leaves the left value
        [InlineData("(True", true)]   // an unclosed group ends at the end of the text
        public void MalformedExpressions(string expression, bool expected)
        {
            Assert.Equal(expected, BooleanEvaluator.Evaluate(expression));
        }
    }
}
