/*
 * Tracks one mass point of a deformable body and advances it in time. Acceleration is accumulated
 * from outside, then AppendPosition folds it into Speed and Position, derives a normalized Stress
 * from it and clears it. Accumulation must therefore be repeated before every step.
 */
namespace Deforma.Domain
{
    using System;

    public class Node
    {
        private Vector position;

        private Vector restPosition;

        private Vector positionInitial;

        private Vector speed;

        private Vector acceleration;

        private Vector stress;

        public Vector Position 
        { 
            get { return position; }
            set { position = value; }
        }
        public Vector RestPosition 
        { 
            get { return restPosition; }
            set { restPosition = value; }
        }
        public Vector PositionInitial 
        { 
            get { return positionInitial; }
            set { positionInitial = value; }
        }
        public Vector Speed 
        { 
            get { return speed; }
            set { speed = value; }
        }
        public Vector Acceleration 
        { 
            get { return acceleration; }
            set { acceleration = value; }
        }
        public Vector Stress 
        { 
            get { return stress; }
            set { stress = value; }
        }

        public Node(Vector position, Vector speed, Vector acceleration)
        {
            this.Position = position;
            this.PositionInitial = new Vector(position.X, position.Y, position.Z);
            this.RestPosition = new Vector(position.X, position.Y, position.Z);
            this.Speed = speed;
            this.Acceleration = acceleration;
            this.Stress = acceleration;
        }

        public void AppendPosition(float timeInterval)
        {
            // Speed is updated first and the new speed moves the position, a semi-implicit Euler
            // step; acceleration Y -9.8, speed 0 and interval 0.1 give speed -0.98 and a Y shift
            // of -0.098.
            this.Speed = Vector.AddVector(
                this.Speed, 
                Vector.ScalarMultiplication(this.Acceleration, timeInterval));
            this.Position = Vector.AddVector(
                this.Position, 
                Vector.ScalarMultiplication(this.Speed, timeInterval));

            // The largest absolute component scales Stress into [-1, 1] per component;
            // acceleration (2, -4, 0) gives stress (0.5, -1, 0).
            float maxValue = float.NegativeInfinity;
            float tempCompareValue = Math.Abs(this.Acceleration.X);
            maxValue = tempCompareValue > maxValue ? tempCompareValue : maxValue;
            tempCompareValue = Math.Abs(this.Acceleration.Y);
            maxValue = tempCompareValue > maxValue ? tempCompareValue : maxValue;
            tempCompareValue = Math.Abs(this.Acceleration.Z);
            maxValue = tempCompareValue > maxValue ? tempCompareValue : maxValue;

            // Zero acceleration would divide by zero, so the divisor becomes 1 and Stress is all
            // zeros.
            maxValue = maxValue == 0 ? 1 : maxValue;
            this.Stress = new Vector(
                this.Acceleration.X / maxValue,
                this.Acceleration.Y / maxValue,
                this.Acceleration.Z / maxValue);
            // Cleared so whatever is added before the next AppendPosition call is the whole
            // acceleration for that step.
            this.Acceleration = new Vector(0, 0, 0);
        }
    }
}
