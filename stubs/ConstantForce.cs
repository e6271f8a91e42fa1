// Stand-in for UnityEngine's ConstantForce (a placeholder the game removes from pucks).
namespace UnityEngine
{
	public class ConstantForce : Behaviour
	{
	}
}
