/*
 * Drives the real MainWindow and MainController together. Buttons are found by their text and
 * clicked with PerformClick, so every action goes through the same lambdas a user triggers. Each
 * test gets a fresh controller and a shown window, and Dispose closes the window. Runs are checked
 * by sleeping while the controller's timers step the bodies, then reading node positions, the
 * counts label, button states and screenshots of the GL control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Deforma.Controller;
using Deforma.Domain;
using OpenTK;
using Xunit;

// one window at a time: every test opens the real main window and its GL context
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Deforma.Tests
{
    /// <summary>
    /// The jobs as the program joins them: MainController with the real main window, under Xvfb
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        private readonly MainController controller = new MainController();
        private readonly MainWindow window;

        public MainWindowTests()
        {
            window = new MainWindow(controller);
            controller.MainWindow = window;
            window.Show();
            // DoEvents processes the pending messages from Show, so the window and its GL control
            // are created before a test uses them.
            Application.DoEvents();
        }

        public void Dispose()
        {
            window.Dispose();
        }

        private IEnumerable<Control> AllControls(Control parent)
        {
            // Depth-first, each parent before its children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        private Button Button(string text)
        {
            // Single throws if no button, or more than one, has the text, so button texts must
            // stay unique.
            return AllControls(window).OfType<Button>().Single(b => b.Text == text);
        }

        private void Click(params string[] texts)
        {
            foreach (string text in texts)
                Button(text).PerformClick();
        }

        private string Counts()
        {
            // The counts label is the only label whose text starts with Rectangles.
            return AllControls(window).OfType<Label>().Single(l => l.Text.StartsWith("Rectangles")).Text;
        }

        [Fact]
        public void AddCountAndRemoveEachKind()
        {
            // This expects counts of 1, 2, 1 and 1.
            Click("Add rectangle", "Add triangle", "Add triangle", "Add tetrahedron", "Add obstacle");

            Assert.Equal(new[] { 1, 2, 1, 1 }, new[] { controller.CountAllRectangleFES(), controller.CountAllTriangleFES(),
                controller.CountAllTetraFES(), controller.CountAllSimpleObjects() });
            Assert.Equal("Rectangles: 1   Triangles: 2   Tetrahedra: 1   Obstacles: 1", Counts());

            Click("Remove rectangles", "Remove triangles", "Remove tetrahedra", "Remove obstacles");

            Assert.Equal("Rectangles: 0   Triangles: 0   Tetrahedra: 0   Obstacles: 0", Counts());
            Assert.Empty(controller.ListRectangleFES.Concat<object>(controller.ListTriangleFES)
                .Concat(controller.ListTetrahedronFES).Concat(controller.ListSimpleObject));
        }

        /// <summary>
        /// Starts a run of the window's default body, obstacle and gravity; returns the body once it has run a while
        /// </summary>
        private FiniteElementSystem Run(string addBody, string start, string stop)
        {
            // Uses the window's defaults: the body at (100, 300) with 8 x 6 x 4 nodes 20 apart,
            // and the obstacle at (150, 100) sized 100 x 50 x 500. Single needs exactly one
            // rectangle or tetrahedron body across both lists.
            Click(addBody, "Add obstacle", "Add gravity", start);
            FiniteElementSystem system = controller.ListRectangleFES.Concat<FiniteElementSystem>(controller.ListTetrahedronFES).Single();

            // While the run goes on, both Starts are off and only the matching Stop is on.
            Assert.Equal(new[] { false, false, true }, new[] { Button("Start 2D").Enabled, Button("Start 3D").Enabled, Button(stop).Enabled });
            // the runs go on in the controller's timers
            Thread.Sleep(1500);
            // The body started at Y 300, so a lowest node below 250 shows it has fallen by more
            // than 50.
            Assert.True(system.SystemNodes.Min(n => n.Position.Y) < 250);
            return system;
        }

        private void AssertStopsAndEmpties(FiniteElementSystem system, string stop)
        {
            // The drawer is taken before Stop, so the checks below see the scene of the run that
            // was stopped.
            Drawer drawer = controller.Drawer;
            Click(stop);
            // Positions are sampled 100 ms after Stop and again 300 ms later; equal values show
            // that no timer step moved a node in between.
            Thread.Sleep(100);
            float[] stopped = system.SystemNodes.Select(n => n.Position.Y).ToArray();
            Thread.Sleep(300);

            Assert.Equal(stopped, system.SystemNodes.Select(n => n.Position.Y).ToArray());
            Assert.Equal("Rectangles: 0   Triangles: 0   Tetrahedra: 0   Obstacles: 0", Counts());
            Assert.Empty(drawer.ListRectangleFES.Concat<object>(drawer.ListTetrahedronFES).Concat(drawer.ListSimpleObject));
            Assert.True(Button("Start 2D").Enabled && Button("Start 3D").Enabled);
        }

        [Fact]
        public void A2DRunFallsInsideTheWindowAndOutsideTheObstacleUntilStopped()
        {
            GLControl glControl = window.GetGLControl();
            FiniteElementSystem system = Run("Add rectangle", "Start 2D", "Stop 2D");
            SimpleObject obstacle = controller.ListSimpleObject[0];

            foreach (Node node in system.SystemNodes)
            {
                // The 2D world is the GL control's extent in pixels.
                Assert.InRange(node.Position.X, 0, glControl.Width);
                Assert.InRange(node.Position.Y, 0, glControl.Height);
                Assert.False(CollisionDetector.DetectCollisionWithSimpleObject2D(obstacle, node, 0));
            }
            AssertStopsAndEmpties(system, "Stop 2D");
        }

        [Fact]
        public void A3DRunFallsInsideTheWorldBoxAndOutsideTheObstacleUntilStopped()
        {
            FiniteElementSystem system = Run("Add tetrahedron", "Start 3D", "Stop 3D");

            foreach (Node node in system.SystemNodes)
            {
                Assert.InRange(node.Position.X, -40, 500);
                Assert.InRange(node.Position.Y, 0, 540);
                Assert.InRange(node.Position.Z, -200, 340);
                Assert.False(CollisionDetector.DetectCollisionWithSimpleObject3D(controller.ListSimpleObject[0], node, 0));
            }
            window.GetGLControl().Refresh();
            Bitmap screen = window.GetGLControl().GrabScreenshot();
            // Samples a 64 x 48 grid every 10 pixels, covering 640 x 480, and passes if any
            // sampled pixel is not black.
            Assert.Contains(Enumerable.Range(0, 64 * 48), i => screen.GetPixel(i % 64 * 10, i / 64 * 10) != Color.FromArgb(0, 0, 0));
            AssertStopsAndEmpties(system, "Stop 3D");
        }

        [Fact]
        public void The2DSceneIsPaintedWhereItsNodesLieAndOnlyTheCurrentOne()
        {
            GLControl glControl = window.GetGLControl();
            // The first body is a 3 x 3 grid 20 apart at (100, 100), covering 100 to 140 on both
            // axes.
            controller.AddRectangleFES(100, 100, 3, 3, 20, 100, 0.01f, 0.1f, 1);
            controller.Initialize2DScene(glControl);
            Bitmap beforeCurrentDrawer = null;
            // Added after the first drawer hooked Paint but before the second. Handlers run in the
            // order they were added, so on Refresh this screenshot is taken before the current
            // drawer paints; if the old drawer were still hooked, its body would show.
            glControl.Paint += (sender, e) => beforeCurrentDrawer = glControl.GrabScreenshot();
            controller.RemoveAllRectangleFES();
            // The second body covers X 300 to 340 and Y 200 to 240. Pixel (320, 220) lies inside
            // it; (500, 400) and the first body's (120, 120) lie outside.
            controller.AddRectangleFES(300, 200, 3, 3, 20, 100, 0.01f, 0.1f, 1);
            controller.Initialize2DScene(glControl);

            glControl.Refresh();
            Bitmap screen = glControl.GrabScreenshot();

            // a body at rest is grey; GL's Y goes up, the bitmap's down
            Assert.Equal(Color.FromArgb(102, 102, 102), screen.GetPixel(320, glControl.Height - 1 - 220));
            Assert.Equal(Color.FromArgb(0, 0, 0), screen.GetPixel(500, glControl.Height - 1 - 400));
            // the earlier run's scene is neither shown nor painted before the current one
            Assert.Equal(Color.FromArgb(0, 0, 0), screen.GetPixel(120, glControl.Height - 1 - 120));
            Assert.Equal(Color.FromArgb(0, 0, 0), beforeCurrentDrawer.GetPixel(120, glControl.Height - 1 - 120));
        }
    }
}
