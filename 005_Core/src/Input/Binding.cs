/*
 * Describes one input binding as a keyboard key or a mouse button or wheel direction, turns it
 * into a short display label, and compares bindings by value. Key labels are checked before mouse
 * flags, so a binding with both set shows its key whenever that key has a special label.
 */
using System;

using Microsoft.Xna.Framework.Input;

namespace Core.Input
{
	public class Binding
	{
		/// <summary>
		/// Starts paired with the default value of cachedKey, so the label stays "None" until Key
		/// changes from that default.
		/// </summary>
		private String cachedStringRepresentation = "None";
		private Keys cachedKey;

		public Keys Key;
		public bool LeftMouse;
		public bool RightMouse;
		public bool MiddleMouse;
		public bool MouseWheelUp;
		public bool MouseWheelDown;

		public override string ToString()
		{
			switch (Key)
			{
				case Keys.OemOpenBrackets:
					return "[";
				case Keys.OemCloseBrackets:
					return "]";
				case Keys.OemSemicolon:
					return ";";
				case Keys.OemBackslash:
					return "\\";
				case Keys.OemComma:
					return ",";
				case Keys.OemTilde:
					return "~";
				case Keys.OemMinus:
					return "-";
				case Keys.OemPeriod:
					return ".";
				case Keys.OemPipe:
					return "|";
				case Keys.OemPlus:
					return "+";
				case Keys.OemQuestion:
					return "?";
				case Keys.OemQuotes:
					return "\"";
				// Generic modifier codes from Windows Forms are cast into the XNA Keys enum so
				// they share this switch with the left and right variants.
				case (Keys)System.Windows.Forms.Keys.ShiftKey:
					return "Shift";
				case (Keys)System.Windows.Forms.Keys.ControlKey:
					return "Ctrl";
				case (Keys)System.Windows.Forms.Keys.Menu:
					return "Alt";
				case Keys.LeftControl:
					return "LCtrl";
				case Keys.LeftShift:
					return "LShift";
				case Keys.RightControl:
					return "RCtrl";
				case Keys.RightShift:
					return "RShift";
				default:
					// Mouse flags are checked in this order, so the first true one wins; with
					// LeftMouse and MouseWheelUp both set the label is "Left Mouse".
					if (this.LeftMouse)
					{
						return "Left Mouse";
					}
					if (this.RightMouse)
					{
						return "Right Mouse";
					}
					if (this.MiddleMouse)
					{
						return "Middle Mouse";
					}
					if (this.MouseWheelUp)
					{
						return "Mouse Wheel Up";
					}
					if (this.MouseWheelDown)
					{
						return "Mouse Wheel Down";
					}
					
					// Key.ToString is recomputed only when Key differs from the last key seen, so
					// repeated calls reuse one string.
					if (this.Key != this.cachedKey)
					{
						this.cachedStringRepresentation = this.Key.ToString();
						this.cachedKey = this.Key;
					}

					return this.cachedStringRepresentation;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj is Binding)
			{
				Binding other = (Binding)obj;
				// Only Key and the five mouse flags take part; the cached label fields are
				// ignored.
				return (this.Key == other.Key &&
						this.LeftMouse == other.LeftMouse &&
						this.MiddleMouse == other.MiddleMouse &&
						this.MouseWheelDown == other.MouseWheelDown &&
						this.MouseWheelUp == other.MouseWheelUp &&
						this.RightMouse == other.RightMouse);
			}
			return false;
		}
	}
}
