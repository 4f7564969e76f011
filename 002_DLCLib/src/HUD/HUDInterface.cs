/*
 * Defines how HUD elements are placed: alignment flags, a struct pairing an alignment with margins
 * and padding, and an interface for elements whose size and position can be read and set.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
	/// <summary>
	/// Bits 0x01 to 0x04 pick the horizontal position and 0x08 to 0x20 the vertical one; the
	/// combined names OR one of each, e.g. Center = 0x20 | 0x04 = 0x24.
	/// </summary>
	[Flags]
	public enum Alignment
	{
		None = 0x00,
		
		Left = 0x01,
		Right = 0x02,
		HorizontalCenter = 0x04,

		Top = 0x08,
		Bottom = 0x10,
		VerticalCenter = 0x20,

		TopLeft = Top | Left,
		TopRight = Top | Right,
		TopCenter = Top | HorizontalCenter,

		BottomLeft = Bottom | Left,
		BottomRight = Bottom | Right,
		BottomCenter = Bottom | HorizontalCenter,

		CenterLeft = VerticalCenter | Left,
		CenterRight = VerticalCenter | Right,

		Center = VerticalCenter | HorizontalCenter
	}

	public struct AlignmentConstraints
	{
		public Alignment AlignmentType;

		public float HorizontalMargin;
		public float VerticalMargin;

		public float HorizontalPad;
		public float VerticalPad;

		public bool AllowOutsideSafeArea;
	}

	public interface ILayoutable
	{
		Vector2 GetSize();
		void SetSize(Vector2 size);

		void SetPosition(Vector2 pos);

		void Layout();
	}
}
