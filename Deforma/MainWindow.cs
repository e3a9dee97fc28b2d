/*
 * Builds the window: a GL control that fills the free space, and on the right a 500-pixel flow
 * panel holding labelled number inputs, job buttons and a counts label. Each button's lambda reads
 * the inputs when it is clicked, casts them to float or int, and calls the controller; AddButton
 * then refreshes the counts. Start sets up a scene on the GL control and then starts the run,
 * while Stop ends the run and invalidates the control so it repaints. ShowRun enables the buttons
 * so that only one run can go at a time. GetGLControl is how the controller and the tests reach
 * the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Deforma.BaseInterfaces;
using Deforma.Controller;
using OpenTK;

namespace Deforma
{
    /// <summary>
    /// The main window: the GL control on the left is the 2D world, the inputs and jobs of MainController on the right
    /// </summary>
    public class MainWindow : Form, IMainWindowView
    {
        private MainController controller;
        private GLControl glControl;
        private FlowLayoutPanel panel;
        private Label countsLabel;
        private Button start2DButton, stop2DButton, start3DButton, stop3DButton;

        public MainWindow(MainController controller)
        {
            this.controller = controller;
            Text = "Deforma";
            // 640 pixels for the GL area plus 500 for the panel.
            ClientSize = new Size(640 + 500, 480);
            glControl = new GLControl { Dock = DockStyle.Fill };
            panel = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 500 };
            Controls.Add(glControl);
            Controls.Add(panel);

            // Each input is created with its default value. Node counts have 0 decimals and are
            // cast to int when read.
            NumericUpDown positionX = AddInput("Position X", 100, 1), positionY = AddInput("Position Y", 300, 1),
                positionZ = AddInput("Position Z", 0, 1);
            NumericUpDown numOfNodesX = AddInput("Nodes X", 8, 0), numOfNodesY = AddInput("Nodes Y", 6, 0),
                numOfNodesZ = AddInput("Nodes Z", 4, 0);
            NumericUpDown nodeDistance = AddInput("Node distance", 20, 1), stiffnessFactor = AddInput("Stiffness", 100, 1),
                elasticity = AddInput("Elasticity", 0.01m, 2);
            NumericUpDown dampingFactor = AddInput("Damping", 0.1m, 2), elementMass = AddInput("Element mass", 1, 2),
                g = AddInput("g", 9.81m, 2);
            NumericUpDown objectX = AddInput("Object X", 150, 1), objectY = AddInput("Object Y", 100, 1),
                objectZ = AddInput("Object Z", 0, 1);
            NumericUpDown sizeX = AddInput("Size X", 100, 1), sizeY = AddInput("Size Y", 50, 1),
                sizeZ = AddInput("Size Z", 500, 1);
            NumericUpDown simulationTimeStep = AddInput("Simulation step", 0.01m, 3),
                drawingTimeStep = AddInput("Drawing (ms)", 20, 0);
            // The break after the last input makes the buttons start on a new row.
            panel.SetFlowBreak(drawingTimeStep, true);

            // The lambdas capture the inputs themselves, so every click reads their current Value.
            // The rectangle and triangle jobs ignore Position Z and Nodes Z.
            AddButton("Add rectangle", () => controller.AddRectangleFES(
                (float)positionX.Value, (float)positionY.Value, (int)numOfNodesX.Value, (int)numOfNodesY.Value,
                (float)nodeDistance.Value, (float)stiffnessFactor.Value, (float)elasticity.Value,
                (float)dampingFactor.Value, (float)elementMass.Value));
            AddButton("Add triangle", () => controller.AddTriangleFES(
                (float)positionX.Value, (float)positionY.Value, (int)numOfNodesX.Value, (int)numOfNodesY.Value,
                (float)nodeDistance.Value, (float)stiffnessFactor.Value, (float)elasticity.Value,
                (float)dampingFactor.Value, (float)elementMass.Value));
            AddButton("Add tetrahedron", () => controller.AddTetrahedronFES(
                (float)positionX.Value, (float)positionY.Value, (float)positionZ.Value,
                (int)numOfNodesX.Value, (int)numOfNodesY.Value, (int)numOfNodesZ.Value,
                (float)nodeDistance.Value, (float)stiffnessFactor.Value, (float)elasticity.Value,
                (float)dampingFactor.Value, (float)elementMass.Value));
            AddButton("Add obstacle", () => controller.AddSimpleObject(
                (float)objectX.Value, (float)objectY.Value, (float)objectZ.Value,
                (float)sizeX.Value, (float)sizeY.Value, (float)sizeZ.Value));
            AddButton("Add gravity", () => controller.AddGravity((float)g.Value));
            AddButton("Remove rectangles", controller.RemoveAllRectangleFES);
            AddButton("Remove triangles", controller.RemoveAllTriangleFES);
            AddButton("Remove tetrahedra", controller.RemoveAllTetraFES);
            AddButton("Remove obstacles", controller.RemoveAllSimpleObjects);

            // The scene is set up on the GL control before the run starts. The drawing step, given
            // in milliseconds, is passed as a float.
            start2DButton = AddButton("Start 2D", () =>
            {
                controller.Initialize2DScene(GetGLControl());
                controller.Start2DSimulation((float)simulationTimeStep.Value, (float)drawingTimeStep.Value);
                // stop2DButton is still null while this lambda is created, but the lambda reads
                // the field only when clicked, after it has been assigned below.
                ShowRun(stop2DButton);
            });
            stop2DButton = AddButton("Stop 2D", () =>
            {
                controller.Stop2DSimulation();
                // Invalidate asks for a repaint, so the control is redrawn after the run ends.
                GetGLControl().Invalidate();
                ShowRun(null);
            });
            // The breaks put each pair of Start and Stop buttons on its own row.
            panel.SetFlowBreak(stop2DButton, true);
            start3DButton = AddButton("Start 3D", () =>
            {
                controller.Initialize3DScene(GetGLControl());
                controller.Start3DSimulation((float)simulationTimeStep.Value, (float)drawingTimeStep.Value);
                ShowRun(stop3DButton);
            });
            stop3DButton = AddButton("Stop 3D", () =>
            {
                controller.Stop3DSimulation();
                GetGLControl().Invalidate();
                ShowRun(null);
            });
            panel.SetFlowBreak(stop3DButton, true);

            countsLabel = new Label { AutoSize = true };
            panel.Controls.Add(countsLabel);
            // ShowRun must come after all four run buttons exist, because it sets each of them.
            // ShowCounts fills the label with the starting counts.
            ShowRun(null);
            ShowCounts();
        }

        public GLControl GetGLControl()
        {
            return glControl;
        }

        /// <summary>
        /// Adds a right-aligned label and then its input, and returns the input. The initial Value
        /// must lie within -10000 to 10000, or NumericUpDown throws ArgumentOutOfRangeException;
        /// every default above does.
        /// </summary>
        private NumericUpDown AddInput(string text, decimal value, int decimals)
        {
            panel.Controls.Add(new Label { Text = text, Width = 92, TextAlign = ContentAlignment.MiddleRight });
            NumericUpDown input = new NumericUpDown
            {
                DecimalPlaces = decimals, Minimum = -10000, Maximum = 10000, Value = value, Width = 60
            };
            panel.Controls.Add(input);
            return input;
        }

        /// <summary>
        /// A button for a job of the controller; the counts are shown anew after every job
        /// </summary>
        private Button AddButton(string text, Action job)
        {
            Button button = new Button { Text = text, Width = 140 };
            button.Click += (sender, e) =>
            {
                // If the job throws, ShowCounts is skipped and the label keeps its old counts.
                job();
                ShowCounts();
            };
            panel.Controls.Add(button);
            // Returned so the run buttons can be kept in fields for ShowRun.
            return button;
        }

        /// <summary>
        /// While a run goes on, only its Stop is offered; otherwise both Starts
        /// </summary>
        private void ShowRun(Button stopOfRun)
        {
            // ShowRun(stop3DButton) leaves both Starts and Stop 2D off and only Stop 3D on.
            // ShowRun(null) turns both Starts on and both Stops off.
            start2DButton.Enabled = start3DButton.Enabled = stopOfRun == null;
            stop2DButton.Enabled = stopOfRun == stop2DButton;
            stop3DButton.Enabled = stopOfRun == stop3DButton;
        }

        /// <summary>
        /// Queries the controller every time, so the label matches its lists right after each job.
        /// </summary>
        private void ShowCounts()
        {
            countsLabel.Text = string.Format("Rectangles: {0}   Triangles: {1}   Tetrahedra: {2}   Obstacles: {3}",
                controller.CountAllRectangleFES(), controller.CountAllTriangleFES(),
                controller.CountAllTetraFES(), controller.CountAllSimpleObjects());
        }
    }
}
