/*
 * Wraps a material entity for the canvas. Image and visibility are read through from the entity.
 * Its key frames are loaded into a collection that sets each one's back reference. One material
 * frame per frame index is rebuilt on demand. Each material owns a single EditablePicture that
 * points back to it, and the canvas gives that picture the current material frame. A key frame's
 * ResetCMaterialFrame can only mark frames that RefreshCMaterialFrame has already built.
 */
using System.Drawing;
using System.Linq;

namespace MMCanvasV2Module
{
    /// <summary>
    /// 素材
    /// </summary>
    public class CMaterial
    {
        /// <summary>
        /// 实体类对象，用于与数据库交互
        /// </summary>
        internal GlobalPublic.EMaterial eMaterial;

        /// <summary>
        /// 所属场景
        /// </summary>
        public CSence CSence { get; set; }

        /// <summary>
        /// 素材在画布上对应的可编辑图片
        /// </summary>
        private EditablePicture editablePicture = new EditablePicture();

        /// <summary>
        /// 素材在画布上对应的可编辑图片
        /// </summary>
        public EditablePicture EditablePicture
        {
            get { return editablePicture; }
        }

        /// <summary>
        /// 素材图片
        /// </summary>
        public Image Image
        {
            get { return this.eMaterial.Image; }
        }

        /// <summary>
        /// 素材是否可见
        /// </summary>
        public bool Visible
        {
            get { return this.eMaterial.Visible; }
        }

        /// <summary>
        /// 素材的关键帧
        /// </summary>
        private CKeyFrameCollection cKeyFrames;

        /// <summary>
        /// 素材的关键帧
        /// </summary>
        public CKeyFrameCollection CKeyFrames
        {
            get { return cKeyFrames; }
        }

        /// <summary>
        /// 素材的素材帧，每个帧序号一个
        /// </summary>
        private CMaterialFrameCollection cMaterialFrames;

        /// <summary>
        /// 素材的素材帧，每个帧序号一个
        /// </summary>
        public CMaterialFrameCollection CMaterialFrames
        {
            get { return cMaterialFrames; }
        }

        /// <summary>
        /// 从实体化类转化为CMaterial对象，同时加载其关键帧
        /// </summary>
        /// <param name="eMaterial"></param>
        /// <returns></returns>
        public static CMaterial LoadFromEMaterial(GlobalPublic.EMaterial eMaterial)
        {
            // Only the entity and key frames are loaded here. CSence stays unset and no material
            // frames are built until RefreshCMaterialFrame runs.
            CMaterial returnValue = new CMaterial();
            returnValue.eMaterial = eMaterial;
            foreach (GlobalPublic.EKeyFrame eKeyFrame in eMaterial.KeyFrames)
            {
                // Adding through CKeyFrames.Add gives each key frame its CMaterial, which
                // ResetCMaterialFrame needs.
                returnValue.CKeyFrames.Add(CKeyFrame.LoadFromEKeyFrame(eKeyFrame));
            }
            return returnValue;
        }

        /// <summary>
        /// The collections are made here rather than in field initializers because they take this
        /// as their owner.
        /// </summary>
        public CMaterial()
        {
            this.editablePicture.CMaterial = this;
            this.cKeyFrames = new CKeyFrameCollection(this);
            this.cMaterialFrames = new CMaterialFrameCollection(this);
        }

        public class CKeyFrameCollection : GlobalPublic.ItemCollection<CMaterial, CKeyFrame>
        {
            public CKeyFrameCollection(CMaterial owner)
                : base(owner)
            { }
            public override int Add(CKeyFrame item)
            {
                // The back reference is set before the item is stored, so every key frame in the
                // collection knows its material. The return value is the index from the base Add.
                item.CMaterial = this.owner;
                return base.Add(item);
            }
        }

        public class CMaterialFrameCollection : GlobalPublic.ItemCollection<CMaterial, CMaterialFrame>
        {
            public CMaterialFrameCollection(CMaterial owner)
                : base(owner)
            { }

            /// <summary>
            /// 刷新：从0到关键帧的最后一帧，每个帧序号重建一个素材帧
            /// </summary>
            public void RefreshCMaterialFrame()
            {
                // Clearing first keeps repeated refreshes from appending. Material frame objects
                // from an earlier refresh are not reused.
                this.Clear();
                // The last frame index is the largest EndIndex among the key frames. With no key
                // frames, DefaultIfEmpty(-1) yields -1, so Max does not throw on an empty sequence
                // and the loop adds nothing. Key frames ending at 49 and 24 give 50 frames, 0 to
                // 49, including indexes that no key frame covers.
                int lastIndex = this.owner.CKeyFrames.Select(k => k.EndIndex).DefaultIfEmpty(-1).Max();
                for (int i = 0; i <= lastIndex; i++)
                {
                    CMaterialFrame cMaterialFrame = new CMaterialFrame();
                    cMaterialFrame.CMaterial = this.owner;
                    // ZIndex equals the frame's position in this collection, so
                    // CMaterialFrames[i].ZIndex is i.
                    cMaterialFrame.ZIndex = i;
                    this.Add(cMaterialFrame);
                }
            }
        }
    }
}
