/*
 * Shows a scene on a form. It paints the scene image as background and then lets the base
 * container paint its windowless controls over it. Showing a frame rebuilds the scene's frames,
 * gives each material's editable picture its material frame for that index, and repaints. Pictures
 * added to the canvas get it as their owner.
 */
using System.Drawing;
using System.Windows.Forms;
using DirectUI.Core;

namespace MMCanvasV2Module
{
    /// <summary>
    /// 画布：宿主程序放入窗口的控件，以场景图片为背景，一次显示场景的一帧
    /// </summary>
    public class Canvas : DUIContainer
    {
        /// <summary>
        /// 场景图片
        /// </summary>
        private Image senceImage;

        /// <summary>
        /// 场景图片，以原始大小绘制在左上角作为背景
        /// </summary>
        public Image SenceImage
        {
            get { return senceImage; }
            set
            {
                senceImage = value;
                // Invalidate queues a repaint, so the new background shows on the next paint
                // rather than at once.
                this.Invalidate();
            }
        }

        /// <summary>
        /// 画布当前的场景
        /// </summary>
        public CSence CSence { get; set; }

        /// <summary>
        /// 画布上的可编辑图片
        /// </summary>
        public DUIControlCollection EditablePictures
        {
            // This is the container's own collection, not a filtered view. It can hold controls
            // that are not EditablePicture, and those get no Owner.
            get { return this.DUIControls; }
        }

        /// <summary>
        /// 加入画布的图片以本画布为所有者
        /// </summary>
        /// <param name="control"></param>
        protected override void OnDUIControlAdded(DUIEditableControl control)
        {
            EditablePicture editablePicture = control as EditablePicture;
            if (editablePicture != null)
            {
                editablePicture.Owner = this;
            }
        }

        /// <summary>
        /// 显示场景的第index帧：重建场景的帧，把每个素材的素材帧交给它的图片，然后重绘
        /// </summary>
        /// <param name="index"></param>
        public void ShowCFrame(int index)
        {
            // Without a scene, showing a frame does nothing, not even a repaint.
            if (this.CSence == null)
            {
                return;
            }
            // The scene's frames are rebuilt on every call, before the index is looked up.
            this.CSence.CFrames.RefreshCFrame();
            CFrame cFrame = this.CSence.CFrames[index];
            // Material i receives material frame i of the chosen frame, so the frame needs at
            // least as many material frames as the scene has materials, in the same order.
            for (int i = 0; i < this.CSence.CMaterials.Count; i++)
            {
                this.CSence.CMaterials[i].EditablePicture.CMaterialFrame = cFrame.CMaterialFrames[i];
            }
            this.Invalidate();
        }

        /// <summary>
        /// 先绘制场景图片，再绘制图片
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.SenceImage != null)
            {
                // Drawn at native size at the top-left corner, not scaled to the control.
                // base.OnPaint runs after this, so the pictures are painted over the background.
                e.Graphics.DrawImage(this.SenceImage, 0, 0, this.SenceImage.Width, this.SenceImage.Height);
            }
            base.OnPaint(e);
        }
    }
}
