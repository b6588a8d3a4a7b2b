using WELBEZO.Map.Utility;
using Xunit;

namespace WELBEZO.Map.Tests
{
    public class CalcTests
    {
        [Fact]
        public void Distance()
        {
            Assert.Equal(5, Calc.PointToDistance(new System.Drawing.Point(0, 0), new System.Drawing.Point(3, 4)));
        }
    }
}
