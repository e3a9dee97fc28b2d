/*
 * Builds a flat grid of nodes, splits each grid cell into two triangle elements, and produces a
 * drawing list with the same triangles in the same order, so element n corresponds to polygon n.
 * The constructor stores the grid sizes before calling GeneratePolygonData, because that method
 * reads the fields.
 */
using System.Collections.Generic;

namespace Deforma.Domain
{
    public class TriangleFiniteElementSystem : FiniteElementSystem
    {
        private int _numOfNodesX;
        private int _numOfNodesY;

        public TriangleFiniteElementSystem(Vector positionSystem, int numOfNodesX, int numOfNodesY, float nodeDistance,
            float stiffnessFactor, float elasticity, float dampingFactor, float elementMass)
        {
            SystemNodes = CreateNodes(positionSystem, numOfNodesX, numOfNodesY, nodeDistance);
            SystemElements = CreateFiniteElements(SystemNodes, numOfNodesX, numOfNodesY, stiffnessFactor, elasticity, 
                dampingFactor, elementMass);
            _numOfNodesX = numOfNodesX;
            _numOfNodesY = numOfNodesY;
            ListPolygonData = GeneratePolygonData();
        }

        /// <summary>
        /// Same layout as the rectangle grid: point (i, j) goes to index i·numOfNodesY + j, with Z
        /// fixed at 0.
        /// </summary>
        private List<Node> CreateNodes(Vector positionSystem, int numOfNodesX, int numOfNodesY, float nodeDistance)
        {
            List<Node> tempNodes = new List<Node>();
            for (int i = 0; i < numOfNodesX; i++)
            {
                for (int j = 0; j < numOfNodesY; j++)
                {
                    Node tempNode = new Node(new Vector(positionSystem.X + i * nodeDistance, positionSystem.Y + j * nodeDistance, 0), new Vector(0, 0, 0),
                        new Vector(0, 0, 0));
                    tempNodes.Add(tempNode);
                }
            }
            return tempNodes;
        }

        private List<FiniteElement> CreateFiniteElements(List<Node> listNodes, int numOfNodesX, int numOfNodesY,
            float stiffnessFactor, float elasticity, float dampingFactor, float elementMass)
        {
            List<FiniteElement> tempFiniteElements = new List<FiniteElement>();
            for (int i = 0; i < numOfNodesX; i++)
            {
                for (int j = 0; j < numOfNodesY; j++)
                {
                    // The top row j = numOfNodesY−1 starts no triangle. The first branch builds
                    // the lower triangle of cell (i, j) and the second builds the upper triangle
                    // of cell (i−1, j); both are bounded by their cell's diagonal. Example with 3
                    // by 2 nodes: i 0 gives (0,1,2), i 1 gives (2,3,4) and (2,3,1), and i 2 gives
                    // (4,5,3), four triangles in all.
                    if (j != numOfNodesY - 1)
                    {
                        if (i != numOfNodesX - 1)
                        {
                            TriangleFiniteElement tempFiniteElement =
                                new TriangleFiniteElement(listNodes[i * numOfNodesY + j],
                                    listNodes[i * numOfNodesY + j + 1],
                                    listNodes[(i + 1) * numOfNodesY + j], stiffnessFactor, elasticity, dampingFactor,
                                    elementMass);
                            tempFiniteElements.Add(tempFiniteElement);
                        }
                        // Inner edges, such as 1–2 in that example, belong to two triangles and so
                        // receive a spring term from each triangle on every step.
                        if (i != 0)
                        {
                            TriangleFiniteElement tempFiniteElement =
                                new TriangleFiniteElement(listNodes[i * numOfNodesY + j],
                                    listNodes[i * numOfNodesY + j + 1],
                                    listNodes[(i - 1) * numOfNodesY + j + 1], stiffnessFactor, elasticity, dampingFactor,
                                    elementMass);
                            tempFiniteElements.Add(tempFiniteElement);
                        }
                    }
                }
            }
            return tempFiniteElements;
        }

        /// <summary>
        /// Mirrors CreateFiniteElements branch for branch; a change to one loop must be made in the
        /// other, or the drawn triangles stop matching the elements.
        /// </summary>
        protected override List<PolygonData> GeneratePolygonData()
        {
            List<PolygonData> listPolygonData = new List<PolygonData>();
            for (int i = 0; i < _numOfNodesX; i++)
            {
                for (int j = 0; j < _numOfNodesY; j++)
                {
                    if (j != _numOfNodesY - 1)
                    {
                        if (i != _numOfNodesX - 1)
                        {
                            listPolygonData.Add(new PolygonData(i * _numOfNodesY + j, i * _numOfNodesY + j + 1,
                                (i + 1) * _numOfNodesY + j));
                        }
                        if (i != 0)
                        {
                            listPolygonData.Add(new PolygonData(i * _numOfNodesY + j, i * _numOfNodesY + j + 1,
                                (i - 1) * _numOfNodesY + j + 1));
                        }
                    }
                }
            }
            return listPolygonData;
        }
    }
}
