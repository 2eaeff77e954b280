// Stand-in for the program's Common library: drawing and logging helpers.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Common
{
    public static class Tools
    {
        /// <summary>
        /// 把图片缩放绘制到矩形中，opacity为0到1的不透明度
        /// </summary>
        public static void DrawImage(Graphics graphics, Image image, Rectangle rectangle, double opacity)
        {
            if (rectangle.Width <= 0 || rectangle.Height <= 0)
            {
                return;
            }
            // Scaled first into a 32-bit bitmap: libgdiplus neither scales nor fades an image
            // drawn on screen with a colour matrix in one step.
            using (Bitmap scaled = new Bitmap(rectangle.Width, rectangle.Height, PixelFormat.Format32bppArgb))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                using (Graphics scaledGraphics = Graphics.FromImage(scaled))
                {
                    scaledGraphics.DrawImage(image, 0, 0, rectangle.Width, rectangle.Height);
                }
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = (float)opacity });
                graphics.DrawImage(scaled, rectangle, 0, 0, rectangle.Width, rectangle.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }

    public static class Log
    {
        public static void ErrorMessage(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
