using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DebugUtil
{
    /// <summary>
    /// Shown in place of the game after an unhandled error: the title message and the callstack,
    /// which WriteLogToFile also writes out. Escape or Back exits the game.
    /// </summary>
    public class CrashScreen
    {
        public string TitleMessage { get; set; }
        public string Callstack { get; set; }

        protected Game game;
        protected SpriteBatch spriteBatch;
        protected SpriteFont font;

        public CrashScreen(Game game)
        {
            this.game = game;
            TitleMessage = String.Empty;
            Callstack = String.Empty;
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            font = game.Content.Load<SpriteFont>(Path.Combine("font", "menu"));
        }

        public void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
            {
                game.Exit();
            }
        }

        /// <summary>
        /// Draws on the back buffer, whatever render target the error left set.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            game.GraphicsDevice.SetRenderTarget(null);
            game.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            spriteBatch.DrawString(font, TitleMessage, new Vector2(40, 40), Color.White);
            Vector2 callstackPosition = new Vector2(40, 60 + font.MeasureString(TitleMessage).Y);
            spriteBatch.DrawString(font, Callstack, callstackPosition, Color.LightGray, 0f, Vector2.Zero, 0.6f, SpriteEffects.None, 0f);
            spriteBatch.End();
        }

        public void WriteLogToFile(string path)
        {
            try
            {
                File.WriteAllText(path, TitleMessage + Environment.NewLine + Callstack + Environment.NewLine);
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to write " + path + ": " + e.Message);
            }
        }
    }
}
