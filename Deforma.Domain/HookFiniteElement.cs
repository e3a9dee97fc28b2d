/*
 * Spring behaviour for the derived elements: each node pair is a damped spring with stiffness K,
 * and its rest length comes from the nodes' rest positions. AppendNeighbourNodes adds equal and
 * opposite accelerations to the pair. It then passes the per-axis offsets to
 * CalculateElasticityMovement, which can shift the rest positions so the pair gradually keeps part
 * of its deformation.
 */
namespace Deforma.Domain
{
    public abstract class HookFiniteElement : FiniteElement
    {
        /// <summary>
        /// Limits as multiples of the rest distance: at 0.1 or below, or at 2 or above, both nodes
        /// lose their speed and acceleration before the spring term is added.
        /// </summary>
        public const float MIN_LENGTH_FACTOR = 0.1f;
        public const float MAX_LENGTH_FACTOR = 2;

        private float k;
        /// <summary>
        /// Serves both as a bound on how far the rest length may stray from the initial length and
        /// as the step for moving rest positions.
        /// </summary>
        private float elasticityFactor; // o, jaka mozliwa jest odksztalcenie 
        private float dampingFactor;
        private float mass;

        public float K
        {
            get
            {
                return k;
            }
            set
            {
                k = value;
            }
        }

        public float ElasticityFactor
        {
            get
            {
                return elasticityFactor;
            }
            set
            {
                elasticityFactor = value;
            }
        }

        public float DampingFactor
        {
            get
            {
                return dampingFactor;
            }
            set
            {
                dampingFactor = value;
            }
        }

        public float Mass
        {
            get
            {
                return mass;
            }
            set
            {
                mass = value;
            }
        }

        protected virtual void AppendNeighbourNodes(Node firstNode, Node secondNode, float timeInterval)
        {
            float distance = Vector.Distance(firstNode.Position, secondNode.Position);
            float restDistance = Vector.Distance(firstNode.RestPosition, secondNode.RestPosition);

            if (distance <= restDistance * MIN_LENGTH_FACTOR || distance >= restDistance * MAX_LENGTH_FACTOR)
            {
                // Resetting here drops whatever acceleration earlier pairs added in this step, so
                // the pair continues with this spring term alone.
                firstNode.Speed = new Vector(0, 0, 0);
                firstNode.Acceleration = new Vector(0, 0, 0);
                secondNode.Speed = new Vector(0, 0, 0);
                secondNode.Acceleration = new Vector(0, 0, 0);
            }

            float deltaX = secondNode.Position.X - firstNode.Position.X;
            // Example: nodes at X 0 and 3 with rest distance 2 give deltagX = 3·(2−3)/3 = −1. With
            // K 10 and Mass 2 the first node gains 5 − 5·DampingFactor·interval and the second
            // gains the negative of that, pulling them together.
            float deltagX = deltaX * (restDistance - distance) / distance;
            firstNode.Acceleration.X += -K * deltagX / Mass + DampingFactor * (K * deltagX / Mass) * timeInterval;
            secondNode.Acceleration.X += K * deltagX / Mass - DampingFactor * (K * deltagX / Mass) * timeInterval;

            float deltaY = secondNode.Position.Y - firstNode.Position.Y;
            float deltagY = deltaY * (restDistance - distance) / distance;
            firstNode.Acceleration.Y += -K * deltagY / Mass + DampingFactor * (K * deltagY / Mass) * timeInterval;
            secondNode.Acceleration.Y += K * deltagY / Mass - DampingFactor * (K * deltagY / Mass) * timeInterval;

            float deltaZ = secondNode.Position.Z - firstNode.Position.Z;
            float deltagZ = deltaZ * (restDistance - distance) / distance;
            firstNode.Acceleration.Z += -K * deltagZ / Mass + DampingFactor * (K * deltagZ / Mass) * timeInterval;
            secondNode.Acceleration.Z += K * deltagZ / Mass - DampingFactor * (K * deltagZ / Mass) * timeInterval;

            CalculateElasticityMovement(firstNode, secondNode, restDistance, deltagX, deltagY, deltagZ);
        }

        protected virtual void CalculateElasticityMovement(Node firstNode, Node secondNode, float restDistance,
            float deltaX, float deltaY, float deltaZ)
        {
            float initialDistance = Vector.Distance(firstNode.PositionInitial, secondNode.PositionInitial);
            // The rest length changes only while it lies strictly between ElasticityFactor and (2
            // − ElasticityFactor) times the initial distance; a factor of 0.5 and an initial
            // distance of 2 allow 1 to 3.
            if (restDistance <= ElasticityFactor * initialDistance ||
               restDistance >= initialDistance + (1 - ElasticityFactor) * initialDistance)
            {
                return;
            }

            firstNode.RestPosition.X = firstNode.RestPosition.X + ElasticityFactor * deltaX;
            secondNode.RestPosition.X = secondNode.RestPosition.X - ElasticityFactor * deltaX;
            firstNode.RestPosition.Y = firstNode.RestPosition.Y + ElasticityFactor * deltaY;
            secondNode.RestPosition.Y = secondNode.RestPosition.Y - ElasticityFactor * deltaY;
            firstNode.RestPosition.Z = firstNode.RestPosition.Z + ElasticityFactor * deltaZ;
            secondNode.RestPosition.Z = secondNode.RestPosition.Z - ElasticityFactor * deltaZ;
        }
    }
}
