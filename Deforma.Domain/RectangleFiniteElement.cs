/*
 * A four-node element whose six node pairs each act as a spring, drawn as two triangles over
 * element-local indices.
 */
using System.Collections.Generic;

namespace Deforma.Domain
{
    public class RectangleFiniteElement : HookFiniteElement
    {
        public RectangleFiniteElement(Node firstNode, Node secondNode, Node thirdNode, Node fourthNode, float k, 
            float elasticityFactor, float dampingFactor, float elementMass)
        {
            Nodes = new Node[4];
            Nodes[0] = firstNode;
            Nodes[1] = secondNode;
            Nodes[2] = thirdNode;
            Nodes[3] = fourthNode;
            K = k;
            ElasticityFactor = elasticityFactor;
            DampingFactor = dampingFactor;
            Mass = elementMass;
            GeneratePolygonData();
        }

        /// <summary>
        /// Covers all six pairs. With the node order used by RectangleFiniteElementSystem, both
        /// diagonals, 0–3 and 1–2, act as springs as well as the four sides.
        /// </summary>
        public override void AppendNodes(float timeInterval)
        {
            AppendNeighbourNodes(Nodes[0], Nodes[1], timeInterval);
            AppendNeighbourNodes(Nodes[0], Nodes[2], timeInterval);
            AppendNeighbourNodes(Nodes[0], Nodes[3], timeInterval);
            AppendNeighbourNodes(Nodes[1], Nodes[2], timeInterval);
            AppendNeighbourNodes(Nodes[1], Nodes[3], timeInterval);
            AppendNeighbourNodes(Nodes[2], Nodes[3], timeInterval);
        }

        protected override void GeneratePolygonData()
        {
            List<PolygonData> polygonDatas = new List<PolygonData>();
            // Nodes 1 and 2 are opposite corners in that order, so these two triangles share the
            // 1–2 diagonal and together cover the square.
            polygonDatas.Add(new PolygonData(0, 1, 2));
            polygonDatas.Add(new PolygonData(1, 2, 3));
            ListPolygonData = polygonDatas;
        }
    }
}
