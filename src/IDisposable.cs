/*
 * Declares a Dispose contract in ETHotfix, a type distinct from System.IDisposable.
 */
using System;

namespace ETHotfix
{
	public interface IDisposable
	{
		void Dispose();
	}
}
