namespace ETHotfix
{
    /// <summary>
    /// Marks the message classes that go over a Session.
    /// </summary>
    public interface IMessage
    {
    }
}
