/*
 * Wraps a static float field or property with a range. Each Increment or Decrement moves the
 * cached value by one thousandth of the range, clamps it, and writes it to the member through
 * reflection.
 */
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Core;
using Core.Render;

namespace Tweaker
{
	class TweakableFloat : Tweakable
	{
		// Data
		protected float value;
		public float Value
		{
			get { return value; }
			protected set { this.value = value; }
		}
		protected float defaultValue;
		public float DefaultValue
		{
			get { return defaultValue; }
			protected set { defaultValue = value; }
		}
		protected float minValue;
		public float MinValue
		{
			get { return minValue; }
			protected set { minValue = value; }
		}
		protected float maxValue;
		public float MaxValue
		{
			get { return maxValue; }
			protected set { maxValue = value; }
		}
		// Modifiers
		private float incrementAmount;

		public TweakableFloat(string name, MemberInfo memberInfo, float value, float minValue, float maxValue)
			: base(name, memberInfo)
		{
			// The starting value is not clamped into the range, and DefaultValue keeps it for
			// display.
			Value = value;
			DefaultValue = value;
			MinValue = minValue;
			MaxValue = maxValue;

			// Step size is the range divided by 1000: min 0 and max 10 give 0.01, so a full sweep
			// takes 1000 steps.
			incrementAmount = (maxValue - minValue) / 1000;
		}

		public override object GetValue()
		{
			return value;
		}

		public override object GetDefaultValue()
		{
			return defaultValue;
		}

		public override object GetMinValue()
		{
			return minValue;
		}

		public override object GetMaxValue()
		{
			return maxValue;
		}

		public override void Increment()
		{
			this.value += this.incrementAmount;
			// Clamping after the step keeps the value in range; a start value of 20 with range 0
			// to 10 becomes 10 on the first Increment.
			this.value = MathHelper.Clamp(this.value, this.minValue, this.maxValue);
			UpdateValue();
		}

		public override void Decrement()
		{
			this.value -= this.incrementAmount;
			this.value = MathHelper.Clamp(this.value, this.minValue, this.maxValue);
			UpdateValue();
		}

		protected void UpdateValue()
		{
			// The member is written with a null target, so it must be static, and other member
			// types are not written.
			switch (this.memberInfo.MemberType)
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
