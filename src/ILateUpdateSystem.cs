/*
 * Late-update system contract: a handled type plus a per-object run method.
 */
using ETModel;
using Google.Protobuf;

namespace ETHotfix
{
	public interface ILateUpdateSystem
	{
		System.Type Type();
		void Run(object o);
	}
}
