/*
 * Builds a four-node solid element on the Hook element base. It stores the nodes and material
 * constants, marks itself as not an edge element and lists its four triangular faces. On each time
 * step it couples every pair of its nodes.
 */
namespace Deforma.Domain
{
    using System.Collections.Generic;

    public class TetrahedronFiniteElement : HookFiniteElement
    {
        public TetrahedronFiniteElement(
            Node firstNode, 
            Node secondNode, 
            Node thirdNode,
            Node fourthNode,
            float k, 
            float elasticityFactor, 
            float dampingFactor,
            float elementMass)
        {
            this.Nodes = new Node[4];
            // The order here fixes the indices 0 to 3 that the faces in GeneratePolygonData refer
            // to.
            this.Nodes[0] = firstNode;
            this.Nodes[1] = secondNode;
            this.Nodes[2] = thirdNode;
            this.Nodes[3] = fourthNode;
            this.K = k;
            this.ElasticityFactor = elasticityFactor;
            this.DampingFactor = dampingFactor;
            this.EdgeElement = false;
            this.Mass = elementMass;
            this.GeneratePolygonData();
        }

        public override void AppendNodes(float timeInterval)
        {
            // These six calls cover every unordered node pair, the six edges of the tetrahedron,
            // so each node is linked to the other three.
            this.AppendNeighbourNodes(this.Nodes[0], this.Nodes[1], timeInterval);
            this.AppendNeighbourNodes(this.Nodes[0], this.Nodes[2], timeInterval);
            this.AppendNeighbourNodes(this.Nodes[0], this.Nodes[3], timeInterval);
            this.AppendNeighbourNodes(this.Nodes[1], this.Nodes[2], timeInterval);
            this.AppendNeighbourNodes(this.Nodes[1], this.Nodes[3], timeInterval);
            this.AppendNeighbourNodes(this.Nodes[2], this.Nodes[3], timeInterval);
        }

        protected override void GeneratePolygonData()
        {
            // Each face takes three of the four nodes and leaves one out, which gives exactly four
            // faces.
            List<PolygonData> tempPolygonList = new List<PolygonData>();
            tempPolygonList.Add(new PolygonData(0, 1, 2));
            tempPolygonList.Add(new PolygonData(0, 1, 3));
            tempPolygonList.Add(new PolygonData(0, 2, 3));
            tempPolygonList.Add(new PolygonData(1, 2, 3));
            this.ListPolygonData = tempPolygonList;
        }
    }
}
