/*
 * Static OpenCV helpers that annotate video frames and detect things in them: an FPS overlay, a
 * timestamp, QR codes, faces, motion between two frames, and a grid of selectable Roi cells. Every
 * drawing method clones its input and draws on the copy, so the caller keeps the original and must
 * dispose the returned Mat. The FPS overlay keeps running statistics in static properties, so it
 * assumes one frame stream calling it repeatedly. The face cascades are loaded once, when the
 * class is first used.
 */
using Common.OpenCv.Models;
using OpenCvSharp;
using System.Collections.Generic;
using System;
using System.IO;
using OpenCvSharp.Internal.Vectors;
using System.Linq;

namespace Common.OpenCv
{
    public static class CvHelper
    {
        /// <summary>
        /// 人脸检测
        /// </summary>
        public static CascadeClassifier HaarCascade { get; set; }

        /// <summary>
        /// 行人检测
        /// </summary>
        public static CascadeClassifier LbpCascade { get; set; }

        /// <summary>
        /// Runs on first use of the class; if either cascade file is missing, the exception
        /// surfaces as a TypeInitializationException.
        /// </summary>
        static CvHelper()
        {
            HaarCascade = new(GetHaarCascadeFile());
            LbpCascade = new(GetLbpCascadeFile());
        }

        /// <summary>
        /// Resolves the path against the process working directory, not the assembly folder, so
        /// launching from another directory causes the exception.
        /// </summary>
        public static string GetHaarCascadeFile()
        {
            string file = Path.Combine(Environment.CurrentDirectory, "Data/Face/haarcascade_frontalface_default.xml");

            if (!File.Exists(file))
            {
                throw new Exception("缺少人脸检测文件");
            }

            return file;
        }

        public static string GetLbpCascadeFile()
        {
            string file = Path.Combine(Environment.CurrentDirectory, "Data/Face/lbpcascade_frontalface.xml");

            if (!File.Exists(file))
            {
                throw new Exception("缺少行人检测文件");
            }

            return file;
        }

        #region 帧率统计

        /// <summary>
        /// 当前时刻Tick
        /// </summary>
        public static long FirstTick { get; set; }

        public static DateTime FirstTime { get; set; }

        public static double TotalFps { get; set; }

        public static int TotalFrame { get; set; }

        public static double AvgFps { get; set; }

        #endregion

        /// <summary>
        /// 计算和输出fps
        /// </summary>
        /// <param name="frame1"></param>
        /// <returns></returns>
        public static Mat PutFps(Mat frame1)
        {
            // Each call adds the instantaneous rate for the time since the previous call, then
            // averages those samples once more than a second has passed. For example, frames 25 ms
            // apart each add 40; after 40 frames the sum is 1600, and AvgFps becomes 1600 / 40 =
            // 40.
            Mat frame2 = frame1.Clone();

            // 帧速率计算 
            TotalFps += Cv2.GetTickFrequency() / (Cv2.GetTickCount() - FirstTick);
            TotalFrame++;

            // The shown average changes only when this one-second window closes, so the overlay
            // text is stable between updates.
            if (DateTime.Now.Subtract(FirstTime) > TimeSpan.FromMilliseconds(1000))
            {
                AvgFps = TotalFps / TotalFrame;
                FirstTime = DateTime.Now;
                TotalFps = 0;
                TotalFrame = 0;
            }

            // Stamped after the sum so the next call measures the full interval between calls,
            // including the caller's own work.
            FirstTick = Cv2.GetTickCount();

            string txt = $"FPS:{AvgFps:F2}";
            // Anchored 300 px from the right edge and 50 px down, so on frames narrower than 300
            // px the text starts off-screen.
            Point ptText = new Point(frame1.Width - 300, 50);

            // Font scale follows the shorter side: a 1920x1080 frame gives 1080 / 800.0 = 1.35.
            double size = Math.Min(frame2.Width, frame2.Height) / 800.0;
            Cv2.PutText(frame2, txt, ptText, HersheyFonts.HersheySimplex, size, new Scalar(0, 0, 255), 2);
            return frame2;
        }

        /// <summary>
        /// 输出时间
        /// </summary>
        /// <param name="frame1"></param>
        /// <returns></returns>
        public static Mat PutTime(Mat frame1)
        {
            Mat frame2 = frame1.Clone();

            DateTime date = DateTime.Now;
            string txt = $"{date:yyyy/MM/dd HH:mm:ss}";
            Point ptText = new Point(20, frame1.Height - 20);

            double size = Math.Min(frame2.Width, frame2.Height) / 800.0;
            Cv2.PutText(frame2, txt, ptText, HersheyFonts.HersheySimplex, size, new Scalar(0, 0, 255), 2);
            return frame2;
        }

        /// <summary>
        /// 二维码检测
        /// </summary>
        /// <param name="frame1"></param>
        /// <returns></returns>
        public static (Mat, string) QrCodeDetect(Mat frame1)
        {
            // Returns the copy with a green outline around the code, and the decoded text; the
            // text is empty when nothing was decoded.
            Mat frame2 = frame1.Clone();
            string info = string.Empty;

            // 初始化QR码检测器
            using QRCodeDetector qrDecoder = new();

            string decodedText = string.Empty;
            Point2f[] points;

            // 检测并解码QR码
            decodedText = qrDecoder.DetectAndDecode(frame1, out points);

            // 如果检测到QR码
            if (!string.IsNullOrEmpty(decodedText))
            {
                // 在检测到的QR码周围绘制矩形
                Point[][] pts = [[.. points.Select(e => e.ToPoint())]];
                // The detected corner points form one contour, index 0, so a single closed outline
                // is drawn.
                Cv2.DrawContours(frame2, pts, 0, new Scalar(0, 255, 0), 2);

                // 输出解码结果
                info = decodedText;
            }

            return (frame2, info);
        }

        /// <summary>
        /// 人脸检测
        /// </summary>
        /// <param name="frame1"></param>
        /// <returns></returns>
        public static (Mat, int) FaceDetect(Mat frame1)
        {
            Mat frame2 = frame1.Clone();
            int people = 0;

            // 创建一个新的Mat对象，用于存储灰度图像
            using Mat grayFrame = new();

            // 将帧转换为灰度图像
            Cv2.CvtColor(frame1, grayFrame, ColorConversionCodes.BGR2GRAY);

            // 计算最小检测窗口大小
            int shortSide = Math.Min(grayFrame.Width, grayFrame.Height);
            // The smallest face searched is a tenth of the short side: 108x108 for a 1080-row
            // frame.
            Size minSize = new(shortSide / 10, shortSide / 10);

            // 使用HaarCascade分类器检测人脸
            Rect[] faces = HaarCascade?.DetectMultiScale(grayFrame, 1.08, 2, HaarDetectionTypes.ScaleImage, minSize);

            // 遍历检测到的人脸，并在每个人脸上绘制椭圆
            foreach (var item in faces)
            {
                // 计算椭圆的中心点
                OpenCvSharp.Point center = new()
                {
                    X = (int)(item.X + (item.Width * 0.5)),//中心横坐标
                    Y = (int)(item.Y + (item.Height * 0.5))//中心纵坐标
                };

                // 计算椭圆的轴长
                Size axes = new()
                {
                    Width = (int)(item.Width * 0.5),//椭圆的横轴轴长
                    Height = (int)(item.Height * 0.5)//椭圆的纵轴轴长
                };

                // 绘制椭圆
                Cv2.Ellipse(frame2, center, axes, 0, 0, 360, new Scalar(255, 0, 255), 4, LineTypes.Link8);

                // The returned count equals the number of rectangles the cascade reported.
                people++;
            }

            return (frame2, people);
        }

        /// <summary>
        /// 移动检测
        /// </summary>
        /// <param name="frame1"></param>
        /// <param name="frame2"></param>
        /// <param name="areaMin"></param>
        /// <returns></returns>
        public static (Mat, int) MoveDetect(Mat frame1, Mat frame2, int areaMin = 5000)
        {
            // The boxes are drawn on a copy of the second frame, so frame1 is the earlier frame
            // and frame2 the current one; both must be the same size for Absdiff.
            Mat frame3 = frame2.Clone();
            int people = 0;

            using Mat gray1 = new();
            // 将帧转换为灰度图像
            Cv2.CvtColor(frame1, gray1, ColorConversionCodes.BGR2GRAY);

            // 创建一个新的Mat对象，用于存储灰度图像
            using Mat gray2 = new();

            // 将帧转换为灰度图像
            Cv2.CvtColor(frame2, gray2, ColorConversionCodes.BGR2GRAY);

            // 计算两个连续帧之间的差异
            using Mat diff = new();
            Cv2.Absdiff(gray1, gray2, diff);

            // 使用阈值化处理来突出显示差异较大的区域
            using Mat thresh = new();
            // Pixels whose grey level changed by more than 50 become 255, and all others become 0.
            Cv2.Threshold(diff, thresh, 50, 255, ThresholdTypes.Binary);

            // 对差异图像进行中值滤波，进一步去除噪声
            using Mat blurred = new();
            // Erosion with a small 3x3 kernel strips leftover specks, then the 50x50 dilation
            // grows what remains so nearby fragments of one moving object merge into a single
            // blob.
            Cv2.MedianBlur(thresh, blurred, 5);

            using var kernelOpen = Cv2.GetStructuringElement(MorphShapes.Rect, new Size(3, 3));//创建用来改变物体形态的结构元素
            using Mat erode = new();
            Cv2.Erode(blurred, erode, kernelOpen);//去除噪点

            using var kernelClose = Cv2.GetStructuringElement(MorphShapes.Rect, new Size(50, 50));//创建用来改变物体形态的结构元素
            using Mat dilate = new();
            Cv2.Dilate(erode, dilate, kernelClose);

            using Mat hierarchy = new();
            // 寻找运动目标的轮廓
            Cv2.FindContours(
                image: dilate,              // 输入二值图像
                contours: out Mat[] contours,      // 输出的轮廓数组
                hierarchy: hierarchy,       // 输出的轮廓层级信息
                mode: RetrievalModes.External,      // 轮廓提取模式
                method: ContourApproximationModes.ApproxSimple  // 轮廓近似方法
            );

            // 对于每个轮廓，筛选出面积较大的区域作为运动目标
            for (int i = 0; i < contours.Length; i++)
            {
                // Only outer contours are returned, so holes inside a blob are not counted
                // separately; blobs smaller than areaMin (5000 px² by default) are ignored.
                double area = Cv2.ContourArea(contours[i]);

                if (area >= areaMin)
                {
                    Rect rect = Cv2.BoundingRect(contours[i]);
                    // 在帧上绘制矩形框出运动目标
                    Cv2.Rectangle(frame3, rect, new Scalar(0, 255, 0), 2);

                    people++;
                }
                // Each contour Mat is released as soon as it has been measured, whether or not it
                // was counted.
                contours[i].Dispose();
            }

            return (frame3, people);
        }

        #region Roi

        /// <summary>
        /// 画roi
        /// </summary>
        /// <param name="frame1"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static List<Roi> InitRoi(Mat frame1, int width = 50, int height = 50)
        {
            List<Roi> rois = new();
            // Tiles are generated column by column, starting at the left edge. The last tile is
            // not clipped: a 130-px-wide frame with width 50 gives x = 0, 50 and 100, and the last
            // tile spans to 150.
            for (int i = 0; i < frame1.Width; i += width)
            {
                for (int j = 0; j < frame1.Height; j += height)
                {
                    var roi = new Roi(i, j, width, height);
                    rois.Add(roi);
                }
            }

            return rois;
        }

        /// <summary>
        /// 画网格
        /// </summary>
        /// <param name="frame1"></param>
        /// <param name="rois"></param>
        /// <returns></returns>
        public static Mat DrawRoi(Mat frame1, List<Roi> rois)
        {
            Mat frame2 = frame1.Clone();

            foreach (var item in rois)
            {
                // Each cell draws itself onto the copy, filled if selected and outlined otherwise.
                item.Draw(frame2);
            }

            return frame2;
        }

        /// <summary>
        /// 显示选中的roi
        /// </summary>
        /// <param name="frame1"></param>
        /// <param name="rois"></param>
        /// <returns></returns>
        public static Mat ShowRoi(Mat frame1, List<Roi> rois)
        {
            Mat frame2 = frame1.Clone();

            // Only selected cells are outlined here, with a 1-px red border; unselected cells are
            // not drawn.
            var list = rois.Where(e => e.IsSelect).ToList();
            if (list.Count > 0)
            {
                foreach (var item in list)
                {
                    Cv2.Rectangle(frame2, new Rect(item.X, item.Y, item.Width, item.Height), new Scalar(0, 0, 255), 1);
                }
            }

            return frame2;
        }

        /// <summary>
        /// 合并选中的roi（需替换为新的mat）
        /// </summary>
        /// <param name="frame1"></param>
        /// <param name="rois"></param>
        /// <returns></returns>
        public static Mat MergeRoi(Mat frame1, List<Roi> rois)
        {
            // Keeps only the pixels inside selected cells. A black mask of the same size and type
            // gets each selected cell filled white, and BitwiseAnd zeroes everything outside them.
            // With no cell selected, the unmasked copy is returned.
            Mat frame2 = frame1.Clone();
            using Mat black = new(frame2.Size(), frame2.Type(), Scalar.All(0));

            var list = rois.Where(e => e.IsSelect).ToList();
            if (list.Count > 0)
            {
                foreach (var item in list)
                {
                    Cv2.Rectangle(black, new Rect(item.X, item.Y, item.Width, item.Height), new Scalar(255, 255, 255), -1);
                }

                Cv2.BitwiseAnd(frame2, black, frame2);
            }

            return frame2;
        }

        #endregion

        /// <summary>
        /// 判断点与矩形的位置关系
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="pt"></param>
        /// <param name="measureDist">为false时返回: -1表示点在多边形的外部 0表示点在多边形上面 +1表示点在多边形的内部
        /// 为true时返回: 实数值: 正数表示点在多边形的内部 负数表示点在多边形的外部 0表示点在多边形上面</param>
        /// <returns></returns>
        public static double PointRectTest(Rect rect, Point2f pt, bool measureDist)
        {
            //创建矩形的四个顶点, 按逆时针方向添加顶点
            OpenCvSharp.Point[] points = new OpenCvSharp.Point[4];
            // Corners go top-left, top-right, bottom-right, bottom-left, forming a closed polygon
            // for PointPolygonTest. In distance mode the result is the signed distance to the
            // nearest edge: for rect (0,0,10,10) and point (5,2), it returns 2.
            points[0] = new OpenCvSharp.Point(rect.X, rect.Y);
            points[1] = new OpenCvSharp.Point(rect.X + rect.Width, rect.Y);
            points[2] = new OpenCvSharp.Point(rect.X + rect.Width, rect.Y + rect.Height);
            points[3] = new OpenCvSharp.Point(rect.X, rect.Y + rect.Height);

            //判断是否在矩形的内部
            return Cv2.PointPolygonTest(points, pt, measureDist);
        }
    }
}
