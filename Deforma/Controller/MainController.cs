/*
 * Holds a deformable-body simulation scene and drives it with two timers. Callers fill the lists
 * of finite element systems, simple objects and forces through the Add methods. They then copy the
 * scene into a Drawer with Initialize2DScene or Initialize3DScene and call the matching Start
 * method. On each simulation tick every force is applied to every node of each system, the system
 * is advanced, and each node either moves or, if it collides, is stopped. The drawing timer only
 * requests repaints of the drawer's GL control. The Stop methods halt both timers and empty the
 * scene lists here and in the drawer.
 */
using System;
using System.Collections.Generic;
using Deforma.BaseInterfaces;
using Deforma.Domain;
using OpenTK;
using System.Timers;

namespace Deforma.Controller
{
    public class MainController
    {
        /// <summary>
        /// Creates every list empty so the Add, Count and RemoveAll methods work before any list is
        /// assigned through a property.
        /// </summary>
        public MainController()
        {
            ListRectangleFES = new List<RectangleFiniteElementSystem>();
            ListTriangleFES = new List<TriangleFiniteElementSystem>();
            ListTetrahedronFES = new List<TetrahedronFiniteElementSystem>();
            ListSimpleObject = new List<SimpleObject>();
            ListForces = new List<IForce>();
        }

        #region Fields

        /// <summary>
        /// A fizikai szimuláció időintervalluma, [10^-3 s]
        /// </summary>
        private Timer _simulationTimer;

        /// <summary>
        /// A kirajzolás időintervalluma, [10^-3 s]
        /// </summary>
        private Timer _drawingTimer;

        /// <summary>
        /// A fizikai szimuláció időegységén belüli egy lépésnek
        /// mi a számolási időigénye (efficenciája)
        /// </summary>
        private float _simulationTimeStep;

        /// <summary>
        /// The 2D tick reads this view's GL control Width and Height for every node as the world
        /// bounds, so it must be set before Start2DSimulation.
        /// </summary>
        private IMainWindowView mainWindow;

        /// <summary>
        /// A kirajzolásért fellelős osztály
        /// </summary>
        private Drawer drawer;

        /// <summary>
        /// A 2D rács alapú végeselem rendszerek listája
        /// </summary>
        private List<RectangleFiniteElementSystem> listRectangleFES;

        /// <summary>
        /// A 2D háromszög alapú végeselem rendszerek listája
        /// </summary>
        private List<TriangleFiniteElementSystem> listTriangleFES;

        /// <summary>
        /// A 3D rács alapú végeselem rendszerek listája
        /// </summary>
        private List<TetrahedronFiniteElementSystem> listTetrahedronFES;

        /// <summary>
        /// Testek listája
        /// </summary>
        private List<SimpleObject> listSimpleObject;

        /// <summary>
        /// A szimulációban szerepelő hatásokat tartalmazó lista
        /// </summary>
        private List<IForce> listForces;

        #endregion

        #region Properties

        public IMainWindowView MainWindow
        {
            get { return mainWindow; }
            set { mainWindow = value; }
        }

        public Drawer Drawer
        {
            get { return drawer; }
            set { drawer = value; }
        }

        /// <summary>
        /// The setter replaces the whole list. Items already copied into the Drawer by an
        /// Initialize call stay there regardless of what is assigned here.
        /// </summary>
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

        /// <summary>
        /// Every force here is applied to every node on each tick of both the 2D and 3D runs.
        /// Neither Stop method nor any RemoveAll method clears this list, so forces stay for later
        /// runs.
        /// </summary>
        public List<IForce> ListForces
        {
            get { return listForces; }
            set { listForces = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Places the grid at z = 0 because the 2D scene uses only x and y. The other arguments go
        /// unchanged to the system's constructor.
        /// </summary>
        public void AddRectangleFES(
            float positionX, float positionY,
            int numOfNodesX, int numOfNodesY, float nodeDistance,
            float stiffnessFactor, float elasticity, float dampingFactor, float elementMass
            )
        {
            ListRectangleFES.Add(
                new RectangleFiniteElementSystem(
                new Vector(positionX, positionY, 0.0f),
                numOfNodesX, numOfNodesY, nodeDistance,
                stiffnessFactor, elasticity, dampingFactor, elementMass)
                );
        }

        public void AddTriangleFES(
            float positionX, float positionY,
            int numOfNodesX, int numOfNodesY, float nodeDistance,
            float stiffnessFactor, float elasticity, float dampingFactor, float elementMass
            )
        {
            ListTriangleFES.Add(
                new TriangleFiniteElementSystem(
                new Vector(positionX, positionY, 0.0f),
                numOfNodesX, numOfNodesY, nodeDistance,
                stiffnessFactor, elasticity, dampingFactor, elementMass)
                );
        }

        /// <summary>
        /// Unlike the 2D adders, this one takes the z coordinate from the caller.
        /// </summary>
        public void AddTetrahedronFES(
            float positionX, float positionY, float positionZ,
            int numOfNodesX, int numOfNodesY, int numOfNodesZ,
            float nodeDistance, float stiffnessFactor, float elasticity,
            float dampingFactor, float elementMass
            )
        {
            ListTetrahedronFES.Add(
                new TetrahedronFiniteElementSystem(
                new Vector(positionX, positionY, positionZ),
                numOfNodesX, numOfNodesY, numOfNodesZ, nodeDistance,
                stiffnessFactor, elasticity, dampingFactor, elementMass)
                );
        }

        /// <summary>
        /// Simple objects act as obstacles: both tick handlers test every node against each of them
        /// before testing the world bounds.
        /// </summary>
        public void AddSimpleObject(
            float positionX, float positionY, float positionZ,
            float sizeX, float sizeY, float sizeZ
            )
        {
            ListSimpleObject.Add(
                new SimpleObject(
                new Vector(positionX, positionY, positionZ),
                sizeX, sizeY, sizeZ)
                );
        }

        /// <summary>
        /// Each call adds another Gravity instance, so calling it twice applies both effects to
        /// every node.
        /// </summary>
        public void AddGravity(float g)
        {
            ListForces.Add(new Gravity(g));
        }

        /// <summary>
        /// Clears only the controller's list. Items already copied into the Drawer remain there and
        /// are still drawn until a Stop method clears the drawer.
        /// </summary>
        public void RemoveAllRectangleFES()
        {
            ListRectangleFES.Clear();
        }
        public void RemoveAllTriangleFES()
        {
            ListTriangleFES.Clear();
        }
        public void RemoveAllTetraFES()
        {
            ListTetrahedronFES.Clear();
        }
        public void RemoveAllSimpleObjects()
        {
            ListSimpleObject.Clear();
        }

        public int CountAllRectangleFES()
        {
            return ListRectangleFES.Count;
        }
        public int CountAllTriangleFES()
        {
            return ListTriangleFES.Count;
        }
        public int CountAllTetraFES()
        {
            return ListTetrahedronFES.Count;
        }
        public int CountAllSimpleObjects()
        {
            return ListSimpleObject.Count;
        }

        /// <summary>
        /// Creates a new Drawer with false as its flag and copies the current triangle, rectangle
        /// and simple-object items into its lists. Items added to the controller afterwards are not
        /// copied, so the scene must be complete before this call. Tetrahedron systems are not
        /// handed to this drawer.
        /// </summary>
        public void Initialize2DScene(OpenTK.GLControl glControl)
        {
            Drawer = new Drawer(glControl, false);
            foreach (TriangleFiniteElementSystem tfes in ListTriangleFES)
            {
                Drawer.ListTriangleFES.Add(tfes);
            }
            foreach (RectangleFiniteElementSystem rfes in ListRectangleFES)
            {
                Drawer.ListRectangleFES.Add(rfes);
            }
            foreach (SimpleObject so in ListSimpleObject)
            {
                Drawer.ListSimpleObject.Add(so);
            }

        }

        /// <summary>
        /// Follows the 2D pattern but passes true to the Drawer and copies only tetrahedron systems
        /// and simple objects.
        /// </summary>
        public void Initialize3DScene(OpenTK.GLControl glControl)
        {
            Drawer = new Drawer(glControl, true);
            foreach (TetrahedronFiniteElementSystem tefs in ListTetrahedronFES)
            {
                Drawer.ListTetrahedronFES.Add(tefs);
            }
            foreach (SimpleObject so in ListSimpleObject)
            {
                Drawer.ListSimpleObject.Add(so);
            }
        }

        #region 2D Simulation

        /// <summary>
        /// System.Timers.Timer takes its interval in milliseconds, so the simulation timer fires
        /// every 0.005 ms whatever simulationTimeStep is. simulationTimeStep is only the step
        /// length handed to the systems, the nodes and the collision checks. drawingTimeStep is the
        /// redraw interval in milliseconds.
        /// </summary>
        public void Start2DSimulation(float simulationTimeStep, float drawingTimeStep)
        {
            _simulationTimer = new Timer(0.005);
            _simulationTimer.Elapsed += Simulation2DTimer_Elapsed;

            _drawingTimer = new Timer(drawingTimeStep);
            _drawingTimer.Elapsed += Drawing2DTimer_Elapsed;

            // Stored before the timers start so that the very first tick already reads the new
            // step.
            _simulationTimeStep = simulationTimeStep;

            // Both timers raise Elapsed on thread-pool threads, so ticks run alongside the UI
            // thread and can overlap each other.
            _simulationTimer.Start();
            _drawingTimer.Start();
        }

        /// <summary>
        /// Needs a prior Start call and an initialized Drawer, otherwise the timer or Drawer field
        /// is null. Afterwards every scene list is empty in both the controller and the drawer, so
        /// a new run must add its objects and initialize the scene again.
        /// </summary>
        public void Stop2DSimulation()
        {
            _simulationTimer.Stop();
            _drawingTimer.Stop();
            ListRectangleFES.Clear();
            ListSimpleObject.Clear();
            ListTetrahedronFES.Clear();
            ListTriangleFES.Clear();
            Drawer.ListRectangleFES.Clear();
            Drawer.ListSimpleObject.Clear();
            Drawer.ListTetrahedronFES.Clear();
            Drawer.ListTriangleFES.Clear();
        }

        /// <summary>
        /// The timer passed as sender serves as the lock. If a previous tick still holds it,
        /// TryEnter fails at once and this tick is dropped instead of waiting.
        /// </summary>
        private void Simulation2DTimer_Elapsed(
            object sender, ElapsedEventArgs e)
        {
            //az előző lépés még fut: ez a lépés kimarad
            if (!System.Threading.Monitor.TryEnter(sender))
                return;
            // Any exception ends the current tick without reaching the caller. The finally block
            // still releases the lock so that later ticks can run.
            try
            {
                #region Mátril szimuláció

                // Each system is handled in a fixed order: forces, then AppendSystem, then node
                // positions. Forces must be on the nodes before the system step uses them, and
                // positions advance only after that step.
                foreach (TriangleFiniteElementSystem tfes in ListTriangleFES)
                {
                    foreach (IForce force in ListForces)
                    {
                        foreach (Node node in tfes.SystemNodes)
                        {
                            force.AddEffect(node);
                        }
                    }
                    tfes.AppendSystem(_simulationTimeStep);

                    foreach (Node node in tfes.SystemNodes)
                    {
                        bool collide = false;
                        // The first obstacle that reports a collision ends the search. The world
                        // bounds are checked only when no obstacle was hit.
                        foreach (SimpleObject obj in ListSimpleObject)
                        {
                            if (CollisionDetector.DetectCollisionWithSimpleObject2D(
                                obj, node, _simulationTimeStep))
                            {
                                collide = true;
                                break;
                            }
                        }
                        // The world box runs from 0 to the control's Width in x and from 0 to its
                        // Height in y, read anew for each node. For example, an 800 by 600 control
                        // gives x in [0, 800] and y in [0, 600].
                        if (!collide)
                            collide = CollisionDetector.DetectCollisionWithWorld2D(
                                0.0f, MainWindow.GetGLControl().Width,
                                0.0f, MainWindow.GetGLControl().Height,
                                node, _simulationTimeStep);
                        // A colliding node keeps its position and loses both speed and
                        // acceleration, so it stays in place on this tick.
                        if (!collide)
                            node.AppendPosition(_simulationTimeStep);
                        else
                        {//ütközik, se mozgás se gyorsulás
                            node.Speed = new Vector(0.0f, 0.0f, 0.0f);
                            node.Acceleration = new Vector(0.0f, 0.0f, 0.0f);
                        }
                    }
                }
                // Rectangle grids go through the same steps. They are processed after all triangle
                // systems in each tick, so they see the same forces list.
                foreach (RectangleFiniteElementSystem rfes in ListRectangleFES)
                {
                    foreach (IForce force in ListForces)
                    {
                        foreach (Node node in rfes.SystemNodes)
                        {
                            force.AddEffect(node);
                        }
                    }
                    rfes.AppendSystem(_simulationTimeStep);

                    foreach (Node node in rfes.SystemNodes)
                    {
                        bool collide = false;
                        foreach (SimpleObject obj in ListSimpleObject)
                        {
                            if (CollisionDetector.DetectCollisionWithSimpleObject2D(
                                obj, node, _simulationTimeStep))
                            {
                                collide = true;
                                break;
                            }
                        }
                        if (!collide)
                            collide = CollisionDetector.DetectCollisionWithWorld2D(
                                0.0f, MainWindow.GetGLControl().Width,
                                0.0f, MainWindow.GetGLControl().Height,
                                node, _simulationTimeStep);
                        if (!collide)
                            node.AppendPosition(_simulationTimeStep);
                        else
                        {//ütközik, se mozgás se gyorsulás
                            node.Speed = new Vector(0.0f, 0.0f, 0.0f);
                            node.Acceleration = new Vector(0.0f, 0.0f, 0.0f);
                        }
                    }
                }

                #endregion
            }
            catch (Exception)
            {
            }
            finally
            {
                // Pairs with the successful TryEnter. The early return sits outside the try, so
                // this line runs only when the lock was actually taken.
                System.Threading.Monitor.Exit(sender);
            }
        }

        /// <summary>
        /// Only requests a redraw through Invalidate; the drawing itself happens when the control
        /// paints.
        /// </summary>
        private void Drawing2DTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //Invalidála GL vezérlőt (OnPaint() hívás)
            Drawer.GLControl.Invalidate();
        }

        #endregion

        #region 3D Simulation

        /// <summary>
        /// Same setup as the 2D run, but with a fixed 0.020 ms simulation interval and the 3D tick
        /// handler.
        /// </summary>
        public void Start3DSimulation(float simulationTimeStep, float drawingTimeStep)
        {
            _simulationTimer = new Timer(0.020);
            _simulationTimer.Elapsed += Simulation3DTimer_Elapsed;

            _drawingTimer = new Timer(drawingTimeStep);
            _drawingTimer.Elapsed += Drawing3DTimer_Elapsed;

            _simulationTimeStep = simulationTimeStep;

            _simulationTimer.Start();
            _drawingTimer.Start();
        }

        /// <summary>
        /// Clears the same lists as Stop2DSimulation and has the same preconditions: a prior Start
        /// call and an existing Drawer.
        /// </summary>
        public void Stop3DSimulation()
        {
            _simulationTimer.Stop();
            _drawingTimer.Stop();
            ListRectangleFES.Clear();
            ListSimpleObject.Clear();
            ListTetrahedronFES.Clear();
            ListTriangleFES.Clear();
            Drawer.ListRectangleFES.Clear();
            Drawer.ListSimpleObject.Clear();
            Drawer.ListTetrahedronFES.Clear();
            Drawer.ListTriangleFES.Clear();
        }

        /// <summary>
        /// Uses the same lock-or-skip guard as the 2D tick. Only tetrahedron systems are advanced
        /// here, and any 2D systems left in the lists are ignored.
        /// </summary>
        private void Simulation3DTimer_Elapsed(
            object sender, ElapsedEventArgs e)
        {
            //az előző lépés még fut: ez a lépés kimarad
            if (!System.Threading.Monitor.TryEnter(sender))
                return;
            try
            {
                #region Mátril szimuláció
                foreach (TetrahedronFiniteElementSystem tefs in ListTetrahedronFES)
                {
                    foreach (IForce force in ListForces)
                    {
                        foreach (Node node in tefs.SystemNodes)
                        {
                            force.AddEffect(node);
                        }
                    }
                    tefs.AppendSystem(_simulationTimeStep);

                    foreach (Node node in tefs.SystemNodes)
                    {
                        bool collide = false;
                        foreach (SimpleObject obj in ListSimpleObject)
                        {
                            if (CollisionDetector.DetectCollisionWithSimpleObject3D(
                                obj, node, _simulationTimeStep))
                            {
                                collide = true;
                                break;
                            }
                        }
                        // The 3D world is a fixed box, x from -40 to 500, y from 0 to 540 and z
                        // from -200 to 340. It does not depend on the control size.
                        if (!collide)
                            collide = CollisionDetector.DetectCollisionWithWorld3D(
                                -40f, 500.0f,
                                0.0f, 540.0f,
                                -200.0f, 340.0f,
                                node, _simulationTimeStep);
                        if (!collide)
                            node.AppendPosition(_simulationTimeStep);
                        else
                        {//ütközik, se mozgás se gyorsulás
                            node.Speed = new Vector(0.0f, 0.0f, 0.0f);
                            node.Acceleration = new Vector(0.0f, 0.0f, 0.0f);
                        }
                    }
                }
                #endregion
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(sender);
            }
        }

        /// <summary>
        /// Like the 2D handler, it only invalidates the drawer's control, so redraw frequency is
        /// set by drawingTimeStep alone.
        /// </summary>
        private void Drawing3DTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //Invalidála GL vezérlőt (OnPaint() hívás)
            Drawer.GLControl.Invalidate();
        }
        #endregion
        #endregion
    }
}
