/*
 * Turns a raw key, mouse button or wheel input into a Binding and raises BindingReceived; mouse
 * input is ignored while AllowMouseInput is false.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace Core.Input
{
	/// <summary>
	/// Turns the next key press, or mouse button or wheel turn where AllowMouseInput is set, into
	/// a Binding.
	/// </summary>
	public class KeybindInputReceiver
	{
		public event Action<Binding> BindingReceived;

		public bool AllowMouseInput { get; set; }

		public KeybindInputReceiver()
		{
			AllowMouseInput = true;
		}

		public void ReceiveKey(Keys key)
		{
			OnBindingReceived(new Binding { Key = key });
		}

		public void ReceiveMouse(MouseButtons button)
		{
			if (AllowMouseInput)
			{
				// Exactly one mouse flag is set; a button other than these three yields a Binding
				// with none set.
				OnBindingReceived(new Binding
				{
					LeftMouse = button == MouseButtons.LeftMouse,
					RightMouse = button == MouseButtons.RightMouse,
					MiddleMouse = button == MouseButtons.MiddleMouse
				});
			}
		}

		public void ReceiveMouseWheel(int delta)
		{
			if (AllowMouseInput && delta != 0)
			{
				// Only the sign counts: 120 sets MouseWheelUp, -120 sets MouseWheelDown, and zero
				// raises nothing.
				OnBindingReceived(new Binding { MouseWheelUp = delta > 0, MouseWheelDown = delta < 0 });
			}
		}

		protected void OnBindingReceived(Binding binding)
		{
			if (BindingReceived != null)
			{
				BindingReceived(binding);
			}
		}
	}
}
