/*
 * Builds a 3D block of nodes and splits each grid cube into six tetrahedra. It marks with
 * EdgeElement the tetrahedra that lie on the block's outer faces and produces a face list for
 * drawing. One index formula is used throughout, so the elements, the flags and the triangles all
 * refer to the same SystemNodes entries. As in the 2D systems, the grid sizes are stored before
 * GeneratePolygonData runs, because that method reads the fields.
 */
using System.Collections.Generic;

namespace Deforma.Domain
{
    public class TetrahedronFiniteElementSystem : FiniteElementSystem
    {
        private int _numOfNodesX;
        private int _numOfNodesY;
        private int _numOfNodesZ;

        public TetrahedronFiniteElementSystem(Vector positionSystem, int numOfNodesX, int numOfNodesY, int numOfNodesZ, float nodeDistance,
            float stiffnessFactor, float elasticity, float dampingFactor, float elementMass)
        {
            // Elements are built from the list just created, so they hold the same Node objects as
            // SystemNodes.
            SystemNodes = CreateNodes(positionSystem, numOfNodesX, numOfNodesY, numOfNodesZ, nodeDistance);
            SystemElements = CreateFiniteElements(SystemNodes, numOfNodesX, numOfNodesY, numOfNodesZ, stiffnessFactor, elasticity,
                dampingFactor, elementMass);
            _numOfNodesX = numOfNodesX;
            _numOfNodesY = numOfNodesY;
            _numOfNodesZ = numOfNodesZ;
            ListPolygonData = GeneratePolygonData();
        }

        /// <summary>
        /// Layers are stored one after another: point (i, j, k) goes to index i·numOfNodesY + j +
        /// k·numOfNodesX·numOfNodesY. Example: a 2×2×2 block puts (1, 1, 1) at 2 + 1 + 4 = 7, the
        /// last of its 8 nodes.
        /// </summary>
        private List<Node> CreateNodes(Vector positionSystem, int numOfNodesX, int numOfNodesY, int numOfNodesZ, float nodeDistance)
        {
            List<Node> tempNodes = new List<Node>();
            for (int k = 0; k < numOfNodesZ; k++)
            {
                for (int i = 0; i < numOfNodesX; i++)
                {
                    for (int j = 0; j < numOfNodesY; j++)
                    {
                        Node tempNode = new Node(new Vector(positionSystem.X + i * nodeDistance, positionSystem.Y + j * nodeDistance, positionSystem.Z + k * nodeDistance), new Vector(0, 0, 0),
                            new Vector(0, 0, 0));
                        tempNodes.Add(tempNode);
                    }
                }
            }
            return tempNodes;
        }

        private List<FiniteElement> CreateFiniteElements(List<Node> listNodes, int numOfNodesX, int numOfNodesY,
            int numOfNodesZ, float stiffnessFactor, float elasticity, float dampingFactor, float elementMass)
        {
            List<FiniteElement> tempFiniteElements = new List<FiniteElement>();
            for (int k = 0; k < numOfNodesZ; k++)
            {
                for (int i = 0; i < numOfNodesX; i++)
                {
                    for (int j = 0; j < numOfNodesY; j++)
                    {
                        // Only points with a neighbour in +X, +Y and +Z start a cube, giving
                        // (numOfNodesX−1)·(numOfNodesY−1)·(numOfNodesZ−1) cubes; any axis with one
                        // node or fewer yields no elements. node1–node4 are the corners in layer
                        // k, ordered (i,j), (i,j+1), (i+1,j), (i+1,j+1), and node5–node8 are the
                        // same corners in layer k+1.
                        if (i != numOfNodesX - 1 && j != numOfNodesY - 1 && k != numOfNodesZ - 1)
                        {
                            // Tworzenie Nodów sześcianu
                            // DOLNA PLASZCZYZNA
                            Node node1 = listNodes[i * numOfNodesY + j + k * numOfNodesX * numOfNodesY];
                            Node node2 = listNodes[i * numOfNodesY + (j + 1) + k * numOfNodesX * numOfNodesY];
                            Node node3 = listNodes[(i + 1) * numOfNodesY + j + k * numOfNodesX * numOfNodesY];
                            Node node4 = listNodes[(i + 1) * numOfNodesY + (j + 1) + k * numOfNodesX * numOfNodesY];
                            // GORNA PLASZCZYZNA
                            Node node5 = listNodes[i * numOfNodesY + j + (k + 1) * numOfNodesX * numOfNodesY];
                            Node node6 = listNodes[i * numOfNodesY + (j + 1) + (k + 1) * numOfNodesX * numOfNodesY];
                            Node node7 = listNodes[(i + 1) * numOfNodesY + j + (k + 1) * numOfNodesX * numOfNodesY];
                            Node node8 = listNodes[(i + 1) * numOfNodesY + (j + 1) + (k + 1) * numOfNodesX * numOfNodesY];

                            // Tworzenie FirniteElementów sześcianu

                            TetrahedronFiniteElement tempTetrahedronFiniteElement = new TetrahedronFiniteElement(node1, node2, node3, node5,
                                stiffnessFactor, elasticity, dampingFactor, elementMass);
                            // Each cube gets six tetrahedra built with the same stiffness,
                            // elasticity, damping and mass arguments. Index 0 and index count−2 on
                            // an axis are the first and last cube positions, so each flag test
                            // picks the cubes on one outer face. This tetrahedron, on corners 1,
                            // 2, 3 and 5, has faces on the cube's low X, low Y and low Z sides.
                            if (k == 0 || i == 0 || j == 0)
                            {
                                tempTetrahedronFiniteElement.EdgeElement = true;
                            }
                            tempFiniteElements.Add(tempTetrahedronFiniteElement);

                            TetrahedronFiniteElement tempTetrahedronFiniteElement2 = new TetrahedronFiniteElement(node2, node3, node4, node6,
                                stiffnessFactor, elasticity, dampingFactor, elementMass);
                            // Corners 2, 3, 4 and 6 have faces on the cube's low Z side and high Y
                            // side.
                            if (k == 0 || j == numOfNodesY - 2)
                            {
                                tempTetrahedronFiniteElement2.EdgeElement = true;
                            }
                            tempFiniteElements.Add(tempTetrahedronFiniteElement2);

                            TetrahedronFiniteElement tempTetrahedronFiniteElement3 = new TetrahedronFiniteElement(node2, node3, node5, node6,
                                stiffnessFactor, elasticity, dampingFactor, elementMass);
                            // Corners 2, 3, 5 and 6 have a face on the cube's low X side only.
                            if (i == 0)
                            {
                                tempTetrahedronFiniteElement3.EdgeElement = true;
                            }
                            tempFiniteElements.Add(tempTetrahedronFiniteElement3);

                            TetrahedronFiniteElement tempTetrahedronFiniteElement4 = new TetrahedronFiniteElement(
                                node3, node5, node7, node8, stiffnessFactor, elasticity, dampingFactor, elementMass);
                            // Corners 3, 5, 7 and 8 have faces on the cube's low Y, high Z and
                            // high X sides.
                            if (j == 0 || k == numOfNodesZ - 2 || i == numOfNodesX - 2)
                            {
                                tempTetrahedronFiniteElement4.EdgeElement = true;
                            }
                            tempFiniteElements.Add(tempTetrahedronFiniteElement4);

                            TetrahedronFiniteElement tempTetrahedronFiniteElement5 = new TetrahedronFiniteElement(
                                node3, node4, node6, node8, stiffnessFactor, elasticity, dampingFactor, elementMass);
                            // Corners 3, 4, 6 and 8 have faces on the cube's high Y and high X
                            // sides.
                            if (j == numOfNodesY - 2 || i == numOfNodesX - 2)
                            {
                                tempTetrahedronFiniteElement5.EdgeElement = true;
                            }
                            tempFiniteElements.Add(tempTetrahedronFiniteElement5);

                            TetrahedronFiniteElement tempTetrahedronFiniteElement6 = new TetrahedronFiniteElement(
                                node3, node5, node6, node8, stiffnessFactor, elasticity, dampingFactor, elementMass);
                            // Corners 3, 5, 6 and 8 have a face on the cube's high Z side only.
                            if (k == numOfNodesZ - 2)
                            {
                                tempTetrahedronFiniteElement6.EdgeElement = true;
                            }
                            tempFiniteElements.Add(tempTetrahedronFiniteElement6);
                        }
                    }
                }
            }
            return tempFiniteElements;
        }

        /// <summary>
        /// For every cube, in the same loop order as CreateFiniteElements, emits the four faces of
        /// each of its six tetrahedra in element order, 24 triangles per cube. A face shared by two
        /// tetrahedra, such as node2–node3–node5, appears once for each.
        /// </summary>
        protected override List<PolygonData> GeneratePolygonData()
        {
            List<PolygonData> listPolygonData = new List<PolygonData>();
            for (int k = 0; k < _numOfNodesZ; k++)
            {
                for (int i = 0; i < _numOfNodesX; i++)
                {
                    for (int j = 0; j < _numOfNodesY; j++)
                    {
                        if (i != _numOfNodesX - 1 && j != _numOfNodesY - 1 && k != _numOfNodesZ - 1)
                        {
                            // Uses the same index formula and corner order as
                            // CreateFiniteElements, so the triangle indices match the nodes the
                            // elements hold.
                            int node1 = i * _numOfNodesY + j + k * _numOfNodesX * _numOfNodesY;
                            int node2 = i * _numOfNodesY + (j + 1) + k * _numOfNodesX * _numOfNodesY;
                            int node3 = (i + 1) * _numOfNodesY + j + k * _numOfNodesX * _numOfNodesY;
                            int node4 = (i + 1) * _numOfNodesY + (j + 1) + k * _numOfNodesX * _numOfNodesY;
                            // GORNA PLASZCZYZNA
                            int node5 = i * _numOfNodesY + j + (k + 1) * _numOfNodesX * _numOfNodesY;
                            int node6 = i * _numOfNodesY + (j + 1) + (k + 1) * _numOfNodesX * _numOfNodesY;
                            int node7 = (i + 1) * _numOfNodesY + j + (k + 1) * _numOfNodesX * _numOfNodesY;
                            int node8 = (i + 1) * _numOfNodesY + (j + 1) + (k + 1) * _numOfNodesX * _numOfNodesY;

                            // Faces of the tetrahedron on corners 1, 2, 3 and 5; each later group
                            // of four follows the next element.
                            listPolygonData.Add(new PolygonData(node1, node2, node3));
                            listPolygonData.Add(new PolygonData(node1, node2, node5));
                            listPolygonData.Add(new PolygonData(node1, node3, node5));
                            listPolygonData.Add(new PolygonData(node2, node3, node5));

                            listPolygonData.Add(new PolygonData(node2, node3, node4));
                            listPolygonData.Add(new PolygonData(node2, node3, node6));
                            listPolygonData.Add(new PolygonData(node2, node4, node6));
                            listPolygonData.Add(new PolygonData(node3, node4, node6));

                            listPolygonData.Add(new PolygonData(node2, node3, node5));
                            listPolygonData.Add(new PolygonData(node2, node3, node6));
                            listPolygonData.Add(new PolygonData(node2, node5, node6));
                            listPolygonData.Add(new PolygonData(node3, node5, node6));

                            listPolygonData.Add(new PolygonData(node3, node5, node7));
                            listPolygonData.Add(new PolygonData(node3, node5, node8));
                            listPolygonData.Add(new PolygonData(node3, node7, node8));
                            listPolygonData.Add(new PolygonData(node5, node7, node8));

                            listPolygonData.Add(new PolygonData(node3, node4, node6));
                            listPolygonData.Add(new PolygonData(node3, node4, node8));
                            listPolygonData.Add(new PolygonData(node3, node6, node8));
                            listPolygonData.Add(new PolygonData(node4, node6, node8));

                            listPolygonData.Add(new PolygonData(node3, node5, node6));
                            listPolygonData.Add(new PolygonData(node3, node5, node8));
                            listPolygonData.Add(new PolygonData(node3, node6, node8));
                            listPolygonData.Add(new PolygonData(node5, node6, node8));
                        }
                    }
                }
            }
            return listPolygonData;
        }
    }
}
