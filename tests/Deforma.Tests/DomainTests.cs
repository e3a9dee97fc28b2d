/*
 * Checks the domain types directly: how the three finite element systems lay out nodes, elements
 * and polygons; the forces HookFiniteElement applies to stretched or squeezed elements; node
 * integration; collision detection in 2D and 3D; and gravity. Corners and Indices turn polygons
 * and elements into arrays of node indices so they can be compared with literal tables.
 * ScaledElement builds an element whose pair lengths are a known multiple of its rest lengths, and
 * the force tests check against that multiple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Deforma.Domain;
using Xunit;

namespace Deforma.Tests
{
    public class DomainTests
    {
        /// <summary>
        /// Compares each component within a tolerance of 0.01.
        /// </summary>
        private static void AssertVector(float x, float y, float z, Vector actual)
        {
            Assert.Equal(x, actual.X, 0.01);
            Assert.Equal(y, actual.Y, 0.01);
            Assert.Equal(z, actual.Z, 0.01);
        }

        private static int[] Corners(PolygonData polygon)
        {
            return new[] { polygon.FirstPoint, polygon.SecondPoint, polygon.ThirdPoint };
        }

        /// <summary>
        /// An element's nodes as their positions in SystemNodes. A node not in the system would
        /// show as -1.
        /// </summary>
        private static int[] Indices(FiniteElementSystem system, FiniteElement element)
        {
            return element.Nodes.Select(node => system.SystemNodes.IndexOf(node)).ToArray();
        }

        // a 3 x 2 grid: node i * 2 + j stands at position + (i, j) * distance; two cells of two triangles each
        private static readonly int[][] GridTriangles = { new[] { 0, 1, 2 }, new[] { 2, 3, 4 }, new[] { 2, 3, 1 }, new[] { 4, 5, 3 } };

        /// <summary>
        /// With position (10, 20) and distance 5, node i * 2 + j lies at (10 + 5i, 20 + 5j). For
        /// example, node 5 has i 2 and j 1, so it lies at (20, 25).
        /// </summary>
        private static void AssertGrid2DNodes(FiniteElementSystem system)
        {
            Assert.Equal(6, system.SystemNodes.Count);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 2; j++)
                    AssertVector(10 + 5 * i, 20 + 5 * j, 0, system.SystemNodes[i * 2 + j].Position);
            Assert.Equal(GridTriangles, system.ListPolygonData.Select(Corners).ToArray());
        }

        [Fact]
        public void RectangleSystemPlacesNodesAndJoinsEachCellInOneElement()
        {
            RectangleFiniteElementSystem system = new RectangleFiniteElementSystem(new Vector(10, 20, 0), 3, 2, 5, 100, 0.1f, 0.1f, 1);

            AssertGrid2DNodes(system);
            // Each rectangle element joins the four nodes of one cell: cell 0 is nodes 0 to 3, and
            // cell 1 is nodes 2 to 5.
            Assert.Equal(new[] { new[] { 0, 1, 2, 3 }, new[] { 2, 3, 4, 5 } },
                system.SystemElements.Select(element => Indices(system, element)).ToArray());
        }

        [Fact]
        public void TriangleSystemPlacesNodesAndJoinsEachTriangleInOneElement()
        {
            TriangleFiniteElementSystem system = new TriangleFiniteElementSystem(new Vector(10, 20, 0), 3, 2, 5, 100, 0.1f, 0.1f, 1);

            AssertGrid2DNodes(system);
            // The triangle system's elements match its polygons, one for one.
            Assert.Equal(GridTriangles, system.SystemElements.Select(element => Indices(system, element)).ToArray());
        }

        [Fact]
        public void TetrahedronSystemPlacesNodesSplitsTheCubeIntoSixTetrahedraWithTheirFacesAndMarksEdgeElements()
        {
            // A 2 x 2 x 2 grid with spacing 10. Node k * 4 + i * 2 + j lies at (1 + 10i, 2 + 10j,
            // 3 + 10k); for example, node 6 has k 1, i 1 and j 0, so it lies at (11, 2, 13).
            TetrahedronFiniteElementSystem system = new TetrahedronFiniteElementSystem(new Vector(1, 2, 3), 2, 2, 2, 10, 100, 0.1f, 0.1f, 1);

            for (int k = 0; k < 2; k++)
                for (int i = 0; i < 2; i++)
                    for (int j = 0; j < 2; j++)
                        AssertVector(1 + 10 * i, 2 + 10 * j, 3 + 10 * k, system.SystemNodes[k * 4 + i * 2 + j].Position);
            int[][] tetrahedra = system.SystemElements.Select(element => Indices(system, element)).ToArray();
            // All six tetrahedra of the single cube share node 2.
            Assert.Equal(new[]
            {
                new[] { 0, 1, 2, 4 }, new[] { 1, 2, 3, 5 }, new[] { 1, 2, 4, 5 },
                new[] { 2, 4, 6, 7 }, new[] { 2, 3, 5, 7 }, new[] { 2, 4, 5, 7 }
            }, tetrahedra);
            // the polygons are the four faces of each tetrahedron
            int[][] faces = tetrahedra.SelectMany(t => new[]
                { new[] { t[0], t[1], t[2] }, new[] { t[0], t[1], t[3] }, new[] { t[0], t[2], t[3] }, new[] { t[1], t[2], t[3] } })
                .ToArray();
            Assert.Equal(faces, system.ListPolygonData.Select(Corners).ToArray());

            // an edge element has three nodes on one face of the grid, here 0 or 2 on an axis
            TetrahedronFiniteElementSystem grid = new TetrahedronFiniteElementSystem(new Vector(0, 0, 0), 3, 3, 3, 1, 100, 0.1f, 0.1f, 1);
            Func<Vector, float>[] axes = { v => v.X, v => v.Y, v => v.Z };
            // The whole arrays are compared, so each element's EdgeElement is checked in element
            // order.
            Assert.Equal(
                grid.SystemElements.Select(element => axes.Any(axis => new[] { 0f, 2f }.Any(side =>
                    element.Nodes.Count(node => axis(node.Position) == side) == 3))).ToArray(),
                grid.SystemElements.Select(element => element.EdgeElement).ToArray());
        }

        /// <summary>
        /// An element whose nodes rest at the given points and stand scaled by scale about their centre
        /// </summary>
        private static HookFiniteElement ScaledElement(string kind, float scale, float elasticity)
        {
            // The rest shapes have sides of 10.
            Vector[] rest;
            switch (kind)
            {
                case "triangle": rest = new[] { new Vector(0, 0, 0), new Vector(10, 0, 0), new Vector(0, 10, 0) }; break;
                case "rectangle": rest = new[] { new Vector(0, 0, 0), new Vector(0, 10, 0), new Vector(10, 0, 0), new Vector(10, 10, 0) }; break;
                default: rest = new[] { new Vector(0, 0, 0), new Vector(10, 0, 0), new Vector(0, 10, 0), new Vector(0, 0, 10) }; break;
            }
            // The second Node argument is the speed and the third the acceleration, as
            // AppendPositionIntegratesNormalisesStressAndClearsAcceleration shows. A speed of (1,
            // 1, 1) lets the tests see whether a step stopped a node.
            Node[] nodes = rest.Select(p => new Node(p, new Vector(1, 1, 1), new Vector(0, 0, 0))).ToArray();
            Vector centre = Centre(nodes);
            foreach (Node node in nodes)
                node.Position = Vector.AddVector(centre, Vector.ScalarMultiplication(Vector.SubVector(centre, node.Position), scale));
            switch (kind)
            {
                case "triangle": return new TriangleFiniteElement(nodes[0], nodes[1], nodes[2], 100, elasticity, 0.1f, 2);
                case "rectangle": return new RectangleFiniteElement(nodes[0], nodes[1], nodes[2], nodes[3], 100, elasticity, 0.1f, 2);
                default: return new TetrahedronFiniteElement(nodes[0], nodes[1], nodes[2], nodes[3], 100, elasticity, 0.1f, 2);
            }
        }

        private static Vector Centre(Node[] nodes)
        {
            return new Vector(nodes.Average(n => n.Position.X), nodes.Average(n => n.Position.Y), nodes.Average(n => n.Position.Z));
        }

        [Theory]
        [InlineData("triangle", 1.5f)]
        [InlineData("rectangle", 1.5f)]
        [InlineData("tetrahedron", 1.5f)]
        [InlineData("tetrahedron", 0.5f)]
        public void HookElementPullsStretchedAndPushesSqueezedNodesAlongEveryPair(string kind, float scale)
        {
            // Elasticity is 0 here, unlike in ElasticityMovesRestPositionsOnlyInsideItsBand.
            HookFiniteElement element = ScaledElement(kind, scale, 0);
            Vector centre = Centre(element.Nodes);

            element.AppendNodes(0.01f);

            // every pair pulls with K (1 - rest / length) along it, less the damping: summed, towards the centre
            float factor = 100 * (1 - 1 / scale) * (1 - 0.1f * 0.01f) / 2 * element.Nodes.Length;
            foreach (Node node in element.Nodes)
            {
                Vector toCentre = Vector.SubVector(node.Position, centre);
                AssertVector(factor * toCentre.X, factor * toCentre.Y, factor * toCentre.Z, node.Acceleration);
                // The speed is still (1, 1, 1), so AppendNodes changed only the acceleration.
                AssertVector(1, 1, 1, node.Speed);
            }
        }

        [Theory]
        [InlineData(2.5f, true)]
        [InlineData(0.05f, true)]
        [InlineData(1.5f, false)]
        public void HookElementStopsNodesOfAPairPastItsLengthLimits(float scale, bool stopped)
        {
            HookFiniteElement element = ScaledElement("triangle", scale, 0);

            element.AppendNodes(0.01f);

            foreach (Node node in element.Nodes)
                Assert.Equal(stopped ? 0 : 1, node.Speed.X);
        }

        [Fact]
        public void ElasticityMovesRestPositionsOnlyInsideItsBand()
        {
            // Both elements start stretched by 1.2. The outside element's rest positions are then
            // moved to 1.6 times the initial ones, which takes it out of the band.
            HookFiniteElement inside = ScaledElement("triangle", 1.2f, 0.5f);
            HookFiniteElement outside = ScaledElement("triangle", 1.2f, 0.5f);
            foreach (Node node in outside.Nodes)
                node.RestPosition = Vector.ScalarMultiplication(node.PositionInitial, 1.6f);

            inside.AppendNodes(0.01f);
            outside.AppendNodes(0.01f);

            // a stretched body yields: its rest lengths grow towards the stretched ones
            Assert.True(Vector.Distance(inside.Nodes[0].RestPosition, inside.Nodes[1].RestPosition) > 10);
            foreach (Node node in outside.Nodes)
                AssertVector(node.PositionInitial.X * 1.6f, node.PositionInitial.Y * 1.6f, 0, node.RestPosition);
        }

        [Fact]
        public void AppendPositionIntegratesNormalisesStressAndClearsAcceleration()
        {
            // Traced with a step of 0.5: speed (1, 0, 0) + (2, -4, 1) * 0.5 = (2, -2, 0.5). The
            // position then uses the new speed: (1, 2, 3) + (2, -2, 0.5) * 0.5 = (2, 1, 3.25).
            Node node = new Node(new Vector(1, 2, 3), new Vector(1, 0, 0), new Vector(2, -4, 1));
            Node atRest = new Node(new Vector(1, 2, 3), new Vector(0, 0, 0), new Vector(0, 0, 0));

            node.AppendPosition(0.5f);
            atRest.AppendPosition(0.5f);

            AssertVector(2, -2, 0.5f, node.Speed);
            AssertVector(2, 1, 3.25f, node.Position);
            // Stress is the acceleration divided by its largest absolute component, 4, not by its
            // length of about 4.58. A zero acceleration gives zero stress.
            AssertVector(0.5f, -1, 0.25f, node.Stress);
            AssertVector(0, 0, 0, node.Acceleration);
            AssertVector(0, 0, 0, atRest.Stress);
        }

        [Fact]
        public void CollisionIn2DIsANextPositionInsideAnObjectOrOutsideTheWorld()
        {
            // The box spans 0 to 10 in X and Y, and 50 to 60 in Z.
            SimpleObject box = new SimpleObject(new Vector(0, 0, 50), 10, 10, 10);
            // Stepped as AppendPosition steps, Y goes from 11 to 11 + (-2 - 4) * 0.5 = 8, inside
            // the box in X and Y.
            Node falling = new Node(new Vector(5, 11, 0), new Vector(0, -2, 0), new Vector(0, -8, 0));
            Node above = new Node(new Vector(5, 20, 0), new Vector(0, 0, 0), new Vector(0, 0, 0));
            // Stepped, Y goes from 1 to 1 - 10 * 0.5 = -4, below the world's 0.
            Node leaving = new Node(new Vector(50, 1, 0), new Vector(0, -10, 0), new Vector(0, 0, 0));

            // 2D ignores Z: the box stands at Z 50..60, the nodes at 0
            Assert.True(CollisionDetector.DetectCollisionWithSimpleObject2D(box, falling, 0.5f));
            Assert.False(CollisionDetector.DetectCollisionWithSimpleObject2D(box, above, 0.5f));
            Assert.True(CollisionDetector.DetectCollisionWithWorld2D(0, 100, 0, 100, leaving, 0.5f));
            Assert.False(CollisionDetector.DetectCollisionWithWorld2D(0, 100, 0, 100, above, 0.5f));
        }

        [Fact]
        public void CollisionIn3DAlsoNeedsZ()
        {
            // The box spans 0 to 10 on every axis. inside steps to (5, 9, 5); besideInZ steps to
            // (5, 9, 15), outside the box in Z only; leavingInZ steps to Z 101, past 100.
            SimpleObject box = new SimpleObject(new Vector(0, 0, 0), 10, 10, 10);
            Node inside = new Node(new Vector(5, 11, 5), new Vector(0, -4, 0), new Vector(0, 0, 0));
            Node besideInZ = new Node(new Vector(5, 11, 15), new Vector(0, -4, 0), new Vector(0, 0, 0));
            Node leavingInZ = new Node(new Vector(50, 50, 99), new Vector(0, 0, 4), new Vector(0, 0, 0));

            Assert.True(CollisionDetector.DetectCollisionWithSimpleObject3D(box, inside, 0.5f));
            Assert.False(CollisionDetector.DetectCollisionWithSimpleObject3D(box, besideInZ, 0.5f));
            Assert.True(CollisionDetector.DetectCollisionWithWorld3D(0, 100, 0, 100, 0, 100, leavingInZ, 0.5f));
            Assert.False(CollisionDetector.DetectCollisionWithWorld3D(0, 100, 0, 100, 0, 100, besideInZ, 0.5f));
        }

        [Fact]
        public void GravityPullsYDownByG()
        {
            Node node = new Node(new Vector(0, 0, 0), new Vector(0, 0, 0), new Vector(1, 2, 3));

            new Gravity(9.81f).AddEffect(node);

            // Only Y changes: 2 - 9.81 = -7.81.
            AssertVector(1, 2 - 9.81f, 3, node.Acceleration);
        }
    }
}
