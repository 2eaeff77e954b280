/*
 * Shows one material's image on the canvas as a movable, resizable control and writes edits back
 * to the material frame it displays. Setting CMaterialFrame copies the frame's values into the
 * control. A finished left-button drag, or a change from the bounds or opacity editor, goes
 * through EditablePictureChanged. That method writes the values back, saves the tween frame
 * through ResetCMaterialFrame and resyncs the editors. The two editors are static and shared by
 * every picture, and only the focused picture is subscribed to their events. A right-button drag
 * during a tween moves every stored frame of the animation by the same offset.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using DirectUI.Core;
using Common;
using CustomControl;

namespace MMCanvasV2Module
{
    /// <summary>
    /// 可编辑图片控件。
    /// 本控件只用于调节图片的X、Y坐标、宽度、高度与不透明度。
    /// 控件大小变化时，对应的图片的坐标和大小都会发生变化；
    /// 控件不透明度变化后，对应的图片的透明度也会发生变化；
    /// </summary>
    public class EditablePicture : DUIEditableControl
    {
        #region 待编辑区域编辑控件
        /// <summary>
        /// 不透明度编辑控件
        /// </summary>
        private static OpacityEditor opacityEditor = new OpacityEditor();
        /// <summary>
        /// 边界编辑控件
        /// </summary>
        private static BoundsEditor boundsEditor = new BoundsEditor();
        #endregion


        /// <summary>
        /// 返回一个值，指示本控件是否支持鼠标穿透。鼠标穿透是指当本控件焦点属性为false时（即未被选中），
        /// 如果发生了鼠标操作，此操作可以被下一个控件接收。
        /// </summary>
        public override bool CanMouseThrough
        {
            get { return true; }
        }

        /// <summary>
        /// 控件宽度。
        /// </summary>
        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        /// <summary>
        /// 表示控件的最小宽度
        /// </summary>
        public override int? MinWidth
        {
            get
            {
                return 16;
            }
        }

        /// <summary>
        /// 表示控件的最小高度
        /// </summary>
        public override int? MinHeight
        {
            get
            {
                return 16;
            }
        }

        /// <summary>
        /// 表示当前待编辑区域对用的对象提供者
        /// </summary>
        internal Canvas Owner { get; set; }

        /// <summary>
        /// 表示可编辑素材图片对应的实体化素材对象
        /// </summary>
        internal CMaterial CMaterial { get; set; }

        /// <summary>
        /// 可编辑素材图片
        /// </summary>
        public Image Image
        {
            // The image comes from the bound material, so CMaterial must be set before painting.
            get { return this.CMaterial.Image; }
        }

        /// <summary>
        /// 用于保存当前的素材帧
        /// </summary>
        private CMaterialFrame cMaterialFrame;

        /// <summary>
        /// 用于存储上一个显示位置
        /// </summary>
        private Rectangle lastBounds = Rectangle.Empty;

        /// <summary>
        /// 用于获取或设置当前的素材帧
        /// </summary>
        public CMaterialFrame CMaterialFrame
        {
            get
            {
                return cMaterialFrame;
            }
            set
            {
                // Copies the frame's values into the control; the control does not follow later
                // frame changes until set again. The shown bounds become the last written ones.
                this.cMaterialFrame = value;
                this.X = cMaterialFrame.X;
                this.Y = cMaterialFrame.Y;
                this.Width = cMaterialFrame.Width;
                this.Height = cMaterialFrame.Height;
                this.Opacity = cMaterialFrame.Opacity;
                // Visibility follows the key frame's material; a frame with no key frame hides the
                // control.
                this.Visible = cMaterialFrame.Visible;
                this.lastBounds = this.Bounds;
            }
        }

        /// <summary>
        /// 透明度
        /// </summary>
        private int opacity = 255;

        /// <summary>
        /// 透明度
        /// </summary>
        public int Opacity
        {
            get { return opacity; }
            set
            {
                opacity = value;
                // Only repaints; the material frame is not updated until EditablePictureChanged
                // runs.
                Invalidate();
            }
        }

        /// <summary>
        /// 初始化EditablePicture对象
        /// </summary>
        public EditablePicture()
        {
            // A new picture is empty, fully opaque and has a transparent background until a
            // material frame is assigned.
            X = 0;
            Y = 0;
            Width = 0;
            Height = 0;
            this.Opacity = 255;
            BackColor = Color.Transparent;
        }

        /// <summary>
        /// 鼠标移动响应事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseMove(MouseEventArgs e)
        {
            // The position is captured before the base handler moves the control, so the
            // difference afterwards is the drag offset.
            int x = this.X;
            int y = this.Y;

            base.OnMouseMove(e);

            // 鼠标按下
            if (e.Button == MouseButtons.Right && this.CMaterialFrame.CKeyFrame.CTweenAnimation != null)
            {
                // During a tween, a right-button drag shifts the start entity and every stored
                // tween frame by the same offset, then rebuilds, moving the whole motion path;
                // moving from X 50 to 53 adds 3 to every stored X. This needs the frame to have a
                // key frame.
                GlobalPublic.ETweenFrame eTweenFrame = this.CMaterialFrame.CKeyFrame.CTweenAnimation.eTweenAnimation.StartTweenFrame;
                eTweenFrame.X += this.X - x;
                eTweenFrame.Y += this.Y - y;
                foreach (GlobalPublic.ETweenFrame tweenFrame in this.CMaterialFrame.CKeyFrame.CTweenAnimation.eTweenAnimation.TweenFrames)
                {
                    tweenFrame.X += this.X - x;
                    tweenFrame.Y += this.Y - y;
                }
                this.CMaterialFrame.CKeyFrame.CTweenAnimation.ResetCTweenFrame();
                // A later left-button release then sees no change and does not write this position
                // into the material frame.
                this.lastBounds = this.Bounds;
            }
        }

        /// <summary>
        /// 鼠标松开响应事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseUp(MouseEventArgs e)
        {
            // Only a left-button release that moved or resized the control commits; a plain click
            // leaves the frame untouched.
            if (e.Button == MouseButtons.Left && this.lastBounds != this.Bounds)
            {
                this.lastBounds = this.Bounds;
                // 本对象位置发生变化的事件
                this.EditablePictureChanged();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// 获得焦点
        /// </summary>
        /// <param name="e"></param>
        public override void OnGotFocus(EventArgs e)
        {
            TopMost = true;
            Invalidate();
            base.OnGotFocus(e);
            // The shared editors are shown for this picture and loaded with its values before its
            // handlers are subscribed.
            ModuleCreator.PropertiesCreator.Instance.CreatePropertiesControl(opacityEditor);
            ModuleCreator.PropertiesCreator.Instance.CreatePropertiesControl(boundsEditor);
            opacityEditor.Opacity = this.Opacity;
            boundsEditor.Bounds = this.Bounds;
            opacityEditor.OpacityChanged += opacityEditor_OpacityChanged;
            boundsEditor.BoundsChanged += boundsEditor_BoundsChanged;

        }

        /// <summary>
        /// 失去焦点
        /// </summary>
        /// <param name="e"></param>
        public override void OnLostFocus(EventArgs e)
        {
            TopMost = false;
            Invalidate();
            base.OnLostFocus(e);

            // Unsubscribing keeps the shared editors from changing a picture that is no longer
            // selected.
            opacityEditor.OpacityChanged -= opacityEditor_OpacityChanged;
            boundsEditor.BoundsChanged -= boundsEditor_BoundsChanged;
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="e"></param>
        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // If any picture on the canvas is focused, the focused one draws at its own opacity
            // and the rest at a fixed 120/255, about 47 percent; with none focused, each draws at
            // its own opacity. Opacity 128 becomes 128 / 255.0, about 0.5.
            try
            {
                // 如果存在其他区域获得焦点
                if (this.Owner.EditablePictures.OfType<EditablePicture>().ToList().Exists(m => m.Focused == true))
                {
                    // 如果本区域获得了焦点
                    if (Focused == true)
                    {
                        if (Image != null)
                        {
                            Common.Tools.DrawImage(e.Graphics, Image, e.ClipRectangle, this.Opacity / 255.0);
                        }
                    }
                    // 如果本区域失去了焦点
                    else
                    {
                        if (Image != null)
                        {
                            Common.Tools.DrawImage(e.Graphics, Image, e.ClipRectangle, (double)120 / 255);
                        }
                    }
                }
                // 如果没有其他区域获得焦点
                else
                {
                    if (Image != null)
                    {
                        Common.Tools.DrawImage(e.Graphics, Image, e.ClipRectangle, this.Opacity / 255.0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so later paints still run.
                Common.Log.ErrorMessage("绘图错误，发生在EditablePicture的OnPaint函数：" + ex.Message);
            }
        }

        /// <summary>
        /// 返回一个值，指示本控件当前是否允许编边距。
        /// </summary>
        public override EffectMargin CanEffectMargin
        {
            get
            {
                // A focused picture allows all four edges to be dragged; an unfocused one returns
                // only Inner.
                if (Focused)
                {
                    return EffectMargin.Left | EffectMargin.Right | EffectMargin.Top | EffectMargin.Bottom;
                }
                return EffectMargin.Inner;
            }
        }

        /// <summary>
        /// 绘制边框使用蓝色画笔
        /// </summary>
        /// <param name="e"></param>
        protected override void DrawBounds(PaintEventArgs e)
        {
            if (Focused == false)
            {
                // An unfocused picture gets a light sky blue outline instead of the base frame.
                e.Graphics.DrawRectangle(Pens.LightSkyBlue, e.ClipRectangle);
                return;
            }
            base.DrawBounds(e);
        }

        /// <summary>
        /// 绘制顶点。
        /// </summary>
        /// <param name="e"></param>
        protected override void DrawVertex(PaintEventArgs e)
        {
            if (Focused == false)
            {
                // Vertex handles are drawn only on the focused picture.
                return;
            }
            base.DrawVertex(e);
        }

        /// <summary>
        /// 绘制中心。
        /// </summary>
        /// <param name="e"></param>
        protected override void DrawCenter(PaintEventArgs e)
        { }

        /// <summary>
        /// 可编辑区域位置发生变化
        /// </summary>
        internal void EditablePictureChanged()
        {
            // Without a material frame nothing is written, saved or refreshed.
            if (this.CMaterialFrame != null)
            {
                // Each setter routes to the key frame or the current tween frame. These writes
                // must come before ResetCMaterialFrame, which saves a computed tween frame as an
                // entity and rebuilds the animation.
                this.CMaterialFrame.X = this.X;
                this.CMaterialFrame.Y = this.Y;
                this.CMaterialFrame.Width = this.Width;
                this.CMaterialFrame.Height = this.Height;
                this.CMaterialFrame.Opacity = this.Opacity;
                this.lastBounds = this.Bounds;
                this.CMaterialFrame.ResetCMaterialFrame();

                // The scene thumbnail is refreshed only for the frame at ZIndex 0.
                if (this.CMaterialFrame.ZIndex == 0)
                {
                    ModuleCreator.SenceCreator.Instance.RefreshSenceThumbnail(this.CMaterialFrame.CMaterial.eMaterial.Sence);
                }

                // The shared editors are resynced so they show the committed values.
                opacityEditor.Opacity = this.Opacity;
                boundsEditor.Bounds = this.Bounds;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 表示控件的显示位置
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                return base.Bounds;
            }
            set
            {
                base.Bounds = value;
            }
        }

        #region 待编辑区域边界变化后的响应事件
        /// <summary>
        /// 边界变化
        /// </summary>
        /// <param name="obj"></param>
        void boundsEditor_BoundsChanged(Rectangle obj)
        {
            // The editor's rectangle is applied first, then committed the same way as a drag.
            this.Bounds = obj;
            this.EditablePictureChanged();
        }

        /// <summary>
        /// 不透明度变化
        /// </summary>
        /// <param name="obj"></param>
        void opacityEditor_OpacityChanged(int obj)
        {
            // The new opacity is applied and committed the same way as a bounds change.
            this.Opacity = obj;
            this.EditablePictureChanged();
        }
        #endregion
    }
}
