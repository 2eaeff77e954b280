/*
 * Builds the full per-frame list of a tween animation from its start frame and stored tween
 * frames. LoadFromETweenAnimation wraps the entity, takes the last frame index from the key
 * frame's EndTime and the scene FPS, and calls ResetCTweenFrame. That method gives CTweenFrames
 * one entry per time index. Each entry is the stored frame on that index, or a frame interpolated
 * between its stored neighbours or copied from the last one. ResetCTweenFrame is rerun after
 * stored frames change so the computed ones follow.
 */
using System.Collections.Generic;
using System.Linq;

namespace MMCanvasV2Module
{
    /// <summary>
    /// 补间动画
    /// </summary>
    public class CTweenAnimation
    {
        /// <summary>
        /// 实体化类对象，用于与数据库交互
        /// </summary>
        internal GlobalPublic.ETweenAnimation eTweenAnimation;

        /// <summary>
        /// 表示开始帧对用的补间帧对象
        /// </summary>
        private CTweenFrame startCTweenFrame = new CTweenFrame();

        /// <summary>
        /// 表示开始帧对用的补间帧对象
        /// </summary>
        public CTweenFrame StartCTweenFrame
        {
            get { return startCTweenFrame; }
        }

        /// <summary>
        /// 用于保存当前补间动画中的补间帧的集合
        /// </summary>
        private CTweenFrameCollection cTweenFrames;

        /// <summary>
        /// 用于保存当前补间动画中的补间帧的集合
        /// </summary>
        public CTweenFrameCollection CTweenFrames
        {
            get { return cTweenFrames; }
        }

        /// <summary>
        /// 从实体化类转化为CTweenAnimation对象
        /// </summary>
        /// <param name="eTweenAnimation"></param>
        /// <returns></returns>
        public static CTweenAnimation LoadFromETweenAnimation(GlobalPublic.ETweenAnimation eTweenAnimation)
        {
            if (eTweenAnimation == null)
            {
                return null;
            }
            CTweenAnimation returnValue = new CTweenAnimation();
            returnValue.eTweenAnimation = eTweenAnimation;
            // The start frame keeps the same CTweenFrame object across rebuilds; only its entity
            // is attached here.
            returnValue.startCTweenFrame.eTweenFrame = eTweenAnimation.StartTweenFrame;
            returnValue.startCTweenFrame.CTweenAnimation = returnValue;
            // EndTime in milliseconds becomes a zero-based frame index by integer division;
            // EndTime 2000 at FPS 24 gives 48 - 1 = 47.
            returnValue.endIndex = eTweenAnimation.KeyFrame.EndTime * eTweenAnimation.KeyFrame.Material.Sence.FPS / 1000 - 1;
            returnValue.ResetCTweenFrame();
            return returnValue;
        }

        public CTweenAnimation()
        {
            this.cTweenFrames = new CTweenFrameCollection(this);
        }
        /// <summary>
        /// 创建补间帧
        /// </summary>
        public void CreateCTweenFrame()
        {

        }

        /// <summary>
        /// 补间动画的结束帧时间序号
        /// </summary>
        private int endIndex;

        /// <summary>
        /// 重置补间动画
        /// </summary>
        public void ResetCTweenFrame()
        {
            // Computed frames are not saved anywhere, so clearing discards them; only the start
            // frame and entity-backed frames feed the rebuild.
            this.CTweenFrames.Clear();
            List<CTweenFrame> cTweenFrames = new List<CTweenFrame>();

            // 先添加起始补间帧
            cTweenFrames.Add(this.startCTweenFrame);

            foreach (GlobalPublic.ETweenFrame eTweenFrame in this.eTweenAnimation.TweenFrames)
            {
                // 再添加实体补间帧
                CTweenFrame cTweenFrame = CTweenFrame.LoadFromETweenFrame(eTweenFrame);
                cTweenFrame.CTweenAnimation = this;
                cTweenFrames.Add(cTweenFrame);
            }

            // Covers time indexes from the start frame to endIndex inclusive, so position k holds
            // index start + k; if endIndex is below the start index the list stays empty.
            for (int i = this.StartCTweenFrame.TimeIndex; i <= this.endIndex; i++)
            {
                // When two frames share an index, the stable OrderBy keeps list order, so the
                // start frame wins over an entity frame at the same index.
                CTweenFrame storedCTweenFrame = cTweenFrames.OrderBy(c => c.TimeIndex).FirstOrDefault(c => c.TimeIndex == i);
                if (storedCTweenFrame != null)
                {
                    this.CTweenFrames.Add(storedCTweenFrame);
                    continue;
                }
                // The first iteration matches the start frame, so every later i has the start
                // frame below it and lastCTweenFrame is not null there.
                CTweenFrame lastCTweenFrame = cTweenFrames.OrderBy(c => c.TimeIndex).LastOrDefault(c => c.TimeIndex < i);
                CTweenFrame nextCTweenFrame = cTweenFrames.OrderBy(c => c.TimeIndex).FirstOrDefault(c => c.TimeIndex > i);
                CTweenFrame newCTweenFrame = new CTweenFrame() { CTweenAnimation = this };
                // Past the last stored frame, values are held at that frame's values.
                if (nextCTweenFrame == null)
                {
                    newCTweenFrame.X = lastCTweenFrame.X;
                    newCTweenFrame.Y = lastCTweenFrame.Y;
                    newCTweenFrame.Width = lastCTweenFrame.Width;
                    newCTweenFrame.Height = lastCTweenFrame.Height;
                    newCTweenFrame.Opacity = lastCTweenFrame.Opacity;
                    newCTweenFrame.TimePoint = lastCTweenFrame.TimePoint;
                }
                else
                {
                    // Linear interpolation, truncated toward zero by the cast: last at index 0
                    // with X 100 and next at index 10 with X 200 give, for i 4, a fraction 0.4 and
                    // X = 100 - 0.4 * (100 - 200) = 140.
                    newCTweenFrame.X = (int)(lastCTweenFrame.X - (float)(lastCTweenFrame.TimeIndex - i) / (lastCTweenFrame.TimeIndex - nextCTweenFrame.TimeIndex) * (lastCTweenFrame.X - nextCTweenFrame.X));
                    newCTweenFrame.Y = (int)(lastCTweenFrame.Y - (float)(lastCTweenFrame.TimeIndex - i) / (lastCTweenFrame.TimeIndex - nextCTweenFrame.TimeIndex) * (lastCTweenFrame.Y - nextCTweenFrame.Y));
                    newCTweenFrame.Width = (int)(lastCTweenFrame.Width - (float)(lastCTweenFrame.TimeIndex - i) / (lastCTweenFrame.TimeIndex - nextCTweenFrame.TimeIndex) * (lastCTweenFrame.Width - nextCTweenFrame.Width));
                    newCTweenFrame.Height = (int)(lastCTweenFrame.Height - (float)(lastCTweenFrame.TimeIndex - i) / (lastCTweenFrame.TimeIndex - nextCTweenFrame.TimeIndex) * (lastCTweenFrame.Height - nextCTweenFrame.Height));
                    newCTweenFrame.Opacity = (int)(lastCTweenFrame.Opacity - (float)(lastCTweenFrame.TimeIndex - i) / (lastCTweenFrame.TimeIndex - nextCTweenFrame.TimeIndex) * (lastCTweenFrame.Opacity - nextCTweenFrame.Opacity));
                    newCTweenFrame.TimePoint = (int)(lastCTweenFrame.TimePoint - (float)(lastCTweenFrame.TimeIndex - i) / (lastCTweenFrame.TimeIndex - nextCTweenFrame.TimeIndex) * (lastCTweenFrame.TimePoint - nextCTweenFrame.TimePoint));
                }
                this.CTweenFrames.Add(newCTweenFrame);
            }
        }

        public class CTweenFrameCollection : GlobalPublic.ItemCollection<CTweenAnimation, CTweenFrame>
        {
            public CTweenFrameCollection(CTweenAnimation owner)
                : base(owner)
            { }
            public override int Add(CTweenFrame item)
            {
                // The owner must be set because TimeIndex reads the scene FPS through it.
                item.CTweenAnimation = this.owner;
                return base.Add(item);
            }
        }
    }
}
