using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Core;
using Core.Spatial;

namespace DLCLib.Physics
{
	/// <summary>
	/// The platformer's physics. Static bodies (collision tiles, props, volumes) never move;
	/// dynamic ones fall, slow down by friction and move one axis at a time. A dynamic body that
	/// overlaps another raises both bodies' OnCollision once per step, and is pushed back out only
	/// when both handlers answer true.
	/// </summary>
	public class PhysicsManager
	{
		public static Vector2 GRAVITY = new Vector2(0f, 60f);
		public static Vector2 SLOW_GRAVITY = new Vector2(0f, 15f);

		/// <summary>
		/// Fractions of the velocity lost per second: in the air, and along the ground or a wall
		/// touched. Acceleration over friction gives the top speed: 45 / 9 = 5 m/s running, 60 / 6
		/// = 10 m/s falling. A held jump rises about 2.9 m, a tapped one about 1.4 m.
		/// </summary>
		public static float AIR_KINETIC_FRICTION = 6f;
		public static float GROUND_KINETIC_FRICTION = 9f;

		protected static float MAX_STEP_TIME = 1f / 60f;
		protected static float CONTACT_EPSILON = 0.0001f;

		protected QuadTree<Entity> quadTree;
		protected List<PhysicsObject> bodies;
		protected HashSet<PhysicsObject> bodySet;
		protected Dictionary<(PhysicsObject, PhysicsObject), bool> contacts;
		protected List<QuadTreeItem<Entity>> queryList;
		protected float maxMoveSlice;

		/// <summary>
		/// Sizes in tiles; the map's tile (x, y) is centred on (x, y) * tileSize and the extra two
		/// tiles each way border it.
		/// </summary>
		public PhysicsManager(int widthInTiles, int heightInTiles, float tileSize)
		{
			Vector2 size = new Vector2(widthInTiles, heightInTiles) * tileSize;
			quadTree = new QuadTree<Entity>(new AABB(size * 0.5f - new Vector2(1.5f * tileSize), size.X, size.Y), 8, false, 0);
			bodies = new List<PhysicsObject>();
			bodySet = new HashSet<PhysicsObject>();
			contacts = new Dictionary<(PhysicsObject, PhysicsObject), bool>();
			queryList = new List<QuadTreeItem<Entity>>();
			// No body moves more than half a tile between collision checks.
			maxMoveSlice = tileSize * 0.5f;
		}

		/// <summary>
		/// Adding a body twice keeps one copy.
		/// </summary>
		public void AddToWorld(IPhysical physical)
		{
			PhysicsObject body = physical.GetPhysicsObject();
			if (bodySet.Add(body))
			{
				bodies.Add(body);
				quadTree.Insert(body);
			}
		}

		public void RemoveFromWorld(IPhysical physical)
		{
			PhysicsObject body = physical.GetPhysicsObject();
			if (bodySet.Remove(body))
			{
				bodies.Remove(body);
				body.Delete();
			}
		}

		public void AddCollisionTile(CollisionTile tile)
		{
			quadTree.Insert(tile.GetPhysicsObject());
		}

		public void RemoveCollisionTile(CollisionTile tile)
		{
			tile.GetPhysicsObject().Delete();
		}

		/// <summary>
		/// Every body touching the box, collision tiles included.
		/// </summary>
		public void QueryAABB(AABB aabb, ref List<QuadTreeItem<Entity>> queryList)
		{
			quadTree.Query(aabb, ref queryList);
		}

		/// <summary>
		/// Advances the dynamic bodies by dt in steps of at most 1/60 s. Acceleration is what the
		/// bodies' owners added since the last step; it is cleared afterwards.
		/// </summary>
		public void Step(float dt)
		{
			contacts.Clear();

			if (dt > 0f)
			{
				int steps = (int)Math.Ceiling(dt / MAX_STEP_TIME);
				for (int step = 0; step < steps; step++)
				{
					for (int i = 0; i < bodies.Count; i++)
					{
						if (bodies[i].IsActive && !bodies[i].IsStatic)
						{
							Integrate(bodies[i], dt / steps);
						}
					}
				}
			}

			foreach (PhysicsObject body in bodies)
			{
				body.Acceleration = Vector2.Zero;
			}
		}

		protected void Integrate(PhysicsObject body, float dt)
		{
			if (!body.IgnoreGravity)
			{
				body.Velocity += (body.UseSlowGravity ? SLOW_GRAVITY : GRAVITY) * dt;
			}
			body.Velocity += body.Acceleration * dt;

			// Ground friction works along the surface last touched, air friction on the rest.
			body.Velocity.X *= Math.Max(0f, 1f - (body.IsOnGround ? body.GroundFriction : body.AirFriction) * dt);
			if (!body.IsOnGround)
			{
				body.Velocity.Y *= Math.Max(0f, 1f - (body.IsOnWall ? body.GroundFriction : body.AirFriction) * dt);
			}

			body.IsOnGround = false;
			body.IsOnWall = false;
			body.IsAtCeiling = false;

			Move(body, body.Velocity.X * dt, true);
			Move(body, body.Velocity.Y * dt, false);

			body.OffGroundTime = body.IsOnGround ? 0f : body.OffGroundTime + dt;
			body.OffWallTime = body.IsOnWall ? 0f : body.OffWallTime + dt;
		}

		/// <summary>
		/// Moves along one axis in slices, stopping at the first solid body hit.
		/// </summary>
		protected void Move(PhysicsObject body, float distance, bool horizontal)
		{
			int slices = Math.Max(1, (int)Math.Ceiling(Math.Abs(distance) / maxMoveSlice));
			Vector2 slice = horizontal ? new Vector2(distance / slices, 0f) : new Vector2(0f, distance / slices);

			for (int i = 0; i < slices; i++)
			{
				if (distance != 0f)
				{
					body.Position += slice;
				}
				if (ResolveCollisions(body, distance, horizontal))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Returns true when the body was pushed back out of a solid body.
		/// </summary>
		protected bool ResolveCollisions(PhysicsObject body, float distance, bool horizontal)
		{
			bool blocked = false;

			queryList.Clear();
			quadTree.Query(body.AABB, ref queryList);
			foreach (QuadTreeItem<Entity> item in queryList)
			{
				PhysicsObject other = (PhysicsObject)item;
				if (other == body || !other.IsActive || !Overlaps(body.AABB, other.AABB) || !Collide(body, other) || distance == 0f)
				{
					continue;
				}

				Vector2 position = body.Position;
				if (horizontal)
				{
					// LastTouchedWallDirection points away from the wall.
					body.LastTouchedWallDirection = distance > 0f ? -1f : 1f;
					position.X = other.Position.X + body.LastTouchedWallDirection * (other.AABB.Width + body.AABB.Width) * 0.5f;
					body.Velocity.X = 0f;
					body.IsOnWall = true;
				}
				else
				{
					position.Y = other.Position.Y - Math.Sign(distance) * (other.AABB.Height + body.AABB.Height) * 0.5f;
					body.Velocity.Y = 0f;
					body.IsOnGround |= distance > 0f;
					body.IsAtCeiling |= distance < 0f;
				}
				body.Position = position;
				blocked = true;
			}

			return blocked;
		}

		/// <summary>
		/// Both handlers run once per pair and step; the pair is solid only if both answer true.
		/// </summary>
		protected bool Collide(PhysicsObject a, PhysicsObject b)
		{
			bool solid;
			if (!contacts.TryGetValue((a, b), out solid))
			{
				bool aSolid = a.HandleCollision(b);
				bool bSolid = b.HandleCollision(a);
				solid = aSolid && bSolid;
				contacts[(a, b)] = solid;
				contacts[(b, a)] = solid;
			}
			return solid;
		}

		/// <summary>
		/// Boxes that only touch do not overlap.
		/// </summary>
		protected static bool Overlaps(AABB a, AABB b)
		{
			return Math.Abs(a.Center.X - b.Center.X) < (a.Width + b.Width) * 0.5f - CONTACT_EPSILON &&
				   Math.Abs(a.Center.Y - b.Center.Y) < (a.Height + b.Height) * 0.5f - CONTACT_EPSILON;
		}
	}
}
