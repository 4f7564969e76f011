/*
 * StartScript resets the step index and calls NextStep, which performs each step's one-time setup;
 * Update, called each frame, drives the current step from its progress and moves on when it ends.
 * Camera steps switch the scene to this script's own camera, which follows a target moved by
 * interpolation. Dialog steps wait for a static flag shared by every script, set through
 * DialogComplete. Update assumes StartScript has run and that the last step has not yet ended,
 * since it indexes the step list directly.
 */
using System;
using Microsoft.Xna.Framework;
using Core;
using DLCDataTypes;
using DLCLib.Audio;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.NIS
{
    /// <summary>
    /// Plays one script's steps in order, each starting when the one before it ends; after the
    /// last it hands control back through NISManager.NISComplete.
    /// </summary>
    public class NISScript
    {
        /// <summary>
        /// Raised by a conversation's SignalNISContinue action; ends the Dialog step playing.
        /// </summary>
        protected static bool dialogComplete;

        protected NISScriptData data;
        protected Scene scene;
        protected Camera camera;
        protected NISCameraTarget cameraTarget;
        protected int stepIndex;
        protected float stepTime;
        /// <summary>
        /// Where the camera target stood when the current Camera step began; the start point of its
        /// interpolation.
        /// </summary>
        protected Vector2 stepStart;

        public bool ShowCoinDisplay { get { return data.ShowCoinDisplay; } }
        public bool OverrideAudioPack { get { return data.OverrideAudioPack; } }

        public NISScript(NISScriptData data)
        {
            this.data = data;
            cameraTarget = new NISCameraTarget();
            camera = new Camera();
            camera.Target = cameraTarget;
        }

        public static void DialogComplete()
        {
            dialogComplete = true;
        }

        public void StartScript(Scene scene)
        {
            this.scene = scene;
            // Starting at -1 lets NextStep's increment land on the first step.
            stepIndex = -1;
            NextStep();
        }

        public void Update(float dt)
        {
            NISStepData step = data.Steps[stepIndex];
            stepTime += dt;
            // With a Time of 2 and 0.5 seconds elapsed, progress is 0.25; a Time of 0 or less
            // gives 1 at once, so such steps end on their first update.
            float progress = step.Time > 0f ? Math.Min(stepTime / step.Time, 1f) : 1f;

            if (step.Type == NISStepType.Camera)
            {
                // Moves the target in a straight line from stepStart to the locator over the
                // step's time.
                cameraTarget.GetPhysicsObject().Position = Vector2.Lerp(stepStart, scene.LocatorManager.GetPosition(step.Value), progress);
            }
            else if (step.Type == NISStepType.Move)
            {
                // Walks by velocity, so the walker animates as it goes; it stops at the end.
                PhysicsObject body = GetBody(step.Target);
                float remaining = step.Time - stepTime;
                // The speed needed to cover the remaining distance in the remaining time is
                // recomputed every frame: 6 units left with 1.5 seconds left gives 4 per second.
                // Only X is driven, so vertical motion stays with the physics.
                body.Velocity.X = remaining > 0f ? (scene.LocatorManager.GetPosition(step.Value).X - body.Position.X) / remaining : 0f;
            }

            // Dialog steps ignore their time and wait for the flag; the rest end once progress
            // reaches 1. At most one step ends per update.
            if (step.Type == NISStepType.Dialog ? dialogComplete : progress >= 1f)
            {
                NextStep();
            }
        }

        protected void NextStep()
        {
            stepIndex++;
            stepTime = 0f;
            // Past the last step control returns to NISManager, and a script with no steps ends
            // during StartScript itself.
            if (stepIndex >= data.Steps.Count)
            {
                scene.NISManager.NISComplete();
                return;
            }

            NISStepData step = data.Steps[stepIndex];
            switch (step.Type)
            {
                case NISStepType.Dialog:
                    // Cleared before the conversation starts so a flag left over from an earlier
                    // dialog doesn't end this one at once.
                    dialogComplete = false;
                    scene.ConversationManager.StartConversation(scene.NPCManager.GetNPCByName(step.Target).GetConversation(step.Value));
                    break;
                case NISStepType.Camera:
                    // On the first Camera step the target is placed where the scene's camera is
                    // and snapped there, so switching cameras causes no jump; later Camera steps
                    // keep this camera and start from the target's current place.
                    if (scene.Camera != camera)
                    {
                        cameraTarget.GetPhysicsObject().Position = scene.Camera.Position;
                        camera.SnapToTarget();
                        scene.SetCamera(camera);
                    }
                    stepStart = cameraTarget.GetPhysicsObject().Position;
                    break;
                case NISStepType.Teleport:
                    Vector2 position = scene.LocatorManager.GetPosition(step.Value);
                    // "player" is a reserved target meaning the player; any other name is looked
                    // up as an NPC.
                    if (step.Target == "player")
                    {
                        scene.Player.Teleport(position);
                    }
                    else
                    {
                        scene.NPCManager.GetNPCByName(step.Target).Teleport(position);
                    }
                    break;
                case NISStepType.Music:
                    DLCAudioManager.Instance.PlaySound(step.Value);
                    break;
                case NISStepType.Swirl:
                    scene.EffectsManager.SwirlScreen(step.Time);
                    break;
                case NISStepType.Fade:
                    // Only "out" fades to black; any other value fades in from black to clear over
                    // the step's time.
                    bool fadeOut = step.Value == "out";
                    scene.EffectsManager.FadeScreen(fadeOut ? Color.Transparent : Color.Black, fadeOut ? Color.Black : Color.Transparent, step.Time);
                    break;
            }
        }

        protected PhysicsObject GetBody(string name)
        {
            // The same "player" rule as in Teleport steps decides whose body is returned.
            return name == "player" ? scene.Player.GetPhysicsObject() : scene.NPCManager.GetNPCByName(name).GetPhysicsObject();
        }
    }
}
