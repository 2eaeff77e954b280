/*
 * Maps one material at one frame position to the object that holds its position, size and opacity.
 * With no key frame there is none. With a key frame but no tween animation, the key frame holds
 * them. Otherwise the tween frame found by ZIndex's offset from the key frame's StartIndex holds
 * them. Every getter and setter makes this same three-way choice, so ZIndex, CKeyFrame and the key
 * frame's animation must be set before values are used. ResetCMaterialFrame turns a computed,
 * unsaved tween frame into a stored ETweenFrame and then rebuilds the animation's frames.
 */
namespace MMCanvasV2Module
{
    /// <summary>
    /// 素材帧
    /// </summary>
    public class CMaterialFrame
    {
        /// <summary>
        /// 素材帧在某个素材中的Z轴顺序
        /// </summary>
        public int ZIndex { get; set; }
        /// <summary>
        /// 当前素材帧对用的关键帧对象
        /// </summary>
        public CKeyFrame CKeyFrame { get; set; }
        /// <summary>
        /// 当前素材帧对用的素材对象
        /// </summary>
        public CMaterial CMaterial { get; set; }

        /// <summary>
        /// 当前素材帧对应的补间帧对象
        /// </summary>
        private CTweenFrame CTweenFrame
        {
            get
            {
                // The offset indexes the animation's rebuilt frame list; for example StartIndex 10
                // and ZIndex 13 reads CTweenFrames[3].
                return this.CKeyFrame.CTweenAnimation.CTweenFrames[this.ZIndex - this.CKeyFrame.StartIndex];
            }
        }

        /// <summary>
        /// 表示当前素材帧的横坐标
        /// </summary>
        private int x;
        /// <summary>
        /// 表示当前素材帧的横坐标
        /// </summary>
        public int X
        {
            get
            {
                // Without a key frame this reads 0, not the private field; with one it reads the
                // key frame directly or, during a tween, the tween frame at this offset.
                if (CKeyFrame == null)
                {
                    return 0;
                }
                if (CKeyFrame.CTweenAnimation == null)
                {
                    return CKeyFrame.X;
                }
                else
                {
                    return CTweenFrame.X;
                }
            }
            set
            {
                // The private field only records the value; later reads come from where the value
                // is forwarded below, so with no key frame the getter still returns 0.
                x = value;
                if (CKeyFrame != null)
                {
                    if (CKeyFrame.CTweenAnimation == null)
                    {
                        CKeyFrame.X = x;
                    }
                    else
                    {
                        // If the tween frame is computed rather than backed by an ETweenFrame,
                        // this write lands in its in-memory fields and is replaced on the next
                        // ResetCTweenFrame unless ResetCMaterialFrame saves it first.
                        CTweenFrame.X = x;
                    }
                }
            }
        }
        /// <summary>
        /// 表示当前素材帧的纵坐标
        /// </summary>
        private int y;
        /// <summary>
        /// 表示当前素材帧的纵坐标
        /// </summary>
        public int Y
        {
            get
            {
                if (CKeyFrame == null)
                {
                    return 0;
                }
                if (CKeyFrame.CTweenAnimation == null)
                {
                    return CKeyFrame.Y;
                }
                else
                {
                    return CTweenFrame.Y;
                }
            }
            set
            {
                y = value;
                if (CKeyFrame != null)
                {
                    if (CKeyFrame.CTweenAnimation == null)
                    {
                        CKeyFrame.Y = y;
                    }
                    else
                    {
                        CTweenFrame.Y = y;
                    }
                }
            }
        }
        /// <summary>
        /// 表示当前素材帧的宽度
        /// </summary>
        private int width;
        /// <summary>
        /// 表示当前素材帧的宽度
        /// </summary>
        public int Width
        {
            get
            {
                if (CKeyFrame == null)
                {
                    return 0;
                }
                if (CKeyFrame.CTweenAnimation == null)
                {
                    return CKeyFrame.Width;
                }
                else
                {
                    return CTweenFrame.Width;
                }
            }
            set
            {
                width = value;
                if (CKeyFrame != null)
                {
                    if (CKeyFrame.CTweenAnimation == null)
                    {
                        CKeyFrame.Width = width;
                    }
                    else
                    {
                        CTweenFrame.Width = width;
                    }
                }
            }
        }
        /// <summary>
        /// 表示当前素材帧的高度
        /// </summary>
        private int height;
        /// <summary>
        /// 表示当前素材帧的高度
        /// </summary>
        public int Height
        {
            get
            {
                if (CKeyFrame == null)
                {
                    return 0;
                }
                if (CKeyFrame.CTweenAnimation == null)
                {
                    return CKeyFrame.Height;
                }
                else
                {
                    return CTweenFrame.Height;
                }
            }
            set
            {
                height = value;
                if (CKeyFrame != null)
                {
                    if (CKeyFrame.CTweenAnimation == null)
                    {
                        CKeyFrame.Height = height;
                    }
                    else
                    {
                        CTweenFrame.Height = height;
                    }
                }
            }
        }

        /// <summary>
        /// 表示当前素材帧的不透明度，从0-255
        /// </summary>
        private int opacity = 255;
        /// <summary>
        /// 表示当前素材帧的不透明度，从0-255
        /// </summary>
        public int Opacity
        {
            get
            {
                // Reads 0 with no key frame, even though the backing field starts at 255.
                if (CKeyFrame == null)
                {
                    return 0;
                }
                if (CKeyFrame.CTweenAnimation == null)
                {
                    return CKeyFrame.Opacity;
                }
                else
                {
                    return CTweenFrame.Opacity;
                }
            }
            set
            {
                opacity = value;
                if (CKeyFrame != null)
                {
                    if (CKeyFrame.CTweenAnimation == null)
                    {
                        CKeyFrame.Opacity = opacity;
                    }
                    else
                    {
                        CTweenFrame.Opacity = opacity;
                    }
                }
            }
        }
        /// <summary>
        /// 表示当前素材帧是否可见
        /// </summary>
        public bool Visible 
        {
            get
            {
                if (CKeyFrame==null)
                {
                    return false;
                }
                // Visibility comes from the key frame's material, not from this frame's own
                // CMaterial property, and a frame without a key frame is hidden.
                return this.CKeyFrame.CMaterial.Visible;
            }
        }

        /// <summary>
        /// 重置素材帧
        /// </summary>
        /// <returns></returns>
        public GlobalPublic.ETweenFrame ResetCMaterialFrame()
        {
            // Returns the newly created entity, or null when none was needed.
            GlobalPublic.ETweenFrame eTweenFrame = null;
            // An entity is created only during a tween whose frame at this offset is computed,
            // with no ETweenFrame behind it; stored tween frames and key frames without animation
            // skip to the rebuild.
            if (this.CKeyFrame != null && this.CKeyFrame.CTweenAnimation != null && this.CTweenFrame.eTweenFrame == null)
            {
                eTweenFrame = new GlobalPublic.ETweenFrame();
                // Values are read through the properties before the rebuild below discards the
                // computed tween frame that holds them.
                eTweenFrame.X = this.X;
                eTweenFrame.Y = this.Y;
                eTweenFrame.Width = this.Width;
                eTweenFrame.Height = this.Height;
                eTweenFrame.Opacity = this.Opacity;
                this.CKeyFrame.CTweenAnimation.eTweenAnimation.TweenFrames.Add(eTweenFrame);
                // ZIndex is stored relative to the key frame's start, the same offset used to look
                // the tween frame up; TimePoint is rounded up so that its TimeIndex is that offset.
                eTweenFrame.ZIndex = this.ZIndex - this.CKeyFrame.StartIndex;
                // For FPS 24 and offset 5: (5000 + 23) / 24 = 209, and TimeIndex gives 209 * 24 /
                // 1000 = 5; plain truncation would give 208, whose TimeIndex is 4.
                eTweenFrame.TimePoint = (eTweenFrame.ZIndex * 1000 + this.CMaterial.CSence.FPS - 1) / this.CMaterial.CSence.FPS;
                ModuleCreator.TimeLineCreator.Instance.CreateTweenFrame(eTweenFrame);
            }
            if (this.CKeyFrame != null && this.CKeyFrame.CTweenAnimation != null)
            {
                // The rebuild runs whenever an animation exists, so an edit to a stored frame also
                // refreshes the interpolated frames around it.
                this.CKeyFrame.CTweenAnimation.ResetCTweenFrame();
            }
            return eTweenFrame;
        }
    }
}
