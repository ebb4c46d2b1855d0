/*
 * Event handler contract with overloads taking zero to three untyped arguments.
 */
namespace ETHotfix
{
	public interface IEvent
	{
		void Handle();
		void Handle(object a);
		void Handle(object a, object b);
		void Handle(object a, object b, object c);
	}
}
