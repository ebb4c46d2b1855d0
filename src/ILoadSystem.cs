/*
 * Load-system contract: a handled type plus a per-object run method.
 */
namespace ETHotfix
{
	public interface ILoadSystem
	{
		System.Type Type();
		void Run(object o);
	}
}
