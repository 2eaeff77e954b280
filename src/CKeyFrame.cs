/*
 * Wraps a key-frame entity for the canvas. Position, size and opacity read and write straight
 * through to the entity. Start and end times in milliseconds become frame indexes at the scene's
 * frame rate. Once the key frame is loaded and added to a material, ResetCMaterialFrame marks that
 * material's frames in its range as belonging to it. This only works for frames the material has
 * already built.
 */
namespace MMCanvasV2Module
{
    /// <summary>
    /// 关键帧
    /// </summary>
    public class CKeyFrame
    {
        /// <summary>
        /// 实体类对象，用于与数据库交互
        /// </summary>
        internal GlobalPublic.EKeyFrame eKeyFrame;

        /// <summary>
        /// 所属素材
        /// </summary>
        public CMaterial CMaterial { get; set; }

        /// <summary>
        /// 关键帧的补间动画，没有补间时为null
        /// </summary>
        public CTweenAnimation CTweenAnimation { get; set; }

        /// <summary>
        /// 关键帧的横坐标
        /// </summary>
        public int X
        {
            get { return this.eKeyFrame.X; }
            set { this.eKeyFrame.X = value; }
        }

        /// <summary>
        /// 关键帧的纵坐标
        /// </summary>
        public int Y
        {
            get { return this.eKeyFrame.Y; }
            set { this.eKeyFrame.Y = value; }
        }

        /// <summary>
        /// 关键帧的宽度
        /// </summary>
        public int Width
        {
            get { return this.eKeyFrame.Width; }
            set { this.eKeyFrame.Width = value; }
        }

        /// <summary>
        /// 关键帧的高度
        /// </summary>
        public int Height
        {
            get { return this.eKeyFrame.Height; }
            set { this.eKeyFrame.Height = value; }
        }

        /// <summary>
        /// 关键帧的不透明度，从0-255
        /// </summary>
        public int Opacity
        {
            get { return this.eKeyFrame.Opacity; }
            set { this.eKeyFrame.Opacity = value; }
        }

        /// <summary>
        /// 关键帧的开始帧序号，由开始时间（毫秒）按场景帧率换算
        /// </summary>
        public int StartIndex
        {
            // The time is multiplied before dividing, so only the final result is truncated. At 25
            // FPS, 1000 ms gives 25000 / 1000 = 25, and 30 ms gives 750 / 1000 = 0.
            // eKeyFrame.Material and its Sence must be set, or this throws NullReferenceException.
            get { return this.eKeyFrame.StartTime * this.eKeyFrame.Material.Sence.FPS / 1000; }
        }

        /// <summary>
        /// 关键帧的最后一帧序号，由结束时间（毫秒）按场景帧率换算
        /// </summary>
        internal int EndIndex
        {
            // EndTime is exclusive: the frame that begins at EndTime is not part of this key
            // frame. At 25 FPS, 2000 ms gives 50 - 1 = 49. If EndTime converts to the same index
            // as StartTime, EndIndex is below StartIndex and ResetCMaterialFrame marks nothing.
            get { return this.eKeyFrame.EndTime * this.eKeyFrame.Material.Sence.FPS / 1000 - 1; }
        }

        /// <summary>
        /// 从实体化类转化为CKeyFrame对象
        /// </summary>
        /// <param name="eKeyFrame"></param>
        /// <returns></returns>
        public static CKeyFrame LoadFromEKeyFrame(GlobalPublic.EKeyFrame eKeyFrame)
        {
            CKeyFrame returnValue = new CKeyFrame();
            returnValue.eKeyFrame = eKeyFrame;
            // CMaterial is not set here. CMaterial.CKeyFrameCollection.Add sets it, and
            // ResetCMaterialFrame depends on it.
            returnValue.CTweenAnimation = CTweenAnimation.LoadFromETweenAnimation(eKeyFrame.TweenAnimation);
            return returnValue;
        }

        /// <summary>
        /// 重置素材帧：把本关键帧设为其所属素材从开始帧到最后一帧的素材帧的关键帧
        /// </summary>
        public void ResetCMaterialFrame()
        {
            // Both ends are inclusive. When key frames overlap, the one reset last owns the shared
            // frames. Every index up to EndIndex must already exist in CMaterialFrames, which
            // RefreshCMaterialFrame builds up to the largest EndIndex.
            for (int i = this.StartIndex; i <= this.EndIndex; i++)
            {
                this.CMaterial.CMaterialFrames[i].CKeyFrame = this;
            }
        }
    }
}
