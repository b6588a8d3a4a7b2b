/*
 * Checks the OpenCV helpers on images from the test Data folder and on synthetic frames. The tests
 * cover QR and face detection, motion boxes between two frames, overlays drawn on copies, tiling
 * into regions of interest, and point-to-rectangle distance. Whole images are compared through
 * Same, and single pixels are read with At<Vec3b>(row, column) in BGR order.
 */
using Common.OpenCv;
using Common.OpenCv.Models;
using OpenCvSharp;
using Xunit;

namespace Back.Tests.OpenCv;

public class CvHelperTests
{
    private static Mat Image(string name) => Cv2.ImRead(Path.Combine(AppContext.BaseDirectory, "Data", name));

    /// <summary>
    /// A uniform mid-gray frame with 128 in each of the three channels. Mat takes rows (height)
    /// before columns (width).
    /// </summary>
    private static Mat Blank(int width = 200, int height = 200) => new(height, width, MatType.CV_8UC3, Scalar.All(128));

    private static bool Same(Mat a, Mat b)
    {
        using Mat diff = new();
        Cv2.Absdiff(a, b, diff);
        // Reshape(1) views the three-channel difference as one channel so CountNonZero accepts it.
        // A count of zero means every pixel matches.
        return Cv2.CountNonZero(diff.Reshape(1)) == 0;
    }

    [Fact]
    public void QrCodeDetect_DecodesAndOutlinesOrLeavesBlank()
    {
        using var qr = Image("qr.png");
        var (marked, text) = CvHelper.QrCodeDetect(qr);
        Assert.Equal("WELBEZO-STOCK-A01", text);
        Assert.False(Same(qr, marked));

        using var blank = Blank();
        var (unmarked, none) = CvHelper.QrCodeDetect(blank);
        // A frame without a code gives an empty string and an unchanged image.
        Assert.Equal(string.Empty, none);
        Assert.True(Same(blank, unmarked));
    }

    [Fact]
    public void FaceDetect_CountsFacesAndDrawsEllipses()
    {
        using var face = Image("face.jpg");
        var (marked, faces) = CvHelper.FaceDetect(face);
        Assert.Equal(1, faces);
        Assert.False(Same(face, marked));

        var (_, none) = CvHelper.FaceDetect(Blank());
        Assert.Equal(0, none);
    }

    [Fact]
    public void MoveDetect_BoxesLargeMovingRegions()
    {
        using var before = Blank(400, 300);
        using var after = before.Clone();
        Cv2.Rectangle(after, new Rect(50, 50, 100, 100), Scalar.All(255), -1);
        // Two white patches are drawn: 100x100 (area 10000) and 6x6 (area 36). A limit of 5000
        // keeps only the large one, a limit of 10 keeps both, and identical frames give none.
        Cv2.Rectangle(after, new Rect(300, 200, 6, 6), Scalar.All(255), -1);

        var (boxed, moving) = CvHelper.MoveDetect(before, after, 5000);
        Assert.Equal(1, moving);
        Assert.False(Same(after, boxed));
        Assert.Equal(2, CvHelper.MoveDetect(before, after, 10).Item2);
        Assert.Equal(0, CvHelper.MoveDetect(before, before.Clone()).Item2);
    }

    [Fact]
    public void PutFpsAndPutTime_DrawOnACopy()
    {
        using var frame = Blank(640, 480);
        using var original = frame.Clone();

        Assert.False(Same(frame, CvHelper.PutFps(frame)));
        Assert.False(Same(frame, CvHelper.PutTime(frame)));
        // The input frame still matches its clone, so both overlays were drawn on a copy.
        Assert.True(Same(original, frame));
    }

    [Fact]
    public void Rois_TileDrawShowAndMerge()
    {
        using var frame = Blank(100, 60);
        var rois = CvHelper.InitRoi(frame, 50, 30);
        // A 100x60 frame cut into 50x30 tiles gives a 2x2 grid, listed by column: x stays 0 while
        // y steps, then x moves to 50. Index 3 is the bottom-right tile.
        Assert.Equal(new[] { (0, 0), (0, 30), (50, 0), (50, 30) }, rois.Select(e => (e.X, e.Y)));
        rois[3].IsSelect = true;

        var grid = CvHelper.DrawRoi(frame, rois);
        // In DrawRoi, the selected tile's centre (row 45, column 75) is red, a grid line at row 0
        // is red, and an unselected tile's centre stays gray.
        Assert.Equal(new Vec3b(0, 0, 255), grid.At<Vec3b>(45, 75));
        Assert.Equal(new Vec3b(0, 0, 255), grid.At<Vec3b>(0, 10));
        Assert.Equal(new Vec3b(128, 128, 128), grid.At<Vec3b>(15, 25));

        var shown = CvHelper.ShowRoi(frame, rois);
        // ShowRoi marks only the selected tile: its top edge at row 30 is red, while its centre
        // and the unselected tile's edge stay gray.
        Assert.Equal(new Vec3b(0, 0, 255), shown.At<Vec3b>(30, 75));
        Assert.Equal(new Vec3b(128, 128, 128), shown.At<Vec3b>(45, 75));
        Assert.Equal(new Vec3b(128, 128, 128), shown.At<Vec3b>(0, 10));

        var merged = CvHelper.MergeRoi(frame, rois);
        // MergeRoi keeps the selected tile's pixels and blacks out the unselected one. A fresh
        // default tiling merges back to the frame unchanged.
        Assert.Equal(new Vec3b(128, 128, 128), merged.At<Vec3b>(45, 75));
        Assert.Equal(new Vec3b(0, 0, 0), merged.At<Vec3b>(15, 25));
        Assert.True(Same(frame, CvHelper.MergeRoi(frame, CvHelper.InitRoi(frame))));
    }

    [Fact]
    public void PointRectTest_SignsAndDistances()
    {
        // The rectangle covers x and y from 10 to 30. Without distance, only the sign matters:
        // positive inside, zero on an edge, negative outside. With distance, (14, 20) is 4 inside
        // the left edge, and (35, 20) is 5 past the right edge, giving -5.
        var rect = new Rect(10, 10, 20, 20);

        Assert.True(CvHelper.PointRectTest(rect, new Point2f(20, 20), false) > 0);
        Assert.Equal(0, CvHelper.PointRectTest(rect, new Point2f(10, 15), false));
        Assert.True(CvHelper.PointRectTest(rect, new Point2f(0, 0), false) < 0);
        Assert.Equal(4, CvHelper.PointRectTest(rect, new Point2f(14, 20), true), 3);
        Assert.Equal(-5, CvHelper.PointRectTest(rect, new Point2f(35, 20), true), 3);
    }
}
