/*
 * Abstract base for one element: an array of node references shared with other elements, plus the
 * triangles used to draw the element. Derived constructors fill Nodes and ListPolygonData, and
 * AppendNodes adds the element's forces into those nodes for one time step.
 */
using System.Collections.Generic;

namespace Deforma.Domain
{
    public abstract class FiniteElement
    {
        private Node[] nodes;
        private List<PolygonData> listPolygonData;
        private bool edgeElement;

        public Node[] Nodes
        {
            get
            {
                return nodes;
            }
            set
            {
                nodes = value;
            }
        }

        public List<PolygonData> ListPolygonData
        {
            get
            {
                return listPolygonData;
            }
            set
            {
                listPolygonData = value;
            }
        }

        public bool EdgeElement
        {
            get
            {
                return edgeElement;
            }
            set
            {
                edgeElement = value;
            }
        }

        public abstract void AppendNodes(float timeInterval);

        protected abstract void GeneratePolygonData();
    }
}
