/*
 * User actor requests add the user object and a session actor id.
 */
using ETModel;

namespace ETHotfix
{
	public interface IUserActorRequest: IUserRequest
	{
		User User { get; set; }
		long SessionActorId { get; set; }
	}
}
