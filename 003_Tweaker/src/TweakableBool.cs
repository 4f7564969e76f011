/*
 * Wraps a static bool field or property, keeping a cached value and writing it back through
 * reflection whenever Increment or Decrement changes it.
 */
namespace Tweaker
{
	using System.Reflection;

	class TweakableBool : Tweakable
	{
		// Data
		protected bool value;
		public bool Value
		{
			get { return value; }
			protected set { this.value = value; }
		}
		protected bool defaultValue;
		public bool DefaultValue
		{
			get { return defaultValue; }
			protected set { defaultValue = value; }
		}

		public TweakableBool(string name, MemberInfo memberInfo, bool value)
			: base(name, memberInfo)
		{
			Value = value;
			DefaultValue = value;
		}

		public override object GetValue()
		{
			// Returns the cached copy rather than reading the member again, so changes made to it
			// elsewhere are not shown.
			return value;
		}

		public override object GetDefaultValue()
		{
			return defaultValue;
		}

		public override object GetMinValue()
		{
		  return false;
		}

		public override object GetMaxValue()
		{
		  return true;
		}

		/// <summary>
		/// Sets the flag to true rather than toggling it, so right turns it on, left turns it off,
		/// and repeats change nothing.
		/// </summary>
		public override void Increment()
		{
			this.value = true;
			UpdateValue();
		}

		public override void Decrement()
		{
			this.value = false;
			UpdateValue();
		}

		protected void UpdateValue()
		{
			// Only fields and properties are written back; for any other member type the cached
			// value changes but the member does not.
			switch(this.memberInfo.MemberType)
			{
				case MemberTypes.Field :
					FieldInfo fieldInfo = (FieldInfo)this.memberInfo;
					fieldInfo.SetValue(null, this.value);
					break;

				case MemberTypes.Property :
					PropertyInfo propInfo = (PropertyInfo)this.memberInfo;
					propInfo.SetValue(null, this.value, null);
					break;
			}
		}
	}
}
