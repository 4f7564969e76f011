/*
 * Tracks checkpoints keyed by the physics position of their props and decides where the player
 * respawns. CreateCheckpoint registers one prop per position. SetCheckpoint activates a prop: it
 * disables the previous prop, enables the new one and writes its position into the scene's map
 * state, and ClearCheckpoint undoes all three. GetRespawnPosition returns the active checkpoint
 * only while the "checkpoint" DLC is purchased, and otherwise the scene's "spawn" locator.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Core;
using DLCLib;
using DLCLib.DLC;
using DLCLib.World.Props;
using Microsoft.Xna.Framework;

namespace DLCLib.Checkpoints
{
    public class CheckpointManager
    {
        protected Checkpoint activeCheckpoint;
        protected CheckpointProp activeProp;

        /// <summary>
        /// Both maps share the same keys, the prop's physics position at registration. Lookups need
        /// an exact float match, so a prop that has moved since then no longer finds its entry.
        /// </summary>
        protected Dictionary<Vector2, Checkpoint> checkpoints;
        protected Dictionary<Vector2, CheckpointProp> checkpointProps;

        public CheckpointManager()
        {
            checkpoints = new Dictionary<Vector2, Checkpoint>();
            checkpointProps = new Dictionary<Vector2, CheckpointProp>();
        }

        public Checkpoint CreateCheckpoint(CheckpointProp prop)
        {
            Vector2 pos = prop.GetPhysicsObject().Position;
            if (!checkpoints.ContainsKey(pos))
            {
                Checkpoint checkpoint = new Checkpoint()
                {
                    Position = pos,
                };
                checkpoints.Add(pos, checkpoint);
                checkpointProps.Add(pos, prop);
                return checkpoint;
            }
            // A second prop at an already registered position is not stored, and the caller gets
            // null.
            return null;
        }

        public void SetCheckpoint(Vector2 position)
        {
            if (checkpointProps.ContainsKey(position))
            {
                SetCheckpoint(checkpointProps[position]);
            }
        }

        public void SetCheckpoint(CheckpointProp prop)
        {
            if (prop == activeProp)
            {
                return;
            }
            Vector2 pos = prop.GetPhysicsObject().Position;
            // Without the "checkpoint" purchase, or for a position never registered, the call
            // changes nothing and any earlier checkpoint stays active.
            if (DLCManager.Instance.IsPurchased("checkpoint", false) && checkpoints.ContainsKey(pos))
            {
                activeCheckpoint = checkpoints[pos];
                if (activeProp != null)
                {
                    activeProp.Disable();
                }
                activeProp = prop;
                activeProp.Enable();

                SceneManager.Instance.CurrentScene.Map.MapState.CheckpointPosition = pos;
            }
        }

        public void ClearCheckpoint()
        {
            activeCheckpoint = null;
            if (activeProp != null)
            {
                activeProp.Disable();
            }
            activeProp = null;
            SceneManager.Instance.CurrentScene.Map.MapState.CheckpointPosition = Vector2.Zero;
        }

        public Vector2 GetRespawnPosition()
        {
            Vector2 respawnPosition = Vector2.Zero;
            if (DLCManager.Instance.IsPurchased("checkpoint", false) && activeCheckpoint != null)
            {
                respawnPosition = activeCheckpoint.Position;                
            }
            else
            {
                // The Vector2.Zero start value is always replaced, either by the active checkpoint
                // above or by GetPosition's out parameter here.
                SceneManager.Instance.CurrentScene.LocatorManager.GetPosition("spawn", out respawnPosition);
            }

            return respawnPosition;
        }
    }
}
