/*
 * Base for one tweakable static member: holds its display name and reflection handle, and orders
 * instances by name so TweakMan can sort them.
 */
using System;
using System.Reflection;

namespace Tweaker
{
	public abstract class Tweakable : IComparable
	{
		private string name;
		public string Name
		{
			get { return name; }
			private set { name = value; }
		}

		protected MemberInfo memberInfo;

		public Tweakable(string name, MemberInfo memberInfo)
		{
			Name = name;
			this.memberInfo = memberInfo;
		}

		public abstract void Increment();
		public abstract void Decrement();
		public abstract object GetValue();
		public abstract object GetDefaultValue();
		public abstract object GetMinValue();
		public abstract object GetMaxValue();

		public int CompareTo(object obj)
		{
		  // Throws InvalidCastException when compared with an object that is not a Tweakable.
		  return this.Name.CompareTo(((Tweakable)obj).Name);
		}
	}
}
