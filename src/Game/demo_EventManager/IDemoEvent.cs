/*
 * Declares a demo event contract with a single parameterless action.
 */
namespace Game.demo_EventManager
{
    public interface IDemoEvent
    {
        void Do();
    }
}
