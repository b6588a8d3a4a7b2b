/*
 * A rectangular grid cell with a selection flag, created by CvHelper.InitRoi and drawn by
 * CvHelper.DrawRoi, ShowRoi and MergeRoi.
 */
using OpenCvSharp;

namespace Common.OpenCv.Models
{
    public class Roi
    {
        /// <summary>
        /// X 轴坐标
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Y 轴坐标
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect { get; set; }

        /// <summary>
        /// isSelect defaults to false, so grids built by InitRoi start with no cell selected.
        /// </summary>
        public Roi(int x, int y, int width, int height, bool isSelect = false)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            IsSelect = isSelect;
        }

        /// <summary>
        /// 画网格或选中
        /// </summary>
        /// <param name="frame1"></param>
        public void Draw(Mat frame1)
        {
            // Unlike the CvHelper methods, this draws directly onto the Mat it is given. A
            // selected cell is filled solid red (thickness -1); an unselected cell gets a 1-px red
            // outline.
            if (IsSelect)
            {
                Cv2.Rectangle(frame1, new Rect(X, Y, Width, Height), new Scalar(0, 0, 255), -1);
            }
            else
            {
                Cv2.Rectangle(frame1, new Rect(X, Y, Width, Height), new Scalar(0, 0, 255), 1);
            }
        }
    }
}
