/*
 * Holds a scene's materials and its combined frames, and binds both to a Canvas. LoadFromESence
 * wraps each stored EMaterial and adds it through CMaterialCollection, which keeps the canvas's
 * EditablePictures list in step with the materials. CFrameCollection builds one CFrame per frame
 * position. Each gathers, from every material, its material frame at that position or an empty
 * placeholder. Canvas must be assigned before materials are loaded, added, removed or cleared,
 * because each of those touches the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MMCanvasV2Module
{
    /// <summary>
    /// 场景
    /// </summary>
    public class CSence
    {
        /// <summary>
        /// 实体类对象，用于与数据库交互
        /// </summary>
        internal GlobalPublic.ESence eSence;
        /// <summary>
        /// 表示场景的素材
        /// </summary>
        private CMaterialCollection cMaterials;

        /// <summary>
        /// 表示场景的素材
        /// </summary>
        public CMaterialCollection CMaterials
        {
            get { return cMaterials; }
        }

        /// <summary>
        /// 场景帧帧率
        /// </summary>
        public int FPS
        {
            get
            {
                // Reads and writes go straight to the entity, so FPS is usable only after
                // LoadFromESence has stored one.
                return eSence.FPS;
            }
            set
            {
                eSence.FPS = value;
            }
        }
        /// <summary>
        /// 关键帧
        /// </summary>
        private CFrameCollection cFrames;
        /// <summary>
        /// 关键帧
        /// </summary>
        public CFrameCollection CFrames
        {
            get { return cFrames; }
        }

        /// <summary>
        /// 表示当前场景对应的画布
        /// </summary>
        public Canvas Canvas { get; set; }

        /// <summary>
        /// 从实体化类转化为CSence对象
        /// </summary>
        /// <param name="eSence"></param>
        public void LoadFromESence(GlobalPublic.ESence eSence)
        {
            // Clearing first also empties the canvas's picture list, so the previous scene's
            // pictures do not stay on the canvas.
            CMaterials.Clear();
            if (eSence == null)
            {
                // A null entity only empties the scene and unbinds the canvas image and scene.
                this.Canvas.SenceImage = null;
                this.Canvas.CSence = null;
                return;
            }
            System.Diagnostics.Debug.Assert(eSence!=null);
            this.eSence = eSence;
            this.Canvas.SenceImage = eSence.Image;
            this.Canvas.CSence = this;
            foreach (GlobalPublic.EMaterial eMaterial in this.eSence.Materials)
            {
                CMaterials.Add(CMaterial.LoadFromEMaterial(eMaterial));
            }
        }

        public CSence()
        {
            // Both collections receive this scene as owner; their Add and Clear overrides reach
            // the Canvas through it.
            this.cMaterials = new CMaterialCollection(this);
            this.cFrames = new CFrameCollection(this);
        }

        public class CMaterialCollection : GlobalPublic.ItemCollection<CSence, CMaterial>
        {
            public CMaterialCollection(CSence owner)
                : base(owner)
            { }
            public override int Add(CMaterial item)
            {
                // The back reference and canvas picture are set before the base Add, so the
                // material is on the canvas by the time it is in the collection.
                item.CSence = this.owner;
                this.owner.Canvas.EditablePictures.Add(item.EditablePicture);
                return base.Add(item);
            }
            public override void Remove(CMaterial value)
            {
                this.owner.Canvas.EditablePictures.Remove(value.EditablePicture);
                base.Remove(value);
            }
            public override void RemoveAt(int index)
            {
                // Routed through Remove so the material's picture also leaves the canvas.
                this.Remove(this[index]);
            }
            public override void Clear()
            {
                // This empties the whole canvas picture list, including pictures not added through
                // this collection.
                this.owner.Canvas.EditablePictures.Clear();
                base.Clear();
            }
        }

        public class CFrameCollection : GlobalPublic.ItemCollection<CSence, CFrame>
        {
            public CFrameCollection(CSence owner)
                : base(owner)
            { }
            public override int Add(CFrame item)
            {
                item.CSence = this.owner;
                int returnValue = base.Add(item);
                // ZIndex is set to the value the base Add returns.
                item.ZIndex = returnValue;
                return returnValue;
            }

            public void CreateNew()
            {
                // Each call appends CFrameCount frames. A material with fewer frames contributes a
                // new blank CMaterialFrame with no key frame, which reports zero size and is not
                // visible. For example, materials with 5, 8 and 2 frames yield 8 frames of 3
                // material frames each.
                for (int i = 0; i < this.CFrameCount; i++)
                {
                    CFrame newCFrame = new CFrame();
                    foreach (CMaterial cMaterial in this.owner.CMaterials)
                    {
                        if (i < cMaterial.CMaterialFrames.Count)
                        {
                            newCFrame.CMaterialFrames.Add(cMaterial.CMaterialFrames[i]);
                        }
                        else
                        {
                            CMaterialFrame cMaterialFrame = new CMaterialFrame();
                            cMaterialFrame.CMaterial = cMaterial;
                            newCFrame.CMaterialFrames.Add(cMaterialFrame);
                        }
                    }
                    this.Add(newCFrame);
                }
            }

            public override CFrame this[int index]
            {
                get
                {
                    // An index past the end returns a new blank frame built from the current
                    // materials; it is not added, so changes to it are not kept in the collection.
                    if (index < Count)
                    {
                        return base[index];
                    }
                    else
                    {
                        CFrame newCFrame = new CFrame();
                        newCFrame.CSence = this.owner;
                        foreach (CMaterial cMaterial in owner.CMaterials)
                        {
                            CMaterialFrame cMaterialFrame = new CMaterialFrame();
                            cMaterialFrame.CMaterial = cMaterial;
                            newCFrame.CMaterialFrames.Add(cMaterialFrame);
                        }
                        return newCFrame;
                    }
                }
                set { base[index] = value; }
            }

            /// <summary>
            /// 获取当前场景的总关键帧数量
            /// </summary>
            private int CFrameCount
            {
                get
                {
                    // The empty check is needed because Max throws on an empty sequence.
                    if (this.owner.CMaterials.Count == 0)
                    {
                        return 0;
                    }
                    return this.owner.CMaterials.OfType<CMaterial>().Max(m => m.CMaterialFrames.Count);
                }
            }

            /// <summary>
            /// 刷新
            /// </summary>
            internal void RefreshCFrame()
            {
                // Material frames are regenerated and each key frame reset before CreateNew, which
                // reads the resulting material frame counts.
                this.Clear();
                foreach (CMaterial cMaterial in this.owner.CMaterials)
                {
                    cMaterial.CMaterialFrames.RefreshCMaterialFrame();
                    foreach (CKeyFrame cKeyFrame in cMaterial.CKeyFrames)
                    {
                        cKeyFrame.ResetCMaterialFrame();
                    }
                }
                // After Clear, Count is 0, so one CreateNew call brings Count up to CFrameCount
                // and ends the loop; with no materials the loop does not run.
                while (this.CFrameCount > this.Count)
                {
                    this.CreateNew();
                }
            }
        }
    }
}
