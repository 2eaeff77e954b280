/*
 * Holds one frame of a scene: its index in the scene and, for each scene material, that material's
 * frame at this index, kept in a collection bound to this frame. Canvas.ShowCFrame hands entry i
 * to the scene's material i, so entries must follow scene material order and cover every material.
 */
namespace MMCanvasV2Module
{
    /// <summary>
    /// 帧：场景在某个帧序号上每个素材的素材帧
    /// </summary>
    public class CFrame
    {
        /// <summary>
        /// 所属场景
        /// </summary>
        public CSence CSence { get; set; }

        /// <summary>
        /// 帧在场景中的序号
        /// </summary>
        public int ZIndex { get; set; }

        /// <summary>
        /// 本帧的素材帧，按场景素材的顺序
        /// </summary>
        private CMaterialFrameCollection cMaterialFrames;

        /// <summary>
        /// 本帧的素材帧，按场景素材的顺序
        /// </summary>
        public CMaterialFrameCollection CMaterialFrames
        {
            get { return cMaterialFrames; }
        }

        public CFrame()
        {
            // The collection is created in the constructor because its owner is this instance, and
            // a field initializer cannot refer to this.
            this.cMaterialFrames = new CMaterialFrameCollection(this);
        }

        public class CMaterialFrameCollection : GlobalPublic.ItemCollection<CFrame, CMaterialFrame>
        {
            public CMaterialFrameCollection(CFrame owner)
                : base(owner)
            { }
        }
    }
}
