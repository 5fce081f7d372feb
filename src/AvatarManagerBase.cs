using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;


namespace AskMyAvatar
{
  /// <summary>
  /// holds all avatars and is a general interface for dealing with avatars
  /// instanced on the xbox object is a derived class of this
  /// </summary>
  public class AvatarManagerBase
  {
    private AskMyAvatarGame askmyavatar_game;

    public const int INVALID_AVATAR_INDEX = -1;
    public const string BAD_SPACE = "\u00A0"; // the non-breaking space QuestionManager also replaces

    /// <summary>
    /// data per avatar
    /// </summary>
    public struct tAvatarInfo
    {
      public IAvatarAnimation mCurrentAnimation;
      public AvatarAnimatorBase.AnimationType mCurrentAnimationType;
      public bool mAnimationIsIdleType;
      private bool mIsActive;
      public Vector3 mPosition;
      public float mRotation;
      public float mScaleFactor;

      public TimeSpan mTimeUntilMessageDisplay;
      public int mQuestionIndex;
      public TimeSpan mTimeForNewMessageTimer;

      // if we are in state -- mIsWalking == false this is the amount of timer until we are ready to transition to walking
      // otherwise value is ignored, set to 0
      public TimeSpan mTimeUntilWeStartWalking;
      // if we are in state -- mIsWalking == true this timer is how long we have been walking so far (before transitioning to stand)
      // otherwise value is ignored, set to 0
      public TimeSpan mHowLongWeveBeenWalkingTimer;

      // param for loop animation logic
      public bool mIsWalking;

      // if the avatar was hit by snowball, give the player a bonus when he tries to match
      // this is the timer until the player cant get the bonus anymore
      public bool mWasHitBySnowball;
      public TimeSpan mHitBySnowballTimer;

      public AvatarCollider mAvatarCollider;
      public SynapseGaming.LightingSystem.Rendering.Avatar mSunburnsAvatarObject;

      // each avatar has their own avatarRenderer and description.
      public AvatarRenderer mAvatarRenderer;
      public AvatarDescription mAvatarDescription;

      public void Init()
      {
        mIsActive = false;
        mPosition = Vector3.Zero;
        mRotation = 0.0f;
        mScaleFactor = 1.0f;

        mTimeUntilMessageDisplay = TimeSpan.Zero;
        mTimeForNewMessageTimer = TimeSpan.Zero;

        mTimeUntilWeStartWalking = TimeSpan.Zero;
        mHowLongWeveBeenWalkingTimer = TimeSpan.Zero;
        mIsWalking = false;

        mWasHitBySnowball = false;
        mHitBySnowballTimer = TimeSpan.Zero;

        mSunburnsAvatarObject = null;
        mAvatarRenderer = null;
        mAvatarDescription = null;
        mCurrentAnimation = null;
        mCurrentAnimationType = AvatarAnimatorBase.AnimationType.ANIMATION_TYPE_INVALID;
        mAnimationIsIdleType = false;
      }

      public void Disable()
      {
        mIsActive = false;
        // Disable needs mSunburnsAvatarObject to be set, while Enable checks it for null.
        mSunburnsAvatarObject.Visibility = ObjectVisibility.RenderedAsOmitted;

        mTimeUntilMessageDisplay = TimeSpan.Zero;
        mTimeForNewMessageTimer = TimeSpan.Zero;

        mTimeUntilWeStartWalking = TimeSpan.Zero;
        mHowLongWeveBeenWalkingTimer = TimeSpan.Zero;
        mIsWalking = false;

        mWasHitBySnowball = false;
        mHitBySnowballTimer = TimeSpan.Zero;

        mCurrentAnimation = null;
        mCurrentAnimationType = AvatarAnimatorBase.AnimationType.ANIMATION_TYPE_INVALID;
        mAnimationIsIdleType = false;
      }

      public void Enable()
      {
        mIsActive = true;

        if (mSunburnsAvatarObject != null)
        {
          mSunburnsAvatarObject.Visibility = SynapseGaming.LightingSystem.Core.ObjectVisibility.Rendered;

        }

        mTimeUntilMessageDisplay = TimeSpan.Zero;
        mTimeForNewMessageTimer = TimeSpan.Zero;

        // Enabled avatars stand for 3 to 7 whole seconds before their first walk.
        mTimeUntilWeStartWalking = TimeSpan.FromSeconds(RNG.GetRandomInt(AvatarManagerBase.MIN_SECONDS_BEFORE_STARTING_TO_WALK, AvatarManagerBase.MAX_SECONDS_BEFORE_STARTING_TO_WALK));
        mHowLongWeveBeenWalkingTimer = TimeSpan.Zero;
        mIsWalking = false;

        mWasHitBySnowball = false;
        mHitBySnowballTimer = TimeSpan.Zero;
      }

      public bool IsActive()
      {
        // An avatar counts as active only when it is enabled and its renderer is Ready, so it can
        // be enabled but still not active while it loads.
        return (mIsActive && (mAvatarRenderer.State == AvatarRendererState.Ready));
      }
    };

    public int mSignedInPlayerIndex = INVALID_AVATAR_INDEX;
    // all avatars have stat structs regardless if the device is instanced on the pc or xbox
    public List<tAvatarInfo> mAvatars = new List<tAvatarInfo>(Globals.MAX_AVATARS);

    public AvatarLoaderXbox mAvatarLoader;
    public AvatarAnimatorXbox mAvatarAnimator;
    public AvatarSpawner mAvatarSpawner;

    private Matrix mAvatarColliderScaleMatrix = Matrix.Identity;

    public AskMyAvatarGame AskMyAvatarGame
    {
      get { return askmyavatar_game; }
      set { askmyavatar_game = value; }
    }
    //-------------------------
    // const vars
    //-------------------------

    private const int MIN_SECONDS_BEFORE_STARTING_TO_WALK = 3;
    private const int MAX_SECONDS_BEFORE_STARTING_TO_WALK = 7;
    private const int MIN_SECONDS_TO_WALK = 3;
    private const int MAX_SECONDS_TO_WALK = 5;
    // amt to move avatar per game loop
    private const float MIN_AVATAR_WALKING_SPEED = 0.02f;
    private const float MAX_AVATAR_WALKING_SPEED = 0.05f;

    private float CAMERA_BOUNDS_LEFT_OF_PLAYER = 5.0f;
    private float CAMERA_BOUNDS_RIGHT_OF_PLAYER = 5.0f;
    private float CAMERA_BOUNDS_BELOW_PLAYER = 3.0f;

    // offset of where we draw the question mark w.r.t avatar root
    private float HEIGHT_OFFSET_FOR_QUESTION_MARK_TEXT = 2.0f;

    // end of const vars
    //-------------------------
    //-------------------------
    //-------------------------

    public void Initialize(AskMyAvatarGame askmyavatar)
    {
      this.AskMyAvatarGame = askmyavatar;

      mAvatarLoader = new AvatarLoaderXbox();
      mAvatarAnimator = new AvatarAnimatorXbox();
      mAvatarSpawner = new AvatarSpawner();

      mAvatarLoader.Initialize(this.AskMyAvatarGame, this);
      mAvatarAnimator.Initialize(this.AskMyAvatarGame, this);
      mAvatarSpawner.Initialize(this.AskMyAvatarGame, this);

      mSignedInPlayerIndex = INVALID_AVATAR_INDEX;
      mAvatarColliderScaleMatrix = Matrix.CreateScale(1.0f);
    }

    // usually we would have a seperate load content and unload content function since some sub systems are vid dependent
    // and other are not.
    // by selecting the video settings if we change over from hires to low res, we need to unload and reload textures
    public void LoadContent_Global()
    {
      this.AskMyAvatarGame.DisplayWhatsBeingLoaded("Load Avatar Animations");
      mAvatarAnimator.LoadAllAnimations();
    }

    // we call this again when the videos setting change
    public void LoadContent_InGame()
    {
      LoadTexturesBasedOnResolution();
    }
    private void LoadTexturesBasedOnResolution()
    {
      SetVarsBasedOnResolution();
    }
    private void SetVarsBasedOnResolution()
    {
    }

    public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
    {
      LoadTexturesBasedOnResolution();
    }

    public void UnloadContent()
    {
      UnloadAvatars();

      mAvatars = null;
    }

    public void UnloadAvatar(int avatar_index)
    {
      if ((avatar_index >= 0) && (avatar_index < this.mAvatars.Count))
      {
        DisableAvatar(avatar_index);

        if (mAvatars[avatar_index].mAvatarCollider != null)
        {
          AskMyAvatarGame.mSceneInterface.ObjectManager.Remove(mAvatars[avatar_index].mAvatarCollider);
        }

        if (mAvatars[avatar_index].mSunburnsAvatarObject != null)
        {
          this.AskMyAvatarGame.mSceneInterface.AvatarManager.Remove(mAvatars[avatar_index].mSunburnsAvatarObject);
        }

        // Remove(value) on a struct list deletes the first entry equal to this one, and later
        // indices move down by one, so any stored index after it, including mSignedInPlayerIndex,
        // then points to a different avatar.
        this.mAvatars.Remove(this.mAvatars[avatar_index]);
      }
    }

    public void UnloadAvatars()
    {
      if (mAvatars != null)
        while (mAvatars.Count > 0)
          UnloadAvatar(0);

      if (mAvatars != null)
        mAvatars.Clear();
      mSignedInPlayerIndex = INVALID_AVATAR_INDEX;
    }

    public void DisableAllAvatars()
    {
      for (int i = 0; i < this.mAvatars.Count; i++)
      {
        DisableAvatar(i);
      }

      // Besides disabling, this unloads the avatars: they leave the list and the scene, so every
      // avatar index held elsewhere, the player's too, is no longer valid.
      UnloadAvatars();
    }

    public void DisableAllAvatars_ExceptPlayer()
    {
      for (int i = 0; i < this.mAvatars.Count; i++)
      {
        if (i == mSignedInPlayerIndex)
          continue;

        if (this.mAvatars[i].IsActive())
        {
          DisableAvatar(i);
        }
      }
    }

    public void EnableAllAvatars_ExceptPlayer()
    {
      for (int i = 0; i < this.mAvatars.Count; i++)
      {
        if (i == mSignedInPlayerIndex)
          continue;

        EnableAvatar(i);
      }
    }

    public void Update(GameTime game_time)
    {
      // is_loading is set here but not read in this method.
      bool is_loading = true;
      // require at least one call to loadContent before we move on
      if (mAvatarLoader.mAvatarLoadingState == AvatarLoaderBase.eAvatarLoadingState.AVATAR_LOADING_STATE__DONE)
      {
        is_loading = false;
      }
      if (!AskMyAvatarGame.AreGlobalAssetsLoaded())
      {
        return;
      }

      if ((AskMyAvatarGame.GetGameState() == AskMyAvatarGame.Actions.GAMESTATE_INVALID) ||
          (AskMyAvatarGame.GetGameState() == AskMyAvatarGame.Actions.GAMESTATE_PRESS_START_SCREEN) ||
          (AskMyAvatarGame.mGameIsExiting))
      {
        return;
      }

      // automatically called in the background until finished so our main thread calls return immediately
      if (!mAvatarLoader.mAvatarsHaveBeenLoaded)
      {
          // Called each update until loading finishes; the loader works in the background, so this
          // returns immediately.
          mAvatarLoader.LoadAllAvatars();
      }

      if (AskMyAvatarGame.IsFreeCamActive())
      {
        EnableAvatarShadowsIfValid();
        return;
      }

      // there was no avatars in the avatar xml
      if ((mAvatars == null) || (mAvatars.Count == 0))
      {
        return;
      }

      UpdateOurTimers(game_time);
      mAvatarAnimator.UpdateAllAnimations(game_time);

      EnableAvatarShadowsIfValid();
        
      // update our collider ( needed for hit anything detection )
      // we need to go through the physics system
      for (int i = 0; i < mAvatars.Count; i++)
      {
        // Inactive avatars keep their last collider transform.
        if (mAvatars[i].IsActive() && mAvatars[i].mAvatarCollider != null)
        {
          // so we can hit bots lower than there head with the raycast we need to raise the collider?
          Vector3 tmp_pos = mAvatars[i].mPosition;
          // The collider is raised one unit above the avatar's root so that raycasts at body
          // height hit it.
          tmp_pos.Y += 1.0f;
          mAvatars[i].mAvatarCollider.World = this.mAvatarColliderScaleMatrix * 
                         Matrix.CreateRotationY(0.0f) * 
                         Matrix.CreateTranslation(tmp_pos);
        }
      }
    }
    private void EnableAvatarShadowsIfValid()
    {
      // The shadow update skips every fifth frame (frames 0, 5, 10 ...), so it runs on four frames
      // out of five.
      if (this.AskMyAvatarGame.mCurrentUpdateFrame % 5 == 0)
      {
        return;
      }
      
      int num_shadows_enabled = 0;
      int num_shadows_disabled = 0;
      Vector3 player_pos = AskMyAvatarGame.mPlayerCollider.World.Translation;

      for (int i = 0; i < mAvatars.Count; i++)
      {
        // need valid avatarRenderer to draw
        if (i == mSignedInPlayerIndex)
        {
          continue;
        }
        
        // This check uses the renderer state directly, so inactive avatars with a Ready renderer
        // still get their visibility set here.
        if (mAvatars[i].mAvatarRenderer.State != AvatarRendererState.Ready)
        {
          continue;
        }

        if (i == mSignedInPlayerIndex)
        {
          mAvatars[i].mSunburnsAvatarObject.Visibility = ObjectVisibility.RenderedFullShadowed;
          continue;
        }

        // The debug option hides avatars completely and takes priority over the distance rule.
        if (this.AskMyAvatarGame.mDebugMenu.mDebugOption_DisableAvatars)
        {
          mAvatars[i].mSunburnsAvatarObject.Visibility = ObjectVisibility.RenderedAsOmitted;
          continue;
        }

        if (this.AskMyAvatarGame.IsFreeCamActive())
        {
          mAvatars[i].mSunburnsAvatarObject.Visibility = ObjectVisibility.RenderedFullShadowed;
          continue;
        }

        // shadows for avatars are only valid for avatars close to the player
        Vector3 avatar_pos = mAvatars[i].mPosition;
        float dist = Vector3.Distance(player_pos, avatar_pos);
        const float SHADOW_INVALID_DIST = 13.0f;
        float cutoff_dist = SHADOW_INVALID_DIST;

        // Avatars closer than 13 units to the player render with shadows; all others are left out
        // of rendering, not just shadowless.
        if (dist < (SHADOW_INVALID_DIST))
        {
          num_shadows_enabled++;
          mAvatars[i].mSunburnsAvatarObject.Visibility = ObjectVisibility.RenderedFullShadowed;
          continue;
        }

        num_shadows_disabled++;
        mAvatars[i].mSunburnsAvatarObject.Visibility = ObjectVisibility.RenderedAsOmitted;
        continue;
      }
    }
    private bool AvatarOutOfCameraView(Vector3 player_pos, Vector3 avatar_pos)
    {
      float dist_to_player = Vector3.Distance(avatar_pos, player_pos);
      Vector3 camera_pos = this.AskMyAvatarGame.camera.Position;

      return true;
    }
    private void UpdateOurTimers(GameTime game_time)
    {
      for (int p = 0; p < mAvatars.Count; p++)
      {
        if (p == this.mSignedInPlayerIndex)
          continue;

        if (!mAvatars[p].IsActive())
        {
          continue;
        }

        // tAvatarInfo is a struct, so this is a copy; every change below is lost unless it is
        // stored back into mAvatars[p] at the end of the loop.
        tAvatarInfo tmp = mAvatars[p];

        tmp.mTimeUntilMessageDisplay -= game_time.ElapsedGameTime;
        if (tmp.mTimeUntilMessageDisplay <= TimeSpan.Zero)
        {
          tmp.mTimeUntilMessageDisplay = TimeSpan.Zero;
        }

        tmp.mTimeForNewMessageTimer -= game_time.ElapsedGameTime;
        if (tmp.mTimeForNewMessageTimer <= TimeSpan.Zero)
        {
          tmp.mTimeForNewMessageTimer = TimeSpan.Zero;
        }

        // avatar logic
        if (tmp.mIsWalking)
        {
          // if the avatar is walking we want to let his walk a bit before both picking a new direction and allowing
          // him to stop :(
          UpdateWalking(ref tmp, p, game_time);
        }
        else
        {
          if (mAvatarLoader.mAvatarLoadingState == AvatarLoaderBase.eAvatarLoadingState.AVATAR_LOADING_STATE__DONE)
          {
            
            tmp.mTimeUntilWeStartWalking -= game_time.ElapsedGameTime;
            if (tmp.mTimeUntilWeStartWalking <= TimeSpan.Zero)
            {
              StartWalking(ref tmp, p);               // the update could be skipped as well since start walking updates the state for us
            }
          }
        }

        tmp.mHitBySnowballTimer -= game_time.ElapsedGameTime;
        if (tmp.mHitBySnowballTimer <= TimeSpan.Zero)
        {
          tmp.mHitBySnowballTimer = TimeSpan.Zero;
        }

        mAvatars[p] = tmp;
      }
    }

    private void StartWalking(ref tAvatarInfo avatar_info, int avatar_index)
    {
      // make him face a new direction after 3 - 5 seconds
      float rand_amt_to_turn = RNG.GetRandomFloat(45.0f, 315.0f);    // we dont want turns that are too small
      // The turn is between 45 and 315 degrees, so new_rot stays under 720 and one subtraction
      // keeps it in 0..360; for example 300 + 100 = 400 becomes 40.
      float new_rot = avatar_info.mRotation + rand_amt_to_turn;
      if (new_rot > 360.0f)
      {
        new_rot -= 360.0f;
      }
      
      // need to write over this code to be able to use the access to the getters/setters
      this.mAvatars[avatar_index] = avatar_info;
      SetAvatarPositionAndRotation(avatar_index, avatar_info.mPosition, new_rot);
      avatar_info = this.mAvatars[avatar_index];
     
      avatar_info.mIsWalking = true;

      int time_to_walk = RNG.GetRandomInt(MIN_SECONDS_TO_WALK, MAX_SECONDS_TO_WALK);
      // Despite its name, this field counts down from 3 to 5 whole seconds; UpdateWalking stops
      // the avatar when it reaches zero.
      avatar_info.mHowLongWeveBeenWalkingTimer = TimeSpan.FromSeconds(time_to_walk);
      avatar_info.mTimeUntilWeStartWalking = TimeSpan.Zero;

      // PlayAnimation works on the list entry, so the walking state must be stored before the call
      // and read back after it in case the animator changed it.
      mAvatars[avatar_index] = avatar_info;
      mAvatarAnimator.PlayAnimation(avatar_index, AvatarAnimatorBase.AnimationType.Walk, false);

      avatar_info = mAvatars[avatar_index];
    }

    private void UpdateWalking(ref tAvatarInfo avatar_info, int avatar_index, GameTime game_time)
    {
      avatar_info.mHowLongWeveBeenWalkingTimer -= game_time.ElapsedGameTime;

      // When the walk time runs out the avatar stops and this frame does not move it.
      if (avatar_info.mHowLongWeveBeenWalkingTimer <= TimeSpan.Zero)
      {
        StopWalking(ref avatar_info, avatar_index);
        return;
      }
      
      Vector3 new_pos = avatar_info.mPosition;
     
       // use new facing direction for his walking direction
      Vector3 facing_dir = Vector3.Normalize(avatar_info.mSunburnsAvatarObject.World.Forward);
      // Each frame moves 0.02 to 0.05 units, picked again every frame, so the speed varies a
      // little from step to step.
      float rand_speed = RNG.GetRandomFloat(MIN_AVATAR_WALKING_SPEED, MAX_AVATAR_WALKING_SPEED);
      new_pos += facing_dir * rand_speed;

      bool needs_rot_change = false;

      // ------------------------
      // do avatar validation run the big logic once every 2 updates ( main perf cost )
      if (this.AskMyAvatarGame.mCurrentUpdateFrame % 2 == 0)
      {
        SceneObject hit_object = null;
        // DoesCollide is given both the current and the next position, so the step itself is
        // tested before new_pos is used.
        if (this.AskMyAvatarGame.mPlayField.DoesCollide(avatar_index, avatar_info.mPosition, new_pos, avatar_info.mSunburnsAvatarObject.World.Forward, ref hit_object))
        {
          StopWalking(ref avatar_info, avatar_index);
          // The step is not taken, so the avatar stays where it stood.
          new_pos = avatar_info.mPosition;

          if (hit_object != null)
          {
            // since we call stop walking the animations will stop, so we dont want to "start them" again, so skip the write back below.
            if ((hit_object.Name == "FenceLeft") || (hit_object.Name == "FenceRight") ||
               (hit_object.Name == "FenceFront") || (hit_object.Name == "FenceRear"))
            {
              needs_rot_change = true;
            }
          }
        }
      }
      // ------------------------

      // also dont let the avatar walk away too far from his pen by testing where he will be after this step
      if ((new_pos.X < Globals.HARD_WORLD_BOUNDS__LEFT) ||
          (new_pos.X > Globals.HARD_WORLD_BOUNDS__RIGHT) ||
          (new_pos.Z < Globals.HARD_WORLD_BOUNDS__TOP) ||
          (new_pos.Z > Globals.HARD_WORLD_BOUNDS__BOTTOM))
      {
        StopWalking(ref avatar_info, avatar_index);
        // since we call stop walking the animations will stop, so we dont want to "start them" again, so skip the write back below.
        needs_rot_change = true;
      }

      // for fences or for out of bounds, swap directions
      if (needs_rot_change)
      {
        // change his face direction
        float new_rot = avatar_info.mRotation + 180.0f;
        if (new_rot > 360.0f)
        {
          new_rot -= 360.0f;
        }

        avatar_info.mRotation = new_rot;

        // -------------------------------
        // do the write back
        this.mAvatars[avatar_index] = avatar_info;
        SetAvatarPositionAndRotation(avatar_index, avatar_info.mPosition, new_rot);
        avatar_info = this.mAvatars[avatar_index];
        // -------------------------------
      }
      else
      {
        // ------ update active info ---------
        this.mAvatars[avatar_index] = avatar_info;
        SetAvatarPositionAndRotation(avatar_index, new_pos, avatar_info.mRotation);
        avatar_info = this.mAvatars[avatar_index];
        // ------ done update active info -----------
      }
    }
    public void StopWalking(ref tAvatarInfo avatar_info, int avatar_index)
    {
      avatar_info.mHowLongWeveBeenWalkingTimer      = TimeSpan.Zero;
      // The next walk starts after 3 to 7 whole seconds of standing.
      avatar_info.mTimeUntilWeStartWalking          = TimeSpan.FromSeconds(RNG.GetRandomInt(MIN_SECONDS_BEFORE_STARTING_TO_WALK, MAX_SECONDS_BEFORE_STARTING_TO_WALK));

      // handle animations
      if (avatar_info.mIsWalking)
      {
        avatar_info.mIsWalking = false;
        // PlayRandomIdle works on the list entry, so mIsWalking = false must already be stored
        // there, and the entry is reloaded so the caller's ref copy keeps the animator's changes.
        mAvatars[avatar_index] = avatar_info;
        mAvatarAnimator.PlayRandomIdle(avatar_index);
        avatar_info = mAvatars[avatar_index];
      }
    }
    public bool EnableAvatar(int avatar_index)
    {
      bool anim_started_properly = false;

      tAvatarInfo tmp = mAvatars[avatar_index];
      Vector3 pos = Vector3.Zero;
      float rot = 0.0f;
      // EnableAvatar always places the avatar at the origin facing rotation 0; the spawner or
      // caller has to move it afterwards.
      bool is_disabled = true;    // this code path is only called for enabling disabled avatars
      tmp.Enable();
      tmp.mPosition = pos;
      tmp.mRotation = rot;
      mAvatars[avatar_index] = tmp;

      // a way to call random animations from the asset, 
      anim_started_properly = mAvatarAnimator.PlayRandomIdle(avatar_index);

      // notify server
      AskMyAvatarGame.EnableAvatar(INVALID_AVATAR_INDEX, avatar_index, is_disabled);
      SetAvatarPositionAndRotation(avatar_index, pos, rot);

      return anim_started_properly;
    }
    public void DisableAvatar(int avatar_index)
    {
      tAvatarInfo tmp = mAvatars[avatar_index];
      tmp.Disable();
      mAvatars[avatar_index] = tmp;

      this.AskMyAvatarGame.DisableAvatar(avatar_index);
    }

    // using world matrixl
    public void SetAvatarPositionAndRotation(int index, Vector3 position, float rotation)
    {
      // first update our info 
      tAvatarInfo info = mAvatars[index];
      info.mPosition = position;
      info.mRotation = rotation;
      mAvatars[index] = info;

      // now use it
      Matrix up_fix_matrix = Matrix.CreateRotationX(0.0f);
      // Scale is applied first, then rotation about Y, then translation, so scaling and turning
      // happen around the avatar's root.
      Matrix scale = Matrix.CreateScale(mAvatars[index].mScaleFactor);

      up_fix_matrix *= Matrix.CreateRotationY(MathHelper.ToRadians(rotation));
      Matrix translation = Matrix.CreateTranslation(position);
      mAvatars[index].mSunburnsAvatarObject.World = scale * up_fix_matrix * translation;
    }

    // this is causing a bad stick effect so its turned off, goes with GetRotation()
    public void SetAvatarPositionAndRotation(ref tAvatarInfo avatar_info, Vector3 direction)
    {
      Quaternion quat = Quaternion.Identity;
      if (GetRotation(Vector3.Forward, direction, Vector3.Up, out quat))
      {
        Matrix rot = 
                    Matrix.CreateScale(avatar_info.mScaleFactor) *
                    Matrix.CreateFromQuaternion(quat) *
                    Matrix.CreateTranslation(avatar_info.mPosition);

        avatar_info.mSunburnsAvatarObject.World = rot;
      }
    }

    // this is causing a bad stick wobbling problem in general, probably need to use half the angle between the 
    // source and dest vectors
    private static bool GetRotation(Vector3 source, Vector3 dest, Vector3 up, out Quaternion rotation_result)
    {
      rotation_result = Quaternion.Identity;

      float dot = Vector3.Dot(source, dest);
      // Returns false when the vectors are parallel or opposite, because their cross product is
      // zero and cannot be normalized into an axis.
      if (Math.Abs(dot - (-1.0f)) < 0.000001f)
      {
        return false;
      }
      if (Math.Abs(dot - (1.0f)) < 0.000001f)
      {
        return false;
      }

      float rotAngle = (float)Math.Acos(dot);
      float needed_correction = MathHelper.ToRadians(180.0f);

      // 180 degrees is added to the angle from acos; for example, a dot of 0 gives 90 + 180 = 270
      // degrees.
      rotAngle += needed_correction;

      Vector3 rotAxis = Vector3.Cross(source, dest);
      rotAxis = Vector3.Normalize(rotAxis);

      rotation_result = Quaternion.CreateFromAxisAngle(rotAxis, rotAngle);
      return true;
    }


    public int GetNextAvailableAvatarIndex()
    {
      // find a free index
      for (int p = 0; p < mAvatars.Count; p++)
      {
        // Skips the player slot; returns the first avatar that is not active, or
        // INVALID_AVATAR_INDEX if every slot is active.
        if (p == mSignedInPlayerIndex)
          continue;

        if (!mAvatars[p].IsActive())
          return p;
      }

      return INVALID_AVATAR_INDEX;
    }

    public bool PlayRandomIdle(int avatar_index)
    {
      return mAvatarAnimator.PlayRandomIdle(avatar_index);
    }
    

    public tAvatarInfo GetAvatarInfo(int avatar_index)
    {
      return mAvatars[avatar_index];
    }
        
    // video resolution was changed, we need to reload the resolution specific assets ( i.e. scale down the textures )
    public void ReloadAfterEnviornmentChange()
    {
      return;
    }

    public void DrawText(SpriteBatch sprite_batch)
    {
      if (AskMyAvatarGame.GetGameState() != AskMyAvatarGame.Actions.GAMESTATE_GAME)
      {
        return;
      }

      DrawQuestionMarkOverAvatars(sprite_batch);
    }
    private void DrawQuestionMarkOverAvatars(SpriteBatch sprite_batch)
    {
      // no need to draw question marks after you have answered all the questions
      if (this.AskMyAvatarGame.mPlayField.mQuestionManager.mNoMoreQuestionsToView)
      {
        return;
      }

      if (AskMyAvatarGame.IsFadeToBlackSystemActive())
      {
        return;
      }

      for (int p = 0; p < mAvatars.Count; p++)
      {
        if (p == this.mSignedInPlayerIndex)
          continue;

        if (!mAvatars[p].IsActive())
          continue;

        // Markers appear only over avatars within shadow range, because only those are set to
        // RenderedFullShadowed.
        if (mAvatars[p].mSunburnsAvatarObject.Visibility != ObjectVisibility.RenderedFullShadowed)
        {
          continue;
        }

        if (AskMyAvatarGame.IsAvatarDialogEnabled()
            && this.AskMyAvatarGame.mAvatarDialog.mAvatarIndex == p)
        {
          continue;
        }

        // only draw question marks over avatars that will talk to us
        if (this.mAvatars[p].mTimeUntilMessageDisplay > TimeSpan.Zero)
        {
          // and only when hit by snowballs, then put a ! mark over it.
          if (this.mAvatars[p].mHitBySnowballTimer <= TimeSpan.Zero)
          {
            continue;
          }
        }

        // project the avatar position node to the screen
        // and draw the number on the screen
        Vector3 avatar_pos = mAvatars[p].mPosition;
        avatar_pos.Y += HEIGHT_OFFSET_FOR_QUESTION_MARK_TEXT;
        Vector3 projected_pos = AskMyAvatarGame.GetViewPort().Project(avatar_pos, AskMyAvatarGame.msProjectionMatrix, AskMyAvatarGame.GetCameraView(), Matrix.Identity);

        // do not draw text when it is behind the camera
        if (projected_pos.Z < 0.0f || projected_pos.Z > 1.0f)
          continue;

        // Truncating to whole pixels keeps the text on the pixel grid.
        int final_x = (int)projected_pos.X;
        int final_y = (int)projected_pos.Y;
        Vector2 final_pos = new Vector2(final_x, final_y);

        if (this.mAvatars[p].mHitBySnowballTimer > TimeSpan.Zero)
        {
          sprite_batch.DrawString(AskMyAvatarGame.mcFont_18, "!", final_pos, Microsoft.Xna.Framework.Color.Red);
          }
        else 
        {
          sprite_batch.DrawString(AskMyAvatarGame.mcFont_18, "?", final_pos, Microsoft.Xna.Framework.Color.White);
        }
      }
    }
    //------------------
    // game state stuff
    //------------------
    public void PressStartActivated()
    {
      // This only loads the signed-in user's avatar; the other avatars are loaded later by
      // LoadAllAvatars during Update.
      mAvatarLoader.LoadAvatar_WithSignedInUser();

      // we have to wait untill after all avatars are spawned to create them
      // this happens in game_start_new once its time to setup all the things
    }

    public void Game_StartNew(GameTime game_time)
    {
      Game_StartNewOrResume(game_time);
    }
    public void Game_Resume(GameTime game_time)
    {
      Game_StartNewOrResume(game_time);
    }
    public void Game_StartNewOrResume(GameTime game_time)
    {
    }

    public void Game_End(GameTime game_time)
    {
      
    }
  }
}
