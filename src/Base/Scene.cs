/*
 * The root entity that Game.Scene holds and that Init adds its components to.
 */
namespace ETHotfix
{
    public class Scene : Entity
    {
    }
}
