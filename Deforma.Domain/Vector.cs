/*
 * A mutable three-component float vector with static helpers, each of which returns a new Vector
 * and leaves its arguments unchanged.
 */
using System;

namespace Deforma.Domain
{
    public class Vector
    {
        private float x;
        private float y;
        private float z;

        public float X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        public float Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        public float Z
        {
            get
            {
                return z;
            }
            set
            {
                z = value;
            }
        }

        /// <summary>
        /// Components start at 0.
        /// </summary>
        public Vector()
        {
        }

        public Vector(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector AddVector(Vector vector1, Vector vector2)
        {
            return new Vector(vector1.X + vector2.X, vector1.Y + vector2.Y, vector1.Z + vector2.Z);
        }

        /// <summary>
        /// Returns the second argument minus the first, so the result points from vector1 to
        /// vector2; for example, (1,1,1) and (4,5,6) give (3,4,5).
        /// </summary>
        public static Vector SubVector(Vector vector1, Vector vector2)
        {
            return new Vector(vector2.X - vector1.X, vector2.Y - vector1.Y, vector2.Z - vector1.Z);
        }

        /// <summary>
        /// The Euclidean length of that same difference; for the example above, √(9+16+25) ≈ 7.07.
        /// The square root is computed in double and narrowed to float.
        /// </summary>
        public static float Distance(Vector vector1, Vector vector2)
        {
            return (float)Math.Sqrt((vector2.X - vector1.X) * (vector2.X - vector1.X) + (vector2.Y - vector1.Y) * (vector2.Y - vector1.Y) + (vector2.Z - vector1.Z) * (vector2.Z - vector1.Z));
        }

        public static Vector ScalarMultiplication(Vector vector, float scalar)
        {
            return new Vector(vector.X * scalar, vector.Y * scalar, vector.Z * scalar);
        }
    }
}
