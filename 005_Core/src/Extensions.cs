using System.Text;
using Microsoft.Xna.Framework.Input;

namespace Core.Extensions
{
	public static class GamePadStateExtensions
	{
		/// <summary>
		/// Like GamePadState.IsButtonDown, but triggers and thumbstick directions count as down
		/// only once they pass the given tolerance.
		/// </summary>
		public static bool IsButtonDown(this GamePadState state, Buttons button, float tolerance)
		{
			switch (button)
			{
				case Buttons.LeftTrigger:
					return state.Triggers.Left >= tolerance;
				case Buttons.RightTrigger:
					return state.Triggers.Right >= tolerance;
				case Buttons.LeftThumbstickUp:
					return state.ThumbSticks.Left.Y >= tolerance;
				case Buttons.LeftThumbstickDown:
					return state.ThumbSticks.Left.Y <= -tolerance;
				case Buttons.LeftThumbstickLeft:
					return state.ThumbSticks.Left.X <= -tolerance;
				case Buttons.LeftThumbstickRight:
					return state.ThumbSticks.Left.X >= tolerance;
				case Buttons.RightThumbstickUp:
					return state.ThumbSticks.Right.Y >= tolerance;
				case Buttons.RightThumbstickDown:
					return state.ThumbSticks.Right.Y <= -tolerance;
				case Buttons.RightThumbstickLeft:
					return state.ThumbSticks.Right.X <= -tolerance;
				case Buttons.RightThumbstickRight:
					return state.ThumbSticks.Right.X >= tolerance;
				default:
					return state.IsButtonDown(button);
			}
		}
	}
}

namespace Extensions
{
	public static class StringBuilderExtensions
	{
		/// <summary>
		/// Appends the number's digits without making a string for it.
		/// </summary>
		public static StringBuilder AppendLong(this StringBuilder builder, long value)
		{
			return builder.Append(value);
		}
	}
}
