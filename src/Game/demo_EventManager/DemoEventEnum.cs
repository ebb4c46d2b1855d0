/*
 * Lists the demo event identifiers, numbered from zero.
 */
namespace Game.demo_EventManager
{
    public enum DemoEventEnum
    {
        /// <summary>测试事件1</summary>
        TestEvent1 = 0,
        /// <summary>测试事件2</summary>
        TestEvent2 = 1,
    }
}
