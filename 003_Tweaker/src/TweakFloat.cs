/*
 * Attribute marking a static float field as tweakable. TweakMan reads Min and Max when it builds
 * the TweakableFloat.
 */
using System;

namespace Tweaker
{
	[AttributeUsage(AttributeTargets.Field)]
	public class TweakFloat : Attribute
	{
		private float min;
		public float Min
		{
			get { return min; }
			private set { min = value; }
		}

		private float max;
		public float Max
		{
			get { return max; }
			private set { max = value; }
		}

		public TweakFloat(float min, float max)
		{
			Min = min;
			Max = max;
		}
	}
}
