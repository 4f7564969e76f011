/*
 * Plays the closing sequence. A planet sits on a starfield, and a white flash twinkles and then
 * stretches into a tall beam while the screen fades to white. Under the white, the planet is
 * hidden and drifting debris is shown, the credits music starts and the screen fades back. Every
 * stage is chained through this screen's own timers and interpolators, which Update advances along
 * with sprite motion. After the fade the credits screen is pushed. When this screen is on top
 * again, Outro fades to black, exits, records the finished-game awardment, pushes the main menu
 * and stats screens and starts a new game.
 */
using System;
using System.Collections.Generic;
using Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using HUD;
using DLCLib;
using DLCLib.Abilities;
using GameStateManagement;
using Awardments;
using Awardments.Detectors.Prereqs;
using DLCDataTypes;
using DLCLib.Character;

namespace GameStateManagement
{
    public class EndGameScreen : GameScreen
    {
        /// <summary>
        /// These collections belong to this screen and are advanced only by its Update, so every
        /// staged delay and fade below runs on this screen's time.
        /// </summary>
        protected InterpolatorCollection interpolators;
        protected TimerCollection timers;

        protected Sprite planet;
        protected Sprite whiteFlash;
        protected List<Sprite> debrisList;
        protected List<Sprite> stars;

        /// <summary>
        /// Overlay strengths in the range 0 to 1, applied in Draw after the sprites.
        /// fadeToWhiteAmount is set by the beam and fade-in stages, and fadeToBlackAmount only by
        /// Outro.
        /// </summary>
        protected float fadeToWhiteAmount;
        protected float fadeToBlackAmount;

        /// <summary>
        /// Every sprite that moves or draws, in draw order: stars, then debris, then the planet,
        /// and the flash on top.
        /// </summary>
        protected List<Sprite> sprites;

        protected System.Random rand;

        /// <summary>
        /// Set once the credits screen is pushed. It arms the outro check in Update and switches
        /// Draw's transition overlay from white to black.
        /// </summary>
        protected bool waitingForCreditsToEnd;

        private bool outroStarted;

        public EndGameScreen()
        {
            interpolators = new InterpolatorCollection();
            timers = new TimerCollection();
            sprites = new List<Sprite>();

            // During this 2 s transition, Draw washes the screen from white to clear.
            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            rand = new System.Random();
        }

        public override void LoadContent()
        {
            var assetManager = SceneManager.Instance.CurrentScene.AssetManager;

            base.LoadContent();

            //Load Planet
            planet = new Sprite()
            {
                Texture = assetManager.CampaignObjectSpriteSheet.Texture,
                SourceRectangle = assetManager.CampaignObjectSpriteSheet.SourceRectangle("planet"),
                Position = new Vector2(608, 300),
                Velocity = Vector2.Zero,
                IsActive = true,
                Scale = new Vector2(2.0f),
                Rotation = 0.0f,
                Tint = Color.White
            };

            //Load white flash
            whiteFlash = new Sprite()
            {
                Texture = assetManager.CampaignObjectSpriteSheet.Texture,
                SourceRectangle = assetManager.CampaignObjectSpriteSheet.SourceRectangle("white_flash"),
                Position = new Vector2(616, 280),
                Velocity = Vector2.Zero,
                IsActive = false,
                Scale = new Vector2(2.0f),
                Rotation = 0.0f,
                Tint = Color.White
            };

            //Load stars
            stars = new List<Sprite>();
            // Creates 100 stars as one-pixel blank-texture sprites at random spots across 1280 by
            // 720. Each is scaled 1 to 6 and tinted white times a random factor for varied
            // brightness.
            for(int i = 0, cnt = 100; i < cnt; ++i)
            {
                Sprite star = new Sprite()
                {
                    Texture = this.ScreenManager.BlankTexture,
                    SourceRectangle = new Rectangle(0, 0, 1, 1),
                    Position = new Vector2((float)rand.NextDouble() * 1280.0f, (float)rand.NextDouble() * 720.0f),
                    Velocity = Vector2.Zero,
                    IsActive = true,
                    Scale = Vector2.One + new Vector2((float)rand.NextDouble() * 5.0f),
                    Rotation = 0.0f,
                    RotationSpeed = 0.0f,
                    Tint = Color.White * (float)rand.NextDouble()
                };
                stars.Add(star);
                sprites.Add(star);
            }

            //Load debris
            debrisList = new List<Sprite>();
            // The angle below uses integer division 360/cnt, so 20 pieces step 18 degrees apart,
            // from 0 to 342. A count that does not divide 360 would leave a wider last gap.
            for (int i = 0, cnt = 20; i < cnt; ++i)
            {
                //Place them in a circle
                float angle = 360/cnt * i;
                float columnSign = (float)rand.NextDouble() * 10.0f;
                columnSign *= (rand.NextDouble() > 0.5) ? 1 : -1;

                //Place them across the range of angles
                Vector2 explosionDirection = new Vector2((float)Math.Cos(MathHelper.ToRadians(angle)), (float)Math.Sin(MathHelper.ToRadians(angle)));

                // sizeWidget, between 3 and 6, sets both speed and starting distance. With a value
                // of 4 and a random factor of 30, a piece starts 120 px from the planet centre
                // (608, 300) and drifts outward at 4 px per second.
                float sizeWidget = 3 + (float)rand.NextDouble() * 3.0f;

                Sprite debris = new Sprite()
                {
                    Texture = assetManager.CampaignObjectSpriteSheet.Texture,
                    SourceRectangle = GetDebrisSourceRectangle(),
                    Position = new Vector2(608, 300) + explosionDirection * sizeWidget * (20.0f + 30.0f * (float)rand.NextDouble()),
                    Velocity = explosionDirection * sizeWidget,
                    IsActive = false,
                    Scale = new Vector2(0.5f + (float)rand.NextDouble() * 1.0f),
                    Rotation = 0.0f,
                    RotationSpeed = (float)rand.NextDouble() * ((rand.NextDouble() > 0.5) ? 1 : -1),
                    Tint = Color.White
                };
                debrisList.Add(debris);
                sprites.Add(debris);
            }

            sprites.Add(planet);
            sprites.Add(whiteFlash);

            // The chain's timing counts from load: a 2.5 s wait, 0.75 s flash growth, 0.75 s hold,
            // 1.5 s shrink, 2 s pause, 8 s beam, 2 s delay and 3 s fade. The credits therefore
            // roll about 20.5 s after load.
            PlayAnimation();

            var scene = SceneManager.Instance.CurrentScene;
            // This scene-level fade from white over 1 s runs alongside the screen's own transition
            // overlay.
            scene.EffectsManager.FadeScreen(Color.White, Color.Transparent, 1.0f);
        }

        protected Rectangle GetDebrisSourceRectangle()
        {
            var assetManager = SceneManager.Instance.CurrentScene.AssetManager;

            // The local rand hides the field. A single draw picks one of five debris frames in
            // equal 0.2 bands; for example, 0.45 selects debris_2.
            double rand = this.rand.NextDouble();
            if (rand < 0.2)
            {
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_0");
            }
            else if( rand < 0.4)
            {
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_1");
            }
            else if (rand < 0.6)
            {
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_2"); 
            }
            else if (rand < 0.8)
            {
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_3");
            }
            else
            {
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_4");
            }
        }

        protected void PlayAnimation()
        {
            float pauseForEffect = 2.5f;
            timers.Create(pauseForEffect, false, (Timer startFlash) =>
            {
                InitialFlash();
            });
        }

        protected void InitialFlash()
        {
            // The flash is hidden at load and starts here at zero scale, spinning at 1 radian per
            // second while it twinkles.
            whiteFlash.IsActive = true;
            whiteFlash.Scale = Vector2.Zero;
            whiteFlash.RotationSpeed = 1.0f;

            DLCLib.Audio.DLCAudioManager.Instance.PlaySound("endgame_twinkle");

            // The flash grows to scale 1 over 0.75 s, holds for 0.75 s, then shrinks to 0 over 1.5
            // s. Each stage starts only from the previous stage's completion callback.
            interpolators.Create(0.0f, 1.0f, 0.75f, (Interpolator grow) =>
            {
                whiteFlash.Scale = grow.Value * new Vector2(1.0f);
            },
            (Interpolator finishedFlashBig) =>
            {
                timers.Create(0.75f, false, (Timer delay) =>
                {
                    interpolators.Create(1.0f, 0.0f, 1.5f, (Interpolator shrink) =>
                    {
                        whiteFlash.Scale = shrink.Value * new Vector2(1.0f);
                    },
                    (Interpolator done) =>
                    {
                        SlowLargeFlash();
                    });
                });
            });
        }

        protected void SlowLargeFlash()
        {
            whiteFlash.RotationSpeed = 0.0f;

            timers.Create(2.0f, false, (Timer delay) =>
            {
                DLCLib.Audio.DLCAudioManager.Instance.PlaySound("end_game_flash");

                // Over 8 s the flash scales to 0.75 wide and 40 tall, forming a thin vertical
                // beam. Only the end of this growth triggers FadeInFromFlash.
                interpolators.Create(0.0f, 1.0f, 8.0f, (Interpolator grow) =>
                {
                    whiteFlash.Scale = new Vector2(0.75f, 40.0f) * grow.Value;
                },
                (Interpolator finishedFlashBig) =>
                {
                    FadeInFromFlash();
                });

                // In parallel, 3 s into the beam the screen fades to white over 3 s. It reaches
                // full white at 6 s, 2 s before the beam finishes.
                timers.Create(3.0f, false, (Timer fadeOutDelay) =>
                {
                    interpolators.Create(0.0f, 1.0f, 3.0f,
                        (Interpolator step) =>
                        {
                            fadeToWhiteAmount = step.Value;
                        },
                        (Interpolator end) =>
                        {
                        });
                });
            });
        }

        protected void FadeInFromFlash()
        {
            // The swap happens while the screen is fully white, so the planet vanishes and the
            // debris appears unseen.
            whiteFlash.IsActive = false;
            planet.IsActive = false;
            foreach(Sprite sprite in debrisList)
            {
                sprite.IsActive = true;
            }
            
            timers.Create(2.0f, false, (Timer fadeInDelay) =>
                {
                    DLCLib.Audio.MusicPlayer.Instance.PlayNormalMusic(DLCLib.Audio.MusicPlayer.MusicTypeEnum.Credits);

                    // Fading white from 1 to 0 over 3 s reveals the debris, and the credits start
                    // only when this fade completes.
                    interpolators.Create(1.0f, 0.0f, 3.0f,
                        (Interpolator step) =>
                        {
                            fadeToWhiteAmount = step.Value;
                        },
                        (Interpolator end) =>
                        {
                            RollCredits();
                        });
                });
        }

        protected void RollCredits()
        {
            CreditsScreen cs = new CreditsScreen(true);
            ScreenManager.Instance.AddScreen(cs, ScreenManager.Instance.GetControllingPlayer());
            waitingForCreditsToEnd = true;
        }

        private void Outro()
        {
            interpolators.Create(0.0f, 1.0f, 3.0f,
                (Interpolator step) =>
                {
                    fadeToBlackAmount = step.Value;
                },
                (Interpolator exit) =>
                {
                    ExitScreen(false);

                    AwardmentUtil.AwardFinishedGameAwardment();

                    //Switch to the Main Menu screen
                    DLCLib.DLCScreenManager.Instance.AddScreen(new DLCLib.Screens.MainMenuScreen(false), DLCLib.DLCScreenManager.Instance.GetControllingPlayer());
                    DLCLib.DLCScreenManager.Instance.AddScreen(new DLCLib.Screens.StatsScreen(), DLCLib.DLCScreenManager.Instance.GetControllingPlayer());
                    // The stopwatch value is read before StartNewGame and handed to Reset
                    // afterwards, so Reset receives the time recorded before the new game began.
                    TimeSpan elapsedTime = DLCLib.StopwatchComponent.Instance.GetElapsedTime();
                    DLCLib.DLCScreenManager.Instance.StartNewGame();
                    DLCLib.StopwatchComponent.Instance.Reset(elapsedTime);

                    var am = AwardmentManager.Instance;
                    List<DLCLib.Save.SaveData.AwardmentSaveData> awardmentData = new List<DLCLib.Save.SaveData.AwardmentSaveData>();
                    awardmentData.Add(new DLCLib.Save.SaveData.AwardmentSaveData()
                    {
                        Name = "finishedgame",
                        State = AwardmentDataTypes.AwardmentState.Completed
                    });
                    // Besides AwardFinishedGameAwardment, the "finishedgame" state is also written
                    // directly as Completed through a one-entry list.
                    am.SetAllAwardmentStates(awardmentData);
                });
        }

        public override void ExitScreen(bool makeSound)
        {
            //Re-enable the pause if it was disabled
            SceneManager.Instance.CurrentScene.IsPauseAllowed = true;

            base.ExitScreen(makeSound);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            interpolators.Update(dt);
            timers.Update(dt);

            // Inactive sprites still move. Debris drifts from load, so by the time it is shown,
            // about 15.5 s later, each piece has already travelled roughly 46 to 93 px further
            // out.
            foreach (Sprite sprite in sprites)
            {
                sprite.Position += sprite.Velocity * dt;
                sprite.Rotation += sprite.RotationSpeed * dt;
            }

            //Play the outro once the credits have ended
            if (waitingForCreditsToEnd && !outroStarted && DLCLib.DLCScreenManager.Instance.IsEndGameScreenOnTop())
            {
                // outroStarted limits Outro to a single run. The check waits until this screen is
                // on top again after RollCredits placed the credits screen over it.
                outroStarted = true;
                Outro();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            this.ScreenManager.SpriteBatch.Begin();
            
            // A black 1280 by 720 backdrop is drawn under the sprites every frame.
            this.ScreenManager.SpriteBatch.Draw(this.ScreenManager.BlankTexture, new Rectangle(0, 0, 1280, 720), Color.Black);

            foreach (Sprite sprite in sprites)
            {
                if (sprite.IsActive)
                {
                    // The origin is the source rectangle's centre, using integer halves, so
                    // Position is each sprite's centre and rotation and scale pivot there.
                    this.ScreenManager.SpriteBatch.Draw(sprite.Texture, sprite.Position, sprite.SourceRectangle, sprite.Tint,
                        sprite.Rotation, 
                        new Vector2(sprite.SourceRectangle.Width / 2, sprite.SourceRectangle.Height / 2), 
                        sprite.Scale, SpriteEffects.None, 0.0f);
                }
            }

            this.ScreenManager.SpriteBatch.End();

            // The transition overlay takes priority over the staged fades, and white takes
            // priority over black. fadeToWhiteAmount returns to 0 before the credits, which lets
            // the outro's black fade show.
            if (TransitionPosition > 0.0f)
            {
                if(waitingForCreditsToEnd)
                {
                    this.ScreenManager.FadeBackBufferToBlack(TransitionAlpha, this.ScreenManager.SpriteBatch);
                }
                else
                {
                    this.ScreenManager.FadeBackBufferToWhite(1.0f - TransitionAlpha, this.ScreenManager.SpriteBatch);
                }
            }
            else if (fadeToWhiteAmount > 0.0f)
            {
                this.ScreenManager.FadeBackBufferToWhite(fadeToWhiteAmount, this.ScreenManager.SpriteBatch);
            }
            else if (fadeToBlackAmount > 0.0f)
            {
                this.ScreenManager.FadeBackBufferToBlack(fadeToBlackAmount, this.ScreenManager.SpriteBatch);
            }
        }

        /// <summary>
        /// A plain mutable sprite record. Update adds Velocity and RotationSpeed into Position and
        /// Rotation, and Draw skips the sprite while IsActive is false.
        /// </summary>
        protected class Sprite
        {
            public Texture2D Texture;
            public Rectangle SourceRectangle;
            public Vector2 Position;
            public Vector2 Velocity;
            public Vector2 Scale;
            public Color Tint;
            public float Rotation;
            public float RotationSpeed;

            public bool IsActive;
        }
    }

}
