/*
 * Registers a native SDL event watch for the game window and forwards fresh key presses, mouse
 * button presses and wheel turns to whichever receiver InputReceiver holds. Initialize creates the
 * one instance. SDL then calls OnEvent for each event; it reads raw fields by byte offset, drops
 * events from other windows, and converts scancodes to Keys through ScancodeToKey.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Core.Input
{
	/// <summary>
	/// Watches the game window's native events (SDL under MonoGame DesktopGL) and hands key
	/// presses and mouse buttons to the current receiver as they arrive.
	/// </summary>
	public class InputWindowHook : AbstractWindowsHook
	{
		private const string SDL = "libSDL2-2.0.so.0";
		private const uint SDL_KEYDOWN = 0x300;
		private const uint SDL_MOUSEBUTTONDOWN = 0x401;
		private const uint SDL_MOUSEWHEEL = 0x403;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int EventFilter(IntPtr userData, IntPtr sdlEvent);

		[DllImport(SDL, CallingConvention = CallingConvention.Cdecl)]
		private static extern void SDL_AddEventWatch(EventFilter filter, IntPtr userData);

		[DllImport(SDL, CallingConvention = CallingConvention.Cdecl)]
		private static extern uint SDL_GetWindowID(IntPtr window);

		public static InputWindowHook Instance { get; private set; }

		// Kept so the collector never frees the callback that SDL holds.
		private readonly EventFilter filter;
		private readonly uint windowID;

		protected InputWindowHook(IntPtr windowHandle)
		{
			filter = OnEvent;
			// OnEvent compares each event against this id and ignores events from any other
			// window.
			windowID = SDL_GetWindowID(windowHandle);
			SDL_AddEventWatch(filter, IntPtr.Zero);
		}

		public static void Initialize(IntPtr windowHandle)
		{
			// Calls after the first register no further watch, even with a different window
			// handle.
			if (Instance == null)
			{
				Instance = new InputWindowHook(windowHandle);
			}
		}

		private int OnEvent(IntPtr userData, IntPtr sdlEvent)
		{
			// Read once into a local, so a receiver that is swapped out between the check and the
			// call cannot become a null call.
			KeybindInputReceiver receiver = InputReceiver;
			// Key and mouse events all carry the window's id at byte 8.
			if (receiver != null && (uint)Marshal.ReadInt32(sdlEvent, 8) == windowID)
			{
				switch ((uint)Marshal.ReadInt32(sdlEvent, 0))
				{
					case SDL_KEYDOWN:
						// A held key repeats; only the first press counts.
						if (Marshal.ReadByte(sdlEvent, 13) == 0)
						{
							Keys key = ScancodeToKey(Marshal.ReadInt32(sdlEvent, 16));
							// Escape is no binding: it is left to the prompt, which cancels on it.
							if (key != Keys.None && key != Keys.Escape)
							{
								receiver.ReceiveKey(key);
							}
						}
						break;
					case SDL_MOUSEBUTTONDOWN:
						// The button number is at byte 16: 1 is left, 2 is middle and 3 is right.
						// Other buttons are not forwarded.
						switch (Marshal.ReadByte(sdlEvent, 16))
						{
							case 1: receiver.ReceiveMouse(MouseButtons.LeftMouse); break;
							case 2: receiver.ReceiveMouse(MouseButtons.MiddleMouse); break;
							case 3: receiver.ReceiveMouse(MouseButtons.RightMouse); break;
						}
						break;
					case SDL_MOUSEWHEEL:
						// Byte 20 holds the vertical scroll amount, passed on signed as SDL gives
						// it.
						receiver.ReceiveMouseWheel(Marshal.ReadInt32(sdlEvent, 20));
						break;
				}
			}
			// SDL ignores a watch's return value, so the event still reaches the game's normal
			// input queue.
			return 1;
		}

		/// <summary>
		/// SDL scancodes are the USB keyboard usage numbers.
		/// </summary>
		public static Keys ScancodeToKey(int scancode)
		{
			// Letters run in the same order in both tables: scancode 7 gives Keys.A + 3, which is
			// Keys.D. The digit, function-key and keypad runs work the same way.
			if (scancode >= 4 && scancode <= 29) return Keys.A + (scancode - 4);
			if (scancode >= 30 && scancode <= 38) return Keys.D1 + (scancode - 30);
			if (scancode >= 58 && scancode <= 69) return Keys.F1 + (scancode - 58);
			if (scancode >= 89 && scancode <= 97) return Keys.NumPad1 + (scancode - 89);
			switch (scancode)
			{
				// USB places 0 after 9 (scancodes 30 to 39), while Keys.D0 comes before Keys.D1,
				// so 0 is mapped on its own. Keypad 0 at 98 is handled the same way.
				case 39: return Keys.D0;
				case 40: return Keys.Enter;
				case 41: return Keys.Escape;
				case 42: return Keys.Back;
				case 43: return Keys.Tab;
				case 44: return Keys.Space;
				case 45: return Keys.OemMinus;
				case 46: return Keys.OemPlus;
				case 47: return Keys.OemOpenBrackets;
				case 48: return Keys.OemCloseBrackets;
				case 49: return Keys.OemPipe;
				case 51: return Keys.OemSemicolon;
				case 52: return Keys.OemQuotes;
				case 53: return Keys.OemTilde;
				case 54: return Keys.OemComma;
				case 55: return Keys.OemPeriod;
				case 56: return Keys.OemQuestion;
				case 57: return Keys.CapsLock;
				case 73: return Keys.Insert;
				case 74: return Keys.Home;
				case 75: return Keys.PageUp;
				case 76: return Keys.Delete;
				case 77: return Keys.End;
				case 78: return Keys.PageDown;
				case 79: return Keys.Right;
				case 80: return Keys.Left;
				case 81: return Keys.Down;
				case 82: return Keys.Up;
				case 84: return Keys.Divide;
				case 85: return Keys.Multiply;
				case 86: return Keys.Subtract;
				case 87: return Keys.Add;
				// Keypad Enter maps to Keys.Enter, the only Enter value in Keys.
				case 88: return Keys.Enter;
				case 98: return Keys.NumPad0;
				case 99: return Keys.Decimal;
				case 100: return Keys.OemBackslash;
				case 224: return Keys.LeftControl;
				case 225: return Keys.LeftShift;
				case 226: return Keys.LeftAlt;
				case 227: return Keys.LeftWindows;
				case 228: return Keys.RightControl;
				case 229: return Keys.RightShift;
				case 230: return Keys.RightAlt;
				case 231: return Keys.RightWindows;
				// Unlisted scancodes give Keys.None, which OnEvent does not forward.
				default: return Keys.None;
			}
		}
	}
}
