/*
 * Prepares the frame for scene drawing: RenderSky clears the buffers according to the camera mode,
 * then restores the default depth-stencil state. Initialize must run first, since RenderSky reads
 * the game through the stored reference.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Rendering;

namespace AskMyAvatar
{
    public class SkyboxManager
    {
        private AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        public ContentManager mContent_Skybox;
        private Model mSkyBox;
        /// <summary>
        /// Identity until Initialize sets it; under XNA's row-vector order, the product first moves
        /// 5 units along negative Z, then turns a quarter turn about X, then rotates about Y.
        /// </summary>
        private Matrix mSkyBoxWorld = Matrix.Identity;

        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;

            mContent_Skybox = null;

            // Set up the world matrix for skybox.
            mSkyBoxWorld =
                Matrix.CreateTranslation(new Vector3(0, 0, -5)) *
                Matrix.CreateRotationX(-MathHelper.Pi / 2) *
                Matrix.CreateRotationY(135);
        }

        public void Reset()
        {
        }

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
            UnloadContentManager_SKYBOX();
        }

        public void LoadContentManager_SKYBOX()
        {
        }

        public void UnloadContentManager_SKYBOX()
        {
        }

        public void EnableSkyboxBasedOnCurrentTime(GameTime game_time)
        {
        }

        public void RenderSky(ISceneState scenestate, GraphicsDeviceManager graphics)
        {
            if (this.AskMyAvatarGame.IsFreeCamActive() == true)
            {
                // With the free camera, clear color too, so the frame starts black.
                graphics.GraphicsDevice.Clear(Color.Black);
            }
            else
            {
                // Otherwise keep the existing color and reset only depth to 1, the farthest value,
                // and stencil to 0.
                graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Stencil, Color.Black, 1, 0);
            }

            graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }
    }
}
