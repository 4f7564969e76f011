using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Core.Spatial
{
	// A node of the quadtree. Items live in the leaves, in every leaf they overlap, and each item
	// keeps the list of nodes that hold it. Items that reach past the root's bounds are also held
	// by the root's outside list, so queries still find them until the tree is resized.
	public class QuadTreeNode<T>
	{
		#region Properties
		public AABB AABB
		{
			get { return this.aabb; }
		}
		#endregion

		#region Fields
		// Depth used when the caller passes no limit.
		public const int DEFAULT_MAX_DEPTH = 8;

		protected AABB aabb;
		protected QuadTreeNode<T> root;
		protected QuadTreeNode<T>[] children;
		protected List<QuadTreeItem<T>> items = new List<QuadTreeItem<T>>();
		protected int maxItems;
		protected int depth;
		protected int maxDepth;

		// Root only: the resize callback of the owning tree (QuadTree.Insert resizes before it
		// inserts), the node holding items that reach past the root, and the set that keeps a
		// query from listing an item twice.
		protected Action<AABB> resize;
		protected QuadTreeNode<T> outside;
		protected HashSet<QuadTreeItem<T>> seen;
		protected bool isOutsideList;
		#endregion

		protected QuadTreeNode(QuadTreeNode<T> root, AABB aabb, int maxItems, int depth, int maxDepth)
		{
			this.root = root ?? this;
			this.aabb = aabb;
			this.maxItems = maxItems;
			this.depth = depth;
			this.maxDepth = maxDepth;
		}

		/// <summary>
		/// warmStart splits the whole tree down to maxDepth at once; maxDepth 0 or less takes the
		/// default depth.
		/// </summary>
		public static QuadTreeNode<T> ConstructRootNode(AABB size, int maxItemsPerNode, Action<AABB> resize, bool warmStart, int maxDepth)
		{
			QuadTreeNode<T> node = new QuadTreeNode<T>(null, new AABB(size.Center, size.Width, size.Height), Math.Max(maxItemsPerNode, 1), 0, maxDepth > 0 ? maxDepth : DEFAULT_MAX_DEPTH);
			node.resize = resize;
			node.outside = new QuadTreeNode<T>(node, node.aabb, node.maxItems, 0, 0);
			node.outside.isOutsideList = true;
			node.seen = new HashSet<QuadTreeItem<T>>();

			if (warmStart)
			{
				node.WarmStart();
			}
			return node;
		}

		protected void WarmStart()
		{
			if (this.depth < this.maxDepth)
			{
				Split();
				foreach (QuadTreeNode<T> child in this.children)
				{
					child.WarmStart();
				}
			}
		}

		public void Insert(QuadTreeItem<T> item)
		{
			if (this == this.root && !this.aabb.Contains(item.AABB) && !this.outside.items.Contains(item))
			{
				this.outside.items.Add(item);
				item.Nodes.Add(this.outside);
			}

			InsertIntoLeaves(item);
		}

		protected void InsertIntoLeaves(QuadTreeItem<T> item)
		{
			if (!this.aabb.Intersects(item.AABB))
			{
				return;
			}

			if (this.children != null)
			{
				foreach (QuadTreeNode<T> child in this.children)
				{
					child.InsertIntoLeaves(item);
				}
				return;
			}

			if (!this.items.Contains(item))
			{
				this.items.Add(item);
				item.Nodes.Add(this);

				if (this.items.Count > this.maxItems && this.depth < this.maxDepth)
				{
					Split();
				}
			}
		}

		protected void Split()
		{
			float w = this.aabb.Width * 0.5f;
			float h = this.aabb.Height * 0.5f;
			Vector2 c = this.aabb.Center;

			this.children = new QuadTreeNode<T>[]
			{
				new QuadTreeNode<T>(this.root, new AABB(c + new Vector2(-w, -h) * 0.5f, w, h), this.maxItems, this.depth + 1, this.maxDepth),
				new QuadTreeNode<T>(this.root, new AABB(c + new Vector2(w, -h) * 0.5f, w, h), this.maxItems, this.depth + 1, this.maxDepth),
				new QuadTreeNode<T>(this.root, new AABB(c + new Vector2(-w, h) * 0.5f, w, h), this.maxItems, this.depth + 1, this.maxDepth),
				new QuadTreeNode<T>(this.root, new AABB(c + new Vector2(w, h) * 0.5f, w, h), this.maxItems, this.depth + 1, this.maxDepth)
			};

			// The items move down into the children that overlap them.
			List<QuadTreeItem<T>> moving = this.items;
			this.items = new List<QuadTreeItem<T>>();
			foreach (QuadTreeItem<T> item in moving)
			{
				item.Nodes.Remove(this);
				foreach (QuadTreeNode<T> child in this.children)
				{
					child.InsertIntoLeaves(item);
				}
			}
		}

		/// <summary>
		/// Called by the item for each node holding it: this node lets go of it if it no longer
		/// fits here, and the root places it in every leaf it now overlaps.
		/// </summary>
		public void ItemMove(QuadTreeItem<T> item)
		{
			bool fits = this.isOutsideList
				? !this.root.aabb.Contains(item.AABB)
				: this.aabb.Intersects(item.AABB);

			if (!fits)
			{
				ItemDestroy(item);
			}

			this.root.Insert(item);
		}

		public void ItemDestroy(QuadTreeItem<T> item)
		{
			if (this.items.Remove(item))
			{
				item.Nodes.Remove(this);
			}
		}

		/// <summary>
		/// Adds each item overlapping aabb to the list once.
		/// </summary>
		public void Query(AABB aabb, ref List<QuadTreeItem<T>> queryList)
		{
			this.root.seen.Clear();
			if (this == this.root)
			{
				this.outside.QueryLeaves(aabb, queryList);
			}
			QueryLeaves(aabb, queryList);
		}

		protected void QueryLeaves(AABB aabb, List<QuadTreeItem<T>> queryList)
		{
			if (!this.isOutsideList && !this.aabb.Intersects(aabb))
			{
				return;
			}

			if (this.children != null)
			{
				foreach (QuadTreeNode<T> child in this.children)
				{
					child.QueryLeaves(aabb, queryList);
				}
				return;
			}

			foreach (QuadTreeItem<T> item in this.items)
			{
				if (item.AABB.Intersects(aabb) && this.root.seen.Add(item))
				{
					queryList.Add(item);
				}
			}
		}

		/// <summary>
		/// Adds every item under this node to the list once.
		/// </summary>
		public void GetAllItems(ref List<QuadTreeItem<T>> queryList)
		{
			this.root.seen.Clear();
			if (this == this.root)
			{
				this.outside.CollectLeaves(queryList);
			}
			CollectLeaves(queryList);
		}

		protected void CollectLeaves(List<QuadTreeItem<T>> queryList)
		{
			if (this.children != null)
			{
				foreach (QuadTreeNode<T> child in this.children)
				{
					child.CollectLeaves(queryList);
				}
				return;
			}

			foreach (QuadTreeItem<T> item in this.items)
			{
				if (this.root.seen.Add(item))
				{
					queryList.Add(item);
				}
			}
		}

		/// <summary>
		/// Lets go of every item and child; the items no longer name these nodes.
		/// </summary>
		public void Destroy()
		{
			if (this.children != null)
			{
				foreach (QuadTreeNode<T> child in this.children)
				{
					child.Destroy();
				}
				this.children = null;
			}

			foreach (QuadTreeItem<T> item in this.items)
			{
				item.Nodes.Remove(this);
			}
			this.items.Clear();

			if (this.outside != null)
			{
				this.outside.Destroy();
			}
		}
	}
}
