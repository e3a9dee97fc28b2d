/*
 * Predicts where a node will be after one time step and tests that point against an axis-aligned
 * box (a SimpleObject) or against the world bounds, in 2D on X and Y or in 3D adding Z. Every
 * method repeats the same prediction: position plus speed times the interval plus acceleration
 * times the interval squared. The methods only read the node and never change it.
 */
namespace Deforma.Domain
{
    public class CollisionDetector
    {
        public static bool DetectCollisionWithSimpleObject2D(SimpleObject simpleObject, Node node, float timeInterval)
        {
            // Example: speed (1,0,0), acceleration (2,0,0) and interval 0.5 give 0.5 + 2·0.25 =
            // 1.0 along X, so a node at X 3 is tested at X 4.
            Vector deltaPosition = Vector.AddVector(Vector.ScalarMultiplication(node.Speed, timeInterval),
                Vector.ScalarMultiplication(Vector.ScalarMultiplication(node.Acceleration, timeInterval), timeInterval));
            Vector nextPosition = Vector.AddVector(node.Position, deltaPosition);

            // Comparisons are strict, so a point exactly on a box face is not a collision, and a
            // size of zero or less never hits. Z is not checked here.
            if (nextPosition.X > simpleObject.Position.X && nextPosition.X < simpleObject.Position.X + simpleObject.SizeX &&
                nextPosition.Y > simpleObject.Position.Y && nextPosition.Y < simpleObject.Position.Y + simpleObject.SizeY)
            {
                return true;
            }
            else return false;
        }

        public static bool DetectCollisionWithSimpleObject3D(SimpleObject simpleObject, Node node, float timeInterval)
        {
            Vector deltaPosition = Vector.AddVector(Vector.ScalarMultiplication(node.Speed, timeInterval),
                Vector.ScalarMultiplication(Vector.ScalarMultiplication(node.Acceleration, timeInterval), timeInterval));
            Vector nextPosition = Vector.AddVector(node.Position, deltaPosition);

            // The same box test with Z added; all three axes must be strictly inside for a hit.
            if (nextPosition.X > simpleObject.Position.X && nextPosition.X < simpleObject.Position.X + simpleObject.SizeX &&
                nextPosition.Y > simpleObject.Position.Y && nextPosition.Y < simpleObject.Position.Y + simpleObject.SizeY &&
                nextPosition.Z > simpleObject.Position.Z && nextPosition.Z < simpleObject.Position.Z + simpleObject.SizeZ)
            {
                return true;
            }
            else return false;
        }

        public static bool DetectCollisionWithWorld2D(float minX, float maxX, float minY, float maxY, Node node, float timeInterval)
        {
            Vector deltaPosition = Vector.AddVector(Vector.ScalarMultiplication(node.Speed, timeInterval),
                Vector.ScalarMultiplication(Vector.ScalarMultiplication(node.Acceleration, timeInterval), timeInterval));
            Vector nextPosition = Vector.AddVector(node.Position, deltaPosition);
            // Returns true as soon as any axis leaves its range; a point exactly on a bound still
            // counts as inside.
            if (nextPosition.X < minX || nextPosition.X > maxX) return true;
            else if (nextPosition.Y < minY || nextPosition.Y > maxY) return true;
            return false;
        }

        public static bool DetectCollisionWithWorld3D(float minX, float maxX, float minY, float maxY,float minZ, float maxZ, Node node, float timeInterval)
        {
            Vector deltaPosition = Vector.AddVector(Vector.ScalarMultiplication(node.Speed, timeInterval),
                Vector.ScalarMultiplication(Vector.ScalarMultiplication(node.Acceleration, timeInterval), timeInterval));
            Vector nextPosition = Vector.AddVector(node.Position, deltaPosition);
            if (nextPosition.X < minX || nextPosition.X > maxX) return true;
            else if (nextPosition.Y < minY || nextPosition.Y > maxY) return true;
            else if (nextPosition.Z < minZ || nextPosition.Z > maxZ) return true;
            return false;
        }
    }
}
