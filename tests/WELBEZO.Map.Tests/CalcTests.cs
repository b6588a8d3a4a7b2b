/*
 * Checks the map's angle arithmetic in degrees on screen coordinates, where y grows downward.
 * Angles are wrapped into the 0 to 360 range, so a point straight below the origin lies at 90.
 */
using System.Drawing;
using WELBEZO.Map.Utility;
using Xunit;

namespace WELBEZO.Map.Tests
{
    public class CalcTests
    {
        [Fact]
        public void DistanceAndEndPoint()
        {
            Assert.Equal(5, Calc.PointToDistance(new Point(0, 0), new Point(3, 4)));
            // Angle 0 moves the start point along +x by the distance, and 180 moves it along -x.
            Assert.Equal(new Point(15, 20), Calc.GetEndPointByTrigonometric(0, new Point(10, 20), 5));
            Assert.Equal(new Point(40, 50), Calc.GetEndPointByTrigonometric(180, new Point(50, 50), 10));
        }

        /// <summary>
        /// The offset is added to the point's angle and the sum is wrapped: 90 - 180 gives 270, and
        /// 180 + 200 gives 20. (200,-1) lies just under 360.
        /// </summary>
        [Theory]
        [InlineData(0, 10, 0, 90)]
        [InlineData(10, -10, 0, 315)]
        [InlineData(0, 10, -180, 270)]
        [InlineData(-10, 0, 200, 20)]
        [InlineData(200, -1, 0, 359.713523)]
        public void PointToAngle_KeepsTheOffsetAngleWithinACircle(int x, int y, int offset, double expected)
        {
            Assert.Equal(expected, Calc.PointToAngle(new Point(0, 0), new Point(x, y), offset), 6);
        }

        [Fact]
        public void ReverseMergeCompareAndConvert()
        {
            // Worked cases: reversal adds 180 and the offset mod 360 (300+180+270 gives 30), and
            // merge adds mod 360. Compare takes the gap across 0 (10 and 350 give 20), and convert
            // subtracts mod 360 (10-30 gives 340).
            Assert.Equal(270, Calc.ReversalAngle(90, 0));
            Assert.Equal(100, Calc.ReversalAngle(270, 10));
            Assert.Equal(30, Calc.ReversalAngle(300, 270));
            Assert.Equal(10, Calc.MergeAngle(350, 20));
            Assert.Equal(350, Calc.MergeAngle(10, -20));
            Assert.Equal(359.5, Calc.MergeAngle(200.5, 159));
            Assert.Equal(20, Calc.CompareAngle(10, 350));
            Assert.Equal(0, Calc.CompareAngle(-1, 90));
            Assert.Equal(340, Calc.ConvertAngle(10, 30));
            Assert.Equal(20, Calc.ConvertAngle(410, 30));
        }

        /// <summary>
        /// Direction 1 gives the quadrant the angle lies in, direction 2 the opposite quadrant (1
        /// with 3, 2 with 4), and direction 3 gives 0.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 1)]
        [InlineData(0, 2, 3)]
        [InlineData(315, 1, 1)]
        [InlineData(90, 1, 2)]
        [InlineData(90, 2, 4)]
        [InlineData(180, 1, 3)]
        [InlineData(180, 2, 1)]
        [InlineData(270, 1, 4)]
        [InlineData(270, 2, 2)]
        [InlineData(90, 3, 0)]
        public void AbsAngle_GivesTheDirectionForEachQuadrant(double angle, int direction, int expected)
        {
            Assert.Equal(expected, Calc.AbsAngle(angle, direction));
        }
    }
}
