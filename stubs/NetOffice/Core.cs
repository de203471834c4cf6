// Stand-in for Word/NetOffice: the common base of the NetOffice wrappers. Each wrapper holds an
// in-memory object of the Word stand-in, as a NetOffice wrapper holds a COM proxy.
using System;

namespace NetOffice
{
	/// <summary>
	/// What every wrapper shows: the object it wraps and the wrapper it was reached from.
	/// </summary>
	public interface ICOMObject
	{
		object UnderlyingObject { get; }
	}

	/// <summary>
	/// Base of all wrappers. Two wrappers over the same underlying object show the same state.
	/// </summary>
	public class COMObject : ICOMObject
	{
		private readonly object _underlyingObject;

		public COMObject(ICOMObject parentObject, object comProxy)
		{
			if (comProxy == null)
			{
				throw new ArgumentNullException("comProxy");
			}
			this._underlyingObject = comProxy;
		}

		public object UnderlyingObject
		{
			get { return this._underlyingObject; }
		}
	}
}
