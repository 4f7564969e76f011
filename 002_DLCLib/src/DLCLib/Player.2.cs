/*
 * Drives the player-controlled character. Each frame PrePhysicsUpdate consumes PlayerInput, turns
 * it into acceleration, a time-shaped jump velocity, interactions and sword or gun attacks, and
 * then clears it. PostPhysicsUpdate then reads the physics result to set state, facing, animation
 * and landing or ceiling effects. Attack, stun, death and item-display phases are advanced by
 * scene timers and interpolators. Animations live in one dictionary whose generic keys
 * RefreshAnimations rebinds to variants chosen from the inventory and purchases. LoadContent must
 * run after construction and before the first update or Inventory assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Render;
using Tweaker;
using DLCLib.Physics;
using DLCLib.World.Props;
using Core;
using DLCLib.Input;
using SpriteSheetRuntime;
using DLCLib.Audio;
using DLCLib.Campaigns;
using DLCLib.Scripts;
using DLCLib.Scripts.LFOD;
using DLCLib.DLC;
using DLCLib.Character;

namespace DLCLib
{
    /// <summary>
    /// Owns one physics body plus two companion DamageRectangles that it moves in front of itself
    /// each frame. One hurts what it overlaps while a swing is active; the other only reports walls
    /// for wall jumping.
    /// </summary>
    public class Player : Entity, IPhysical, IShadowCaster, IRenderable
    {
        /// <summary>
        /// Movement and life phase. UpdateState sets it from physics each frame, except Dying and
        /// Dead, which only Die sets and only Respawn clears.
        /// </summary>
        protected enum PlayerStateEnum
        {
            Idle,
            Running,
            Jumping,
            Dying,
            Dead
        }

        /// <summary>
        /// Weapon cycle is Idle, then SwingingSword or FiringGun, then Cooldown, then Idle again,
        /// each step fired by a scene timer; new attacks start only from Idle.
        /// </summary>
        protected enum AttackStateEnum
        {
            Idle,
            SwingingSword,
            FiringGun,
            Cooldown
        }

        //Movement
        protected PhysicsObject physicsObject;
        /// <summary>
        /// Written by the input source before PrePhysicsUpdate and reset to PlayerInput.Empty at
        /// its end, so each frame's input is read once.
        /// </summary>
        public PlayerInput PlayerInput;
        /// <summary>
        /// The previous frame's input, used for press edges: jump, attack and activate start only
        /// when the button was up last frame.
        /// </summary>
        protected PlayerInput lastPlayerInput;
        protected AnimationPlayer animPlayer;
        protected Dictionary<string, Animation> animations;
        /// <summary>
        /// While true, UpdateAnimation leaves the playing animation alone; OverrideAnimation sets
        /// it and ResetAnimation clears it.
        /// </summary>
        protected bool overrideAnimation;

        /// <summary>
        /// Longest time a held jump keeps overwriting vertical velocity; see the curve in
        /// PrePhysicsUpdate.
        /// </summary>
        [TweakFloat(0.01f, 5f)]
        private static float MAX_JUMP_TIME = 0.61f;
        [TweakFloat(-100f, -1f)]
        private static float JUMP_LAUNCH_VELOCITY = -50f;
        /// <summary>
        /// Exponent of the jump curve. At 0.15 the upward speed has already fallen to about a tenth
        /// of the launch value by half of MAX_JUMP_TIME, since 1 − 0.5^0.15 ≈ 0.099.
        /// </summary>
        private static float JUMP_CONTROL_POWER = 0.15f;
        /// <summary>
        /// Input-to-acceleration scale. Full input gives 45 on the ground against 30 in the air, so
        /// air steering is two thirds as strong.
        /// </summary>
        private static float PLAYER_INPUT_SCALE_GROUND = 45f;
        private static float PLAYER_INPUT_SCALE_AIR = 30f;
        protected PlayerStateEnum playerState;
        protected AttackStateEnum attackState;
        /// <summary>
        /// Seconds the current jump has been held. A value of 0 means no jump is in progress and
        /// marks the first frame of a new press.
        /// </summary>
        protected float jumpTime;

        [TweakFloat(-100f, -1f)]
        private static float WALL_JUMP_LAUNCH_VELOCITY = -10f;
        /// <summary>
        /// Coyote time: a normal jump is still allowed this long after leaving the ground.
        /// </summary>
        [TweakFloat(0.01f, 0.5f)]
        private static float OFF_LEDGE_JUMP_TIME = 0.125f;
        /// <summary>
        /// Grace period after leaving a wall during which a wall jump is still allowed.
        /// </summary>
        [TweakFloat(0.01f, 1f)]
        private static float OFF_WALL_JUMP_TIME = 0.2f;
        /// <summary>
        /// Lockout applied whenever any jump starts, not only wall jumps, so CanWallJump stays
        /// false for 0.2 s after each jump.
        /// </summary>
        [TweakFloat(0.01f, 1f)]
        private static float WALL_JUMP_COOLDOWN_TIME = 0.2f;
        /// <summary>
        /// Counts down by dt each PrePhysicsUpdate and is clamped at 0.
        /// </summary>
        protected float wallJumpCooldown;
        /// <summary>
        /// Both are reset on every grounded frame; hasDoubleJumped limits the double jump to one
        /// per airtime.
        /// </summary>
        protected bool hasJumped, hasDoubleJumped;
        /// <summary>
        /// Blocks jumping until the jump button is seen released. It is set while another screen is
        /// over gameplay, so a button still held from a menu does not jump on return.
        /// </summary>
        protected bool waitingForJumpRelease;
        /// <summary>
        /// Contact flags saved at the end of PrePhysicsUpdate, so PostPhysicsUpdate can detect
        /// changes made by the physics step in between.
        /// </summary>
        protected bool wasOnGround, wasAtCeiling, wasOnWall;
        /// <summary>
        /// Completed run-animation loops since the last footstep sound.
        /// </summary>
        protected int stepCount;

        protected DamageRectangle wallDetectionRectangle;
        /// <summary>
        /// Set by OnWallDetectionCollision during physics and cleared in UpdateWallDetection. When
        /// the jump code reads it, it therefore holds the previous physics step's result.
        /// </summary>
        protected bool detectedWall;
        
        //Weapon
        private static float SWORD_ATTACK_TIME = 0.2f;
        private static float SWORD_ATTACK_COOLDOWN_TIME = 0.2f;
        private static float GUN_ATTACK_TIME = 0.1f;
        private static float GUN_ATTACK_COOLDOWN_TIME = 0.016f;

        /// <summary>
        /// Sword hitbox. It stays in the scene but only deals damage while active, which lasts from
        /// SwingSword until the next PostPhysicsUpdate.
        /// </summary>
        protected DamageRectangle damageRectangle;
        /// <summary>
        /// Blocks attacks until both attack and activate are released. It is set after a successful
        /// activation and while gameplay is not the top screen.
        /// </summary>
        protected bool waitingForAttackRelease;
        /// <summary>
        /// Fixed pool of 30 bullets built in LoadContent; FireGun reuses them instead of creating
        /// new ones.
        /// </summary>
        protected List<Bullet> bullets;

        //Inventory
        public Inventory Inventory { get { return inventory; } set { inventory = value; RefreshAnimations(); } }
        /// <summary>
        /// The constructor sets this backing field directly because the Inventory setter calls
        /// RefreshAnimations, which needs the animations and sword hitbox that only LoadContent
        /// creates.
        /// </summary>
        protected Inventory inventory;

        //Health
        protected bool canTakeDamage;
        /// <summary>
        /// True for STUN_TIME after taking damage. While set, it blocks further damage and the hit
        /// sound and keeps the sprite flashing.
        /// </summary>
        protected bool stunned;
        [TweakFloat(0.01f, 1f)]
        private static float RUNNING_THRESHOLD = 0.5f;
        private static float STUN_TIME = 1.5f;
        /// <summary>
        /// The Health setter raises HealthChanged on every assignment, including assignments that
        /// leave the value unchanged.
        /// </summary>
        protected int health, maxHealth;
        public delegate void HealthChangedHandler(int health);
        public HealthChangedHandler HealthChanged, MaxHealthChanged;
        /// <summary>
        /// Direction of the last damage taken; the sign of its X picks which way the body tips over
        /// when dying.
        /// </summary>
        protected Vector2 lastDamageDirection;
        public Vector2 Position { get { return physicsObject.Position; } }
        public bool FacingRight { get; set; }
        /// <summary>
        /// Dying and Dead both count as not alive. Input, state updates and damage are therefore
        /// ignored for the whole death animation until Respawn.
        /// </summary>
        public bool IsAlive { get { return playerState != PlayerStateEnum.Dying && playerState != PlayerStateEnum.Dead; } }
        public int Health
        {
            get { return health; }
            set { health = value; if (HealthChanged != null) { HealthChanged(health); } }
        }

        public int MaxHealth
        {
            get { return maxHealth; }
            // Setting the maximum also refills health, so HealthChanged is raised before
            // MaxHealthChanged.
            set { maxHealth = value; Health = maxHealth; if (MaxHealthChanged != null) { MaxHealthChanged(maxHealth); } }
        }
        public AttachedWeapon AttachedWeapon { get; set; }

        //Comic zelda item things
        protected Core.Timer zeldaTimer;
        /// <summary>
        /// True while an item display is running. PrePhysicsUpdate empties input while it is set,
        /// and it blocks a second display from starting.
        /// </summary>
        protected bool isZelda;
        protected ZeldaItem zeldaItem;
        [TweakFloat(0.5f, 5)]
        private static float ZELDA_ITEM_TIME = 4f;
        /// <summary>
        /// When false, PerformZeldaItem does nothing.
        /// </summary>
        public bool AllowPerformZeldaItem { get; set; }

        /// <summary>
        /// Creates a 0.5 by 1 body at the given position with 4 health; no animations, hitboxes or
        /// bullets exist until LoadContent.
        /// </summary>
        public Player(Vector2 position)
        {
            physicsObject = new PhysicsObject(this);
            physicsObject.Position = position;

            physicsObject.Size = new Vector2(0.5f, 1f);

            inventory = new Inventory();
            canTakeDamage = true;
            MaxHealth = 4;
            Health = maxHealth;

            zeldaItem = new ZeldaItem();

            AllowPerformZeldaItem = true;
        }

        /// <summary>
        /// Builds every animation and the sword hitbox before RefreshAnimations, which binds the
        /// generic keys and resizes that hitbox. Both rectangles are added to the current scene, so
        /// this must run while the player's scene is current.
        /// </summary>
        public void LoadContent()
        {
            //Construct animations
            ConstructAnimations();

            //Construct damage rectangle
            damageRectangle = new DamageRectangle(new Vector2(0.45f), this);
            // Overlaps of the sword hitbox go to OnSwordCollision, which only acts while the
            // hitbox is active.
            damageRectangle.GetPhysicsObject().OnCollision += OnSwordCollision;
            Singleton<SceneManager>.Instance.CurrentScene.AddToScene(damageRectangle);

            //Construct wall detection rectangle
            wallDetectionRectangle = new DamageRectangle(new Vector2(0.1f, 0.9f), this);
            wallDetectionRectangle.GetPhysicsObject().OnCollision += OnWallDetectionCollision;
            // The wall probe stays active permanently; only its position is updated each frame.
            wallDetectionRectangle.Activate();
            Singleton<SceneManager>.Instance.CurrentScene.AddToScene(wallDetectionRectangle);

            RefreshAnimations();
            // Starts whichever idle variant RefreshAnimations just bound.
            animPlayer.Play(animations["idle"]);
            //Setup Bullets
            bullets = new List<Bullet>();
            // All 30 bullets exist up front, so FireGun cannot shoot while all 30 are alive at
            // once.
            for (int i = 0; i < 30; i++)
            {
                Bullet bullet = new Bullet(Vector2.Zero);
                bullet.LoadContent();
                bullets.Add(bullet);
            }
        }

        /// <summary>
        /// Sizes the sword hitbox from the best boss sword held, checked from 3 down to 1. Sword 2
        /// gives the largest box at 2.5 by 1.5 and sword 1 a long thin 1.25 by 0.45. Sword 3 gets
        /// the same 0.45 square as having no boss sword.
        /// </summary>
        protected void UpdateDamageRectangleSize()
        {

            if (inventory.HasBossSword3)
            {
                damageRectangle.GetPhysicsObject().Size = new Vector2(0.45f);
            }
            else if (inventory.HasBossSword2)
            {
                damageRectangle.GetPhysicsObject().Size = new Vector2(2.5f,1.5f);
            }
            else if (inventory.HasBossSword1)
            {
                damageRectangle.GetPhysicsObject().Size = new Vector2(1.25f, .45f);
            }
            else
            {
                damageRectangle.GetPhysicsObject().Size = new Vector2(0.45f);
            }
        }
        #region Constructors

        /// <summary>
        /// Builds every sprite variant under a fixed key scheme of action, weapon (none, sword or
        /// gun) and optional hat. RefreshAnimations later aliases the short keys idle, run, jump
        /// and attack onto these, so the key strings must match there.
        /// </summary>
        private void ConstructAnimations()
        {
            this.animPlayer = new AnimationPlayer(Units.MetersPerPixelVector);

            SpriteSheet spriteSheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseCharacterSpriteSheet;
            animations = new Dictionary<string, Animation>();

            #region Idle animation

            Texture2D tex = spriteSheet.Texture;
            // Idle plays frames 0, 1, 2, 1 so it ping-pongs smoothly when looped, at 0.5 s per
            // frame.
            Animation idleNone = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_idle_0"),
                            spriteSheet.SourceRectangle("player_idle_1"),
                            spriteSheet.SourceRectangle("player_idle_2"),
                            spriteSheet.SourceRectangle("player_idle_1")
                        }, 0.5f);

            Animation idleNoneHat = new Animation(tex,
                new List<Rectangle>
                        {
                           spriteSheet.SourceRectangle("player_idle_hat_0"),
                           spriteSheet.SourceRectangle("player_idle_hat_1"),
                           spriteSheet.SourceRectangle("player_idle_hat_2"),
                           spriteSheet.SourceRectangle("player_idle_hat_1")
                        }, 0.5f);

            Animation idleSword = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_idle_sword_0"),
                            spriteSheet.SourceRectangle("player_idle_sword_1"),
                            spriteSheet.SourceRectangle("player_idle_sword_2"),
                            spriteSheet.SourceRectangle("player_idle_sword_1")
                        }, 0.5f);

            Animation idleSwordHat = new Animation(tex,
                new List<Rectangle>
                        {
                           spriteSheet.SourceRectangle("player_idle_sword_hat_0"),
                           spriteSheet.SourceRectangle("player_idle_sword_hat_1"),
                           spriteSheet.SourceRectangle("player_idle_sword_hat_2"),
                           spriteSheet.SourceRectangle("player_idle_sword_hat_1")
                        }, 0.5f);

            Animation idleGun = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_idle_gun_0"),
                            spriteSheet.SourceRectangle("player_idle_gun_1"),
                            spriteSheet.SourceRectangle("player_idle_gun_2"),
                            spriteSheet.SourceRectangle("player_idle_gun_1")
                        }, 0.5f);

            Animation idleGunHat = new Animation(tex,
                new List<Rectangle>
                        {
                           spriteSheet.SourceRectangle("player_idle_gun_hat_0"),
                           spriteSheet.SourceRectangle("player_idle_gun_hat_1"),
                           spriteSheet.SourceRectangle("player_idle_gun_hat_2"),
                           spriteSheet.SourceRectangle("player_idle_gun_hat_1")
                        }, 0.5f);

            animations.Add("idle_none", idleNone);
            animations.Add("idle_none_hat", idleNoneHat);
            animations.Add("idle_sword", idleSword);
            animations.Add("idle_sword_hat", idleSwordHat);
            animations.Add("idle_gun", idleGun);
            animations.Add("idle_gun_hat", idleGunHat);

            #endregion

            #region Running animations

            // The 0.5 s frame time is only a starting value; UpdateAnimation rewrites FrameTime on
            // the bound run animation from the current speed.
            Animation runNone = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_run_0"),
                            spriteSheet.SourceRectangle("player_run_1")
                        }, 0.5f);

            Animation runNoneHat = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_run_hat_0"),
                            spriteSheet.SourceRectangle("player_run_hat_1")
                        }, 0.5f);

            Animation runSword = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_run_sword_0"),
                            spriteSheet.SourceRectangle("player_run_sword_1")
                        }, 0.5f);

            Animation runSwordHat = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_run_sword_hat_0"),
                            spriteSheet.SourceRectangle("player_run_sword_hat_1")
                        }, 0.5f);

            Animation runGun = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_run_gun_0"),
                            spriteSheet.SourceRectangle("player_run_gun_1")
                        }, 0.5f);

            Animation runGunHat = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_run_gun_hat_0"),
                            spriteSheet.SourceRectangle("player_run_gun_hat_1")
                        }, 0.5f);

            animations.Add("run_none", runNone);
            animations.Add("run_none_hat", runNoneHat);
            animations.Add("run_sword", runSword);
            animations.Add("run_sword_hat", runSwordHat);
            animations.Add("run_gun", runGun);
            animations.Add("run_gun_hat", runGunHat);

            #endregion

            #region Jumping animations

            Animation jumpNone = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_jump_0"),
                            spriteSheet.SourceRectangle("player_jump_1"),
                        }, 0.5f);

            Animation jumpNoneHat = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_jump_hat_0"),
                            spriteSheet.SourceRectangle("player_jump_hat_1"),
                        }, 0.5f);

            Animation jumpSword = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_jump_sword_0"),
                            spriteSheet.SourceRectangle("player_jump_sword_1"),
                        }, 0.5f);

            Animation jumpSwordHat = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_jump_sword_hat_0"),
                            spriteSheet.SourceRectangle("player_jump_sword_hat_1"),
                        }, 0.5f);

            Animation jumpGun = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_jump_gun_0"),
                            spriteSheet.SourceRectangle("player_jump_gun_1"),
                        }, 0.5f);

            Animation jumpGunHat = new Animation(tex,
                new List<Rectangle>
                        {
                            spriteSheet.SourceRectangle("player_jump_gun_hat_0"),
                            spriteSheet.SourceRectangle("player_jump_gun_hat_1"),
                        }, 0.5f);

            animations.Add("jump_none", jumpNone);
            animations.Add("jump_none_hat", jumpNoneHat);
            animations.Add("jump_sword", jumpSword);
            animations.Add("jump_sword_hat", jumpSwordHat);
            animations.Add("jump_gun", jumpGun);
            animations.Add("jump_gun_hat", jumpGunHat);

            #endregion

            #region Dying animation

            // Death shows a single gravestone frame, stored under the key dead.
            Animation dying = new Animation(tex, new List<Rectangle> { spriteSheet.SourceRectangle("gravestone") }, 0.5f);
            animations.Add("dead", dying);

            #endregion

            #region Attack animations

            List<Rectangle> attackFramesSword = new List<Rectangle>() {
                spriteSheet.SourceRectangle("player_attack_sword_0"),
                spriteSheet.SourceRectangle("player_attack_sword_1"),
            };
            // Frame time is the attack duration split across the frames, 0.2 / 2 = 0.1 s, so one
            // pass of the animation spans one swing.
            Animation attackSword = new Animation(spriteSheet.Texture, attackFramesSword, SWORD_ATTACK_TIME / attackFramesSword.Count);

            List<Rectangle> attackFramesSwordHat = new List<Rectangle>() {
                spriteSheet.SourceRectangle("player_attack_sword_hat_0"),
                spriteSheet.SourceRectangle("player_attack_sword_hat_1"),
            };
            Animation attackSwordHat = new Animation(spriteSheet.Texture, attackFramesSwordHat, SWORD_ATTACK_TIME / attackFramesSwordHat.Count);

            List<Rectangle> attackFramesGun = new List<Rectangle>() {
                spriteSheet.SourceRectangle("player_attack_gun_0"),
                spriteSheet.SourceRectangle("player_attack_gun_1"),
            };
            // Gun frames last 0.1 / 2 = 0.05 s each, matching the length of the FiringGun phase.
            Animation attackGun = new Animation(spriteSheet.Texture, attackFramesGun, GUN_ATTACK_TIME / attackFramesGun.Count);

            List<Rectangle> attackFramesGunHat = new List<Rectangle>() {
                spriteSheet.SourceRectangle("player_attack_gun_hat_0"),
                spriteSheet.SourceRectangle("player_attack_gun_hat_1"),
            };
            Animation attackGunHat = new Animation(spriteSheet.Texture, attackFramesGunHat, GUN_ATTACK_TIME / attackFramesGunHat.Count);


            List<Rectangle> attackFramesAttach = new List<Rectangle>() {
                spriteSheet.SourceRectangle("player_attack_attached_0"),
                spriteSheet.SourceRectangle("player_attack_attached_1"),
            };
            // The unarmed attack has no hat form and is timed like the sword swing.
            Animation attackAttach = new Animation(spriteSheet.Texture, attackFramesAttach, SWORD_ATTACK_TIME / attackFramesAttach.Count);

            animations.Add("attack_sword", attackSword);
            animations.Add("attack_sword_hat", attackSwordHat);
            animations.Add("attack_gun", attackGun);
            animations.Add("attack_gun_hat", attackGunHat);
            animations.Add("attack_attached", attackAttach);

            #endregion

            //Zelda stuff
            Animation zelda = new Animation(spriteSheet.Texture, new List<Rectangle> { spriteSheet.SourceRectangle("player_zelda_0") }, 0.5f);
            // Single-frame pose shown by PerformZeldaItem through OverrideAnimation.
            animations.Add("zelda", zelda);
        }

        #endregion

        #region Player Actions

        /// <summary>
        /// A normal jump is allowed while grounded or within OFF_LEDGE_JUMP_TIME of leaving the
        /// ground, as timed by the physics object.
        /// </summary>
        protected bool CanJump()
        {
            return physicsObject.OffGroundTime < OFF_LEDGE_JUMP_TIME;
        }

        /// <summary>
        /// Requires the doublejump purchase and works once until the player is grounded again.
        /// </summary>
        protected bool CanDoubleJump()
        {
            return Singleton<DLCManager>.Instance.IsPurchased("doublejump", false) && !hasDoubleJumped;
        }

        /// <summary>
        /// Requires the walljump purchase, wall contact within OFF_WALL_JUMP_TIME or a wall seen by
        /// the probe last step, an expired cooldown, and a scene that is not in boss mode.
        /// </summary>
        protected bool CanWallJump()
        {
            if (Singleton<DLCManager>.Instance.IsPurchased("walljump", false)
                && (physicsObject.OffWallTime < OFF_WALL_JUMP_TIME || detectedWall)
                && wallJumpCooldown <= 0
                && !Singleton<SceneManager>.Instance.CurrentScene.IsBossMode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clearing dynamics stops velocity from before the move from carrying over.
        /// </summary>
        public void Teleport(Vector2 pos)
        {
            physicsObject.Position = pos;
            physicsObject.ResetDynamics();
        }

        #endregion

        #region Health Management

        /// <summary>
        /// The hit sound plays whenever the player is alive and not stunned, even when
        /// canTakeDamage is false; actual damage also needs canTakeDamage. A hit subtracts health
        /// clamped at 0, so health 1 hit for 3 ends at 0 and calls Die. It also knocks the body
        /// back by 15 times the direction and stuns for STUN_TIME, during which further hits are
        /// ignored entirely.
        /// </summary>
        public virtual void TakeDamage(Entity damageDealer, int damageAmount, Vector2 direction)
        {
            if (!stunned && IsAlive)
            {
                DLCAudioManager.Instance.PlaySound("hit_mob", physicsObject.Position);
            }
            if (canTakeDamage && !stunned && IsAlive)
            {
                lastDamageDirection = direction;
                Health = Math.Max(Health - damageAmount, 0);
                if (Health <= 0)
                {
                    // Die runs before knockback and stun are applied, so a killing blow still
                    // pushes the body and starts the stun timer.
                    Die(damageDealer);
                }
                physicsObject.Velocity += direction * 15f;
                stunned = true;
                animPlayer.Flashing = true;
                // This timer's callback is the only place that clears stunned.
                Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(STUN_TIME, false, (unstun) =>
                {
                    stunned = false;
                    animPlayer.Flashing = false;
                });
                // Blood sprays along the hit's X direction with a fixed small upward component.
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddBlood(physicsObject.Position, new Vector2(direction.X, -0.2f) * 8f, Units.MetersPerPixel);
            }
        }

        /// <summary>
        /// Has two paths. While the NIS manager has control, the player goes straight to Dead with
        /// the gravestone, and no respawn is scheduled here. Otherwise, if alive, the campaign is
        /// told, the body tips over for 0.25 s, and one second later Respawn runs. Outside NIS
        /// control, calling it while already Dying or Dead does nothing.
        /// </summary>
        public void Die(Entity killer)
        {
            if (Singleton<SceneManager>.Instance.CurrentScene.NISManager.HasControl)
            {
                playerState = PlayerStateEnum.Dead;
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddBlood(physicsObject.Position, new Vector2(-1f, -0.2f) * 8f, Units.MetersPerPixel);
                DLCAudioManager.Instance.PlaySound("npc_die", physicsObject.Position);
            }
            else if (IsAlive)
            {
                Singleton<CampaignManager>.Instance.Campaign.OnPlayerDie(this, killer);
                playerState = PlayerStateEnum.Dying;
                DLCAudioManager.Instance.PlaySound("npc_die", physicsObject.Position);
                // The respawn point is read now, at death, so a checkpoint change during the
                // animation does not move it.
                Vector2 respawnPos = Singleton<SceneManager>.Instance.CurrentScene.CheckpointManager.GetRespawnPosition();
                // The body falls away from the damage: positive X damage rotates it by +90
                // degrees, anything else by −90 degrees.
                float rotationTarget = lastDamageDirection.X > 0 ? MathHelper.PiOver2 : -MathHelper.PiOver2;
                Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0f, 1f, 0.25f, (step) =>
                {
                    animPlayer.Rotation = MathHelper.Lerp(0f, rotationTarget, step.Progress);
                }, (done) =>
                {
                    Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(1f, false, (tick) =>
                    {
                        Respawn(respawnPos);
                    });
                });
            }
        }

        
        /// <summary>
        /// Rotation is reset before the move. Health is set last, so HealthChanged is raised with
        /// the full value.
        /// </summary>
        private void Respawn(Vector2 respawnPos)
        {
            animPlayer.Rotation = 0;
            Teleport(respawnPos);
            playerState = PlayerStateEnum.Idle;
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddTeleportSmoke(physicsObject.AABB.BottomCenter, Vector2.Zero, Units.MetersPerPixel);
            Health = maxHealth;
        }
        #endregion


        #region Update

        /// <summary>
        /// Per-frame input stage, in a fixed order: input filters, then movement and jumping, then
        /// activation, then attacks, which read waitingForAttackRelease as activation just left it.
        /// The closing bookkeeping runs even when not alive, so press edges and contact flags stay
        /// current during death.
        /// </summary>
        public override void PrePhysicsUpdate(float dt)
        {
            if (IsAlive)
            {
                // Without the movement purchase, jumping and leftward movement are removed from
                // the input.
                if (!Singleton<DLCManager>.Instance.IsPurchased("movement", true))
                {
                    RestrictPlayerInput();
                }

                // The item display and the third boss sword's long swing both freeze the player by
                // emptying input, which also ends any held jump.
                if (isZelda)
                {
                    PlayerInput = PlayerInput.Empty;
                }

                if (inventory.HasBossSword3 && attackState == AttackStateEnum.SwingingSword)
                {
                    PlayerInput = PlayerInput.Empty;
                }

                #region Movement

                // Stays set until a frame reads jump as released.
                if (waitingForJumpRelease)
                {
                    waitingForJumpRelease = PlayerInput.Jump;
                }

                // Any screen over gameplay re-arms both release locks on every frame it is up.
                if (!DLCScreenManager.Instance.IsGameplayScreenOnTop())
                {
                    waitingForJumpRelease = true;
                    waitingForAttackRelease = true;
                }
                // Input becomes acceleration rather than velocity, so the physics step integrates
                // it: full input gives 45 on the ground and 30 in the air.
                if (physicsObject.IsOnGround)
                    physicsObject.Acceleration += PlayerInput.MovementVector * PLAYER_INPUT_SCALE_GROUND;
                else
                    physicsObject.Acceleration += PlayerInput.MovementVector * PLAYER_INPUT_SCALE_AIR;
                // Landing restores both the normal jump and the double jump.
                if (physicsObject.IsOnGround)
                {
                    hasJumped = false;
                    hasDoubleJumped = false;
                }
                wallJumpCooldown = Math.Max(wallJumpCooldown - dt, 0);
                // Jump logic runs only while the button is held and the head is clear. Releasing
                // the button or touching a ceiling resets jumpTime, which ends the jump.
                if (!waitingForJumpRelease && PlayerInput.Jump && !physicsObject.IsAtCeiling)
                {
                    // A jump starts on a fresh press when any jump kind is allowed, or continues
                    // while jumpTime is above 0 from earlier frames.
                    if ((((CanJump() || CanDoubleJump() || CanWallJump()) && !lastPlayerInput.Jump)
                        || (jumpTime > 0f)))
                    {
                        // A jumpTime of 0 marks the first frame of this jump, where its kind is
                        // chosen.
                        if (jumpTime == 0f)
                        {
                            // Priority is normal jump, then double jump, then wall jump.
                            if (!hasJumped && CanJump())
                            {
                                hasJumped = true;
                            }
                            else
                            {
                                if (CanDoubleJump())
                                {
                                    hasDoubleJumped = true;
                                }
                                else if (CanWallJump())
                                {
                                    // Pushing OffWallTime up to the limit makes the wall-contact
                                    // grace test fail. The horizontal launch is −10 times the
                                    // negated wall direction, so a direction of 1 gives +10.
                                    physicsObject.OffWallTime = OFF_WALL_JUMP_TIME;
                                    physicsObject.Velocity.X = WALL_JUMP_LAUNCH_VELOCITY * (physicsObject.LastTouchedWallDirection * -1f);
                                }
                                hasJumped = true;
                                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddLandingPuff(physicsObject.AABB.Center, Vector2.Zero, Units.MetersPerPixel * 2f);
                            }
                            DLCAudioManager.Instance.PlaySound("jump");
                            // The cooldown is set on every jump start.
                            wallJumpCooldown = WALL_JUMP_COOLDOWN_TIME;
                        }
                        // Counting starts on the first frame, so the first velocity below uses
                        // jumpTime = dt.
                        jumpTime += dt;
                    }
                    if (jumpTime > 0f && jumpTime <= MAX_JUMP_TIME && !waitingForJumpRelease)
                    {
                        // Velocity is −50 × (1 − (t / 0.61)^0.15) and is overwritten on each held
                        // frame: about −21 at t = 1/60, about −5 at t = 0.305, and 0 at t = 0.61.
                        // Negative Y is upward, so releasing early skips the frames that would
                        // keep the player rising.
                        physicsObject.Velocity.Y = JUMP_LAUNCH_VELOCITY * (1f - (float)Math.Pow(jumpTime / MAX_JUMP_TIME, JUMP_CONTROL_POWER));
                    }
                    else
                    {
                        // Past MAX_JUMP_TIME the counter resets. Because lastPlayerInput.Jump is
                        // still true, no new jump starts until the button is pressed again.
                        jumpTime = 0;
                    }
                }
                else
                {
                    jumpTime = 0f;
                }
                #endregion

                #region Activation

                // Activation triggers on a press edge. When something responds, the attack lock is
                // armed so the same press does not also attack, this frame or while held.
                if (PlayerInput.Activate && !lastPlayerInput.Activate && !waitingForAttackRelease)
                {
                    bool val = this.ActivateNearbyObject();
                    if (val)
                    {
                        waitingForAttackRelease = true;
                    }
                }

                #endregion

                #region Weapon

                // UpdateWeapon moves the hitbox and may start an attack; UpdateWallDetection moves
                // the probe and clears detectedWall for the coming physics step.
                UpdateWeapon();
                UpdateWallDetection();
                if (waitingForAttackRelease)
                {
                    // The lock clears only on a frame where both attack and activate are up.
                    waitingForAttackRelease = PlayerInput.Attack || PlayerInput.Activate;
                }

                #endregion
            }
            // Consumes this frame's input: if nothing writes PlayerInput before the next update,
            // the player sees empty input.
            lastPlayerInput = PlayerInput;
            PlayerInput = PlayerInput.Empty;
            wasOnGround = physicsObject.IsOnGround;
            wasAtCeiling = physicsObject.IsAtCeiling;
            wasOnWall = physicsObject.IsOnWall;
        }

        /// <summary>
        /// Changes the current frame's input in place: jump is dropped and negative X movement is
        /// zeroed, leaving rightward movement only.
        /// </summary>
        private void RestrictPlayerInput()
        {
            PlayerInput.Jump = false;
            if (PlayerInput.MovementVector.X < 0)
            {
                PlayerInput.MovementVector.X = 0f;
            }
        }

        /// <summary>
        /// Runs after the physics step: state first, then animation, which depends on that state.
        /// It then clears the sword hitbox, so a swing only overlaps targets in the physics step
        /// right after SwingSword activated it. Transitions are detected against the flags saved in
        /// PrePhysicsUpdate.
        /// </summary>
        public override void PostPhysicsUpdate(float dt)
        {
            UpdateState(dt);
            UpdateAnimation(dt);
            //Deactivate swords
            damageRectangle.Deactivate();
            if (!wasOnGround && physicsObject.IsOnGround)
            {
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddLandingPuff(physicsObject.AABB.BottomCenter, Vector2.Zero, Units.MetersPerPixel);
                DLCAudioManager.Instance.PlaySound("landed");
            }
            // While the player slides on a wall in the air, dust is emitted every frame at the
            // side of the body touching the wall.
            if (physicsObject.IsOnWall && !physicsObject.IsOnGround)
            {
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddWalkPuff(physicsObject.AABB.Center - physicsObject.AABB.HalfWidth * physicsObject.LastTouchedWallDirection, Vector2.Zero, Units.MetersPerPixel);
            }
            if (!wasAtCeiling && physicsObject.IsAtCeiling)
            {
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddHeadHit(physicsObject.AABB.TopCenter, Vector2.Zero, Units.MetersPerPixel);
                DLCAudioManager.Instance.PlaySound("hit_roof");
            }
            // Keeps the displayed item one unit above the head.
            zeldaItem.WorldSpacePosition = physicsObject.AABB.TopCenter + new Vector2(0f, -1f);
        }

        /// <summary>
        /// Places the hitbox just beyond the facing side, offset by both half-widths so its near
        /// edge meets the player's edge. An attack then starts on a fresh attack press when the
        /// lock is clear and CanAttack allows.
        /// </summary>
        private void UpdateWeapon()
        {
            damageRectangle.GetPhysicsObject().Position = physicsObject.AABB.Center + (FacingRight ? 1 : -1) * (physicsObject.AABB.HalfWidth + damageRectangle.GetPhysicsObject().AABB.HalfWidth);
            if (!waitingForAttackRelease && CanAttack() && PlayerInput.Attack && !lastPlayerInput.Attack)
            {
                PerformAttack();
            }
        }

        private void UpdateWallDetection()
        {
            // Same placement as the sword hitbox, so the probe sits flush against the facing side.
            wallDetectionRectangle.GetPhysicsObject().Position = physicsObject.AABB.Center + (FacingRight ? 1 : -1) * (physicsObject.AABB.HalfWidth + wallDetectionRectangle.GetPhysicsObject().AABB.HalfWidth);
            // Cleared before physics so only this step's collisions can set it again.
            detectedWall = false;
        }

        /// <summary>
        /// Any weapon counts, but only from the Idle attack state; this check is what enforces the
        /// swing and cooldown durations.
        /// </summary>
        private bool CanAttack()
        {
            return (Inventory.HasSword || Inventory.HasGun || Inventory.HasMattock || Inventory.HasBossSword1 || Inventory.HasBossSword2 || Inventory.HasBossSword3)
                && attackState == AttackStateEnum.Idle;
        }

        /// <summary>
        /// The gun takes precedence when both are held. Every other weapon, including the mattock
        /// and boss swords, swings the sword hitbox.
        /// </summary>
        private void PerformAttack()
        {
            switch (attackState)
            {
                
                case AttackStateEnum.Idle:
                    if (Inventory.HasGun)
                    {
                        FireGun();
                    }
                    else
                    {
                        SwingSword();
                    }
                    break;
            }
            
        }

        /// <summary>
        /// Reuses the first dead bullet in the pool, launched from the body's position at speed 12
        /// horizontally in the facing direction. If all bullets are alive, the shot is dropped and
        /// attackState stays Idle, so the next press tries again. Otherwise FiringGun lasts 0.1 s
        /// and Cooldown 0.016 s.
        /// </summary>
        private void FireGun()
        {
            Vector2 bulletVel = new Vector2(12f, 0f);
            bool fired = false;
            for (int i = 0; i < bullets.Count; i++)
            {
                if (!bullets[i].IsAlive)
                {
                    bullets[i].Respawn(this, physicsObject.Position, bulletVel * (FacingRight ? 1 : -1));
                    fired = true;
                    break;
                }
            }
            if (!fired)
            {
                Console.WriteLine("Could not find bullet to fire");
                return;
            }
            attackState = AttackStateEnum.FiringGun;
            DLCAudioManager.Instance.PlaySound("shoot");
            // The muzzle puff sits one full body width out from the center, in the facing
            // direction.
            Vector2 effectPos = physicsObject.AABB.Center + physicsObject.AABB.WidthVector * (FacingRight ? 1 : -1);
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddWalkPuff(effectPos, Vector2.Zero, 2.5f * Units.MetersPerPixel);
            Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(GUN_ATTACK_TIME, false, (cooldown) =>
            {
                attackState = AttackStateEnum.Cooldown;
                Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(GUN_ATTACK_COOLDOWN_TIME, false, (idle) =>
                {
                    attackState = AttackStateEnum.Idle;
                });
            });
        }

        /// <summary>
        /// The third boss sword swings five times longer, 1.0 s instead of 0.2 s, and
        /// PrePhysicsUpdate empties input during that swing. The hitbox is activated here and
        /// deactivated by the next PostPhysicsUpdate. The timers then run Cooldown for 0.2 s before
        /// returning to Idle.
        /// </summary>
        private void SwingSword()
        {
            float attackTime = Inventory.HasBossSword3 ? SWORD_ATTACK_TIME * 5 : SWORD_ATTACK_TIME;
            attackState = AttackStateEnum.SwingingSword;
            damageRectangle.Activate();
            DLCAudioManager.Instance.PlaySound("sword_swing");
            Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(attackTime, false, (cooldown) =>
            {
                attackState = AttackStateEnum.Cooldown;
                Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(SWORD_ATTACK_COOLDOWN_TIME, false, (idle) =>
                {
                    attackState = AttackStateEnum.Idle;
                });
            });
            // The final boss attack is triggered only when an attached weapon is present together
            // with the third boss sword.
            if (AttachedWeapon != null)
            {
                AttachedWeapon.Play(attackTime);
                if (Inventory.HasBossSword3)
                {
                    BossFight.PerformFinalAttack();
                }
            }
        }

        //Returns true to prevent the colliding object from moving (this does not work as of now)
        public bool OnSwordCollision(PhysicsObject objA, PhysicsObject objB)
        {
            // objA is the sword hitbox's own physics object, since this handler is subscribed only
            // on that rectangle.
            DamageRectangle dr = (DamageRectangle)objA.Entity;
            // Overlaps are ignored unless a swing activated the hitbox for this step.
            if (dr.IsActive)
            {
                if (objB.Entity is DestructibleProp)
                {
                    ((DestructibleProp)objB.Entity).Damage();
                }
                else if (objB.Entity is Mob)
                {
                    // Conversation NPCs cannot be hurt, except for the two boss types listed.
                    bool convoNPC = (objB.Entity is NPC);

                    bool sidewaysBossFight = (objB.Entity is TrollNPC || objB.Entity is ShopkeepBossNPC);

                    if (!convoNPC || sidewaysBossFight)
                    {
                        // Knockback points away from the player and upward. After Normalize it is
                        // a 45-degree unit vector, such as (−0.707, −0.707) when the player is to
                        // the right.
                        bool playerIsOnRight = (physicsObject.Position.X > objB.Position.X);
                        Vector2 dir = sidewaysBossFight ? new Vector2((playerIsOnRight) ? -1 * 0.5f : 1 * 0.5f, -0.5f)
                                                        : new Vector2((playerIsOnRight) ? -1 : 1, -1);
                        dir.Normalize();
                        ((Mob)objB.Entity).TakeDamage(1, dir);
                    }
                }
            }
            // Always returns false, so the sword never blocks the other object.
            return false;
        }
        
        /// <summary>
        /// Reused across calls so each activation query does not allocate a new result list.
        /// </summary>
        private List<Core.Spatial.QuadTreeItem<Entity>> queryList = new List<Core.Spatial.QuadTreeItem<Entity>>();
        //Returns true to prevent the colliding object from moving
        public bool OnWallDetectionCollision(PhysicsObject objA, PhysicsObject objB)
        {
            // Only collision tiles count as walls; other entities touching the probe are ignored.
            if (objB.Entity is CollisionTile)
            {
                detectedWall = true;
            }
            return false;
        }

        //Returns true if there is an activatible object in range
        private bool ActivateNearbyObject()
        {
            // Makes two passes over everything overlapping the player's own box. The first tries
            // only the first activatable NPC and stops there whatever it returns, giving NPCs
            // priority. If that did not succeed, the second tries every activatable in order until
            // one returns true, which may include that NPC again.
            bool ret = false;
            queryList.Clear();
            Singleton<SceneManager>.Instance.CurrentScene.PhysicsManager.QueryAABB(physicsObject.AABB, ref queryList);
            foreach (PhysicsObject po in queryList)
            {
                if (po.Entity is IActivatable && po.Entity is NPC)
                {
                    ret = ((IActivatable)po.Entity).Activate();
                    break;
                }
            }
            if (!ret)
            {
                foreach (PhysicsObject po in queryList)
                {
                    if (po.Entity is IActivatable)
                    {
                        ret = ((IActivatable)po.Entity).Activate();
                        if (ret)
                        {
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        #region Animation and State

        /// <summary>
        /// Only a living player changes state, so Dying and Dead persist until Respawn. Airborne
        /// wins over running, and running needs an absolute X velocity above 0.5.
        /// </summary>
        private void UpdateState(float dt)
        {
            if (IsAlive)
            {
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
                // A small deadzone keeps the last facing when horizontal speed is near 0, so
                // stopping does not flip the sprite.
                float directionThreshold = 0.1f;
                if (physicsObject.Velocity.X > directionThreshold)
                {
                    FacingRight = true;
                }
                else if (physicsObject.Velocity.X < -directionThreshold)
                {
                    FacingRight = false;
                }
            }
        }

        /// <summary>
        /// Unknown names are ignored and leave normal animation selection active.
        /// </summary>
        internal void OverrideAnimation(string name)
        {
            Animation anim;
            animations.TryGetValue(name, out anim);
            if (anim != null)
            {
                animPlayer.Play(anim);
                overrideAnimation = true;
            }
        }

        /// <summary>
        /// Returns to automatic selection, starting from whichever idle variant is currently bound.
        /// </summary>
        internal void ResetAnimation()
        {
            overrideAnimation = false;
            animPlayer.Play(animations["idle"]);
        }

        #endregion

        #region Zelda

        internal void PerformZeldaItem(string textureName, string message)
        {
            // Uses a display scale of 1.
            PerformZeldaItem(textureName, message, 1f);
        }

        /// <summary>
        /// Starts an item display unless one is already running or displays are disallowed. The
        /// player is frozen in the zelda pose, because isZelda empties input, and the HUD is
        /// hidden. A sound plays after 0.1 s, and after ZELDA_ITEM_TIME the timer callback clears
        /// zeldaTimer and calls FinishZeldaItem.
        /// </summary>
        internal void PerformZeldaItem(string textureName, string message, float scale)
        {
            if (!isZelda && AllowPerformZeldaItem)
            {
                isZelda = true;
                OverrideAnimation("zelda");
                zeldaItem.Play(Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet, textureName,
                    message, ZELDA_ITEM_TIME, scale);
                Singleton<SceneManager>.Instance.CurrentScene.HUDManager.ShowHUD = false;
                Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(0.1f, false, delay =>
                {
                    DLCAudioManager.Instance.PlaySound("zelda_item");
                });
                zeldaTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(ZELDA_ITEM_TIME, false, finish =>
                {
                    zeldaTimer = null;
                    FinishZeldaItem();
                });
            }
        }

        /// <summary>
        /// Undoes PerformZeldaItem: input is unfrozen, automatic animation resumes and the HUD is
        /// shown again.
        /// </summary>
        protected void FinishZeldaItem()
        {
            isZelda = false;
            ResetAnimation();
            Singleton<SceneManager>.Instance.CurrentScene.HUDManager.ShowHUD = true;
        }

        #endregion

        /// <summary>
        /// Unless overridden, Dead shows the gravestone. With the animation purchase, attack phases
        /// show the attack animation, though not during Cooldown, and otherwise the state picks
        /// idle, jump or run. Without that purchase the state-based pick is skipped, and holding a
        /// sword forces idle. Facing flip and frame advance always run.
        /// </summary>
        protected void UpdateAnimation(float dt)
        {
            if (!overrideAnimation)
            {
                if (playerState == PlayerStateEnum.Dead)
                {
                    animPlayer.Play(animations["dead"]);
                }
                else if (Singleton<DLCManager>.Instance.IsPurchased("animation", true))
                {
                    if (attackState == AttackStateEnum.SwingingSword || attackState == AttackStateEnum.FiringGun)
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
                                // Run frame time falls from 0.5 s toward 0.1 s as speed rises to
                                // 5: it is 0.3 s at speed 2.5, and speeds of 5 or more clamp to
                                // 0.1 s. This writes into the shared animation object currently
                                // bound to run.
                                float animSpeed = MathHelper.Clamp(Microsoft.Xna.Framework.MathHelper.Lerp(0.5f, 0.1f, Math.Abs(physicsObject.Velocity.X) / 5f), 0.1f, 0.5f);
                                animations["run"].FrameTime = animSpeed;
                                animPlayer.Play(animations["run"]);
                                break;
                        }
                    }
                }
                if (!Singleton<DLCManager>.Instance.IsPurchased("animation", true) && Inventory.HasSword)
                {
                    animPlayer.Play(animations["idle"]);
                }
            }
            animPlayer.SpriteEffects = FacingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            // Update returns true when the animation wraps. While running, each wrap emits a dust
            // puff and every second wrap plays a footstep.
            bool newLoop = animPlayer.Update(dt);
            if (newLoop && playerState == PlayerStateEnum.Running)
            {
                stepCount++;
                // Dust drifts opposite to the motion, clamped to ±0.5.
                float offsetX = MathHelper.Clamp(-physicsObject.Velocity.X, -0.5f, 0.5f);
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddWalkPuff(physicsObject.AABB.BottomCenter, new Vector2(offsetX, 0f), Units.MetersPerPixel);
                if (stepCount > 1)
                {
                    DLCAudioManager.Instance.PlaySound("footstep");
                    stepCount = 0;
                }
            }
        }

        /// <summary>
        /// Rebinds idle, run, jump and attack to variants. A gun takes precedence; a sword applies
        /// only without the mattock; otherwise the unarmed set is used with the attached-weapon
        /// attack. The tophat purchase selects hat versions, except for that attack. Old aliases
        /// are removed first because Dictionary.Add throws on an existing key. This also resizes
        /// the sword hitbox, so it must run after LoadContent.
        /// </summary>
        public void RefreshAnimations()
        {
            UpdateDamageRectangleSize();
            animations.Remove("idle");
            animations.Remove("run");
            animations.Remove("jump");
            animations.Remove("attack");
            bool hasSword = Inventory.HasSword;
            bool hasGun = Inventory.HasGun;
            if (hasGun)
            {
                if (Singleton<DLCManager>.Instance.IsPurchased("tophat", false))
                {
                    animations.Add("idle", animations["idle_gun_hat"]);
                    animations.Add("run", animations["run_gun_hat"]);
                    animations.Add("jump", animations["jump_gun_hat"]);
                    animations.Add("attack", animations["attack_gun_hat"]);
                }
                else
                {
                    animations.Add("idle", animations["idle_gun"]);
                    animations.Add("run", animations["run_gun"]);
                    animations.Add("jump", animations["jump_gun"]);
                    animations.Add("attack", animations["attack_gun"]);
                }
            }
            else if (hasSword && !inventory.HasMattock)
            {
                if (Singleton<DLCManager>.Instance.IsPurchased("tophat", false))
                {
                    animations.Add("idle", animations["idle_sword_hat"]);
                    animations.Add("run", animations["run_sword_hat"]);
                    animations.Add("jump", animations["jump_sword_hat"]);
                    animations.Add("attack", animations["attack_sword_hat"]);
                }
                else
                {
                    animations.Add("idle", animations["idle_sword"]);
                    animations.Add("run", animations["run_sword"]);
                    animations.Add("jump", animations["jump_sword"]);
                    animations.Add("attack", animations["attack_sword"]);
                }
            }
            else
            {
                if (Singleton<DLCManager>.Instance.IsPurchased("tophat", false))
                {
                    animations.Add("idle", animations["idle_none_hat"]);
                    animations.Add("run", animations["run_none_hat"]);
                    animations.Add("jump", animations["jump_none_hat"]);
                    animations.Add("attack", animations["attack_attached"]);
                }
                else
                {
                    animations.Add("idle", animations["idle_none"]);
                    animations.Add("run", animations["run_none"]);
                    animations.Add("jump", animations["jump_none"]);
                    animations.Add("attack", animations["attack_attached"]);
                }
            }
        }

        #endregion

        #region Rendering

        public PhysicsObject GetPhysicsObject()
        {
            return physicsObject;
        }

        /// <summary>
        /// Draws the attached weapon first, a quarter unit below the body's center, then the player
        /// sprite anchored at the feet, then the item display.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (AttachedWeapon != null)
            {
                AttachedWeapon.DrawWorldSpace(gameTime, spriteBatch, physicsObject.AABB.Center + new Vector2(0f, 0.25f), FacingRight);
            }

            // While Dying, the sprite is drawn 0.2 lower to go with the tipped-over rotation;
            // positive Y is downward, as the jump velocity shows.
            if (playerState == PlayerStateEnum.Dying)
            {
                animPlayer.Draw(gameTime, spriteBatch, physicsObject.AABB.BottomCenter + new Vector2(0f, 0.2f), Color.White);
            }
            else
            {
                animPlayer.Draw(gameTime, spriteBatch, physicsObject.AABB.BottomCenter, Color.White);
            }
            zeldaItem.DrawWorldSpace(gameTime, spriteBatch);
        }

        /// <summary>
        /// Uses the same Dying offset as Draw so the shadow lines up with the sprite.
        /// </summary>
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
        /// The item display is the only part of the player with screen-space drawing.
        /// </summary>
        public void DrawScreenSpace(GameTime gameTime, SpriteBatch spriteBatch)
        {
            zeldaItem.DrawScreenSpace(gameTime, spriteBatch);
        }

        #endregion
    }
}
