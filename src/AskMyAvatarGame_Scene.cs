using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;

namespace AskMyAvatar
{
    /// <summary>
    /// The game's scene: the scene interface and its physics, the park environment, the player
    /// collider and the camera with its field of view.
    /// </summary>
    public partial class AskMyAvatarGame
    {
        // Scene VARs ////////////////////////////////////////////////////////////
        //
        public SceneInterface mSceneInterface;
        public SceneEnvironment mEnvironment;
        public EnvironmentManager mEnvironmentManager;
        public ContentRepository mContentRepository_Scene = null;
        public ContentManager mContentManager_Scene = null;
        //
        public PlayerCollider mPlayerCollider = null;
        public Camera camera;
        public static Matrix msProjectionMatrix = Matrix.Identity;
        //
        private bool mShowCollisionBoxes = false;
        /////////////////////////////////////////////////////////////////////////

        // Initialization ////////////////////////////////////////////////////////
        //
        public void Initialize_Scene()
        {
            mSceneInterface = new SceneInterface();
            mEnvironment = new SceneEnvironment();
            camera = new Camera();
            //
            mEnvironmentManager = new EnvironmentManager();
            mEnvironmentManager.Initialize(this);
            //
            // the play field reads the player collider before the park loads, which makes it again
            CreatePlayerCollider();
        }
        //
        // A new player collider, in the place of the one before, stands at the start; the camera
        // follows it.
        //
        public void CreatePlayerCollider()
        {
            if (mPlayerCollider != null)
            {
                mSceneInterface.ObjectManager.Remove(mPlayerCollider);
            }
            mPlayerCollider = new PlayerCollider();
            Vector3 position = PlayerCollider.START_POSITION;
            position.Y = mPlayerCollider.Height / 2.0f;
            mPlayerCollider.World = Matrix.CreateTranslation(position);
            mSceneInterface.ObjectManager.Submit(mPlayerCollider);
            //
            camera.player = mPlayerCollider;
        }
        //
        public void Unload_Scene()
        {
            mSceneInterface.Unload();
            if (mContentManager_Scene != null)
            {
                mContentManager_Scene.Unload();
            }
        }
        /////////////////////////////////////////////////////////////////////////

        // Update ////////////////////////////////////////////////////////////
        //
        // Each frame of the game state: the scene (with its physics), then the camera and the
        // projection made from its field of view.
        //
        public void Update_Scene(GameTime game_time)
        {
            mSceneInterface.Update(game_time);
            camera.Update(game_time, GetPlayerIndex());
            msProjectionMatrix = camera.GetProjection(GetViewPort().AspectRatio, mEnvironment.VisibleDistance);
        }
        /////////////////////////////////////////////////////////////////////////

        // Camera ////////////////////////////////////////////////////////////
        //
        public Matrix GetCameraView()
        {
            return camera.View;
        }
        //
        public Viewport GetViewPort()
        {
            return GraphicsDevice.Viewport;
        }
        //
        public ISceneState GetSceneState()
        {
            return new SceneState(GetCameraView(), msProjectionMatrix, mEnvironment);
        }
        //
        public IAudioEmitter GetAudioCameraObject()
        {
            return camera;
        }
        //
        // Going back to the in-game view eases at the speed of the view it leaves.
        //
        public void SetCameraFOVToReach_IN_GAME(GameTime game_time)
        {
            camera.SetFieldOfViewTarget(Globals.CAMERA_FOV__IN_GAME, camera.mFieldOfViewSpeed);
        }
        //
        public void SetCameraFOVToReach_QUESTIONS(GameTime game_time)
        {
            camera.SetFieldOfViewTarget(Globals.CAMERA_FOV__QUESTIONS, Globals.FOV_TRANSITION_SPEED_TO_FROM_QUESTIONS_MENU);
        }
        //
        public void SetCameraFOVToReach_PAUSE_MENU(GameTime game_time)
        {
            camera.SetFieldOfViewTarget(Globals.CAMERA_FOV__PAUSE_MENU, Globals.FOV_TRANSITION_SPEED_TO_FROM_PAUSE_MENU);
        }
        //
        public bool IsFreeCamActive()
        {
            return camera.mFreeCamActive;
        }
        //
        public void FreeCamEnabled()
        {
            camera.SetFreeCamActive(true);
        }
        //
        public void FreeCamDisabled()
        {
            camera.SetFreeCamActive(false);
        }
        /////////////////////////////////////////////////////////////////////////

        // Debug ////////////////////////////////////////////////////////////
        //
        public void ToggleShadows()
        {
            mSceneInterface.RenderManager.ShadowsEnabled = !mSceneInterface.RenderManager.ShadowsEnabled;
        }
        //
        public void ToggleCollisionBoxes()
        {
            mShowCollisionBoxes = !mShowCollisionBoxes;
        }
        //
        // While collision boxes are shown, draws the edges of every hull that takes part in
        // collisions, as seen by the camera.
        //
        public void DrawCollisionBoxes(SpriteBatch sprite_batch)
        {
            if (mShowCollisionBoxes == false)
            {
                return;
            }
            //
            List<SceneEntity> scene_entities = new List<SceneEntity>();
            mSceneInterface.ObjectManager.FindFast(scene_entities);
            Viewport viewport = GetViewPort();
            Matrix view = GetCameraView();
            //
            foreach (SceneEntity scene_entity in scene_entities)
            {
                if (scene_entity.CollisionType == CollisionType.None)
                {
                    continue;
                }
                // corners 0-3 are the box's near face and 4-7 its far face, in the same order
                Vector3[] corners = scene_entity.WorldBoundingBox.GetCorners();
                for (int index = 0; index < corners.Length; index++)
                {
                    corners[index] = viewport.Project(corners[index], msProjectionMatrix, view, Matrix.Identity);
                }
                for (int index = 0; index < 4; index++)
                {
                    DrawCollisionBoxEdge(sprite_batch, corners[index], corners[(index + 1) % 4]);
                    DrawCollisionBoxEdge(sprite_batch, corners[index + 4], corners[(index + 1) % 4 + 4]);
                    DrawCollisionBoxEdge(sprite_batch, corners[index], corners[index + 4]);
                }
            }
        }
        //
        // an edge with an end behind the camera is not drawn
        private void DrawCollisionBoxEdge(SpriteBatch sprite_batch, Vector3 from, Vector3 to)
        {
            if (from.Z < 0.0f || from.Z > 1.0f || to.Z < 0.0f || to.Z > 1.0f)
            {
                return;
            }
            DebugLines.DrawLine(sprite_batch, Color.Yellow, new Vector2(from.X, from.Y), new Vector2(to.X, to.Y));
        }
        /////////////////////////////////////////////////////////////////////////
    }
}
