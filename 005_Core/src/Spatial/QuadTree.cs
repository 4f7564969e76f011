/*
 * Wraps a root QuadTreeNode for spatial queries over items with bounding boxes, and grows the root
 * when an inserted item lies outside it. Growing collects every stored item, destroys the old
 * root, builds a new root with larger bounds and reinserts the items. The root node also receives
 * Resize as a callback. The shared scratch list makes the tree usable from one thread at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace Core.Spatial
{
	// Single - threaded. Support increases in bounds and dynamic resizing.
	// Yah, it's a little odd, not as pure as a traditional quadtree.
	public class QuadTree<T>
	{
		#region Properties
		public QuadTreeNode<T> Head
		{
			get { return this.head; }
		}
		#endregion

		#region Fields
		protected QuadTreeNode<T> head;
		protected int maxItemsPerNode;

		/// <summary>
		/// Scratch list reused by Resize to hold items while the root is rebuilt; it is cleared at
		/// the start of each resize.
		/// </summary>
		protected List<QuadTreeItem<T>> tempQueryList;
		#endregion

		public QuadTree(AABB maxSize, int maxItemsPerNode, bool warmStart, int maxDepth)
		{
			this.maxItemsPerNode = maxItemsPerNode;
			this.head = QuadTreeNode<T>.ConstructRootNode(maxSize, maxItemsPerNode, this.Resize, warmStart, maxDepth);
			this.tempQueryList = new List<QuadTreeItem<T>>();
		}

		// Dynamically resizes the quadtree to accommodate outside data.
		public void Insert(QuadTreeItem<T> item)
		{
			if (!this.head.AABB.Contains(item.AABB))
			{
				// The new bounds keep the old center and take twice the span covering both boxes;
				// root center 0 with half-width 10 and an item at 25 with half-width 5 give
				// maxRight 30, minLeft -10, newWidth 80.
				float maxRight = Math.Max(this.head.AABB.Center.X + this.head.AABB.HalfWidth.X, item.AABB.Center.X + item.AABB.HalfWidth.X);
				float minLeft = Math.Min(this.head.AABB.Center.X - this.head.AABB.HalfWidth.X, item.AABB.Center.X - item.AABB.HalfWidth.X);
				float newWidth = (maxRight - minLeft) * 2.0f;

				float maxTop = Math.Max(this.head.AABB.Center.Y + this.head.AABB.HalfHeight.Y, item.AABB.Center.Y + item.AABB.HalfHeight.Y);
				float minBottom = Math.Min(this.head.AABB.Center.Y - this.head.AABB.HalfHeight.Y, item.AABB.Center.Y - item.AABB.HalfHeight.Y);
				float newHeight = (maxTop - minBottom) * 2.0f;

				Resize(new AABB(this.head.AABB.Center, newWidth, newHeight));
			}

			this.head.Insert(item);
		}
		
		public void Resize(AABB newSize)
		{
			this.tempQueryList.Clear();
			this.head.GetAllItems(ref this.tempQueryList);

			this.head.Destroy();
			this.head = null;

			// The rebuilt root gets warmStart false and maxDepth 0, whatever the constructor
			// received.
			this.head = QuadTreeNode<T>.ConstructRootNode(newSize, this.maxItemsPerNode, this.Resize, false, 0);
			foreach (QuadTreeItem<T> item in this.tempQueryList)
			{
				this.head.Insert(item);
			}
		}

		public void Query(AABB aabb, ref List<QuadTreeItem<T>> queryList)
		{
			// A null list is ignored rather than passed to the root.
			if (queryList != null)
			{
				this.head.Query(aabb, ref queryList);
			}
		}

		public void GetAllItems(ref List<QuadTreeItem<T>> queryList)
		{
			if (queryList != null)
			{
				this.head.GetAllItems(ref queryList);
			}
		}
	}
}
