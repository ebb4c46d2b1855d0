/*
 * An entity type that adds no members of its own.
 */
namespace ETHotfix
{
    public class UI : Entity
    {
    }
}
