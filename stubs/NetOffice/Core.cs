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
		ICOMObject ParentObject { get; }
	}

	/// <summary>
	/// Base of all wrappers. Two wrappers over the same underlying object show the same state.
	/// </summary>
	public class COMObject : ICOMObject
	{
		private readonly object _underlyingObject;
		private readonly ICOMObject _parentObject;

		public COMObject(ICOMObject parentObject, object comProxy)
		{
			if (comProxy == null)
			{
				throw new ArgumentNullException("comProxy");
			}
			this._parentObject = parentObject;
			this._underlyingObject = comProxy;
		}

		public object UnderlyingObject
		{
			get { return this._underlyingObject; }
		}

		public virtual ICOMObject ParentObject
		{
			get { return this._parentObject; }
		}
	}

	/// <summary>
	/// Helpers of the stand-in for NetOffice's optional (object) arguments.
	/// </summary>
	internal static class Arg
	{
		/// <summary>
		/// True when an optional argument was left out (null or Type.Missing).
		/// </summary>
		public static bool IsMissing(object value)
		{
			return value == null || value == Type.Missing;
		}
	}
}
