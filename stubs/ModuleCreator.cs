// Stand-in for the authoring program's other modules (properties window, time line, scene list),
// which are not rebuilt: the properties window is a plain tool window, the other two only write
// what they were handed to standard output.
using System;
using System.Windows.Forms;

namespace ModuleCreator
{
    public class PropertiesCreator
    {
        public static readonly PropertiesCreator Instance = new PropertiesCreator();
        private Form propertiesForm;
        private FlowLayoutPanel panel;

        /// <summary>
        /// 在属性窗口中显示控件；窗口在第一次使用时创建，每个控件只加入一次
        /// </summary>
        public void CreatePropertiesControl(Control control)
        {
            if (this.propertiesForm == null)
            {
                this.panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
                this.propertiesForm = new Form { Text = "Properties", FormBorderStyle = FormBorderStyle.SizableToolWindow, Width = 240, Height = 200, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual };
                this.propertiesForm.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Right - this.propertiesForm.Width, 0);
                this.propertiesForm.Controls.Add(this.panel);
                // Closing only hides the window, so the editors in it stay usable.
                this.propertiesForm.FormClosing += (sender, e) => { e.Cancel = true; this.propertiesForm.Hide(); };
            }
            if (control.Parent != this.panel)
            {
                this.panel.Controls.Add(control);
            }
            this.propertiesForm.Show();
        }
    }

    public class TimeLineCreator
    {
        public static readonly TimeLineCreator Instance = new TimeLineCreator();

        public void CreateTweenFrame(GlobalPublic.ETweenFrame eTweenFrame)
        {
            Console.WriteLine("TimeLineCreator.CreateTweenFrame: ZIndex {0}, TimePoint {1}, X {2}, Y {3}, Width {4}, Height {5}, Opacity {6}",
                eTweenFrame.ZIndex, eTweenFrame.TimePoint, eTweenFrame.X, eTweenFrame.Y, eTweenFrame.Width, eTweenFrame.Height, eTweenFrame.Opacity);
        }
    }

    public class SenceCreator
    {
        public static readonly SenceCreator Instance = new SenceCreator();

        public void RefreshSenceThumbnail(GlobalPublic.ESence eSence)
        {
            Console.WriteLine("SenceCreator.RefreshSenceThumbnail: scene with {0} materials", eSence.Materials.Count);
        }
    }
}
