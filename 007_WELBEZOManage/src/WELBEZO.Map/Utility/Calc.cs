/*
 * Stateless degree-based geometry helpers: converting between points, distances and angles, and
 * wrapping, reversing, combining and comparing angles. Angles follow Math.Atan2 on screen
 * coordinates, so 0 points along +X and 90 along +Y. Most results are wrapped into 0..360 by a
 * single add or subtract of 360.
 */
using WELBEZO.Map.Enums;

namespace WELBEZO.Map.Utility;

/// <summary>
/// 计算
/// </summary>
public static class Calc
{
    /// <summary>
    /// 根据角度和距离计算终点坐标
    /// </summary>
    public static Point GetEndPointByTrigonometric(double angle, Point p, double distance)
    {
        // Each offset is rounded to the nearest integer: angle 90, p (10,10) and distance 5 give
        // (10,15).
        Point point = new();
        double a = angle * Math.PI / 180.0;
        point.X = p.X + (int)Math.Round(distance * Math.Cos(a));
        point.Y = p.Y + (int)Math.Round(distance * Math.Sin(a));
        return point;
    }

    /// <summary>
    /// 坐标转为距离
    /// </summary>
    public static double PointToDistance(Point p1, Point p2)
    {
        return PointToDistance(p1.X, p1.Y, p2.X, p2.Y);
    }

    /// <summary>
    /// 坐标转为距离
    /// </summary>
    public static double PointToDistance(double x1, double y1, double x2, double y2)
    {
        double distance = Math.Sqrt(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2));
        return distance;
    }

    /// <summary>
    /// 坐标转为角度
    /// </summary>
    public static double PointToAngle(Point p1, Point p2, int offsetAngle)
    {
        return PointToAngle(p1.X, p1.Y, p2.X, p2.Y, offsetAngle);
    }

    /// <summary>
    /// 坐标转为角度
    /// </summary>
    public static double PointToAngle(double x1, double y1, double x2, double y2, double offsetAngle)
    {
        // Example: p1 (0,0) and p2 (0,10) give 90; with offsetAngle 90 the result is 180, with -90
        // it is 0.
        double angle = Math.Atan2(y2 - y1, x2 - x1) * 180.0 / Math.PI;

        if (angle < 0)
            angle += 360;

        angle += offsetAngle;

        // Only one wrap is applied, so the result stays within 0..360 only while offsetAngle lies
        // between -360 and 360.
        if (angle < 0)
            angle += 360;
        else if (angle >= 360)
            angle -= 360;

        return angle;
    }

    /// <summary>
    /// 反转角度
    /// </summary>
    public static double ReversalAngle(double angle, int offsetAngle)
    {
        // Example: angle 30 with offset 0 gives -150, wrapped to 210.
        double newAngle = angle - 180;
        newAngle += offsetAngle;
        if (newAngle < 0)
            newAngle += 360;
        else if (newAngle >= 360)
            newAngle -= 360;

        return newAngle;
    }

    /// <summary>
    /// 角度合并
    /// </summary>
    public static double MergeAngle(double angle1, double angle2)
    {
        // Example: 300 + 90 = 390 becomes 30; like the other helpers, it wraps only once.
        double newAngle = angle1 + angle2;

        if (newAngle < 0)
            newAngle += 360;
        else if (newAngle >= 360)
            newAngle -= 360;

        return newAngle;
    }

    /// <summary>
    /// 比较角度
    /// </summary>
    public static double CompareAngle(double angle1, double angle2)
    {
        // -1 on either side is treated as no angle and compares as equal.
        if (angle1 == -1 || angle2 == -1)
            return 0;

        // 计算两角度的差值
        var difference = Math.Abs(angle1 - angle2) % 360;
        // 确保距离在 0 到 180 度之间
        var distance = difference > 180 ? 360 - difference : difference;

        // The result is the shorter way round, 0..180: 350 and 10 differ by 340, which folds to
        // 20.
        return distance;
    }

    /// <summary>
    /// 根据偏转角度将物理角度转换成相对于物理角度为0时坐标系的角度
    /// </summary>
    /// <param name="currentAngle">当前物体角度</param>
    /// <param name="offsetAngle">坐标系偏转角度</param>
    /// <returns>转换后的角度</returns>
    public static double ConvertAngle(double currentAngle, double offsetAngle)
    {
        // Example: currentAngle 30 with offsetAngle 90 gives -60, then 300; the final % 360 turns
        // exactly 360 into 0.
        double relativeAngle = currentAngle - offsetAngle;
        if (relativeAngle < 0)
            relativeAngle = 360 + relativeAngle;
        return relativeAngle % 360;
    }

    /// <summary>
    /// 根据类型转换角度
    /// </summary>
    public static int AbsAngle(double angle, int direction)
    {
        // Splits the circle into four 90-degree sectors centred on 0, 90, 180 and 270. Direction 1
        // returns that sector's line and direction 2 the opposite one, e.g. angle 100 with
        // direction 2 gives Line4. Angles below 0 or at least 360 fall into this first branch.
        if (angle >= 315 || angle < 45)
        {
            // 正上方
            if (direction == 1) return (int)Directions.Line1;
            if (direction == 2) return (int)Directions.Line3;
        }

        if (angle >= 45 && angle < 135)
        {
            // 右侧
            if (direction == 1) return (int)Directions.Line2;
            if (direction == 2) return (int)Directions.Line4;
        }

        if (angle >= 135 && angle < 225)
        {
            // 正下方
            if (direction == 1) return (int)Directions.Line3;
            if (direction == 2) return (int)Directions.Line1;
        }

        if (angle >= 225 && angle < 315)
        {
            // 左侧
            if (direction == 1) return (int)Directions.Line4;
            if (direction == 2) return (int)Directions.Line2;
        }

        // Reached only for a direction other than 1 or 2, or a NaN angle.
        return 0;
    }
}
