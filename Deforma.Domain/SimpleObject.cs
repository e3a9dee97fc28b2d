/*
 * An axis-aligned box given by its minimum corner and its extent along each axis;
 * CollisionDetector tests nodes against it.
 */
namespace Deforma.Domain
{
    public class SimpleObject
    {
        private Vector _position;
        private float _sizeX;
        private float _sizeY;
        private float _sizeZ;

        public Vector Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        public float SizeX
        {
            get
            {
                return _sizeX;
            }
            set
            {
                _sizeX = value;
            }
        }

        public float SizeY
        {
            get
            {
                return _sizeY;
            }
            set
            {
                _sizeY = value;
            }
        }

        public float SizeZ
        {
            get
            {
                return _sizeZ;
            }
            set
            {
                _sizeZ = value;
            }
        }

        /// <summary>
        /// Leaves Position null, so a collision test against such an object throws until Position
        /// is set.
        /// </summary>
        public SimpleObject() {}

        /// <summary>
        /// Sizes count in the positive direction from Position. A size of zero or less makes the
        /// box unreachable on that axis, because the tests need a point strictly above Position and
        /// strictly below Position plus size.
        /// </summary>
        public SimpleObject(Vector position, float sizeX, float sizeY, float sizeZ)
        {
            Position = position;
            SizeX = sizeX;
            SizeY = sizeY;
            SizeZ = sizeZ;
        }
    }
}
