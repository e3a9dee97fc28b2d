/*
 * Draws a 2D or 3D scene into a GL control on every Paint. Finite element systems are drawn as
 * triangles coloured by their nodes' stress, and obstacles as shaded boxes. The constructor moves
 * the Paint hook from the previous drawer to this one, so the static currentDrawer means only the
 * newest Drawer ever paints. The public lists are read afresh on each paint, so whatever they hold
 * at the next Paint is what appears. A paint sets the projection by _is3D, draws boxes and then
 * the rectangle, triangle and tetrahedron systems, and swaps buffers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Deforma.Domain;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace Deforma.Controller
{
    public class Drawer
    {
        /// <summary>
        /// The box faces by the corners they join; bit 0, 1 and 2 of a corner pick the far side in X, Y and Z
        /// </summary>
        private static readonly int[][] BoxFaces =
        {
            new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 },
            new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 },
            new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 }
        };

        /// <summary>
        /// The drawer of the current run: only its scene is drawn
        /// </summary>
        private static Drawer currentDrawer;

        /// <summary>
        /// Starts with empty lists and takes over Paint. The earlier drawer's handler is removed
        /// from its own control, so a second drawer built on the same control leaves one handler,
        /// not two.
        /// </summary>
        public Drawer(GLControl glControl, bool is3D)
        {
            GLControl = glControl;
            _is3D = is3D;
            ListRectangleFES = new List<RectangleFiniteElementSystem>();
            ListTriangleFES = new List<TriangleFiniteElementSystem>();
            ListTetrahedronFES = new List<TetrahedronFiniteElementSystem>();
            ListSimpleObject = new List<SimpleObject>();

            // Null only before the first drawer is built.
            if (currentDrawer != null)
                currentDrawer.GLControl.Paint -= currentDrawer.GLControl_Paint;
            currentDrawer = this;
            GLControl.Paint += GLControl_Paint;
        }

        #region Fields

        /// <summary>
        /// Chooses the projection in GLControl_Paint and whether depth testing is on.
        /// </summary>
        private bool _is3D;

        private GLControl glControl;

        private List<RectangleFiniteElementSystem> listRectangleFES;

        private List<TriangleFiniteElementSystem> listTriangleFES;

        private List<TetrahedronFiniteElementSystem> listTetrahedronFES;

        private List<SimpleObject> listSimpleObject;

        #endregion

        #region Properties

        public GLControl GLControl
        {
            get { return glControl; }
            set { glControl = value; }
        }

        public List<RectangleFiniteElementSystem> ListRectangleFES
        {
            get { return listRectangleFES; }
            set { listRectangleFES = value; }
        }

        public List<TriangleFiniteElementSystem> ListTriangleFES
        {
            get { return listTriangleFES; }
            set { listTriangleFES = value; }
        }

        public List<TetrahedronFiniteElementSystem> ListTetrahedronFES
        {
            get { return listTetrahedronFES; }
            set { listTetrahedronFES = value; }
        }

        public List<SimpleObject> ListSimpleObject
        {
            get { return listSimpleObject; }
            set { listSimpleObject = value; }
        }

        #endregion

        /// <summary>
        /// MakeCurrent comes first so that the GL calls below act on this control's context. The
        /// viewport is taken from the control's size on every paint, so a resize is followed at the
        /// next paint.
        /// </summary>
        private void GLControl_Paint(object sender, PaintEventArgs e)
        {
            GLControl.MakeCurrent();
            GL.Viewport(0, 0, GLControl.Width, GLControl.Height);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            GL.MatrixMode(MatrixMode.Projection);
            if (_is3D)
            {
                // the world of Simulation3DTimer_Elapsed: X -40..500, Y 0..540, Z -200..340
                Matrix4 projection = Matrix4.LookAt(230, 420, 850, 230, 250, 70, 0, 1, 0) *
                    Matrix4.CreatePerspectiveFieldOfView(MathHelper.PiOver3, GLControl.AspectRatio, 1, 5000);
                // View and perspective are both loaded into the projection matrix, which lets the
                // modelview stay identity below.
                GL.LoadMatrix(ref projection);
                GL.Enable(EnableCap.DepthTest);
            }
            else
            {
                // one unit a pixel, origin at the bottom left: the world of Simulation2DTimer_Elapsed
                GL.LoadIdentity();
                // The near and far planes at -10000 and 10000 keep any Z a 2D node may have from
                // being clipped. With depth testing off, whatever is drawn later covers what was
                // drawn earlier.
                GL.Ortho(0, GLControl.Width, 0, GLControl.Height, -10000, 10000);
                GL.Disable(EnableCap.DepthTest);
            }
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();

            // Boxes are drawn before the systems, so in 2D a body overlapping an obstacle is
            // painted over it.
            foreach (SimpleObject simpleObject in ListSimpleObject)
                DrawBox(simpleObject);
            foreach (FiniteElementSystem fes in ListRectangleFES)
                DrawSystem(fes);
            foreach (FiniteElementSystem fes in ListTriangleFES)
                DrawSystem(fes);
            foreach (FiniteElementSystem fes in ListTetrahedronFES)
                DrawSystem(fes);

            GLControl.SwapBuffers();
        }

        /// <summary>
        /// Each polygon gives three corners of six floats each: colour, then position. Two polygons
        /// fill 36 floats; index ends at 36, and 36 / 6 = 6 vertices make 2 triangles.
        /// </summary>
        private static void DrawSystem(FiniteElementSystem fes)
        {
            // colour and position of each polygon's corners, drawn in one call
            float[] corners = new float[fes.ListPolygonData.Count * 18];
            int index = 0;
            foreach (PolygonData polygon in fes.ListPolygonData)
            {
                foreach (int point in new[] { polygon.FirstPoint, polygon.SecondPoint, polygon.ThirdPoint })
                {
                    // the stress colours the node; a node at rest is grey against the black background
                    Node node = fes.SystemNodes[point];
                    // Abs gives a negative stress the same colour as a positive one. A zero
                    // component gives 0.4, which is 102 of 255; a component of 0.5 gives 0.4 + 0.3
                    // = 0.7.
                    corners[index++] = 0.4f + 0.6f * Math.Abs(node.Stress.X);
                    corners[index++] = 0.4f + 0.6f * Math.Abs(node.Stress.Y);
                    corners[index++] = 0.4f + 0.6f * Math.Abs(node.Stress.Z);
                    corners[index++] = node.Position.X;
                    corners[index++] = node.Position.Y;
                    corners[index++] = node.Position.Z;
                }
            }
            // The array is pinned so the garbage collector cannot move it while GL reads through
            // the raw pointer. DrawArrays reads client memory during the call, so the handle can
            // be freed right after it.
            GCHandle pinned = GCHandle.Alloc(corners, GCHandleType.Pinned);
            // C3fV3f with stride 0 means three colour floats and then three position floats,
            // packed with no gaps, which is the order filled above.
            GL.InterleavedArrays(InterleavedArrayFormat.C3fV3f, 0, pinned.AddrOfPinnedObject());
            GL.DrawArrays(PrimitiveType.Triangles, 0, index / 6);
            pinned.Free();
        }

        /// <summary>
        /// Draws the six faces as immediate-mode quads. A corner's bits choose its offsets: corner
        /// 5 is binary 101, so it lies at (X + SizeX, Y, Z + SizeZ). The Z term needs no mask
        /// because corners only go up to 7.
        /// </summary>
        private static void DrawBox(SimpleObject simpleObject)
        {
            GL.Begin(PrimitiveType.Quads);
            for (int face = 0; face < BoxFaces.Length; face++)
            {
                // each pair of opposite faces has its own shade, so that the box's edges show in 3D
                float shade = 0.2f + 0.1f * (face / 2);
                GL.Color3(shade, shade, 0.8f);
                foreach (int corner in BoxFaces[face])
                {
                    GL.Vertex3(
                        simpleObject.Position.X + (corner & 1) * simpleObject.SizeX,
                        simpleObject.Position.Y + (corner >> 1 & 1) * simpleObject.SizeY,
                        simpleObject.Position.Z + (corner >> 2) * simpleObject.SizeZ);
                }
            }
            GL.End();
        }
    }
}
