/*
 * Drives the player character each frame. PrePhysicsUpdate turns the frame's PlayerInput into
 * acceleration, jump velocity, attacks and activation; the physics step then moves the body and
 * fires the collision callbacks of two helper rectangles; PostPhysicsUpdate derives state and
 * facing, picks and advances the animation, and spawns landing, wall and ceiling effects.
 * PlayerInput must be assigned before every PrePhysicsUpdate, because that call copies it into
 * lastPlayerInput and then clears it. Attacks, stun, death and the zelda item sequence run on
 * scene timers and interpolators, whose callbacks later change attackState, stunned, playerState
 * and isZelda. LoadContent must run before the per-frame calls, RefreshAnimations or the Inventory
 * setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using Core.Spatial;
using DLCLib.Character;
using DLCLib.Physics;
using DLCLib.Render;
using SpriteSheetRuntime;
using DLCLib.World;
using DLCLib.World.Props;
using DLCLib.Input;
using DLCLib.Scripts.LFOD;
using DLCLib.Campaigns;
using Tweaker;

namespace DLCLib
{
    /// <summary>
    /// Implements IPhysical through the one PhysicsObject it owns, a 0.5 by 1 body, and renders
    /// through an AnimationPlayer that is scaled into world units.
    /// </summary>
    public class Player : Entity, IPhysical, IShadowCaster, IRenderable
    {
        #region Constants
        /// <summary>
        /// Scales MovementVector into acceleration. The air value is 30 instead of 45, so steering
        /// in the air is two thirds as strong as on the ground.
        /// </summary>
        private static float PLAYER_INPUT_SCALE_GROUND = 45f;
        private static float PLAYER_INPUT_SCALE_AIR = 30f;

        /// <summary>
        /// Length in seconds of a held jump. Jump velocity falls from launch speed to zero over
        /// this time, and jumpTime is reset once it is exceeded.
        /// </summary>
        [TweakFloat(0.01f, 5f)]
        private static float MAX_JUMP_TIME = 0.61f;
        [TweakFloat(-100, -1)]
        private static float JUMP_LAUNCH_VELOCITY = -50;

        /// <summary>
        /// Exponent of the jump curve in PrePhysicsUpdate. A value below 1 puts most of the speed
        /// loss early in the jump.
        /// </summary>
        private static float JUMP_CONTROL_POWER = 0.15f;

        /// <summary>
        /// Horizontal speed of a wall jump, multiplied by the negated LastTouchedWallDirection.
        /// </summary>
        [TweakFloat(-100, -1)]
        private static float WALL_JUMP_LAUNCH_VELOCITY = -10;

        /// <summary>
        /// Grace period after leaving the ground in which CanJump still allows a ground jump,
        /// compared against OffGroundTime.
        /// </summary>
        [TweakFloat(0.01f, 0.5f)]
        private static float OFF_LEDGE_JUMP_TIME = 0.125f;

        /// <summary>
        /// The same grace idea for walls: CanWallJump accepts any OffWallTime below this value.
        /// </summary>
        [TweakFloat(0.01f, 1f)]
        private static float OFF_WALL_JUMP_TIME = 0.2f;

        /// <summary>
        /// Set on the first frame of every jump of any kind. CanWallJump refuses while it is above
        /// zero, so no wall jump can follow any jump within this time.
        /// </summary>
        [TweakFloat(0.01f, 1f)]
        private static float WALL_JUMP_COOLDOWN_TIME = 0.2f;

        /// <summary>
        /// Swing length before Cooldown starts; a boss sword 3 swing lasts five times this. It is
        /// also divided by the frame count to time the attack animations.
        /// </summary>
        private static float SWORD_ATTACK_TIME = 0.2f;
        private static float SWORD_ATTACK_COOLDOWN_TIME = 0.2f;

        /// <summary>
        /// Firing phase, then the cooldown below. With these values the next shot becomes possible
        /// about 0.1 + 0.016 = 0.116 s after the last one.
        /// </summary>
        private static float GUN_ATTACK_TIME = 0.1f;
        private static float GUN_ATTACK_COOLDOWN_TIME = 0.016f;

        /// <summary>
        /// Absolute horizontal speed above which UpdateState reports Running instead of Idle while
        /// on the ground.
        /// </summary>
        [TweakFloat(0.01f, 1f)]
        private static float RUNNING_THRESHOLD = 0.5f;

        /// <summary>
        /// Length of the post-hit stun. During it TakeDamage ignores hits and the sprite flashes.
        /// </summary>
        private static float STUN_TIME = 1.5f;

        /// <summary>
        /// Seconds the zelda item sequence lasts. It is passed to ZeldaItem.Play and also used for
        /// the timer that ends the sequence.
        /// </summary>
        [TweakFloat(0.5f, 5)]
        private static float ZELDA_ITEM_TIME = 4f;
        #endregion

        #region Types
        /// <summary>
        /// Receives the new value after Health or MaxHealth is assigned.
        /// </summary>
        public delegate void HealthChangedHandler(int health);
        #endregion

        #region Nested Types
        /// <summary>
        /// Dying covers the death rotation and the wait before respawn. Dead is entered only in
        /// Die's branch where the NIS manager has control, and nothing in this class leaves it.
        /// </summary>
        protected enum PlayerStateEnum
        { Idle, Running, Jumping, Dying, Dead }

        /// <summary>
        /// Timer-driven cycle: Idle, then SwingingSword or FiringGun, then Cooldown, then Idle.
        /// Only Idle allows a new attack.
        /// </summary>
        protected enum AttackStateEnum
        { Idle, SwingingSword, FiringGun, Cooldown }
        #endregion

        #region Public Fields
        /// <summary>
        /// Input for the coming frame. The caller writes it, and it is replaced with
        /// PlayerInput.Empty at the end of each PrePhysicsUpdate.
        /// </summary>
        public PlayerInput PlayerInput;

        /// <summary>
        /// Invoked synchronously from the property setters, including during construction.
        /// </summary>
        public HealthChangedHandler HealthChanged;
        public HealthChangedHandler MaxHealthChanged;
        #endregion

        #region Protected Fields
        protected PhysicsObject physicsObject;
        /// <summary>
        /// The previous frame's input. Jump, attack and activate compare against it, so they react
        /// to a press and not to a held button.
        /// </summary>
        protected PlayerInput lastPlayerInput;

        protected AnimationPlayer animPlayer;
        protected Dictionary<string, Animation> animations;
        /// <summary>
        /// While true, UpdateAnimation does not choose animations from state. OverrideAnimation
        /// sets it and ResetAnimation clears it.
        /// </summary>
        protected bool overrideAnimation;

        protected PlayerStateEnum playerState;
        protected AttackStateEnum attackState;

        // Jumping State Information
        protected float jumpTime;
        /// <summary>
        /// Seconds left before a wall jump is allowed again. It is decremented by dt each frame and
        /// floored at zero.
        /// </summary>
        protected float wallJumpCooldown;
        /// <summary>
        /// True once a jump of any kind has started since the body last touched the ground. Ground
        /// contact clears it.
        /// </summary>
        protected bool hasJumped;
        protected bool hasDoubleJumped;
        /// <summary>
        /// Latched true while the jump button must be released before a new jump. It stays true
        /// while Jump is held and is forced true whenever the gameplay screen is not on top.
        /// </summary>
        protected bool waitingForJumpRelease;
        /// <summary>
        /// Snapshots taken at the end of PrePhysicsUpdate, before the physics step.
        /// PostPhysicsUpdate compares them to detect the frame on which ground or ceiling contact
        /// begins.
        /// </summary>
        protected bool wasOnGround;
        protected bool wasAtCeiling;
        protected bool wasOnWall;
        /// <summary>
        /// Counts run-animation loops; a footstep sound plays on every second loop.
        /// </summary>
        protected int stepCount;
        /// <summary>
        /// Thin rectangle kept beside the body on the facing side. Its collisions set detectedWall,
        /// which CanWallJump accepts in place of a recent wall touch.
        /// </summary>
        protected DamageRectangle wallDetectionRectangle;
        /// <summary>
        /// UpdateWallDetection clears it before each physics step and OnWallDetectionCollision sets
        /// it during the step, so the jump logic reads the result of the previous step.
        /// </summary>
        protected bool detectedWall;

        // Attacking State Information
        protected DamageRectangle damageRectangle;
        /// <summary>
        /// Works like waitingForJumpRelease, but for attack and activate; it stays true until both
        /// buttons are released.
        /// </summary>
        protected bool waitingForAttackRelease;
        /// <summary>
        /// Fixed pool of 30 bullets created in LoadContent. FireGun reuses the first one that is
        /// not alive.
        /// </summary>
        protected List<Bullet> bullets;

        protected Inventory inventory;

        // Taking damage
        protected bool canTakeDamage;
        /// <summary>
        /// True from a damaging hit until STUN_TIME later. It blocks further damage and the hit
        /// sound.
        /// </summary>
        protected bool stunned;
        protected int health;
        protected int maxHealth;
        /// <summary>
        /// Direction of the last damaging hit. Die uses the sign of its X to choose which way the
        /// body tips over.
        /// </summary>
        protected Vector2 lastDamageDirection;

        // zelda item
        protected Timer zeldaTimer;
        /// <summary>
        /// True while the zelda item sequence runs. During it PrePhysicsUpdate replaces input with
        /// Empty, and PerformZeldaItem refuses to start another sequence.
        /// </summary>
        protected bool isZelda;
        protected ZeldaItem zeldaItem;
        #endregion

        #region Private Fields
        /// <summary>
        /// Reused result buffer for PhysicsManager.QueryAABB, cleared before each query.
        /// </summary>
        private List<QuadTreeItem<Entity>> queryList = new List<QuadTreeItem<Entity>>();
        #endregion

        #region Public Properties
        /// <summary>
        /// Assigning an inventory immediately reselects the animations and resizes the sword
        /// rectangle. Both must already exist, so assign only after LoadContent.
        /// </summary>
        public Inventory Inventory
        { get { return inventory; } set { inventory = value; RefreshAnimations(); } }
        public Vector2 Position
        { get { return this.physicsObject.Position; } }
        public bool FacingRight
        { get; set; }
        public bool IsAlive
        { get { return playerState != PlayerStateEnum.Dying && playerState != PlayerStateEnum.Dead; } }
        /// <summary>
        /// No clamping happens here; TakeDamage clamps at zero and Respawn restores maxHealth.
        /// </summary>
        public int Health
        { get { return this.health; } set { this.health = value; if (HealthChanged != null) HealthChanged(this.health); } }
        /// <summary>
        /// Also resets current health to the new maximum, raising HealthChanged before
        /// MaxHealthChanged.
        /// </summary>
        public int MaxHealth
        { get { return this.maxHealth; } set { this.maxHealth = value; Health = maxHealth; if (MaxHealthChanged != null) MaxHealthChanged(maxHealth); } }
        public AttachedWeapon AttachedWeapon
        { get; set; }
        public bool AllowPerformZeldaItem
        { get; set; }
        #endregion

        #region Construction
        /// <summary>
        /// Sets up only physics, inventory and health. Animations, helper rectangles and bullets
        /// wait for LoadContent, which uses the current scene.
        /// </summary>
        public Player(Vector2 position)
        {
            this.physicsObject = new PhysicsObject(this);
            this.physicsObject.Position = position;
            this.physicsObject.Size = new Vector2(0.5f, 1f);

            this.inventory = new Inventory();

            this.canTakeDamage = true;
            // MaxHealth's setter already makes Health 4. The assignment after it raises
            // HealthChanged once more with the same value.
            this.MaxHealth = 4;
            this.Health = this.maxHealth;

            this.zeldaItem = new ZeldaItem();
            this.AllowPerformZeldaItem = true;
        }
        #endregion

        #region Load Content
        /// <summary>
        /// Builds the animation table, creates the sword and wall-detection rectangles and adds
        /// them to the current scene, then fills the bullet pool.
        /// </summary>
        public void LoadContent()
        {
            //construct animations
            this.ConstructAnimations();

            //damage rectangle
            this.damageRectangle = new DamageRectangle(new Vector2(0.45f), this);
            // The sword rectangle stays inactive until SwingSword activates it. OnSwordCollision
            // checks IsActive, so contact while it is inactive does nothing.
            this.damageRectangle.GetPhysicsObject().OnCollision += this.OnSwordCollision;
            SceneManager.Instance.CurrentScene.AddToScene(damageRectangle);

            this.wallDetectionRectangle = new DamageRectangle(new Vector2(0.1f, 0.9f), this);
            this.wallDetectionRectangle.GetPhysicsObject().OnCollision += this.OnWallDetectionCollision;
            // Wall detection is activated once here and stays active from then on.
            this.wallDetectionRectangle.Activate();
            SceneManager.Instance.CurrentScene.AddToScene(wallDetectionRectangle);

            // Installs the idle alias that the next line plays; the table built above holds only
            // variant names.
            this.RefreshAnimations();
            this.animPlayer.Play(this.animations["idle"]);

            // Thirty bullets means at most 30 can be alive at once; a shot beyond that finds no
            // free bullet.
            this.bullets = new List<Bullet>();
            for(int i=0; i<30; i++)
            {
                Bullet newBullet = new Bullet(Vector2.Zero);
                newBullet.LoadContent();
                this.bullets.Add(newBullet);
            }
        }

        /// <summary>
        /// Picks the sword hit area by checking boss swords from 3 down to 1. Sword 2 gives 2.5 by
        /// 1.5, sword 1 gives 1.25 by 0.45, and the other cases give 0.45 square. It is called from
        /// RefreshAnimations, so it follows every inventory assignment.
        /// </summary>
        protected void UpdateDamageRectangleSize()
        {
            if (this.inventory.HasBossSword3)
            {
                this.damageRectangle.GetPhysicsObject().Size = new Vector2(0.45f);
            }
            else if (this.inventory.HasBossSword2)
            {
                this.damageRectangle.GetPhysicsObject().Size = new Vector2(2.5f, 1.5f);
            }
            else if (this.inventory.HasBossSword1)
            {
                this.damageRectangle.GetPhysicsObject().Size = new Vector2(1.25f, 0.45f);
            }
            else
            {
                this.damageRectangle.GetPhysicsObject().Size = new Vector2(0.45f);
            }
        }

        /// <summary>
        /// Registers every animation variant under its own key: idle, run and jump in none, sword
        /// and gun forms, each with and without hat, plus dead, the attacks and zelda. Keys must be
        /// unique, because Dictionary.Add throws on a duplicate.
        /// </summary>
        private void ConstructAnimations()
        {
            // Frames are scaled by Units.MetersPerPixelVector, so sprites are sized in world
            // units.
            this.animPlayer = new AnimationPlayer(Units.MetersPerPixelVector);

            SpriteSheet baseSheet = SceneManager.Instance.CurrentScene.AssetManager.BaseCharacterSpriteSheet;
            this.animations = new Dictionary<string, Animation>();

            //base
            Animation idle_none = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_idle_0"),
                baseSheet.SourceRectangle("player_idle_1"),
                baseSheet.SourceRectangle("player_idle_2"),
                baseSheet.SourceRectangle("player_idle_1")
            }, 0.5f);
            Animation idle_none_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_idle_hat_0"),
                baseSheet.SourceRectangle("player_idle_hat_1"),
                baseSheet.SourceRectangle("player_idle_hat_2"),
                baseSheet.SourceRectangle("player_idle_hat_1")
            }, 0.5f);
            Animation idle_sword = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_idle_sword_0"),
                baseSheet.SourceRectangle("player_idle_sword_1"),
                baseSheet.SourceRectangle("player_idle_sword_2"),
                baseSheet.SourceRectangle("player_idle_sword_1")
            }, 0.5f);
            Animation idle_sword_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_idle_sword_hat_0"),
                baseSheet.SourceRectangle("player_idle_sword_hat_1"),
                baseSheet.SourceRectangle("player_idle_sword_hat_2"),
                baseSheet.SourceRectangle("player_idle_sword_hat_1")
            }, 0.5f);
            Animation idle_gun = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_idle_gun_0"),
                baseSheet.SourceRectangle("player_idle_gun_1"),
                baseSheet.SourceRectangle("player_idle_gun_2"),
                baseSheet.SourceRectangle("player_idle_gun_1")
            }, 0.5f);
            Animation idle_gun_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_idle_gun_hat_0"),
                baseSheet.SourceRectangle("player_idle_gun_hat_1"),
                baseSheet.SourceRectangle("player_idle_gun_hat_2"),
                baseSheet.SourceRectangle("player_idle_gun_hat_1")
            }, 0.5f);
            this.animations.Add("idle_none", idle_none);
            this.animations.Add("idle_none_hat", idle_none_hat);
            this.animations.Add("idle_sword", idle_sword);
            this.animations.Add("idle_sword_hat", idle_sword_hat);
            this.animations.Add("idle_gun", idle_gun);
            this.animations.Add("idle_gun_hat", idle_gun_hat);

            Animation run_none = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_run_0"),
                baseSheet.SourceRectangle("player_run_1")
            }, 0.5f);
            Animation run_none_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_run_hat_0"),
                baseSheet.SourceRectangle("player_run_hat_1")
            }, 0.5f);
            Animation run_sword = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_run_sword_0"),
                baseSheet.SourceRectangle("player_run_sword_1")
            }, 0.5f);
            Animation run_sword_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_run_sword_hat_0"),
                baseSheet.SourceRectangle("player_run_sword_hat_1")
            }, 0.5f);
            Animation run_gun = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_run_gun_0"),
                baseSheet.SourceRectangle("player_run_gun_1")
            }, 0.5f);
            Animation run_gun_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_run_gun_hat_0"),
                baseSheet.SourceRectangle("player_run_gun_hat_1")
            }, 0.5f);
            this.animations.Add("run_none", run_none);
            this.animations.Add("run_none_hat", run_none_hat);
            this.animations.Add("run_sword", run_sword);
            this.animations.Add("run_sword_hat", run_sword_hat);
            this.animations.Add("run_gun", run_gun);
            this.animations.Add("run_gun_hat", run_gun_hat);

            Animation jump_none = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_jump_0"),
                baseSheet.SourceRectangle("player_jump_1")
            }, 0.5f);
            Animation jump_none_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_jump_hat_0"),
                baseSheet.SourceRectangle("player_jump_hat_1")
            }, 0.5f);
            Animation jump_sword = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_jump_sword_0"),
                baseSheet.SourceRectangle("player_jump_sword_1")
            }, 0.5f);
            Animation jump_sword_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_jump_sword_hat_0"),
                baseSheet.SourceRectangle("player_jump_sword_hat_1")
            }, 0.5f);
            Animation jump_gun = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_jump_gun_0"),
                baseSheet.SourceRectangle("player_jump_gun_1")
            }, 0.5f);
            Animation jump_gun_hat = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_jump_gun_hat_0"),
                baseSheet.SourceRectangle("player_jump_gun_hat_1")
            }, 0.5f);
            this.animations.Add("jump_none", jump_none);
            this.animations.Add("jump_none_hat", jump_none_hat);
            this.animations.Add("jump_sword", jump_sword);
            this.animations.Add("jump_sword_hat", jump_sword_hat);
            this.animations.Add("jump_gun", jump_gun);
            this.animations.Add("jump_gun_hat", jump_gun_hat);

            // other
            Animation dead = new Animation(baseSheet.Texture, new List<Rectangle>()
            {
                baseSheet.SourceRectangle("gravestone")
            }, 0.5f);

            this.animations.Add("dead", dead);

            // attacks
            List<Rectangle> attack_sword_frames = new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_attack_sword_0"),
                baseSheet.SourceRectangle("player_attack_sword_1")
            };
            // Frame time is the swing time split over the frames: 0.2 / 2 = 0.1 s each, so one
            // play of the animation spans one normal swing.
            Animation attack_sword = new Animation(baseSheet.Texture, attack_sword_frames, SWORD_ATTACK_TIME / attack_sword_frames.Count);

            List<Rectangle> attack_sword_hat_frames = new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_attack_sword_hat_0"),
                baseSheet.SourceRectangle("player_attack_sword_hat_1")
            };
            Animation attack_sword_hat = new Animation(baseSheet.Texture, attack_sword_hat_frames, SWORD_ATTACK_TIME / attack_sword_hat_frames.Count);

            List<Rectangle> attack_gun_frames = new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_attack_gun_0"),
                baseSheet.SourceRectangle("player_attack_gun_1")
            };
            Animation attack_gun = new Animation(baseSheet.Texture, attack_gun_frames, GUN_ATTACK_TIME / attack_gun_frames.Count);

            List<Rectangle> attack_gun_hat_frames = new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_attack_gun_hat_0"),
                baseSheet.SourceRectangle("player_attack_gun_hat_1")
            };
            Animation attack_gun_hat = new Animation(baseSheet.Texture, attack_gun_hat_frames, GUN_ATTACK_TIME / attack_gun_hat_frames.Count);

            List<Rectangle> attack_attached_frames = new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_attack_attached_0"),
                baseSheet.SourceRectangle("player_attack_attached_1")
            };
            // Uses sword timing. It becomes the attack animation whenever neither a gun nor a
            // usable sword is held.
            Animation attack_attached = new Animation(baseSheet.Texture, attack_attached_frames, SWORD_ATTACK_TIME / attack_attached_frames.Count);

            this.animations.Add("attack_sword", attack_sword);
            this.animations.Add("attack_sword_hat", attack_sword_hat);
            this.animations.Add("attack_gun", attack_gun);
            this.animations.Add("attack_gun_hat", attack_gun_hat);
            this.animations.Add("attack_attached", attack_attached);

            // zelda
            Animation zeldaItemAnim = new Animation(baseSheet.Texture, new List<Rectangle>
            {
                baseSheet.SourceRectangle("player_zelda_0")
            }, 0.5f);
            this.animations.Add("zelda", zeldaItemAnim);
        }
        #endregion

        #region Abilities
        /// <summary>
        /// A ground jump is allowed up to OFF_LEDGE_JUMP_TIME after leaving the ground, so a press
        /// just after walking off a ledge still counts.
        /// </summary>
        protected bool CanJump()
        {
            return physicsObject.OffGroundTime < OFF_LEDGE_JUMP_TIME;
        }

        /// <summary>
        /// Allows one extra jump per airborne period when doublejump is purchased; hasDoubleJumped
        /// resets on ground contact.
        /// </summary>
        protected bool CanDoubleJump()
        {
            return DLC.DLCManager.Instance.IsPurchased("doublejump", false)
                && this.hasDoubleJumped == false;
        }

        /// <summary>
        /// A wall jump needs walljump purchased, a recent wall touch or a wall seen by the
        /// detection rectangle, no cooldown left, and the scene not in boss mode.
        /// </summary>
        protected bool CanWallJump()
        {
            return DLC.DLCManager.Instance.IsPurchased("walljump", false) &&
                   (physicsObject.OffWallTime < OFF_WALL_JUMP_TIME || detectedWall)
                   && wallJumpCooldown <= 0.0f &&
                   !SceneManager.Instance.CurrentScene.IsBossMode;
        }
        #endregion        

        #region Gameplay
        /// <summary>
        /// Sets the position directly and then calls ResetDynamics on the body. Respawn uses it.
        /// </summary>
        public void Teleport(Vector2 pos)
        {
            this.physicsObject.Position = pos;
            this.physicsObject.ResetDynamics();
        }

        /// <summary>
        /// The hit sound plays whenever the player is alive and not stunned, even when
        /// canTakeDamage blocks the damage. A damaging hit clamps health at zero, may call Die,
        /// adds direction * 15 to velocity and starts a STUN_TIME stun. Example: health 4 and
        /// damage 1 gives 3, and a second hit within 1.5 s changes nothing.
        /// </summary>
        public virtual void TakeDamage(Entity damageDealer, int damageAmount, Vector2 direction)
        {
            if (!this.stunned && this.IsAlive)
                Audio.DLCAudioManager.Instance.PlaySound("hit_mob", this.physicsObject.Position);

            if (this.canTakeDamage && !this.stunned && this.IsAlive)
            {
                this.lastDamageDirection = direction;

                this.Health = Math.Max(this.Health - damageAmount, 0);

                if (this.Health <= 0)
                {
                    Die(damageDealer);
                }

                // Knockback and stun still apply on the killing hit, after Die has already run.
                this.physicsObject.Velocity += direction * 15f;
                
                this.stunned = true;
                this.animPlayer.Flashing = true;

                // disable iFrames after a short time
                SceneManager.Instance.CurrentScene.Timers.Create(Player.STUN_TIME, false, delegate(Timer unstun)
                {
                    this.stunned = false;
                    this.animPlayer.Flashing = false;
                });

                // Blood sprays along the hit's X direction with a small upward part (-0.2), all
                // scaled by 8.
                SceneManager.Instance.CurrentScene.EffectsManager.AddBlood(this.physicsObject.Position, new Vector2(direction.X, -0.2f) * 8f, Units.MetersPerPixel);
            }
        }

        /// <summary>
        /// Has two outcomes. When the NIS manager has control, the player goes straight to Dead
        /// with blood and a sound, and no respawn is scheduled. Otherwise, if alive, the campaign
        /// is notified, the state becomes Dying, the sprite rotates to a quarter turn over 0.25 s,
        /// and 1 s later Respawn runs. Outside NIS control, calling Die while Dying or Dead does
        /// nothing.
        /// </summary>
        public void Die(Entity killer)
        {
            if (SceneManager.Instance.CurrentScene.NISManager.HasControl)
            {
                this.playerState = PlayerStateEnum.Dead;
                SceneManager.Instance.CurrentScene.EffectsManager.AddBlood(this.physicsObject.Position, new Vector2(-1f, -0.2f) * 8f, Units.MetersPerPixel);
                Audio.DLCAudioManager.Instance.PlaySound("npc_die", this.physicsObject.Position);
            }
            else if(this.IsAlive)
            {
                Campaigns.CampaignManager.Instance.Campaign.OnPlayerDie(this, killer);

                this.playerState = PlayerStateEnum.Dying;
                Audio.DLCAudioManager.Instance.PlaySound("npc_die", this.physicsObject.Position);

                // The respawn position is read now, at the moment of death, and captured by the
                // callbacks below.
                Vector2 respawnPos = SceneManager.Instance.CurrentScene.CheckpointManager.GetRespawnPosition();

                // Tips the body over by the sign of the last hit: X > 0 rotates by +pi/2, and any
                // other X, zero included, rotates by -pi/2.
                float rotationTarget = this.lastDamageDirection.X > 0 ? MathHelper.PiOver2 : -MathHelper.PiOver2;

                SceneManager.Instance.CurrentScene.Interpolators.Create(0f, 1f, 0.25f, delegate(Interpolator step)
                {
                    this.animPlayer.Rotation = MathHelper.Lerp(0f, rotationTarget, step.Progress);
                },
                delegate(Interpolator done)
                {
                    SceneManager.Instance.CurrentScene.Timers.Create(1f, false, delegate(Timer tick)
                    {
                        this.Respawn(respawnPos);
                    });
                });
            }
        }

        /// <summary>
        /// Undoes Die. It clears the rotation, teleports, returns to Idle so IsAlive is true again,
        /// and refills health, which raises HealthChanged.
        /// </summary>
        private void Respawn(Vector2 respawnPos)
        {
            this.animPlayer.Rotation = 0f;
            this.Teleport(respawnPos);
            this.playerState = PlayerStateEnum.Idle;
            SceneManager.Instance.CurrentScene.EffectsManager.AddTeleportSmoke(physicsObject.AABB.BottomCenter, Vector2.Zero, Units.MetersPerPixel);
            this.Health = maxHealth;
        }
        #endregion

        #region Update
        /// <summary>
        /// While alive the steps run in this order: input restrictions, release latches,
        /// acceleration, jump, activation, weapon, wall detection. The closing block runs even when
        /// dead, so input is consumed and the previous-frame snapshots stay current.
        /// </summary>
        public override void PrePhysicsUpdate(float dt)
        {
            if (this.IsAlive)
            {
                // Without the movement purchase, jumping and moving left are removed from this
                // frame's input.
                if(!DLC.DLCManager.Instance.IsPurchased("movement", true))
                {
                    this.RestrictPlayerInput();
                }

                if(this.isZelda)
                {
                    this.PlayerInput = PlayerInput.Empty;
                }

                // A boss sword 3 swing freezes the player for its whole 1 s by emptying input.
                if (this.inventory.HasBossSword3 && this.attackState == AttackStateEnum.SwingingSword)
                {
                    this.PlayerInput = PlayerInput.Empty;
                }

                // The latch clears only on a frame where Jump is up, so holding jump after landing
                // does not jump again.
                if (waitingForJumpRelease == true)
                    waitingForJumpRelease = this.PlayerInput.Jump;
                // While another screen is on top, both latches are set. A button held in a menu
                // must then be released before it acts in gameplay.
                if (DLCScreenManager.Instance.IsGameplayScreenOnTop() == false)
                {
                    waitingForJumpRelease = true;
                    this.waitingForAttackRelease = true;
                }

                //accelerate
                if (this.physicsObject.IsOnGround)
                    this.physicsObject.Acceleration += this.PlayerInput.MovementVector * PLAYER_INPUT_SCALE_GROUND;
                else
                    this.physicsObject.Acceleration += this.PlayerInput.MovementVector * PLAYER_INPUT_SCALE_AIR;

                //Reset the in-air jumps when the player hits the ground
                if (this.physicsObject.IsOnGround)
                {
                    // Ground contact resets both jump flags. IsOnGround here comes from the last
                    // physics step, the same value that chose the acceleration scale above.
                    this.hasJumped = false;
                    this.hasDoubleJumped = false;
                }

                // The cooldown ticks down before the jump test, so a cooldown that reaches zero
                // this frame already permits a wall jump.
                wallJumpCooldown = Math.Max(wallJumpCooldown - dt, 0f);

                // Jump handling runs only while the button is held, the latch is clear and the
                // head is not at a ceiling. Any other case sets jumpTime to 0 below, so touching a
                // ceiling cuts the jump short.
                if (!waitingForJumpRelease && PlayerInput.Jump && !physicsObject.IsAtCeiling)
                {
                    // A new jump needs a fresh press and at least one allowed jump kind. A jump
                    // already under way (jumpTime > 0) continues while the button is held,
                    // whatever the abilities allow.
                    if (((CanJump() || CanDoubleJump() || CanWallJump())
                        && lastPlayerInput.Jump == false) || jumpTime > 0)
                    {
                        //get launch velocity
                        if (this.jumpTime == 0)
                        {
                            // determine what kind of jump this is
                            if (this.hasJumped || !this.CanJump())
                            {
                                // When a ground jump is not available or was already used, double
                                // jump is preferred over wall jump.
                                if (this.CanDoubleJump())
                                {
                                    this.hasDoubleJumped = true;
                                }
                                else if(this.CanWallJump())
                                {
                                    // Setting OffWallTime to the limit makes the recent-wall test
                                    // in CanWallJump fail until the body touches a wall again.
                                    physicsObject.OffWallTime = OFF_WALL_JUMP_TIME;
                                    // X velocity is -10 times the negated wall direction: a
                                    // direction of 1 gives +10, and -1 gives -10.
                                    physicsObject.Velocity.X = WALL_JUMP_LAUNCH_VELOCITY * (this.physicsObject.LastTouchedWallDirection * -1f);
                                }

                                hasJumped = true;
                                SceneManager.Instance.CurrentScene.EffectsManager.AddLandingPuff(physicsObject.AABB.Center, Vector2.Zero, Units.MetersPerPixel * 2f);
                            }
                            else
                            {
                                hasJumped = true;
                            }

                            Audio.DLCAudioManager.Instance.PlaySound("jump");
                            // The cooldown starts on every kind of jump, not only on wall jumps.
                            wallJumpCooldown = WALL_JUMP_COOLDOWN_TIME;
                        }

                        // jumpTime counts from the first held frame; at dt = 1/60 it is about
                        // 0.0167 after that frame.
                        this.jumpTime += dt;
                    }

                    if (this.jumpTime > 0 && this.jumpTime <= MAX_JUMP_TIME)
                    {
                        // Velocity rises from about -50 toward 0 as jumpTime approaches
                        // MAX_JUMP_TIME. With the default values, jumpTime 0.0167 gives -50 * (1 -
                        // 0.583) ≈ -20.8, 0.305 gives -50 * (1 - 0.901) ≈ -5, and 0.61 gives 0.
                        this.physicsObject.Velocity.Y = JUMP_LAUNCH_VELOCITY * (1 - (float)Math.Pow(jumpTime / MAX_JUMP_TIME, JUMP_CONTROL_POWER));
                    }
                    else
                    {
                        // Past MAX_JUMP_TIME the jump ends. Because lastPlayerInput.Jump is still
                        // true, holding the button does not start another jump.
                        this.jumpTime = 0f;
                    }

                }
                else
                {
                    this.jumpTime = 0f;
                }

                // Activation is edge-triggered and blocked by the attack latch. A successful
                // activation sets that latch, so the same press cannot also attack until both
                // buttons are released.
                if (this.PlayerInput.Activate && !this.lastPlayerInput.Activate && !this.waitingForAttackRelease)
                {
                    bool activatedSomething = this.ActivateNearbyObject();

                    if (activatedSomething)
                        this.waitingForAttackRelease = true;
                }

                // UpdateWeapon must follow the activation test so its latch check sees a press
                // that just activated something.
                UpdateWeapon();
                // Clears detectedWall after the jump logic has read it, ready for the coming
                // physics step.
                UpdateWallDetection();          

                // The latch is recomputed last; it stays set only while attack or activate is
                // still held.
                if (waitingForAttackRelease == true)
                    waitingForAttackRelease = this.PlayerInput.Attack || this.PlayerInput.Activate;
            }

            // Because PlayerInput is cleared here, a caller that supplies no input next frame
            // leaves the player without input.
            this.lastPlayerInput = this.PlayerInput;
            this.PlayerInput = PlayerInput.Empty;
            this.wasOnGround = physicsObject.IsOnGround;
            this.wasAtCeiling = physicsObject.IsAtCeiling;
            this.wasOnWall = physicsObject.IsOnWall;
        }

        /// <summary>
        /// Edits PlayerInput in place before anything reads it this frame. Jump is turned off and
        /// negative X movement is zeroed; positive X is left untouched.
        /// </summary>
        private void RestrictPlayerInput()
        {
            // no jumping
            this.PlayerInput.Jump = false;
            
            // no moving left
            if(PlayerInput.MovementVector.X < 0f)
            {
                this.PlayerInput.MovementVector.X = 0f;
            }
        }

        /// <summary>
        /// Runs after the physics step. It derives state and facing from the new velocity, picks
        /// and advances the animation, deactivates the sword rectangle, then spawns effects for
        /// contact changes. Because of the deactivation here, a swing's rectangle is active only
        /// for the one physics step after SwingSword activated it.
        /// </summary>
        public override void PostPhysicsUpdate(float dt)
        {
            UpdateState(dt);
            UpdateAnimation(dt);

            damageRectangle.Deactivate();

            // A landing is detected when the body was airborne before the step and is grounded
            // after it.
            if(!wasOnGround && physicsObject.IsOnGround)
            {
                SceneManager.Instance.CurrentScene.EffectsManager.AddLandingPuff(physicsObject.AABB.BottomCenter, Vector2.Zero, Units.MetersPerPixel);
                Audio.DLCAudioManager.Instance.PlaySound("landed");
            }

            // Spawns a wall puff on every frame the body is on a wall and off the ground, offset
            // from the centre by half the width against LastTouchedWallDirection.
            if(physicsObject.IsOnWall && !physicsObject.IsOnGround)
            {
                SceneManager.Instance.CurrentScene.EffectsManager.AddWalkPuff(physicsObject.AABB.Center - physicsObject.AABB.HalfWidth * physicsObject.LastTouchedWallDirection, Vector2.Zero, Units.MetersPerPixel);
            }
            
            if(!wasAtCeiling && physicsObject.IsAtCeiling)
            {
                SceneManager.Instance.CurrentScene.EffectsManager.AddHeadHit(physicsObject.AABB.TopCenter, Vector2.Zero, Units.MetersPerPixel);
                Audio.DLCAudioManager.Instance.PlaySound("hit_roof");
            }

            // Keeps the zelda item one unit above the head; negative Y is up, as the negative jump
            // velocities show.
            this.zeldaItem.WorldSpacePosition = this.physicsObject.AABB.TopCenter + new Vector2(0f, -1f);
        }

        private void UpdateWeapon()
        {
            // Places the sword rectangle flush against the body's facing side: the two centres are
            // separated by the sum of the two half widths.
            damageRectangle.GetPhysicsObject().Position = physicsObject.AABB.Center + (FacingRight ? 1 : -1) * (physicsObject.AABB.HalfWidth + damageRectangle.GetPhysicsObject().AABB.HalfWidth);

            // Edge-triggered: one attack per press, and only when the latch is clear and CanAttack
            // allows it.
            if (!this.waitingForAttackRelease && this.CanAttack() && this.PlayerInput.Attack && !this.lastPlayerInput.Attack)
            {
                PerformAttack();
            }
        }

        private void UpdateWallDetection()
        {
            wallDetectionRectangle.GetPhysicsObject().Position = physicsObject.AABB.Center + (FacingRight ? 1 : -1) * (physicsObject.AABB.HalfWidth + wallDetectionRectangle.GetPhysicsObject().AABB.HalfWidth);
            detectedWall = false;
        }

        /// <summary>
        /// Needs some weapon in the inventory and attackState Idle, so Cooldown blocks attacks too.
        /// </summary>
        private bool CanAttack()
        {
            return (this.Inventory.HasSword || this.Inventory.HasGun || this.Inventory.HasMattock
                || this.Inventory.HasBossSword1 || this.Inventory.HasBossSword2 || this.Inventory.HasBossSword3)
                && this.attackState == AttackStateEnum.Idle;
        }

        /// <summary>
        /// The gun wins over every sword when both are held. Any other weapon, the mattock
        /// included, swings.
        /// </summary>
        private void PerformAttack()
        {
            if (this.attackState == AttackStateEnum.Idle)
            {
                if (this.Inventory.HasGun)
                {
                    FireGun();
                }
                else
                {
                    SwingSword();
                }
            }
        }

        private void FireGun()
        {
            // Bullets move at 12 along X, with the sign taken from facing, and spawn at the body's
            // position.
            Vector2 bulletVelocity = new Vector2(12f, 0f);

            // get first non active bullet
            bool found = false;
            // Linear scan of the 30-slot pool; the first bullet whose IsAlive is false is
            // respawned.
            for (int i = 0; i < this.bullets.Count; i++)
            {
                if (!this.bullets[i].IsAlive)
                {
                    this.bullets[i].Respawn(this, this.physicsObject.Position, bulletVelocity * (this.FacingRight ? 1 : -1));
                    found = true;
                    break;
                }
            }

            if(found)
            {
                this.attackState = AttackStateEnum.FiringGun;
                Audio.DLCAudioManager.Instance.PlaySound("shoot");

                Vector2 puffStart = this.physicsObject.AABB.Center + this.physicsObject.AABB.WidthVector * (FacingRight ? 1 : -1);
                SceneManager.Instance.CurrentScene.EffectsManager.AddWalkPuff(puffStart, Vector2.Zero, 2.5f * Units.MetersPerPixel);

                // Two chained timers: FiringGun lasts GUN_ATTACK_TIME, then Cooldown lasts
                // GUN_ATTACK_COOLDOWN_TIME, then the state returns to Idle.
                SceneManager.Instance.CurrentScene.Timers.Create(Player.GUN_ATTACK_TIME, false, delegate(Timer cooldown)
                {
                    this.attackState = AttackStateEnum.Cooldown;
                    SceneManager.Instance.CurrentScene.Timers.Create(Player.GUN_ATTACK_COOLDOWN_TIME, false, delegate(Timer idle)
                    {
                        attackState = AttackStateEnum.Idle;
                    });
                });
            }
            else
            {
                // With every bullet alive no state changes, so another shot can be tried on the
                // next press.
                Console.WriteLine("Could not find bullet to fire");
            }
        }

        private void SwingSword()
        {
            // Boss sword 3 swings last 5 * 0.2 = 1 s and other swings last 0.2 s; each is followed
            // by a 0.2 s cooldown.
            float attackTime = this.Inventory.HasBossSword3 ? SWORD_ATTACK_TIME * 5f : SWORD_ATTACK_TIME;

            this.attackState = AttackStateEnum.SwingingSword;
                    this.damageRectangle.Activate();
            Audio.DLCAudioManager.Instance.PlaySound("sword_swing");

                    SceneManager.Instance.CurrentScene.Timers.Create(attackTime, false, delegate (Timer cooldown)
                    {
                        attackState = AttackStateEnum.Cooldown;
                        SceneManager.Instance.CurrentScene.Timers.Create(Player.SWORD_ATTACK_COOLDOWN_TIME, false, delegate(Timer idle)
                        {
                            attackState = AttackStateEnum.Idle;
                        });
                    });

            // An attached weapon plays for the same swing time. With boss sword 3 the swing also
            // triggers BossFight.PerformFinalAttack.
            if (this.AttachedWeapon != null)
            {
                this.AttachedWeapon.Play(attackTime);

                if (this.Inventory.HasBossSword3)
                {
                    BossFight.PerformFinalAttack();
                }
            }
        }

        /// <summary>
        /// Collision callback of the sword rectangle, with objA being the rectangle. Destructible
        /// props are damaged. Mobs take 1 damage, except NPCs other than TrollNPC and
        /// ShopkeepBossNPC. Returns false in every case.
        /// </summary>
        public bool OnSwordCollision(PhysicsObject objA, PhysicsObject objB)
        {
            DamageRectangle sword = (DamageRectangle)objA.Entity;
            if (sword.IsActive)
            {
                if (objB.Entity is DestructibleProp)
                {
                    ((DestructibleProp)objB.Entity).Damage();
                }
                else if (objB.Entity is DLCLib.Character.Mob)
                {
                    bool isNPC = objB.Entity is NPC;
                    bool isTroll = objB.Entity is TrollNPC;
                    bool isShopkeep = objB.Entity is ShopkeepBossNPC;

                    // super ignorant way to detect if its the anvil NPC who can't get hurt
                    if (!isNPC || isTroll || isShopkeep)
                    {
                        bool targetIsLeft = this.physicsObject.Position.X > objB.Position.X;
                        // Knockback points away from the player and upward: (±0.5, -0.5)
                        // normalised is about (±0.707, -0.707).
                        Vector2 direction = new Vector2((targetIsLeft ? -1 : 1) * 0.5f, -0.5f);
                        direction.Normalize();
                        ((DLCLib.Character.Mob)objB.Entity).TakeDamage(1, direction);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Callback of the wall rectangle; any overlap with a CollisionTile marks a wall beside the
        /// player for this step.
        /// </summary>
        public bool OnWallDetectionCollision(PhysicsObject objA, PhysicsObject objB)
        {
            if(objB.Entity is CollisionTile)
            {
                this.detectedWall = true;
            }

            return false;
        }

        /// <summary>
        /// Makes two passes over everything overlapping the body. The first stops at the first
        /// activatable NPC, whether or not its Activate succeeded. If that did not succeed, the
        /// second pass tries every activatable in order, that NPC included, and stops at the first
        /// success. Returns whether anything was activated.
        /// </summary>
        private bool ActivateNearbyObject()
        {
            bool activatedSomething = false;

            // query for NPCs first
            queryList.Clear();
            SceneManager.Instance.CurrentScene.PhysicsManager.QueryAABB(physicsObject.AABB, ref queryList);
            foreach (PhysicsObject obj in queryList)
            {
                if (obj.Entity is IActivatable && obj.Entity is DLCLib.Character.NPC)
                {
                    activatedSomething = ((IActivatable)obj.Entity).Activate();
                    break;
                }
            }

            // then try to activate anything else
            if (!activatedSomething)
            {
                foreach (PhysicsObject obj in queryList)
                {
                    if (obj.Entity is IActivatable)
                    {
                        activatedSomething = ((IActivatable)obj.Entity).Activate();

                        if (activatedSomething)
                            break;
                    }
                }
            }
            return activatedSomething;
        }

        /// <summary>
        /// Leaves Dying and Dead untouched. Off the ground means Jumping; grounded with absolute X
        /// velocity above 0.5 means Running; otherwise Idle.
        /// </summary>
        private void UpdateState(float dt)
        {
            if (this.IsAlive)
            {
                /* get new state */
                if (!physicsObject.IsOnGround)
                {
                    playerState = PlayerStateEnum.Jumping;
                }
                else if (Math.Abs(physicsObject.Velocity.X) > RUNNING_THRESHOLD)
                {
                    playerState = PlayerStateEnum.Running;
                }
                else
                {
                    playerState = PlayerStateEnum.Idle;
                }

                /* get direction */
                
                float deadzone = 0.1f;
                // Facing changes only beyond a 0.1 dead zone, so slowing to a stop keeps the last
                // facing.
                if (physicsObject.Velocity.X > deadzone)
                {
                    FacingRight = true;
                }
                else if (physicsObject.Velocity.X < -deadzone)
                {
                    FacingRight = false;
                }
            }
        }

        /// <summary>
        /// An unknown name is ignored and leaves the current animation playing. A found one is
        /// played and locks out the state-driven choice.
        /// </summary>
        internal void OverrideAnimation(string name)
        {
            DLCLib.Render.Animation newAnim;
            this.animations.TryGetValue(name, out newAnim);

            if (newAnim != null)
            {
                this.animPlayer.Play(newAnim);
                this.overrideAnimation = true;
            }
        }

        /// <summary>
        /// Plays the idle alias, which exists only after RefreshAnimations has run.
        /// </summary>
        internal void ResetAnimation()
        {
            this.overrideAnimation = false;
            this.animPlayer.Play(this.animations["idle"]);
        }

        internal void PerformZeldaItem(string textureName, string message)
        {
            this.PerformZeldaItem(textureName, message, 1f);
        }

        /// <summary>
        /// Starts only when no sequence is running and one is allowed. It shows the item, hides the
        /// HUD, plays the sound after 0.1 s, and ends everything through FinishZeldaItem after
        /// ZELDA_ITEM_TIME.
        /// </summary>
        internal void PerformZeldaItem(string textureName, string message, float scale)
        {
            if (!isZelda && AllowPerformZeldaItem)
            {
                this.isZelda = true;
                this.OverrideAnimation("zelda");
                this.zeldaItem.Play(SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet, textureName, message, ZELDA_ITEM_TIME, scale);

                SceneManager.Instance.CurrentScene.HUDManager.ShowHUD = false;
                
                SceneManager.Instance.CurrentScene.Timers.Create(0.1f, false, delegate(Timer delay)
                {
                    Audio.DLCAudioManager.Instance.PlaySound("zelda_item");
                });

                // The callback clears the reference before finishing, so zeldaTimer is non-null
                // only while a sequence is pending.
                zeldaTimer = SceneManager.Instance.CurrentScene.Timers.Create(ZELDA_ITEM_TIME, false, delegate(Timer finish)
                {
                    this.zeldaTimer = null;
                    this.FinishZeldaItem();
                });
            }
        }

        /// <summary>
        /// Releases input by clearing isZelda, returns to state-driven animation and shows the HUD
        /// again.
        /// </summary>
        protected void FinishZeldaItem()
        {
            this.isZelda = false;
            this.ResetAnimation();
            SceneManager.Instance.CurrentScene.HUDManager.ShowHUD = true;
        }

        /// <summary>
        /// Checks in this order: Dead, then attack (only while SwingingSword or FiringGun, not
        /// during Cooldown), then state. Without the animation purchase only the dead animation is
        /// ever chosen, and a held sword forces idle. Afterwards facing sets the flip and the
        /// player is advanced by dt.
        /// </summary>
        protected void UpdateAnimation(float dt)
        {
            if(!this.overrideAnimation)
            {
                if (this.playerState == PlayerStateEnum.Dead)
                {
                    animPlayer.Play(animations["dead"]);
                }
                else if (DLC.DLCManager.Instance.IsPurchased("animation", true))
                {
                    if (this.attackState == AttackStateEnum.SwingingSword
                        || this.attackState == AttackStateEnum.FiringGun)
                    {
                        animPlayer.Play(animations["attack"]);
                    }
                    else
                    {
                        switch (playerState)
                        {
                            case PlayerStateEnum.Idle:
                                animPlayer.Play(animations["idle"]);
                                break;
                            case PlayerStateEnum.Jumping:
                                animPlayer.Play(animations["jump"]);
                                break;
                            case PlayerStateEnum.Running:
                                // Faster running shortens the frames: speed 0.5 gives 0.46 s, 2.5
                                // gives 0.3 s, and 5 or more clamps to 0.1 s.
                                float runScale = MathHelper.Lerp(0.5f, 0.1f, Math.Abs(physicsObject.Velocity.X) / 5);
                                runScale = MathHelper.Clamp(runScale, 0.1f, 0.5f);
                                // Writes FrameTime on the run variant that the run alias currently
                                // refers to.
                                this.animations["run"].FrameTime = runScale;
                                animPlayer.Play(animations["run"]);
                                break;
                        }
                    }
                }

                // force player to lose sword if the DLC is not purchased but they found it in a previous game
                if(!DLC.DLCManager.Instance.IsPurchased("animation", true) && this.Inventory.HasSword)
                {
                    animPlayer.Play(animations["idle"]);
                }
            }

            animPlayer.SpriteEffects = (FacingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
            // hasLooped is true when the animation wrapped during this update; it paces walk puffs
            // and footsteps.
            bool hasLooped = animPlayer.Update(dt);

            if(hasLooped && this.playerState == PlayerStateEnum.Running)
            {
                this.stepCount++;

                // The puff drifts opposite to the motion, capped at 0.5 either way.
                float xDir = MathHelper.Clamp(-physicsObject.Velocity.X, -0.5f, 0.5f);
                SceneManager.Instance.CurrentScene.EffectsManager.AddWalkPuff(physicsObject.AABB.BottomCenter, new Vector2(xDir, 0f), Units.MetersPerPixel);

                // stepCount exceeds 1 after two loops, so a footstep sounds on every second loop
                // and the count restarts.
                if (this.stepCount > 1)
                {
                    Audio.DLCAudioManager.Instance.PlaySound("footstep");
                    this.stepCount = 0;
                }
            }
        }

        /// <summary>
        /// Updates the active player animations according the currently equipped items in Inventory.
        /// </summary>
        public void RefreshAnimations()
        {
            // Resizes the sword area first, then removes and re-adds the idle, run, jump and
            // attack aliases, pointing them at existing variants. The gun takes priority; a sword
            // counts only without the mattock; otherwise the bare variants are used with the
            // attached-weapon attack. The tophat purchase selects the hat variants. Removing first
            // is needed because Add throws on an existing key.
            UpdateDamageRectangleSize();

            // clear active keys
            this.animations.Remove("idle");
            this.animations.Remove("run");
            this.animations.Remove("jump");
            this.animations.Remove("attack");
            
            // determine which to install
            bool hasSword = this.Inventory.HasSword;
            bool hasGun = this.Inventory.HasGun;

            if(hasGun)
            {
                if (DLC.DLCManager.Instance.IsPurchased("tophat", false))
                {
                    this.animations.Add("idle", animations["idle_gun_hat"]);
                    this.animations.Add("run", animations["run_gun_hat"]);
                    this.animations.Add("jump", animations["jump_gun_hat"]);
                    this.animations.Add("attack", animations["attack_gun_hat"]);
                }
                else
                {
                    this.animations.Add("idle", animations["idle_gun"]);
                    this.animations.Add("run", animations["run_gun"]);
                    this.animations.Add("jump", animations["jump_gun"]);
                    this.animations.Add("attack", animations["attack_gun"]);
                }
            }
            else if(hasSword && !inventory.HasMattock)
            {
                if (DLC.DLCManager.Instance.IsPurchased("tophat", false))
                {
                    this.animations.Add("idle", animations["idle_sword_hat"]);
                    this.animations.Add("run", animations["run_sword_hat"]);
                    this.animations.Add("jump", animations["jump_sword_hat"]);
                    this.animations.Add("attack", animations["attack_sword_hat"]);
                }
                else
                {
                    this.animations.Add("idle", animations["idle_sword"]);
                    this.animations.Add("run", animations["run_sword"]);
                    this.animations.Add("jump", animations["jump_sword"]);
                    this.animations.Add("attack", animations["attack_sword"]);
                }
            }
            else
            {
                if (DLC.DLCManager.Instance.IsPurchased("tophat", false))
                {
                    this.animations.Add("idle", animations["idle_none_hat"]);
                    this.animations.Add("run", animations["run_none_hat"]);
                    this.animations.Add("jump", animations["jump_none_hat"]);
                    // In this branch the attack animation is the same with or without the hat.
                    this.animations.Add("attack", animations["attack_attached"]);
                }
                else
                {
                    this.animations.Add("idle", animations["idle_none"]);
                    this.animations.Add("run", animations["run_none"]);
                    this.animations.Add("jump", animations["jump_none"]);
                    this.animations.Add("attack", animations["attack_attached"]);
                }
            }
        }
        #endregion

        #region IPhysical Implementation
        public PhysicsObject GetPhysicsObject()
        {
            return physicsObject;
        }
        #endregion

        #region IRenderable Implementation
        /// <summary>
        /// Draws the attached weapon first, 0.25 below the body centre, then the player, then the
        /// zelda item.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (this.AttachedWeapon != null)
            {
                this.AttachedWeapon.DrawWorldSpace(gameTime, spriteBatch, physicsObject.AABB.Center + new Vector2(0f, 0.25f), FacingRight);
            }

            // While Dying the sprite is drawn 0.2 lower; DrawShadow uses the same offset.
            if (playerState == PlayerStateEnum.Dying)
            {
                animPlayer.Draw(gameTime, spriteBatch, physicsObject.AABB.BottomCenter + new Vector2(0f, 0.2f), Color.White);
            }
            else
            {
                animPlayer.Draw(gameTime, spriteBatch, physicsObject.AABB.BottomCenter, Color.White);
            }

            this.zeldaItem.DrawWorldSpace(gameTime, spriteBatch);
        }

        public void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (playerState == PlayerStateEnum.Dying)
            {
                animPlayer.DrawShadow(gameTime, spriteBatch, physicsObject.AABB.BottomCenter + new Vector2(0f, 0.2f));
            }
            else
            {
                animPlayer.DrawShadow(gameTime, spriteBatch, physicsObject.AABB.BottomCenter);
            }
        }

        /// <summary>
        /// Delegates the screen-space pass to ZeldaItem.DrawScreenSpace.
        /// </summary>
        public void DrawScreenSpace(GameTime gameTime, SpriteBatch spriteBatch)
        {
            this.zeldaItem.DrawScreenSpace(gameTime, spriteBatch);
        }
        #endregion
    }
}
