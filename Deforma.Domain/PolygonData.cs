/*
 * A triangle given as three integer node indices, with no check on their range or on repeats. What
 * an index points to depends on who creates it: elements use positions in their own Nodes array,
 * and systems use positions in SystemNodes.
 */
namespace Deforma.Domain
{
    public class PolygonData
    {
        private int _firstPoint;
        private int _secondPoint;
        private int _thirdPoint;

        public int FirstPoint
        {
            get
            {
                return _firstPoint;
            }
            set
            {
                _firstPoint = value;
            }
        }
        public int SecondPoint
        {
            get
            {
                return _secondPoint;
            }
            set
            {
                _secondPoint = value;
            }
        }
        public int ThirdPoint
        {
            get
            {
                return _thirdPoint;
            }
            set
            {
                _thirdPoint = value;
            }
        }

        /// <summary>
        /// Leaves all three indices at 0.
        /// </summary>
        public PolygonData() { }

        public PolygonData(int firstPoint, int secondPoint, int thirdPoint)
        {
            FirstPoint = firstPoint;
            SecondPoint = secondPoint;
            ThirdPoint = thirdPoint;
        }
    }
}
