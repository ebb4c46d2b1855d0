/*
 * Destroy-system contract pairing a handled type with a per-object run.
 */
namespace ETHotfix
{
	public interface IDestroySystem
	{
		System.Type Type();
		void Run(object o);
	}
}
