/*
 * Contract for forces that change a node's acceleration in AddEffect.
 */
namespace Deforma.Domain
{
	public interface IForce
	{
		void AddEffect(Node node);
	}
}
