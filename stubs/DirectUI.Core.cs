// Stand-in for the program's DirectUI.Core library: windowless controls (DUIEditableControl) that
// a host control (DUIContainer) paints, hit-tests, focuses and lets the user move and resize with
// the mouse.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DirectUI.Core
{
    /// <summary>
    /// 可编辑的边距
    /// </summary>
    [Flags]
    public enum EffectMargin
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        Inner = 16
    }

    /// <summary>
    /// 无窗口的可编辑控件：按住鼠标拖动时移动，或在按下点靠近可编辑边距时调整该边
    /// </summary>
    public class DUIEditableControl
    {
        /// <summary>
        /// 按下点距边多少像素以内时调整该边
        /// </summary>
        private const int MarginWidth = 4;
        private Rectangle bounds;
        private bool visible = true;
        private MouseButtons pressButton = MouseButtons.None;
        private Point pressPoint;
        private Rectangle pressBounds;
        private EffectMargin pressMargin;

        /// <summary>
        /// 承载本控件的宿主控件
        /// </summary>
        public DUIContainer Container { get; internal set; }

        public int X
        {
            get { return this.bounds.X; }
            set { this.bounds.X = value; this.Invalidate(); }
        }

        public int Y
        {
            get { return this.bounds.Y; }
            set { this.bounds.Y = value; this.Invalidate(); }
        }

        public virtual int Width
        {
            get { return this.bounds.Width; }
            set { this.bounds.Width = value; this.Invalidate(); }
        }

        public int Height
        {
            get { return this.bounds.Height; }
            set { this.bounds.Height = value; this.Invalidate(); }
        }

        public virtual Rectangle Bounds
        {
            get { return this.bounds; }
            set { this.bounds = value; this.Invalidate(); }
        }

        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; this.Invalidate(); }
        }

        public Color BackColor { get; set; }

        public bool Focused { get; internal set; }

        /// <summary>
        /// 为true时在其他控件之后绘制
        /// </summary>
        public bool TopMost { get; set; }

        public virtual int? MinWidth
        {
            get { return null; }
        }

        public virtual int? MinHeight
        {
            get { return null; }
        }

        /// <summary>
        /// 未获得焦点时是否把鼠标按下交给下面的控件
        /// </summary>
        public virtual bool CanMouseThrough
        {
            get { return false; }
        }

        public virtual EffectMargin CanEffectMargin
        {
            get { return EffectMargin.Left | EffectMargin.Right | EffectMargin.Top | EffectMargin.Bottom | EffectMargin.Inner; }
        }

        /// <summary>
        /// 重绘宿主控件
        /// </summary>
        public void Invalidate()
        {
            if (this.Container != null)
            {
                this.Container.Invalidate();
            }
        }

        /// <summary>
        /// 记录按下的位置；左键按在可编辑的边上时记下该边
        /// </summary>
        public virtual void OnMouseDown(MouseEventArgs e)
        {
            this.pressButton = e.Button;
            this.pressPoint = e.Location;
            this.pressBounds = this.Bounds;
            this.pressMargin = EffectMargin.None;
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            EffectMargin margin = this.CanEffectMargin;
            if ((margin & EffectMargin.Left) != 0 && e.X - this.pressBounds.Left <= MarginWidth)
            {
                this.pressMargin |= EffectMargin.Left;
            }
            else if ((margin & EffectMargin.Right) != 0 && this.pressBounds.Right - e.X <= MarginWidth)
            {
                this.pressMargin |= EffectMargin.Right;
            }
            if ((margin & EffectMargin.Top) != 0 && e.Y - this.pressBounds.Top <= MarginWidth)
            {
                this.pressMargin |= EffectMargin.Top;
            }
            else if ((margin & EffectMargin.Bottom) != 0 && this.pressBounds.Bottom - e.Y <= MarginWidth)
            {
                this.pressMargin |= EffectMargin.Bottom;
            }
        }

        /// <summary>
        /// 按住鼠标时按鼠标移动的距离移动控件或调整所按的边，不小于最小宽高
        /// </summary>
        public virtual void OnMouseMove(MouseEventArgs e)
        {
            if (this.pressButton == MouseButtons.None)
            {
                return;
            }
            int dx = e.X - this.pressPoint.X;
            int dy = e.Y - this.pressPoint.Y;
            Rectangle r = this.pressBounds;
            if (this.pressMargin == EffectMargin.None)
            {
                r.Offset(dx, dy);
            }
            int minWidth = this.MinWidth ?? 0;
            int minHeight = this.MinHeight ?? 0;
            if ((this.pressMargin & EffectMargin.Left) != 0)
            {
                r.Width = Math.Max(r.Width - dx, minWidth);
                r.X = this.pressBounds.Right - r.Width;
            }
            if ((this.pressMargin & EffectMargin.Right) != 0)
            {
                r.Width = Math.Max(r.Width + dx, minWidth);
            }
            if ((this.pressMargin & EffectMargin.Top) != 0)
            {
                r.Height = Math.Max(r.Height - dy, minHeight);
                r.Y = this.pressBounds.Bottom - r.Height;
            }
            if ((this.pressMargin & EffectMargin.Bottom) != 0)
            {
                r.Height = Math.Max(r.Height + dy, minHeight);
            }
            this.Bounds = r;
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
            this.pressButton = MouseButtons.None;
        }

        public virtual void OnGotFocus(EventArgs e)
        {
        }

        public virtual void OnLostFocus(EventArgs e)
        {
        }

        public virtual void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(this.BackColor))
            {
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
            }
        }

        protected virtual void DrawBounds(PaintEventArgs e)
        {
            e.Graphics.DrawRectangle(Pens.DodgerBlue, e.ClipRectangle);
        }

        /// <summary>
        /// 绘制四角与四边中点的八个控制点
        /// </summary>
        protected virtual void DrawVertex(PaintEventArgs e)
        {
            Rectangle r = e.ClipRectangle;
            foreach (int x in new[] { r.Left, r.Left + r.Width / 2, r.Right })
            {
                foreach (int y in new[] { r.Top, r.Top + r.Height / 2, r.Bottom })
                {
                    if (x != r.Left + r.Width / 2 || y != r.Top + r.Height / 2)
                    {
                        e.Graphics.FillRectangle(Brushes.White, x - 3, y - 3, 6, 6);
                        e.Graphics.DrawRectangle(Pens.DodgerBlue, x - 3, y - 3, 6, 6);
                    }
                }
            }
        }

        protected virtual void DrawCenter(PaintEventArgs e)
        {
            Rectangle r = e.ClipRectangle;
            Point c = new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
            e.Graphics.DrawLine(Pens.DodgerBlue, c.X - 4, c.Y, c.X + 4, c.Y);
            e.Graphics.DrawLine(Pens.DodgerBlue, c.X, c.Y - 4, c.X, c.Y + 4);
        }

        /// <summary>
        /// 在自身边界内绘制内容，再在其上绘制边框、控制点与中心
        /// </summary>
        internal void Paint(Graphics graphics)
        {
            PaintEventArgs e = new PaintEventArgs(graphics, this.Bounds);
            this.OnPaint(e);
            this.DrawBounds(e);
            this.DrawVertex(e);
            this.DrawCenter(e);
        }
    }

    /// <summary>
    /// 承载无窗口控件的宿主控件：绘制它们，并把鼠标操作与焦点分派给它们
    /// </summary>
    public class DUIContainer : UserControl
    {
        private readonly DUIControlCollection dUIControls;
        /// <summary>
        /// 接收了当前鼠标按下的控件
        /// </summary>
        private DUIEditableControl pressedControl;

        public DUIContainer()
        {
            this.dUIControls = new DUIControlCollection(this);
        }

        public DUIControlCollection DUIControls
        {
            get { return this.dUIControls; }
        }

        /// <summary>
        /// 可见控件的绘制顺序，TopMost的控件在最后
        /// </summary>
        private List<DUIEditableControl> PaintOrder
        {
            get { return this.dUIControls.Where(c => c.Visible).OrderBy(c => c.TopMost).ToList(); }
        }

        /// <summary>
        /// 控件加入本宿主之后调用
        /// </summary>
        protected internal virtual void OnDUIControlAdded(DUIEditableControl control)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (DUIEditableControl control in this.PaintOrder)
            {
                control.Paint(e.Graphics);
            }
        }

        /// <summary>
        /// 按下交给按下点处最上面的控件；未获得焦点且可穿透的控件交给下面的控件，最下面的一个接收
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            List<DUIEditableControl> under = this.PaintOrder.Where(c => c.Bounds.Contains(e.Location)).ToList();
            under.Reverse();
            DUIEditableControl target = under.FirstOrDefault(c => c.Focused || !c.CanMouseThrough) ?? under.LastOrDefault();
            this.SetFocusedControl(target);
            this.pressedControl = target;
            if (target != null)
            {
                target.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.pressedControl != null)
            {
                this.pressedControl.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            DUIEditableControl control = this.pressedControl;
            this.pressedControl = null;
            if (control != null)
            {
                control.OnMouseUp(e);
            }
        }

        /// <summary>
        /// 把焦点交给指定控件（null时没有控件获得焦点）
        /// </summary>
        internal void SetFocusedControl(DUIEditableControl target)
        {
            DUIEditableControl focused = this.dUIControls.FirstOrDefault(c => c.Focused);
            if (focused == target)
            {
                return;
            }
            if (focused != null)
            {
                focused.Focused = false;
                focused.OnLostFocus(EventArgs.Empty);
            }
            if (target != null)
            {
                target.Focused = true;
                target.OnGotFocus(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// 宿主控件中的无窗口控件；离开宿主的控件失去焦点
    /// </summary>
    public class DUIControlCollection : Collection<DUIEditableControl>
    {
        private readonly DUIContainer container;

        public DUIControlCollection(DUIContainer container)
        {
            this.container = container;
        }

        protected override void InsertItem(int index, DUIEditableControl item)
        {
            base.InsertItem(index, item);
            item.Container = this.container;
            this.container.OnDUIControlAdded(item);
            this.container.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            this.Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (DUIEditableControl item in this)
            {
                this.Detach(item);
            }
            base.ClearItems();
        }

        private void Detach(DUIEditableControl item)
        {
            if (item.Focused)
            {
                this.container.SetFocusedControl(null);
            }
            item.Container = null;
            this.container.Invalidate();
        }
    }
}
