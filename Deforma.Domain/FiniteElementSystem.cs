/*
 * Base for a mesh of elements built over one shared list of nodes. Derived constructors fill
 * SystemNodes, SystemElements and ListPolygonData, and the indices in ListPolygonData refer to
 * positions in SystemNodes.
 */
using System.Collections.Generic;

namespace Deforma.Domain
{
    public abstract class FiniteElementSystem
    {
        private List<Node> systemNodes;
        private List<FiniteElement> systemElements;
        private List<PolygonData> listPolygonData;

        public List<Node> SystemNodes
        {
            get
            {
                return systemNodes;
            }
            set
            {
                systemNodes = value;
            }
        }

        public List<FiniteElement> SystemElements
        {
            get
            {
                return systemElements;
            }
            set
            {
                systemElements = value;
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
        
        /// <summary>
        /// Calls each element in list order. Elements share node objects and add into their
        /// accelerations, so a node touched by several elements receives the sum of all their
        /// contributions. Throws if SystemElements has not been set.
        /// </summary>
        public virtual void AppendSystem(float timeInterval)
        {
            foreach (var element in SystemElements)
            {
                element.AppendNodes(timeInterval);
            }
        }

        protected abstract List<PolygonData> GeneratePolygonData();
    }
}
