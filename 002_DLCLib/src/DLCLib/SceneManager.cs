using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Core.Input;
using Core;
using DLCLib.Character;
using DLCLib.Checkpoints;
using DLCLib.Physics;
using DLCLib.World.Props;
using DLCLib.Screens;
using DLCLib.Save;
using Microsoft.Xna.Framework.Input;
using DLCLib.HUD;

namespace DLCLib
{
    /// <summary>
    /// Manages the game scene.
    /// </summary>
    public class SceneManager : Singleton<SceneManager>
    {
        protected Scene currentScene;

        /// <summary>
        /// Gets the current scene.
        /// </summary>
        /// <value>The current scene.</value>
        public Scene CurrentScene { get { return currentScene; } }
        
        /// <summary>
        /// Loads the content.
        /// </summary>
        /// <param name="content">Content.</param>
        public void LoadContent(ContentManager content)
        {

        }

        /// <summary>
        /// Loads the scene.
        /// </summary>
        public void LoadScene()
        {
            // Builds a new scene from the current save each time, replacing whatever scene was
            // loaded before.
            SaveData saveData = DLCSaveManager.Instance.SaveData;
            currentScene = new Scene();
            currentScene.LoadContent(saveData);
        }

        /// <summary>
        /// Every call forwards to the current scene, so LoadScene must have run first or these
        /// throw a null reference.
        /// </summary>
        public void HandleInput(InputState input, PlayerIndex playerIndex)
        {
            currentScene.HandleInput(input, playerIndex);
        }

        /// <summary>
        /// Updates the current scene.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public void Update(GameTime gameTime)
        {
            currentScene.Update(gameTime);
        }

        /// <summary>
        /// Draws the current scene.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        /// <param name="spriteBatch">Sprite batch.</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            currentScene.Draw(gameTime, spriteBatch);
        }

    }

}
