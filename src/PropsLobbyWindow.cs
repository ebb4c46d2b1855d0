using BDFramework.UFlux;
using BDFramework.UFlux.View.Props;

namespace ETHotfix
{
    /// <summary>
    /// Props of Window_Lobby; the lobby binds its fields itself, so it carries none.
    /// </summary>
    public class PropsLobbyWindow : PropsBase
    {
    }
}
