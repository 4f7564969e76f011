/*
 * Plays the end-of-game sequence over black. First come stars, a planet and a white flash that
 * grows, shrinks and stretches. A fade to white hides the planet turning into debris, then the
 * screen fades back and the credits roll. Each stage is a timer or interpolator whose completion
 * callback schedules the next one, and all of them advance only in Update. Update moves every
 * sprite in the shared list, and Draw draws only the active ones. Once this screen is on top again
 * after the credits, Outro fades to black and hands off to the main menu and stats screens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Core;
using DLCLib;
using DLCLib.Audio;
using Awardments;
using DLCLib.Screens;
using DLCLib.Save;
using DLCLib.Campaigns;

namespace GameStateManagement
{
    public class EndGameScreen : GameScreen
    {
        #region Private types

        /// <summary>
        /// Velocity is in pixels per second and RotationSpeed in radians per second, since Update
        /// scales both by elapsed seconds and Draw passes Rotation to SpriteBatch. IsActive affects
        /// drawing only.
        /// </summary>
        protected class Sprite
        {
            public Texture2D Texture;
            public Rectangle SourceRectangle;
            public Vector2 Position;
            public Vector2 Velocity;
            public Vector2 Scale;
            public Color Tint;
            public Single Rotation;
            public Single RotationSpeed;

            public Boolean IsActive;
        }

        #endregion

        #region Fields

        protected InterpolatorCollection interpolators;
        protected TimerCollection timers;

        protected Sprite planet;
        protected Sprite whiteFlash;
        protected List<Sprite> debrisList;
        protected List<Sprite> stars;

        /// <summary>
        /// Both fades range 0 to 1. Draw checks the white one first, so fadeToWhiteAmount must be
        /// back at 0 for the black fade to show.
        /// </summary>
        protected Single fadeToWhiteAmount;
        protected Single fadeToBlackAmount;

        /// <summary>
        /// Also the draw order: stars, then debris, then planet, then flash on top.
        /// </summary>
        protected List<Sprite> sprites;
        protected Random rand;

        /// <summary>
        /// Set by RollCredits. It turns the transition fade in Draw to black and lets Update start
        /// the outro.
        /// </summary>
        protected Boolean waitingForCreditsToEnd;

        /// <summary>
        /// Set once the outro has begun so it runs only once.
        /// </summary>
        private Boolean outroStarted;

        #endregion

        #region Initialization

        public EndGameScreen() : base()
        {
            interpolators = new InterpolatorCollection();
            timers = new TimerCollection();

            sprites = new List<Sprite>();

            // Draw renders this 2 s on-transition as a fade from white.
            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            rand = new Random();
        }

        public override void LoadContent()
        {
            var assetManager = SceneManager.Instance.CurrentScene.AssetManager;

            base.LoadContent();

            // initialize stuff
            planet = new Sprite()
            {
                Texture = assetManager.CampaignObjectSpriteSheet.Texture,
                SourceRectangle = assetManager.CampaignObjectSpriteSheet.SourceRectangle("planet"),
                Position = new Vector2(1280 / 2 - 32, 300),
                Velocity = Vector2.Zero,
                IsActive = true,
                Scale = new Vector2(2f),
                Rotation = 0.0f,
                Tint = Color.White
            };

            // Starts hidden; InitialFlash reveals it at zero scale. It sits at (616, 280) near the
            // planet at (608, 300), and both are drawn around their source centers.
            whiteFlash = new Sprite()
            {
                Texture = assetManager.CampaignObjectSpriteSheet.Texture,
                SourceRectangle = assetManager.CampaignObjectSpriteSheet.SourceRectangle("white_flash"),
                Position = new Vector2(1280 / 2 - 24, 280),
                Velocity = Vector2.Zero,
                IsActive = false,
                Scale = new Vector2(2f),
                Rotation = 0.0f,
                Tint = Color.White
            };

            // initialize stars
            stars = new List<Sprite>();

            // 100 static one-pixel stars at random spots on 1280×720. Each is scaled uniformly by
            // 1 to 6 and given a random alpha through Color.White times 0 to 1.
            int numStars = 100;
            for (int i = 0; i < numStars; ++i)
            {
                Sprite star = new Sprite()
                {
                    Texture = ScreenManager.BlankTexture,
                    SourceRectangle = new Rectangle(0, 0, 1, 1),
                    Position = new Vector2((float)rand.NextDouble() * 1280, (float)rand.NextDouble() * 720),
                    Velocity = Vector2.Zero,
                    IsActive = true,
                    Scale = Vector2.One + new Vector2((float)rand.NextDouble() * 5),
                    Rotation = 0.0f,
                    RotationSpeed = 0.0f,
                    Tint = Color.White * (float)rand.NextDouble()
                };

                stars.Add(star);
                sprites.Add(star);
            }

            // create debris
            debrisList = new List<Sprite>();

            int debrisCount = 20;
            for (int i = 0; i < debrisCount; ++i)
            {
                // Integer division gives 360 / 20 = 18, so debris points at 0°, 18° … 342°. A
                // count that does not divide 360 truncates, e.g. 7 gives 51° steps.
                float angle = (360 / debrisCount) * i;
                float translationMultiplier = (float)rand.NextDouble() * 10;
                translationMultiplier *= rand.NextDouble() > 0.5 ? 1 : -1;

                Vector2 translation = new Vector2((float)Math.Cos(MathHelper.ToRadians(angle)), (float)Math.Sin(MathHelper.ToRadians(angle)));
                // Speed is 3 to 6. Example: i = 5 is 90°, and speed 4 gives velocity (0, 4). The
                // piece starts 4 × (20 to 50), so 80 to 200 px, below (608, 300).
                float speedMultiplier = 3 + (float)rand.NextDouble() * 3;
                Vector2 velocity = translation * speedMultiplier;

                // Hidden until FadeInFromFlash, but Update moves every sprite anyway. A speed-4
                // piece has drifted about 62 px more by the reveal near 15.5 s.
                Sprite debrisSprite = new Sprite()
                {
                    Texture = assetManager.CampaignObjectSpriteSheet.Texture,
                    SourceRectangle = GetDebrisSourceRectangle(),
                    Position = new Vector2(1280 / 2 - 32, 300) + (translation * speedMultiplier * (20 + 30 * (float)rand.NextDouble())),
                    Velocity = velocity,
                    IsActive = false,
                    Scale = new Vector2(0.5f + (float)rand.NextDouble() * 1f),
                    Rotation = 0.0f,
                    RotationSpeed = (float)rand.NextDouble() * (rand.NextDouble() > 0.5 ? 1 : -1),
                    Tint = Color.White
                };

                debrisList.Add(debrisSprite);
                sprites.Add(debrisSprite);
            }

            // Added last so both draw over stars and debris.
            sprites.Add(planet);
            sprites.Add(whiteFlash);

            PlayAnimation();
            SceneManager.Instance.CurrentScene.EffectsManager.FadeScreen(Color.White, Color.Transparent, 1);
        }

        /// <summary>
        /// A uniform roll split into five 0.2 bands, so each debris frame is equally likely.
        /// </summary>
        protected Rectangle GetDebrisSourceRectangle()
        {
            var assetManager = SceneManager.Instance.CurrentScene.AssetManager;

            double frequencyIndicator = rand.NextDouble();
            if (frequencyIndicator < 0.2)
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_0");
            if (frequencyIndicator < 0.4)
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_1");
            if (frequencyIndicator < 0.6)
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_2");
            if (frequencyIndicator < 0.8)
                return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_3");

            return assetManager.CampaignObjectSpriteSheet.SourceRectangle("debris_4");
        }

        /// <summary>
        /// The first stage starts 2.5 s after LoadContent.
        /// </summary>
        protected void PlayAnimation()
        {
            float instability = 2.5f; // flash delay

            timers.Create(instability, false, (startFlash) =>
            {
                InitialFlash();
            });
        }

        /// <summary>
        /// The flash spins at 1 rad/s. It grows 0 to 1 over 0.75 s, holds 0.75 s, then shrinks to 0
        /// over 1.5 s. SlowLargeFlash follows at about 5.5 s after load.
        /// </summary>
        protected void InitialFlash()
        {
            whiteFlash.IsActive = true;
            whiteFlash.Scale = Vector2.Zero;
            whiteFlash.RotationSpeed = 1f;

            DLCAudioManager.Instance.PlaySound("endgame_twinkle");

            interpolators.Create(0, 1, 0.75f, (grow) =>
            {
                whiteFlash.Scale = grow.Value * new Vector2(1.0f);
            },
            (finishedFlashBig) =>
            {
                timers.Create(0.75f, false, (delay) =>
                {
                    interpolators.Create(1, 0, 1.5f, (shrink) =>
                    {
                        whiteFlash.Scale = shrink.Value * new Vector2(1.0f);
                    },
                    (done) =>
                    {
                        SlowLargeFlash();
                    });
                });
            }
            );
        }

        /// <summary>
        /// Stops the spin. After 2 s (about 7.5 s) the flash stretches to (0.75, 40) over 8 s, and
        /// FadeInFromFlash runs at about 15.5 s.
        /// </summary>
        protected void SlowLargeFlash()
        {
            whiteFlash.RotationSpeed = 0.0f;

            timers.Create(2, false, (delay) =>
                {
                    DLCAudioManager.Instance.PlaySound("end_game_flash");
                    interpolators.Create(0, 1, 8f, (grow) =>
                    {
                        whiteFlash.Scale = new Vector2(0.75f, 40f) * grow.Value;
                    },
                    (finishedFlashBig) =>
                    {
                        FadeInFromFlash();
                    });


                    // Runs alongside the stretch: 3 s after it starts, white rises to 1 over 3 s.
                    // The screen is fully white near 13.5 s, so the swap at 15.5 s happens unseen.
                    timers.Create(3, false, (fadeOutDelay) =>
                    {
                        interpolators.Create(0, 1, 3, (step) =>
                        {
                            fadeToWhiteAmount = step.Value;
                        },
                        (end) =>
                        {
                        });

                    });
                });
        }

        /// <summary>
        /// Swaps the flash and planet for debris under full white. After 2 s the credits music
        /// starts and white falls to 0 over 3 s, reaching RollCredits about 20.5 s after load.
        /// </summary>
        protected void FadeInFromFlash()
        {
            whiteFlash.IsActive = false;
            planet.IsActive = false;

            foreach (var debris in debrisList)
            {
                debris.IsActive = true;
            }

            timers.Create(2, false, (fadeInDelay) =>
            {
                MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.Credits);
                interpolators.Create(1, 0, 3, (step) =>
                {
                    fadeToWhiteAmount = step.Value;
                },
                (end) =>
                {
                    RollCredits();
                });
            });

        }

        /// <summary>
        /// The credits go on top, and Update waits until this screen is on top again.
        /// </summary>
        protected void RollCredits()
        {
            ScreenManager.Instance.AddScreen(new CreditsScreen(true),
                                       ScreenManager.Instance.GetControllingPlayer());
            waitingForCreditsToEnd = true;
        }

        /// <summary>
        /// Fades to black over 3 s before leaving. Stats is added after the main menu, so it sits
        /// above it; the menu gets AllowBack false.
        /// </summary>
        private void Outro()
        {
            interpolators.Create(0, 1, 3, (step) =>
            {
                fadeToBlackAmount = step.Value;
            },
            exit =>
            {
                ExitScreen(false);
                AwardmentUtil.AwardFinishedGameAwardment();

                DLCScreenManager.Instance.AddScreen(new MainMenuScreen(false), DLCScreenManager.Instance.GetControllingPlayer());
                DLCScreenManager.Instance.AddScreen(new StatsScreen(), DLCScreenManager.Instance.GetControllingPlayer());

                // record the elapsed time, clear save data (start a new game), reset the timer, and restore the timer to the elapsed time
                TimeSpan time = StopwatchComponent.Instance.GetElapsedTime();
                DLCScreenManager.Instance.StartNewGame();
                // reset the stopwatch and keep the visibility the same as before it was cleared
                StopwatchComponent.Instance.Reset(time);
                AwardmentManager.Instance.SetAllAwardmentStates(new List<SaveData.AwardmentSaveData>() { new SaveData.AwardmentSaveData() { Name = "finishedgame", State = AwardmentDataTypes.AwardmentState.Awarded } });

            });
        }

        /// <summary>
        /// Whenever this screen exits, including from Outro, the scene allows pausing again before
        /// the base exit runs.
        /// </summary>
        public override void ExitScreen(Boolean makeSound)
        {
            SceneManager.Instance.CurrentScene.IsPauseAllowed = true;
            base.ExitScreen(makeSound);
        }
        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, Boolean otherScreenHasFocus, Boolean coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // update stuff here
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // update interpolators
            interpolators.Update(elapsedSeconds);
            // The whole sequence advances only here, by each frame's elapsed seconds.
            timers.Update(elapsedSeconds);

            // update sprites
            foreach (var sprite in sprites)
            {
                // update position
                sprite.Position += sprite.Velocity * elapsedSeconds;
                sprite.Rotation += sprite.RotationSpeed * elapsedSeconds;
            }


            // outroStarted stops a new Outro from being created every frame while the black fade
            // runs and this screen stays on top.
            if (waitingForCreditsToEnd && !outroStarted && DLCScreenManager.Instance.IsEndGameScreenOnTop())
            {
                outroStarted = true;
                Outro();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // draw stuff here
            ScreenManager.SpriteBatch.Begin();

            // background
            ScreenManager.SpriteBatch.Draw(
                ScreenManager.BlankTexture,
                new Rectangle(0, 0, 1280, 720),
                Color.Black
                );

            // draw sprites
            foreach (var sprite in sprites)
            {
                // The origin is the source center (integer halves), so Position marks the sprite's
                // center, and rotation and scale pivot there.
                if (sprite.IsActive)
                {
                    ScreenManager.SpriteBatch.Draw(
                        sprite.Texture,
                        sprite.Position,
                        sprite.SourceRectangle,
                        sprite.Tint,
                        sprite.Rotation,
                        new Vector2(sprite.SourceRectangle.Width / 2, sprite.SourceRectangle.Height / 2),
                        sprite.Scale,
                        SpriteEffects.None,
                        0);
                }
            }

            ScreenManager.SpriteBatch.End();

            // The transition fade takes priority while TransitionPosition > 0: white fading out on
            // entry, black once the credits have started. After that comes the white overlay, then
            // the black one.
            if (TransitionPosition > 0)
            {
                if (waitingForCreditsToEnd)
                {
                    ScreenManager.FadeBackBufferToBlack(TransitionAlpha, ScreenManager.SpriteBatch);
                }
                else
                {
                    ScreenManager.FadeBackBufferToWhite(1 - TransitionAlpha, ScreenManager.SpriteBatch);
                }
            }
            else if (fadeToWhiteAmount > 0)
            {
                ScreenManager.FadeBackBufferToWhite(fadeToWhiteAmount, ScreenManager.SpriteBatch);
            }
            else if (fadeToBlackAmount > 0)
            {
                ScreenManager.FadeBackBufferToBlack(fadeToBlackAmount, ScreenManager.SpriteBatch);
            }
        }

        #endregion
    }
}
