using System;

namespace ETHotfix
{
    /// <summary>
    /// Gives a message class its opcode on the wire.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageAttribute : Attribute
    {
        public ushort Opcode { get; }

        public MessageAttribute(ushort opcode)
        {
            Opcode = opcode;
        }
    }
}
