using System;
using Microsoft.Xna.Framework;
using Core;
using DLCLib.Physics;
using DLCLib.World;

namespace DLCLib.Render
{
	/// <summary>
	/// Follows a target through the world. The scene draws the 1280x720 screen at 90 pixels per
	/// meter, shifted half a meter, so the point in the middle of the screen is Position + 0.5.
	/// </summary>
	public class Camera
	{
		public static readonly float PIXELS_PER_METER = 90f;
		protected static readonly Vector2 HALF_SCREEN_IN_METERS = new Vector2(1280, 720) / PIXELS_PER_METER * 0.5f;

		/// <summary>
		/// Fraction of the distance to the target closed per second.
		/// </summary>
		protected static float FOLLOW_SPEED = 5f;

		public IPhysical Target { get; set; }
		public Vector2 Offset { get; set; }
		public Vector2 Position { get; protected set; }

		public Matrix ViewMatrix
		{
			get { return Matrix.CreateTranslation(-Position.X, -Position.Y, 0f); }
		}

		public Matrix ProjectionMatrix
		{
			get
			{
				return Matrix.CreateOrthographicOffCenter(0.5f - HALF_SCREEN_IN_METERS.X, 0.5f + HALF_SCREEN_IN_METERS.X,
														  0.5f + HALF_SCREEN_IN_METERS.Y, 0.5f - HALF_SCREEN_IN_METERS.Y, 0f, 1f);
			}
		}

		public AABB BoundsInMeters
		{
			get { return new AABB(Position + new Vector2(0.5f), HALF_SCREEN_IN_METERS.X * 2f, HALF_SCREEN_IN_METERS.Y * 2f); }
		}

		/// <summary>
		/// Twice the screen each way, around the same centre.
		/// </summary>
		public AABB LargerBoundsInMeters
		{
			get { return new AABB(Position + new Vector2(0.5f), HALF_SCREEN_IN_METERS.X * 4f, HALF_SCREEN_IN_METERS.Y * 4f); }
		}

		/// <summary>
		/// The tiles on screen plus one all round; tile (x, y) is centred on (x, y) * tile size.
		/// </summary>
		public Rectangle BoundsInTiles
		{
			get
			{
				AABB bounds = BoundsInMeters;
				Vector2 min = bounds.TopLeft / Map.TILE_SIZE_IN_METERS;
				Vector2 max = (bounds.TopLeft + new Vector2(bounds.Width, bounds.Height)) / Map.TILE_SIZE_IN_METERS;
				int left = (int)Math.Floor(min.X + 0.5f) - 1;
				int top = (int)Math.Floor(min.Y + 0.5f) - 1;
				int right = (int)Math.Floor(max.X + 0.5f) + 1;
				int bottom = (int)Math.Floor(max.Y + 0.5f) + 1;
				return new Rectangle(left, top, right - left + 1, bottom - top + 1);
			}
		}

		public void SnapToTarget()
		{
			Position = Target.GetPhysicsObject().Position + Offset;
		}

		public void Update(float dt)
		{
			Vector2 goal = Target.GetPhysicsObject().Position + Offset;
			Position += (goal - Position) * Math.Min(1f, FOLLOW_SPEED * dt);
		}

		/// <summary>
		/// Where a world point lands on the 1280x720 screen, in pixels.
		/// </summary>
		public Vector2 WorldSpaceToScreenSpace(Vector2 worldPosition)
		{
			return (worldPosition - Position + HALF_SCREEN_IN_METERS - new Vector2(0.5f)) * PIXELS_PER_METER;
		}
	}
}
