/*
 * Holds one tween frame's position, size, opacity and time. A stored frame keeps these in an
 * ETweenFrame entity; a frame computed during interpolation keeps them in private fields. Each
 * property reads and writes the entity when one is attached and the fields otherwise, so an
 * attached entity decides whether an edit survives ResetCTweenFrame rebuilds. TimeIndex converts
 * TimePoint from milliseconds to a frame number using the owning animation's scene FPS, so
 * CTweenAnimation must be set before it is read.
 */
namespace MMCanvasV2Module
{
    /// <summary>
    /// 补间帧类
    /// </summary>
    public class CTweenFrame
    {
        private int zIndex;
        private int x;
        private int y;
        private int width;
        private int height;
        /// <summary>
        /// 实体类对象，用于与数据库交互
        /// </summary>
        internal GlobalPublic.ETweenFrame eTweenFrame;

        /// <summary>
        /// 补间帧的横坐标
        /// </summary>
        public virtual int X
        {
            get
            {
                // With an entity attached the private field is ignored; values written before
                // attaching are not copied into the entity.
                if (eTweenFrame != null)
                {
                    return eTweenFrame.X;
                }
                else
                {
                    return x;
                }
            }
            set
            {
                if (eTweenFrame != null)
                {
                    eTweenFrame.X = value;
                }
                else
                {
                    x = value;
                }
            }
        }
        /// <summary>
        /// 补间帧的纵坐标
        /// </summary>
        public virtual int Y
        {
            get
            {
                if (eTweenFrame != null)
                {
                    return eTweenFrame.Y;
                }
                else
                {
                    return y;
                }
            }
            set
            {

                if (eTweenFrame != null)
                {
                    eTweenFrame.Y = value;
                }
                else
                {
                    y = value;
                }
            }
        } 
        /// <summary>
        /// 补间帧的宽度
        /// </summary>
        public virtual int Width
        {
            get
            {
                if (eTweenFrame != null)
                {
                    return eTweenFrame.Width;
                }
                else
                {
                    return width;
                }
            }
            set
            {

                if (eTweenFrame != null)
                {
                    eTweenFrame.Width = value;
                }
                else
                {
                    width = value;
                }
            }
        } 
        /// <summary>
        /// 补间帧的高度
        /// </summary>
        public virtual int Height
        {
            get
            {
                if (eTweenFrame != null)
                {
                    return eTweenFrame.Height;
                }
                else
                {
                    return height;
                }
            }
            set
            {

                if (eTweenFrame != null)
                {
                    eTweenFrame.Height = value;
                }
                else
                {
                    height = value;
                }
            }
        }

        /// <summary>
        /// 补间帧的不透明度
        /// </summary>
        private int opacity = 255;
        /// <summary>
        /// 补间帧的不透明度
        /// </summary>
        public virtual int Opacity
        {
            get
            {
                // An unbacked frame starts fully opaque at 255, while a backed one reports
                // whatever its entity holds.
                if (eTweenFrame != null)
                {
                    return eTweenFrame.Opacity;
                }
                else
                {
                    return opacity;
                }
            }
            set
            {
                if (eTweenFrame != null)
                {
                    eTweenFrame.Opacity = value;
                }
                else
                {
                    opacity = value;
                }
            }
        }

        /// <summary>
        /// 补间帧的时间点（补间动画开始帧为原点）
        /// </summary>
        private int timePoint;
        /// <summary>
        /// 补间帧的时间点（补间动画开始帧为原点）
        /// </summary>
        public virtual int TimePoint
        {
            get
            {
                // Counted in milliseconds from the animation's start frame, as the conversion in
                // TimeIndex shows.
                if (eTweenFrame != null)
                {
                    return eTweenFrame.TimePoint;
                }
                else
                {
                    return timePoint;
                }
            }
            set
            {
                if (eTweenFrame != null)
                {
                    eTweenFrame.TimePoint = value;
                }
                else
                {
                    timePoint = value;
                }
            }
        }

        /// <summary>
        /// 补间帧的时间序号（以动画补间开始帧为原点）
        /// </summary>
        public virtual int TimeIndex
        {
            get
            {
                // Integer division rounds down: TimePoint 209 at FPS 24 gives 5016 / 1000 = 5 and
                // TimePoint 208 gives 4, so several millisecond values map to one index.
                return this.TimePoint * this.CTweenAnimation.eTweenAnimation.KeyFrame.Material.Sence.FPS / 1000;
            }
        }

        /// <summary>
        /// 所属补间动画
        /// </summary>
        public CTweenAnimation CTweenAnimation { get; set; }

        /// <summary>
        /// 从实体化类转化为CTweenFrame对象
        /// </summary>
        /// <param name="eTweenFrame"></param>
        /// <returns></returns>
        public static CTweenFrame LoadFromETweenFrame(GlobalPublic.ETweenFrame eTweenFrame)
        {
            // CTweenAnimation is left unset here; ResetCTweenFrame assigns it right after loading,
            // and TimeIndex cannot be read until then.
            CTweenFrame returnValue = new CTweenFrame();
            returnValue.eTweenFrame = eTweenFrame;
            return returnValue;
        }
    }
}
