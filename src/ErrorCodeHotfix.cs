/*
 * Declares a numeric error code constant for the hotfix layer.
 */
namespace ETHotfix
{
	public class ErrorCodeHotfix
	{
		public const int ERR_RedDiamondNotEnough = 500101;
	}
}
