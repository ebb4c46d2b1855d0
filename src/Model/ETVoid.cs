using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// Return type of async methods nobody awaits; an exception they end with is logged.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncETVoidMethodBuilder))]
    public struct ETVoid
    {
    }
}
