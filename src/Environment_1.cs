/*
 * Loads the first scene environment and builds the list of scene entities the avatar collides
 * with. Initialize must run first because it stores the game and environment manager and creates
 * the collision list. LoadEnvironment_1 then loads the scene content and lights and scans every
 * scene entity. Named objects are handed to the play field's postbox and snowman, and unnamed or
 * decorative entities are dropped from the collision list. UnloadEnvironment_1 empties that list
 * and detaches the player collider from the game and camera.
 */
using System.Collections.Generic;
using SynapseGaming.LightingSystem;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input; 
using Microsoft.Xna.Framework.GamerServices;

namespace AskMyAvatar
{
  /// <summary>
  /// Holds the collision list and the managers that LoadEnvironment_1 and UnloadEnvironment_1
  /// share.
  /// </summary>
  public class Environment_1
  {
    private AskMyAvatarGame askmyavatar_game;

    public AskMyAvatarGame AskMyAvatarGame
    {
       get { return askmyavatar_game; }
      set { askmyavatar_game = value; }
      }

    private EnvironmentManager mEnvironmentManager;
    /// <summary>
    /// Public, so other code can test the avatar against it. LoadEnvironment_1 fills it and
    /// UnloadEnvironment_1 empties it.
    /// </summary>
    public List<SceneEntity> mSceneObjectsForAvatarCollision;

    #region Initialize

    /// <summary>
    /// LoadEnvironment_1 and UnloadEnvironment_1 both use the list created here, so call this
    /// before either of them.
    /// </summary>
    public void Initialize( AskMyAvatarGame askmyavatar, EnvironmentManager environment_manager )
    {
        this.AskMyAvatarGame = askmyavatar;
        mEnvironmentManager = environment_manager;

        mSceneObjectsForAvatarCollision = new List<SceneEntity>();
    }

    #endregion

    public void LoadEnvironment_1(AskMyAvatarGame askmyavatar, GameTime game_time)
    {
        // Any non-null scene repository makes the whole call do nothing. That includes the one
        // assigned further down, so repeated calls load only once.
        if (AskMyAvatarGame.mContentRepository_Scene != null)
            return;    // environment is loaded.


        // Paired with StopBackgroundLoadingThread at the end of the method, so the two calls
        // bracket all of the loading work below.
        AskMyAvatarGame.SetupBackgroundLoadingThread(game_time);    // light bank status

        // Environment_1
        mEnvironmentManager.SetCurrentEnvironment(EnvironmentManager.eEnvironments.ENVIRONMENT_1);

        bool reload_content_repo = false;
        #region unload_existing_scene
        // Unload scene.
        if (AskMyAvatarGame.mContentRepository_Scene != null)
        {
            mEnvironmentManager.ClearScene();
            reload_content_repo = true;
        }
        #endregion


        #region content_repository_Scene_1

        // Content_Scene_1
        AskMyAvatarGame.mContentManager_Scene = new ContentManager( AskMyAvatarGame.Services );
        AskMyAvatarGame.mContentManager_Scene.RootDirectory = "Content_Scene_1";
        // Once this is assigned, later calls stop at the early return check.
        AskMyAvatarGame.mContentRepository_Scene = AskMyAvatarGame.mContentManager_Scene.Load<ContentRepository>("Content_Scene_1");

        
        // Load lights for Scene_1 environment
        mEnvironmentManager.Load_EnvironmentSceneLights(AskMyAvatarGame.mContentRepository_Scene, "../Content_Scene_1/");

        #endregion

        
        // Collects both unnamed entities and named ones that are excluded from collision, so a
        // single pass can remove them all afterwards.
        List<SceneEntity> list_of_unamed_objects = new List<SceneEntity>();


        // Environment_1: Save scene objects in list to check against the avatar later.
        AskMyAvatarGame.mSceneInterface.ObjectManager.FindFast(mSceneObjectsForAvatarCollision);
        foreach (SceneEntity scene_entity in mSceneObjectsForAvatarCollision)
        {
            // An entity with an empty name cannot be matched to anything. It is queued for removal
            // and skips the cast below.
            if (scene_entity.Name == "")
            {
                list_of_unamed_objects.Add(scene_entity);                   
                continue;
            }
         
            // The cast throws InvalidCastException if a named entity is not a SceneObject. Only
            // the first matching name in the chain below is assigned.
            SceneObject scene_object = (SceneObject)scene_entity;

                // PlayField game objects 
                if (scene_object.Name == "Postbox")
                {
                    AskMyAvatarGame.mPlayField.mPostbox.mPostboxObject = scene_object;
                }
                else if (scene_object.Name == "Snowman")
                {
                    AskMyAvatarGame.mPlayField.mSnowman.mSnowmanObject = scene_object;
                }
                else if (scene_object.Name == Globals.SNOWMAN_PART_NAME_CARROT)
                {
                    // Snowman parts are stored on the snowman here and also appear in the
                    // exclusion list below. They stay reachable through the play field but are
                    // never collided with.
                    AskMyAvatarGame.mPlayField.mSnowman.mCarrotObject = scene_object;
                }
                else if (scene_object.Name == Globals.SNOWMAN_PART_NAME_COAL)
                {
                    AskMyAvatarGame.mPlayField.mSnowman.mCoalObject = scene_object;
                }
                else if (scene_object.Name == Globals.SNOWMAN_PART_NAME_SCARF)
                {
                    AskMyAvatarGame.mPlayField.mSnowman.mScarfObject = scene_object;
                }
                else if (scene_object.Name == Globals.SNOWMAN_PART_NAME_HAT)
                {
                    AskMyAvatarGame.mPlayField.mSnowman.mHatObject = scene_object;
                }
                else if (scene_object.Name == Globals.SNOWMAN_PART_NAME_BUTTONS)
                {
                    AskMyAvatarGame.mPlayField.mSnowman.mButtonsObject = scene_object;
                }
                else if (scene_object.Name == "Present")
                {
                    // Every object named Present is passed on, so several can be added. Presents
                    // are not in the exclusion list, so they stay collidable, as do the postbox
                    // and the snowman.
                    AskMyAvatarGame.mPlayField.mSnowman.AddPresentObject(scene_object);
                }

                // Scene objects that are not for avatar collision
                if( scene_object.Name == "DustingOfSnow"
                    || scene_object.Name == "Park"
                    || scene_object.Name == "COL_PARK"
                    || scene_object.Name == "Flare"
                    || scene_object.Name == "FootPrints"
                    || scene_object.Name == "LampString"
                    || scene_object.Name == "Sconce"
                    || scene_object.Name == "StatueFountain"
                    || scene_object.Name == "StatueFoutainBase"
                    || scene_object.Name == "StatueA"
                    || scene_object.Name == "StatueB"
                    || scene_object.Name == "FountainBottoM"
                    || scene_object.Name == "FountainLights"
                    || scene_object.Name == "HotSquare"
                    || scene_object.Name == Globals.SNOWMAN_PART_NAME_CARROT
                    || scene_object.Name == Globals.SNOWMAN_PART_NAME_COAL
                    || scene_object.Name == Globals.SNOWMAN_PART_NAME_SCARF
                    || scene_object.Name == Globals.SNOWMAN_PART_NAME_HAT
                    || scene_object.Name == Globals.SNOWMAN_PART_NAME_BUTTONS
                    )
                {
                        // Each entity is queued at most once: unnamed ones skip this test through
                        // the continue above.
                        list_of_unamed_objects.Add(scene_entity);                   
                }



        }// for-each-scene_entity

        // Environment_1: Remove unnamed and non-collision scene objects from mSceneObjectsForAvatarCollision.
        foreach (SceneEntity ase in list_of_unamed_objects)
                {
                    // Removal happens in a second pass because changing a List<T> while a foreach
                    // runs over it throws InvalidOperationException. For example, from 10 entities
                    // with 2 unnamed and 3 excluded, 5 remain.
                    mSceneObjectsForAvatarCollision.Remove(ase);
                }

        if (reload_content_repo)
        {
            mEnvironmentManager.ReloadAfterEnviornmentChange();
        }

        AskMyAvatarGame.CreatePlayerCollider();        // after scene to determine height for the avatar / camera.
     
        AskMyAvatarGame.StopBackgroundLoadingThread();  // light bank status

    }// public void LoadEnvironment1



    #region UnloadEnvironment_1
    /// <summary>
    /// Clears the collision list and nulls the game's collider and the camera's player, leaving the
    /// list ready for the next load.
    /// </summary>
    public void UnloadEnvironment_1()
    {
        mSceneObjectsForAvatarCollision.Clear();
        AskMyAvatarGame.mPlayerCollider = null;
        AskMyAvatarGame.camera.player = null;
    }
    #endregion



  }// class Environment_1
}// namespace AskMyAvatar
