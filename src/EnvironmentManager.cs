using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace AskMyAvatar
{
    /// <summary>
    /// Holds the game's environments and puts the current one's scene objects into the scene
    /// interface, where Environment_1 finds them by name.
    /// </summary>
    public class EnvironmentManager
    {
        // Class VARs ////////////////////////////////////////////////////////////
        //
        private AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }
        //
        public enum eEnvironments
        {
            ENVIRONMENT_1,

            Count,
        };
        public eEnvironments mCurrentEnvironment = eEnvironments.ENVIRONMENT_1;
        //
        public Environment_1 mEnvironment_1;
        //
        // the scene objects made from the current environment's content, in its order
        public List<SceneObject> mEnvironmentObjects = new List<SceneObject>();
        private ContentRepository mContentRepository = null;
        /////////////////////////////////////////////////////////////////////////

        // Initialization ////////////////////////////////////////////////////////
        //
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
            //
            mEnvironment_1 = new Environment_1();
            mEnvironment_1.Initialize(AskMyAvatarGame, this);
        }
        //
        public void SetCurrentEnvironment(eEnvironments environment)
        {
            mCurrentEnvironment = environment;
        }
        //
        // Makes a scene object for each object of the content (a blank box standing on its
        // position) and submits it to the scene. The objects have no art, so the content path
        // names nothing to load.
        //
        public void Load_EnvironmentSceneLights(ContentRepository content_repository, string path)
        {
            mContentRepository = content_repository;
            //
            foreach (SceneObjectInfo object_info in content_repository.SceneObjects)
            {
                Vector3 half_size = object_info.Size / 2.0f;
                BoundingBox object_box = new BoundingBox(new Vector3(-half_size.X, 0.0f, -half_size.Z), new Vector3(half_size.X, object_info.Size.Y, half_size.Z));
                SceneObject scene_object = new SceneObject(object_info.Name, object_box);
                scene_object.World = Matrix.CreateTranslation(object_info.Position);
                scene_object.CollisionType = object_info.CollisionType;
                //
                mEnvironmentObjects.Add(scene_object);
                AskMyAvatarGame.mSceneInterface.ObjectManager.Submit(scene_object);
            }
            //
            SetDefaultObjectVisibilityOptions_ForEnvironment();
        } // end function Load_EnvironmentSceneLights
        //
        /////////////////////////////////////////////////////////////////////////

        // Changing environments /////////////////////////////////////////////////
        //
        public void ClearScene()
        {
            AskMyAvatarGame.mPlayField.ResetBeforeEnviornmentChange();
            //
            foreach (SceneObject scene_object in mEnvironmentObjects)
            {
                AskMyAvatarGame.mSceneInterface.ObjectManager.Remove(scene_object);
            }
            mEnvironmentObjects.Clear();
        } // end function ClearScene
        //
        public void ReloadAfterEnviornmentChange()
        {
            AskMyAvatarGame.mSceneInterface.ObjectManager.Optimize();
            AskMyAvatarGame.mPlayField.ReloadAfterEnviornmentChange();
        } // end function ReloadAfterEnviornmentChange
        //
        // Every object of the environment goes back to the visibility its content gives it.
        //
        public void SetDefaultObjectVisibilityOptions_ForEnvironment()
        {
            for (int index = 0; index < mEnvironmentObjects.Count; index++)
            {
                mEnvironmentObjects[index].Visibility = mContentRepository.SceneObjects[index].Visibility;
            }
        } // end function SetDefaultObjectVisibilityOptions_ForEnvironment
        /////////////////////////////////////////////////////////////////////////

        // end class EnvironmentManager
    }
}
