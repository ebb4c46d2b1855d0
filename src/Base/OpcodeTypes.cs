/*
 * Builds the two-way map between wire opcodes and message types once, in the static constructor,
 * by scanning this assembly for classes that carry [Message]. Session uses GetOpcode when sending
 * and GetType when decoding a packet. If two classes share an opcode, the static constructor
 * throws, so the first use of OpcodeTypes fails with a TypeInitializationException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ETHotfix
{
    /// <summary>
    /// Opcode to message type and back, from the [Message] classes of this assembly.
    /// </summary>
    public static class OpcodeTypes
    {
        private static readonly Dictionary<ushort, Type> types = new Dictionary<ushort, Type>();
        private static readonly Dictionary<Type, ushort> opcodes = new Dictionary<Type, ushort>();

        static OpcodeTypes()
        {
            foreach (Type type in typeof(OpcodeTypes).Assembly.GetTypes())
            {
                // With inherit set to false, a subclass of a [Message] class does not pick up its
                // parent's opcode and is skipped.
                MessageAttribute attribute = type.GetCustomAttribute<MessageAttribute>(false);
                if (attribute == null)
                {
                    continue;
                }
                if (types.TryGetValue(attribute.Opcode, out Type other))
                {
                    throw new InvalidOperationException($"opcode {attribute.Opcode} is on both {other.Name} and {type.Name}");
                }
                types.Add(attribute.Opcode, type);
                opcodes.Add(type, attribute.Opcode);
            }
        }

        public static ushort GetOpcode(Type type)
        {
            // A type without [Message] throws here instead of being sent with a default opcode.
            if (!opcodes.TryGetValue(type, out ushort opcode))
            {
                throw new InvalidOperationException($"{type.Name} has no [Message] opcode");
            }
            return opcode;
        }

        /// <summary>
        /// The message type of an opcode, or null when none has it.
        /// </summary>
        public static Type GetType(ushort opcode)
        {
            types.TryGetValue(opcode, out Type type);
            return type;
        }
    }
}
