/*
 * Lets a PropertyGrid show any IList as a count summary with one child row per item. GetProperties
 * builds a fresh ListItemDescriptor for each index on every call. Each descriptor holds only the
 * list and its index, and reads the item only when the grid asks for it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace ZallaFen.VBE
{
	/// <summary>
	/// Shows a list property (List&lt;T&gt;) in a PropertyGrid as "n Einträge" and lets it expand
	/// into one read-only row per item ("[0]", "[1]", ...), each expandable by its own converter.
	/// </summary>
	public class ListConverter : TypeConverter
	{

		#region Conversion to text

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				IList list = value as IList;
				if (list == null)
				{
					return "";
				}
				// Exactly one item gives the singular form. Zero items give "0 Einträge", and 3
				// give "3 Einträge".
				return list.Count == 1 ? "1 Eintrag" : list.Count + " Einträge";
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion

		#region Items as properties

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			IList list = value as IList;
			if (list == null)
			{
				return PropertyDescriptorCollection.Empty;
			}

			PropertyDescriptor[] aItems = new PropertyDescriptor[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				aItems[i] = new ListItemDescriptor(list, i);
			}
			// The true argument makes the returned collection read-only, so the grid cannot add or
			// remove rows in it.
			return new PropertyDescriptorCollection(aItems, true);
		}

		#endregion

		#region Class: ListItemDescriptor

		/// <summary>
		/// One item of the list as a read-only property.
		/// </summary>
		private class ListItemDescriptor : PropertyDescriptor
		{
			private readonly IList _list;
			private readonly int _index;

			public ListItemDescriptor(IList list, int index)
				: base("[" + index + "]", null)
			{
				this._list = list;
				this._index = index;
			}

			public override Type ComponentType
			{
				get
				{
					return this._list.GetType();
				}
			}

			public override bool IsReadOnly
			{
				get
				{
					return true;
				}
			}

			public override Type PropertyType
			{
				get
				{
					// The item's own type, so its converter (e.g. ExpandableObjectConverter) applies.
					object item = this.GetValue(null);
					return item != null ? item.GetType() : typeof(object);
				}
			}

			public override object GetValue(object component)
			{
				// The item is read from the live list at call time. If the list shrinks after the
				// grid built its rows, an index past the end gives null instead of throwing: index
				// 2 of a list that now has two items yields null.
				return this._index < this._list.Count ? this._list[this._index] : null;
			}

			public override void SetValue(object component, object value)
			{
				throw new NotSupportedException("Die Einträge sind schreibgeschützt.");
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override void ResetValue(object component)
			{
			}

			public override bool ShouldSerializeValue(object component)
			{
				// With no reset and no serialization, the grid never marks an item as changed and
				// never offers Reset for it.
				return false;
			}
		}

		#endregion
	}
}
