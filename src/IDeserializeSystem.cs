/*
 * Deserialize-system contract pairing a handled type with a per-object run.
 */
using ETModel;
using Google.Protobuf;

namespace ETHotfix
{
	public interface IDeserializeSystem
	{
		System.Type Type();
		void Run(object o);
	}
}
