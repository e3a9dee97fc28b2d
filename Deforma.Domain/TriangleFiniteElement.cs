/*
 * A three-node element whose three sides each act as a spring, drawn as one triangle over its
 * local indices 0, 1 and 2.
 */
using System.Collections.Generic;

namespace Deforma.Domain
{
    public class TriangleFiniteElement : HookFiniteElement
    {
        public TriangleFiniteElement(Node firstNode, Node secondNode, Node thirdNode, float k, float elasticityFactor,
            float dampingFactor, float elementMass)
        {
            Nodes = new Node[3];
            Nodes[0] = firstNode;
            Nodes[1] = secondNode;
            Nodes[2] = thirdNode;
            K = k;
            ElasticityFactor = elasticityFactor;
            DampingFactor = dampingFactor;
            Mass = elementMass;
            GeneratePolygonData();
        }

        /// <summary>
        /// Each side is handled once per call, in the order 0–1, 0–2, 1–2. The pairs share nodes,
        /// and stopping a pair resets its accumulated acceleration, so this order affects the
        /// result.
        /// </summary>
        public override void AppendNodes(float timeInterval)
        {
            AppendNeighbourNodes(Nodes[0], Nodes[1], timeInterval);
            AppendNeighbourNodes(Nodes[0], Nodes[2], timeInterval);
            AppendNeighbourNodes(Nodes[1], Nodes[2], timeInterval);
        }

        protected override void GeneratePolygonData()
        {
            List<PolygonData> polygonDatas = new List<PolygonData>();
            polygonDatas.Add(new PolygonData(0, 1, 2));
            ListPolygonData = polygonDatas;
        }
    }
}
