// The authoring program's part, which is not rebuilt: builds a scene's entities from image files,
// puts a Canvas in a window and tells it which frame to show.
using System;
using System.Drawing;
using System.Windows.Forms;
using GlobalPublic;
using MMCanvasV2Module;

static class Program
{
    /// <summary>
    /// WinForms needs the UI thread in a single-threaded apartment for its OLE-based features, such
    /// as the clipboard and drag-and-drop.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // A background and at least one material image are required. With fewer arguments, this
        // prints usage and exits.
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Example.exe background.png material.png [material.png ...]");
            return;
        }
        ESence eSence = new ESence { FPS = 25, Image = Image.FromFile(args[0]) };
        // left is the x position of the next material; each material is placed 20 px to the right
        // of the previous one.
        int left = 20;
        for (int i = 1; i < args.Length; i++)
        {
            Image image = Image.FromFile(args[i]);
            EMaterial eMaterial = new EMaterial { Sence = eSence, Image = image, Visible = true };
            // Material must be set because CKeyFrame reads eKeyFrame.Material.Sence.FPS. At 25
            // FPS, the first material's 2000 ms covers frames 0 to 49 (2000*25/1000-1), and the
            // others' 1000 ms covers frames 0 to 24.
            EKeyFrame eKeyFrame = new EKeyFrame { Material = eMaterial, StartTime = 0, EndTime = i == 1 ? 2000 : 1000, X = left, Y = 20, Width = image.Width, Height = image.Height, Opacity = 255 };
            if (i == 1)
            {
                // The first material moves 200 px to the right in its first second, then holds.
                ETweenAnimation eTweenAnimation = new ETweenAnimation { KeyFrame = eKeyFrame };
                eTweenAnimation.StartTweenFrame = new ETweenFrame { X = 20, Y = 20, Width = image.Width, Height = image.Height, Opacity = 255, TimePoint = 0 };
                // ZIndex 25 is TimePoint 1000 ms at the scene's 25 FPS, the same conversion
                // CKeyFrame uses.
                eTweenAnimation.TweenFrames.Add(new ETweenFrame { X = 220, Y = 20, Width = image.Width, Height = image.Height, Opacity = 255, TimePoint = 1000, ZIndex = 25 });
                eKeyFrame.TweenAnimation = eTweenAnimation;
            }
            eMaterial.KeyFrames.Add(eKeyFrame);
            eSence.Materials.Add(eMaterial);
            left += image.Width + 20;
        }

        Canvas canvas = new Canvas { Dock = DockStyle.Fill };
        NumericUpDown frameField = new NumericUpDown { Minimum = 0, Maximum = 99, Dock = DockStyle.Top };
        Form form = new Form { Text = "Canvas", ClientSize = new Size(eSence.Image.Width, eSence.Image.Height + frameField.Height) };
        form.Controls.Add(canvas);
        // Added after the Fill canvas so that WinForms docks it first along the top, and the
        // canvas fills the rest.
        form.Controls.Add(frameField);

        CSence cSence = new CSence { Canvas = canvas };
        cSence.LoadFromESence(eSence);
        // ShowCFrame returns without drawing while canvas.CSence is null.
        canvas.ShowCFrame(0);
        // The decimal Value is cast to int and passed as the frame index on each change.
        frameField.ValueChanged += (sender, e) => canvas.ShowCFrame((int)frameField.Value);
        Application.Run(form);
    }
}
