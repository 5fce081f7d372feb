// Stand-in for the SunBurn lighting system's scene (namespace SynapseGaming.LightingSystem.Core), as
// the game uses it. A plain stand-in written from the game's calls: the scene interface holds the
// scene's objects, avatars and resources and runs a small physics step on each update; the 3D
// renderer is not rebuilt, so nothing here draws.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;

namespace SynapseGaming.LightingSystem.Core
{
    [Flags]
    public enum ObjectVisibility
    {
        None = 0,
        Hidden = None,
        Rendered = 1,
        CastShadows = 2,
        ReceiveShadows = 4,
        Occluder = 8,
        RenderedAsOmitted = 16,
        RenderedOnly = Rendered,
        RenderedShadowed = Rendered | ReceiveShadows,
        RenderedAndCastShadow = Rendered | CastShadows,
        RenderedAndShadowed = Rendered | CastShadows | ReceiveShadows,
        RenderedFullShadowed = Rendered | CastShadows | ReceiveShadows | Occluder,
    }

    public enum UpdateType
    {
        None,
        Automatic,
        Dynamic,
        Full,
        Scripted,
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // A scene as content: blank boxes, each with a name, the centre of its base, its size, and how
    // it is seen and collided with.
    //
    public class SceneObjectInfo
    {
        public string Name = "";
        public Vector3 Position;
        public Vector3 Size;
        public ObjectVisibility Visibility;
        public CollisionType CollisionType;
    }

    public class ContentRepository
    {
        public List<SceneObjectInfo> SceneObjects = new List<SceneObjectInfo>();
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // The scene's objects and collidable entities. Update moves the collidable entities: a force
    // applied through CollisionMove gives the speed force / mass over that update, gravity pulls
    // those affected by it, and the ground (y = 0) holds them up. An entity whose move reaches
    // another entity's hull (where the two collision types let them collide) or the ground stops
    // there, and its CollisionReactEvent is raised with it as collider.
    //
    public class ObjectManager
    {
        public const float GRAVITY = 9.8f;
        // an entity whose hull is this close to the ground stands on it
        public const float GROUND_TOLERANCE = 0.001f;

        private List<SceneEntity> mEntities = new List<SceneEntity>();

        // an entity stands in the scene once, however often it is submitted
        public void Submit(SceneEntity entity)
        {
            if (!mEntities.Contains(entity))
            {
                mEntities.Add(entity);
            }
        } // end function Submit

        public void Remove(SceneEntity entity)
        {
            mEntities.Remove(entity);
        } // end function Remove

        // adds every entity in the scene to the list
        public void FindFast(List<SceneEntity> found_entities)
        {
            found_entities.AddRange(mEntities);
        } // end function FindFast

        // brings the world bounds of every entity up to date
        public void Optimize()
        {
            foreach (SceneEntity entity in mEntities)
            {
                entity.CalculateBounds();
            }
        } // end function Optimize

        public void Clear()
        {
            mEntities.Clear();
        } // end function Clear

        public static bool CanCollide(CollisionType first, CollisionType second)
        {
            bool either_initiates = first == CollisionType.Initiator || first == CollisionType.Both ||
                                    second == CollisionType.Initiator || second == CollisionType.Both;
            return first != CollisionType.None && second != CollisionType.None && either_initiates;
        } // end function CanCollide

        public void Update(GameTime game_time)
        {
            float seconds = (float)game_time.ElapsedGameTime.TotalSeconds;
            // a collision handler may change the scene, so this goes through a copy
            foreach (SceneEntity entity in mEntities.ToArray())
            {
                CollidableEntity collidable = entity as CollidableEntity;
                if (collidable != null)
                {
                    Move(collidable, seconds);
                }
            }
        } // end function Update

        private void Move(CollidableEntity mover, float seconds)
        {
            CollisionMovement movement = mover.CollisionMove;
            BoundingBox hull = mover.WorldBoundingBox;

            movement.mVelocity += movement.mForce / mover.Mass * seconds;
            movement.mForce = Vector3.Zero;
            if (mover.AffectedByGravity)
            {
                movement.mVelocity.Y -= GRAVITY * seconds;
            }
            if (hull.Min.Y <= GROUND_TOLERANCE && movement.mVelocity.Y < 0.0f)
            {
                movement.mVelocity.Y = 0.0f;
            }

            Vector3 step = movement.mVelocity * seconds;
            float step_length = step.Length();
            if (step_length == 0.0f)
            {
                return;
            }

            // the nearest thing the hull's centre reaches along the step: the ground, or another
            // hull grown by this hull's half size
            Ray ray = new Ray(mover.World.Translation, step / step_length);
            float hit_distance = step_length;
            bool hit = false;
            IMovableObject collidee = null;
            if (hull.Min.Y >= 0.0f && hull.Min.Y + step.Y < 0.0f)
            {
                hit_distance = step_length * hull.Min.Y / -step.Y;
                hit = true;
            }
            Vector3 half_size = (hull.Max - hull.Min) / 2.0f;
            foreach (SceneEntity other in mEntities)
            {
                if (other == mover || CanCollide(mover.CollisionType, other.CollisionType) == false)
                {
                    continue;
                }
                BoundingBox other_hull = other.WorldBoundingBox;
                float? distance = ray.Intersects(new BoundingBox(other_hull.Min - half_size, other_hull.Max + half_size));
                if (distance != null && distance.Value <= hit_distance)
                {
                    hit_distance = distance.Value;
                    collidee = other;
                    hit = true;
                }
            }

            mover.SetPosition(ray.Position + ray.Direction * hit_distance);
            if (hit && mover.RaiseCollision(collidee) == false)
            {
                movement.RemoveForces();
            }
        } // end function Move
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // The avatars in the scene.
    //
    public class AvatarManager
    {
        private List<Avatar> mAvatars = new List<Avatar>();

        public void Submit(Avatar avatar)
        {
            mAvatars.Add(avatar);
        } // end function Submit

        public void Remove(Avatar avatar)
        {
            mAvatars.Remove(avatar);
        } // end function Remove

        public void Clear()
        {
            mAvatars.Clear();
        } // end function Clear
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // Resources the scene owns and disposes of when it is unloaded.
    //
    public class ResourceManager
    {
        private List<IDisposable> mOwnedResources = new List<IDisposable>();

        public void AssignOwnership(IDisposable resource)
        {
            mOwnedResources.Add(resource);
        } // end function AssignOwnership

        public void Unload()
        {
            foreach (IDisposable resource in mOwnedResources)
            {
                resource.Dispose();
            }
            mOwnedResources.Clear();
        } // end function Unload
    }

    // the scene editor; none is attached while the game runs here
    public class SceneEditor
    {
        public bool EditorAttached { get; set; }
    }

    // the renderer's settings (the 3D renderer itself is not rebuilt)
    public class BaseRenderManager
    {
        public FillMode RenderFillMode { get; set; } = FillMode.Solid;
        public bool ShadowsEnabled { get; set; } = true;
    }

    // the scene's surroundings; VisibleDistance is how far the camera sees
    public class SceneEnvironment
    {
        public float VisibleDistance { get; set; } = 500.0f;
    }

    public interface ISceneState
    {
        Matrix View { get; }
        Matrix Projection { get; }
        SceneEnvironment Environment { get; }
    }

    // the view, projection and surroundings a frame is drawn with
    public class SceneState : ISceneState
    {
        public Matrix View { get; private set; }
        public Matrix Projection { get; private set; }
        public SceneEnvironment Environment { get; private set; }

        public SceneState(Matrix view, Matrix projection, SceneEnvironment environment)
        {
            View = view;
            Projection = projection;
            Environment = environment;
        }
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // The scene: its objects, avatars, owned resources, renderer settings and editor. The game
    // calls Update each frame (physics runs there) and Unload when it ends.
    //
    public class SceneInterface
    {
        public ObjectManager ObjectManager { get; } = new ObjectManager();
        public AvatarManager AvatarManager { get; } = new AvatarManager();
        public ResourceManager ResourceManager { get; } = new ResourceManager();
        public BaseRenderManager RenderManager { get; } = new BaseRenderManager();
        public SceneEditor Editor { get; } = new SceneEditor();

        public void Update(GameTime gameTime)
        {
            ObjectManager.Update(gameTime);
        } // end function Update

        public void Unload()
        {
            ObjectManager.Clear();
            AvatarManager.Clear();
            ResourceManager.Unload();
        } // end function Unload
    }
}
