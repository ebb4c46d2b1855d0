/*
 * Change-system contract: reports the type it handles and runs on an object.
 */
namespace ETHotfix
{
	public interface IChangeSystem
	{
		System.Type Type();
		void Run(object o);
	}
}
