/*
 * User requests extend requests with a 64-bit user id.
 */
namespace ETHotfix
{

	public interface IUserRequest: IRequest
	{
		long UserId { get; set; }
	}
}
