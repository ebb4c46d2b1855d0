/*
 * Gives configuration records a settable 64-bit identifier.
 */
namespace ETHotfix
{
	public interface IConfig
	{
		long Id { get; set; }
	}
}
