/*
 * Defines a three-argument awake step that runs against a target object.
 */
namespace ETHotfix
{
	public interface IAwake<A,B,C>
	{
		void Run(object o, A a, B b, C c);
	}
}
