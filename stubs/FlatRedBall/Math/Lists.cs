// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace FlatRedBall.Math
{
	public enum Axis { X, Y, Z }

	public static class MathFunctions
	{
		public const float PiOver2 = MathHelper.PiOver2;
	}

	/// <summary>
	/// A two-way list: each item knows the lists that hold it, so removing an item from the
	/// engine takes it out of all of them.
	/// </summary>
	public class AttachableList<T> : Collection<T> where T : PositionedObject
	{
		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			item._lists.Add(this);
		}

		protected override void RemoveItem(int index)
		{
			this[index]._lists.Remove(this);
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, T item)
		{
			RemoveItem(index);
			InsertItem(index, item);
		}

		protected override void ClearItems()
		{
			foreach (T item in this)
				item._lists.Remove(this);
			base.ClearItems();
		}

		public void AddRange(IEnumerable<T> items)
		{
			foreach (T item in new List<T>(items))
				Add(item);
		}

		public T[] ToArray()
		{
			T[] array = new T[Count];
			CopyTo(array, 0);
			return array;
		}

		internal void Sort(System.Comparison<T> comparison)
		{
			((List<T>)Items).Sort(comparison);
		}
	}

	public class PositionedObjectList<T> : AttachableList<T> where T : PositionedObject
	{
		/// <summary>Moves every object in the list that has no parent.</summary>
		public void Shift(float x, float y, float z)
		{
			Vector3 shift = new Vector3(x, y, z);
			foreach (T item in this)
				if (item.Parent == null)
					item.Position += shift;
		}
	}
}
