using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace AskMyAvatar
{
    /// <summary>
    /// Base of the game's scene entities (PlayField): the game it belongs to, its model and scene
    /// object, and the steps every entity goes through with the game.
    /// </summary>
    public abstract class ObjectEntity
    {
        private AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }

        public Model Model;
        public SceneObject SceneObject;

        // Loading ////////////////////////////////////////////////////////////
        //
        public abstract void Initialize(AskMyAvatarGame askmyavatar, SceneInterface sceneinterface, string path, Matrix worldmatrix);
        public abstract void LoadContent(AskMyAvatarGame askmyavatar, SceneInterface sceneinterface, Matrix worldmatrix);
        public abstract void UnloadContent();
        public abstract void SetDefaultObjectVisibilityOptions();
        //
        // Running ////////////////////////////////////////////////////////////
        //
        public abstract void Enable();
        public abstract void Disable();
        public abstract void Update(GameTime game_time);
        //
        // Game states ////////////////////////////////////////////////////////
        //
        public abstract void Game_StartNew(GameTime game_time);
        public abstract void Game_Resume(GameTime game_time);
        public abstract void Game_StartNewOrResume(GameTime game_time);
        public abstract void Game_End(GameTime game_time);
    }
}
