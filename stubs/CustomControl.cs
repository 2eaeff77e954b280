// Stand-in for the program's CustomControl library: the editors that the properties window shows.
// Each raises its event when the user changes a value, not when code sets the property.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CustomControl
{
    /// <summary>
    /// 不透明度编辑控件，0到255
    /// </summary>
    public class OpacityEditor : UserControl
    {
        private readonly NumericUpDown opacityField = new NumericUpDown { Minimum = 0, Maximum = 255 };
        private bool setting;

        public event Action<int> OpacityChanged;

        public OpacityEditor()
        {
            this.Controls.Add(new Label { Text = "Opacity", AutoSize = true, Top = 4 });
            this.opacityField.Left = 60;
            this.opacityField.ValueChanged += (sender, e) =>
            {
                if (!this.setting && this.OpacityChanged != null)
                {
                    this.OpacityChanged(this.Opacity);
                }
            };
            this.Controls.Add(this.opacityField);
            this.Size = new Size(200, 28);
        }

        public int Opacity
        {
            get { return (int)this.opacityField.Value; }
            set
            {
                this.setting = true;
                this.opacityField.Value = value;
                this.setting = false;
            }
        }
    }

    /// <summary>
    /// 边界编辑控件：X、Y、宽度、高度
    /// </summary>
    public class BoundsEditor : UserControl
    {
        private readonly NumericUpDown[] fields = new NumericUpDown[4];
        private bool setting;

        public event Action<Rectangle> BoundsChanged;

        public BoundsEditor()
        {
            string[] names = { "X", "Y", "Width", "Height" };
            for (int i = 0; i < this.fields.Length; i++)
            {
                this.Controls.Add(new Label { Text = names[i], AutoSize = true, Top = 4 + i * 28 });
                this.fields[i] = new NumericUpDown { Minimum = i < 2 ? -10000 : 0, Maximum = 10000, Left = 60, Top = i * 28 };
                this.fields[i].ValueChanged += (sender, e) =>
                {
                    if (!this.setting && this.BoundsChanged != null)
                    {
                        this.BoundsChanged(this.Bounds);
                    }
                };
                this.Controls.Add(this.fields[i]);
            }
            this.Size = new Size(200, 112);
        }

        public new Rectangle Bounds
        {
            get { return new Rectangle((int)this.fields[0].Value, (int)this.fields[1].Value, (int)this.fields[2].Value, (int)this.fields[3].Value); }
            set
            {
                this.setting = true;
                this.fields[0].Value = value.X;
                this.fields[1].Value = value.Y;
                this.fields[2].Value = value.Width;
                this.fields[3].Value = value.Height;
                this.setting = false;
            }
        }
    }
}
