/*
 * Tests the canvas editor by building in-memory scenes, loading them onto a Canvas, showing a
 * frame and then driving it with mouse events and the properties editors. Afterwards they check
 * both the pictures on screen and the key frames or tween frames stored in the scene. Each test
 * follows the same order: build the scene, load it, call ShowCFrame, then drag, because edits
 * apply to the frame currently shown. The module stubs report through Console.Out, and the editors
 * are static fields of EditablePicture. Both are process-wide, which is why test parallelization
 * is turned off.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GlobalPublic;
using MMCanvasV2Module;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MMCanvasV2Module.Tests
{
    public class CanvasTests
    {
        /// <summary>
        /// Adds the material to its scene's list as well as linking the scene to it. Loading reads
        /// the scene's Materials, so a material that was only created would not appear on the
        /// canvas.
        /// </summary>
        static EMaterial Material(ESence eSence)
        {
            EMaterial eMaterial = new EMaterial { Sence = eSence, Image = new Bitmap(4, 4), Visible = true };
            eSence.Materials.Add(eMaterial);
            return eMaterial;
        }

        /// <summary>
        /// Every key frame shares Y 5, a 40 by 30 size and opacity 200. Only the time span and X
        /// differ, so the tests tell pictures and frames apart by X.
        /// </summary>
        static EKeyFrame KeyFrame(EMaterial eMaterial, int startTime, int endTime, int x)
        {
            EKeyFrame eKeyFrame = new EKeyFrame { Material = eMaterial, StartTime = startTime, EndTime = endTime, X = x, Y = 5, Width = 40, Height = 30, Opacity = 200 };
            eMaterial.KeyFrames.Add(eKeyFrame);
            return eKeyFrame;
        }

        /// <summary>A key frame of 2000 ms whose tween goes from X 10 at 0 ms to X 210 at 1000 ms.</summary>
        static ESence TweenScene(int fps)
        {
            ESence eSence = new ESence { FPS = fps };
            EKeyFrame eKeyFrame = KeyFrame(Material(eSence), 0, 2000, 10);
            eKeyFrame.TweenAnimation = new ETweenAnimation { KeyFrame = eKeyFrame };
            // The start tween frame leaves TimePoint at its default of 0. Its opacity of 255
            // differs from the key frame's 200, so an expected opacity shows whether the tween or
            // the key frame supplied the value.
            eKeyFrame.TweenAnimation.StartTweenFrame = new ETweenFrame { X = 10, Y = 5, Width = 40, Height = 30, Opacity = 255 };
            eKeyFrame.TweenAnimation.TweenFrames.Add(new ETweenFrame { X = 210, Y = 5, Width = 40, Height = 30, Opacity = 55, TimePoint = 1000 });
            return eSence;
        }

        /// <summary>One material with one key frame from 0 to 1000 ms at 10 FPS, showing frame 3.</summary>
        static Canvas KeyFrameCanvas(out EKeyFrame eKeyFrame)
        {
            ESence eSence = new ESence { FPS = 10 };
            eKeyFrame = KeyFrame(Material(eSence), 0, 1000, 10);
            Canvas canvas = Load(eSence);
            // At 10 FPS frame 3 is 300 ms, inside the 0 to 1000 ms key frame but not frame 0, so
            // edits made here should not ask for a thumbnail.
            canvas.ShowCFrame(3);
            return canvas;
        }

        static Canvas Load(ESence eSence)
        {
            Canvas canvas = new Canvas();
            // After loading, the canvas's CSence property holds this scene object, which is why
            // Picture can reach the materials through the canvas.
            new CSence { Canvas = canvas }.LoadFromESence(eSence);
            return canvas;
        }

        static EditablePicture Picture(Canvas canvas, int index)
        {
            return canvas.CSence.CMaterials[index].EditablePicture;
        }

        static void Mouse(Canvas canvas, string name, MouseButtons button, int x, int y)
        {
            // Calls the protected Control handlers directly, so no window handle or message loop
            // is needed. Each event reports one click and a wheel delta of 0.
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(canvas, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        /// <summary>Press, move by (dx, dy) and release; a click where the travel is 0.</summary>
        static void Drag(Canvas canvas, MouseButtons button, int x, int y, int dx, int dy)
        {
            // The move is a single jump to the end point, so a drag tests only where the mouse
            // starts and ends, not the path between.
            Mouse(canvas, "OnMouseDown", button, x, y);
            Mouse(canvas, "OnMouseMove", button, x + dx, y + dy);
            Mouse(canvas, "OnMouseUp", button, x + dx, y + dy);
        }

        static string StandardOutputOf(Action action)
        {
            StringWriter output = new StringWriter();
            TextWriter standardOutput = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restoring the writer in finally keeps a failing action from leaving Console.Out
                // redirected for later tests.
                Console.SetOut(standardOutput);
            }
            return output.ToString();
        }

        /// <summary>Sets the first numeric field of a properties editor as the user would.</summary>
        static void TypeInEditor(string editorField, decimal value)
        {
            // The editors are private static fields, so one editor is shared by every picture.
            // These tests check which picture the shared editor writes to.
            Control editor = (Control)typeof(EditablePicture).GetField(editorField, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            editor.Controls.OfType<NumericUpDown>().First().Value = value;
        }

        [Fact]
        public void LoadingASceneOwnsEachPictureAndLoadingNullClearsTheCanvas()
        {
            ESence eSence = new ESence { FPS = 10, Image = new Bitmap(8, 8) };
            KeyFrame(Material(eSence), 0, 1000, 10);
            KeyFrame(Material(eSence), 0, 1000, 60);
            Canvas canvas = Load(eSence);

            Assert.Same(eSence.Image, canvas.SenceImage);
            Assert.Equal(2, canvas.EditablePictures.Count);
            foreach (CMaterial cMaterial in canvas.CSence.CMaterials)
            {
                Assert.Contains(cMaterial.EditablePicture, canvas.EditablePictures);
                Assert.Same(canvas, cMaterial.EditablePicture.Owner);
            }

            // Loading null takes the pictures off the canvas and clears both the scene image and
            // the CSence link.
            canvas.CSence.LoadFromESence(null);
            Assert.Empty(canvas.EditablePictures);
            Assert.Null(canvas.SenceImage);
            Assert.Null(canvas.CSence);
        }

        [Fact]
        public void ShowingAFrameGivesEachPictureItsKeyFrameAndHidesUncoveredOnes()
        {
            ESence eSence = new ESence { FPS = 10 };
            EMaterial first = Material(eSence);
            KeyFrame(first, 0, 1000, 10);
            KeyFrame(first, 1000, 2000, 50).Width = 80;
            KeyFrame(Material(eSence), 0, 400, 70);
            Canvas canvas = Load(eSence);

            // At 10 FPS frame 2 is 200 ms, covered by the first material's 0–1000 ms key frame and
            // by the second's 0–400 ms one.
            canvas.ShowCFrame(2);
            Assert.Equal(new Rectangle(10, 5, 40, 30), Picture(canvas, 0).Bounds);
            Assert.Equal(new Rectangle(70, 5, 40, 30), Picture(canvas, 1).Bounds);
            Assert.Equal(200, Picture(canvas, 1).Opacity);
            Assert.True(Picture(canvas, 0).Visible && Picture(canvas, 1).Visible);

            // Frame 12 is 1200 ms, which falls in the first material's second key frame (X 50,
            // width 80) and past the second material's 400 ms end.
            canvas.ShowCFrame(12);
            Assert.Equal(new Rectangle(50, 5, 80, 30), Picture(canvas, 0).Bounds);
            Assert.True(Picture(canvas, 0).Visible);
            Assert.False(Picture(canvas, 1).Visible);

            // Frame 20 is 2000 ms, and no picture shows there, so a key frame ending at 2000 ms
            // does not cover that time.
            canvas.ShowCFrame(20);
            Assert.False(Picture(canvas, 0).Visible || Picture(canvas, 1).Visible);
        }

        [Fact]
        public void TweenFramesBetweenStoredOnesAreInterpolatedAndHeldAfterTheLast()
        {
            Canvas canvas = Load(TweenScene(25));
            // At 25 FPS frame 12 is 480 ms. Tracing the interpolation gives X = 10 + 200 × 0.48 =
            // 106 and opacity 255 − 200 × 0.48 = 159.
            canvas.ShowCFrame(12);
            Assert.Equal(106, Picture(canvas, 0).X);
            Assert.Equal(159, Picture(canvas, 0).Opacity);
            // Frame 40 is 1600 ms, beyond the last stored point at 1000 ms, so its values (X 210,
            // opacity 55) are held.
            canvas.ShowCFrame(40);
            Assert.Equal(210, Picture(canvas, 0).X);
            Assert.Equal(55, Picture(canvas, 0).Opacity);
        }

        [Fact]
        public void DraggingAPictureWithoutTweenWritesMoveAndEdgeResizeToItsKeyFrame()
        {
            EKeyFrame eKeyFrame;
            Canvas canvas = KeyFrameCanvas(out eKeyFrame);

            // The press at (20, 15) lies inside the picture at (10, 5, 40, 30). The move by (30,
            // 40) sets the key frame itself to X 40, Y 45.
            Assert.DoesNotContain("RefreshSenceThumbnail", StandardOutputOf(() => Drag(canvas, MouseButtons.Left, 20, 15, 30, 40)));
            Assert.Equal(new Rectangle(40, 45, 40, 30), new Rectangle(eKeyFrame.X, eKeyFrame.Y, eKeyFrame.Width, eKeyFrame.Height));
            // Now selected: a press on its right edge resizes it.
            Drag(canvas, MouseButtons.Left, 79, 60, 20, 0);
            Assert.Equal(60, eKeyFrame.Width);
            Assert.Equal(40, eKeyFrame.X);

            canvas.ShowCFrame(5);
            Assert.Equal(new Rectangle(40, 45, 60, 30), Picture(canvas, 0).Bounds);
            // An edit on frame 0 asks for the scene's thumbnail.
            canvas.ShowCFrame(0);
            Assert.Contains("RefreshSenceThumbnail", StandardOutputOf(() => Drag(canvas, MouseButtons.Left, 50, 55, 1, 0)));
        }

        [Fact]
        public void AnEditInsideATweenBecomesOneStoredTweenFrameAtItsOwnFrame()
        {
            ESence eSence = TweenScene(30);
            Canvas canvas = Load(eSence);
            // At 30 FPS frame 2 is about 66.7 ms, so X is 10 + 200 × 0.0667 ≈ 23.
            canvas.ShowCFrame(2);
            Assert.Equal(23, Picture(canvas, 0).X);

            string output = StandardOutputOf(() => Drag(canvas, MouseButtons.Left, 30, 15, 77, 0));

            ETweenAnimation eTweenAnimation = eSence.Materials[0].KeyFrames[0].TweenAnimation;
            Assert.Equal(2, eTweenAnimation.TweenFrames.Count);
            // The new tween frame records its frame number, 2, as ZIndex, and the same frame is
            // passed on to the time line stub.
            Assert.Equal(2, eTweenAnimation.TweenFrames[1].ZIndex);
            Assert.Contains("CreateTweenFrame: ZIndex 2,", output);
            canvas.ShowCFrame(2);
            Assert.Equal(100, Picture(canvas, 0).X);
            canvas.ShowCFrame(1);
            Assert.Equal(55, Picture(canvas, 0).X);
            // Frame 1 lies halfway between X 10 and the stored X 100, giving 55. Frame 16 (533 ms)
            // lies halfway from about 66.7 ms to 1000 ms, giving 100 + 110 / 2 = 155.
            canvas.ShowCFrame(16);
            Assert.Equal(155, Picture(canvas, 0).X);
            // Dragged back to the bounds of the earlier edit: still an edit of this frame.
            Drag(canvas, MouseButtons.Left, 175, 20, -55, 0);
            Assert.Equal(3, eTweenAnimation.TweenFrames.Count);
        }

        [Fact]
        public void RightDragInsideATweenShiftsTheWholeTween()
        {
            ESence eSence = TweenScene(25);
            Canvas canvas = Load(eSence);
            canvas.ShowCFrame(12);

            // The press at X 120 is inside the picture shown at X 106. A right drag adds (30, 20)
            // to the start frame and every stored tween frame instead of storing a new one.
            Drag(canvas, MouseButtons.Right, 120, 15, 30, 20);

            ETweenAnimation eTweenAnimation = eSence.Materials[0].KeyFrames[0].TweenAnimation;
            Assert.Equal(new Point(40, 25), new Point(eTweenAnimation.StartTweenFrame.X, eTweenAnimation.StartTweenFrame.Y));
            Assert.Single(eTweenAnimation.TweenFrames);
            Assert.Equal(new Point(240, 25), new Point(eTweenAnimation.TweenFrames[0].X, eTweenAnimation.TweenFrames[0].Y));
            canvas.ShowCFrame(12);
            // With both ends shifted by 30, frame 12 shows 106 + 30 = 136.
            Assert.Equal(136, Picture(canvas, 0).X);
            // A left drag back to where it was before a right-drag stores a tween frame there.
            Drag(canvas, MouseButtons.Right, 160, 30, 10, 0);
            Drag(canvas, MouseButtons.Left, 170, 30, -10, 0);
            Assert.Equal(2, eTweenAnimation.TweenFrames.Count);
        }

        [Fact]
        public void ThePropertiesEditorsEditTheSelectedPictureOnly()
        {
            EKeyFrame eKeyFrame;
            Canvas canvas = KeyFrameCanvas(out eKeyFrame);

            // A click with no travel selects the picture without changing its key frame, so later
            // editor input is written to that key frame.
            Drag(canvas, MouseButtons.Left, 20, 15, 0, 0);
            TypeInEditor("opacityEditor", 90);
            // The first numeric field of the bounds editor is X, as the assertion on eKeyFrame.X
            // below shows.
            TypeInEditor("boundsEditor", 70);
            Assert.Equal(90, eKeyFrame.Opacity);
            Assert.Equal(70, eKeyFrame.X);
            // A mouse drag back to where it was shown is written too.
            Drag(canvas, MouseButtons.Left, 90, 20, -60, 0);
            // The press at X 90 falls inside the picture now at X 70 to 110, and moving by −60
            // brings X back to 10.
            Assert.Equal(10, eKeyFrame.X);

            // A press on empty canvas takes the selection away.
            Drag(canvas, MouseButtons.Left, 300, 300, 0, 0);
            TypeInEditor("opacityEditor", 30);
            TypeInEditor("boundsEditor", 5);
            // The key frame keeps opacity 90 and X 10, showing that the editors write nothing once
            // no picture is selected.
            Assert.Equal(90, eKeyFrame.Opacity);
            Assert.Equal(10, eKeyFrame.X);
        }
    }
}
