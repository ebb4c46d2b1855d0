/*
 * Requests extend IMessage with a settable integer RPC id.
 */
namespace ETHotfix
{
	public interface IRequest: IMessage
	{
		int RpcId { get; set; }
	}
}
