/*
 * Pulls a node downward by subtracting G from its Y acceleration on each AddEffect call.
 */
namespace Deforma.Domain
{
	public class Gravity : IForce
	{
		private float g;
		
		public float G 
		{ 
			get { return g; }
            set { g = value; }
		}
		
		public Gravity(float g)
		{
			this.G = g;
		}
		
		public void AddEffect(Node node)
		{
			node.Acceleration.Y += -this.G;
		}
	}
}
