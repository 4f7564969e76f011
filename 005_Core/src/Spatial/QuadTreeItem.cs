/*
 * Ties an entity to its bounding box and to the quad tree nodes that currently hold it, so the
 * tree can be told when the item changes. Setting Position or Size first edits the box, then calls
 * ItemMove on each node in Nodes; Delete calls ItemDestroy on each instead. Nodes is public and
 * starts empty, so until outside code adds nodes, moves and deletes notify no one.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Core.Spatial
{
    public class QuadTreeItem<T>
    {
        /// <summary>
        /// The entity's center position
        /// </summary>
        public Vector2 Position
        {
            get { return aabb.Center; }
            // Only the center changes here; width and height stay as they were.
            set { aabb.Center = value; OnMove(); }
        }

        /// <summary>
        /// The entity's size
        /// </summary>
        public Vector2 Size
        {
            get { return new Vector2(aabb.Width, aabb.Height); }
            set { aabb.Width = value.X; aabb.Height = value.Y; OnMove(); }
        }

        /// <summary>
        /// The child's entity
        /// </summary>
        public T Entity
        {
            get { return entity; }
        }

        public AABB AABB
        {
            get { return aabb; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aabb">The entity Bounding Box</param>
        /// <param name="entity">The child of type T</param>
        public QuadTreeItem(AABB aabb, T entity)
        {
            this.aabb = aabb;
            this.entity = entity;
            // The capacity of 10 only presizes the list; it does not cap how many nodes can be
            // added.
            this.Nodes = new List<QuadTreeNode<T>>(10);
        }

        public void Delete()
        {
            OnDestroy();
        }

        protected void OnMove()
        {
            // The loop walks backward, so if a callback removes the current entry from Nodes, the
            // entries not yet visited keep their indices.
            if (this.Nodes.Count > 0)
                for (int i = this.Nodes.Count - 1; i >= 0; i--)
                {
                    Nodes[i].ItemMove(this);
                }
        }

        protected void OnDestroy()
        {
            if (this.Nodes.Count > 0)
                for (int i = this.Nodes.Count - 1; i >= 0; i--)
                {
                    // Each node gets the same item; it is up to the node to detach itself.
                    Nodes[i].ItemDestroy(this);
                }
        }

        protected AABB aabb;
        protected T entity;

        public List<QuadTreeNode<T>> Nodes;
    }
}
