using System.Drawing;
using System.Linq;
using GlobalPublic;
using MMCanvasV2Module;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MMCanvasV2Module.Tests
{
    public class CanvasTests
    {
        static EMaterial Material(ESence eSence)
        {
            EMaterial eMaterial = new EMaterial { Sence = eSence, Image = new Bitmap(4, 4), Visible = true };
            eSence.Materials.Add(eMaterial);
            return eMaterial;
        }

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
            eKeyFrame.TweenAnimation.StartTweenFrame = new ETweenFrame { X = 10, Y = 5, Width = 40, Height = 30, Opacity = 255 };
            eKeyFrame.TweenAnimation.TweenFrames.Add(new ETweenFrame { X = 210, Y = 5, Width = 40, Height = 30, Opacity = 55, TimePoint = 1000 });
            return eSence;
        }

        static Canvas Load(ESence eSence)
        {
            Canvas canvas = new Canvas();
            new CSence { Canvas = canvas }.LoadFromESence(eSence);
            return canvas;
        }

        static EditablePicture Picture(Canvas canvas, int index)
        {
            return canvas.CSence.CMaterials[index].EditablePicture;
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

            canvas.ShowCFrame(2);
            Assert.Equal(new Rectangle(10, 5, 40, 30), Picture(canvas, 0).Bounds);
            Assert.Equal(new Rectangle(70, 5, 40, 30), Picture(canvas, 1).Bounds);
            Assert.Equal(200, Picture(canvas, 1).Opacity);
            Assert.True(Picture(canvas, 0).Visible && Picture(canvas, 1).Visible);

            canvas.ShowCFrame(12);
            Assert.Equal(new Rectangle(50, 5, 80, 30), Picture(canvas, 0).Bounds);
            Assert.True(Picture(canvas, 0).Visible);
            Assert.False(Picture(canvas, 1).Visible);

            canvas.ShowCFrame(20);
            Assert.False(Picture(canvas, 0).Visible || Picture(canvas, 1).Visible);
        }

        [Fact]
        public void TweenFramesBetweenStoredOnesAreInterpolatedAndHeldAfterTheLast()
        {
            Canvas canvas = Load(TweenScene(25));
            canvas.ShowCFrame(12);
            Assert.Equal(106, Picture(canvas, 0).X);
            Assert.Equal(159, Picture(canvas, 0).Opacity);
            canvas.ShowCFrame(40);
            Assert.Equal(210, Picture(canvas, 0).X);
            Assert.Equal(55, Picture(canvas, 0).Opacity);
        }
    }
}
