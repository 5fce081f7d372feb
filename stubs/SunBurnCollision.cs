// Stand-in for the SunBurn lighting system's collision and physics (namespaces
// SynapseGaming.LightingSystem.Collision and .Collision.Controllers), as the game uses them. A plain
// stand-in written from the game's calls: box and sphere hulls moved by forces and gravity by the
// scene's object manager (SunBurnCore.cs), which raises the collision events.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Collision
{
    //
    // None takes no part in collisions; Collide is collided with but starts none; Initiator and
    // Both start collisions with anything that takes part.
    //
    public enum CollisionType
    {
        None,
        Collide,
        Initiator,
        Both,
    }

    public enum HullType
    {
        Box,
        Sphere,
    }

    public interface IMovableObject
    {
        Matrix World { get; }
        BoundingBox WorldBoundingBox { get; }
    }

    // where in the world a collision happened: the moving entity's centre at the contact
    public class CollisionPoint
    {
        public Vector3 Position { get; private set; }

        public CollisionPoint(Vector3 position)
        {
            Position = position;
        }
    }

    // collidee is null when the collider reached the ground; setting collisionhandled keeps the
    // collider moving, otherwise it stops where it hit
    public delegate void CollisionReactDelegate(IMovableObject collider, IMovableObject collidee, CollisionPoint worldcollisionpoint, ref bool collisionhandled);

    /////////////////////////////////////////////////////////////////////////////
    //
    // The speed of a collidable entity and the forces applied to it since the last scene update.
    //
    public class CollisionMovement
    {
        internal Vector3 mVelocity;
        internal Vector3 mForce;

        public Vector3 Velocity { get { return mVelocity; } }

        // the scene's next update turns the force into speed: force / mass over that update
        public void ApplyObjectForce(Vector3 force)
        {
            mForce += force;
        } // end function ApplyObjectForce

        public void RemoveForces()
        {
            mForce = Vector3.Zero;
            mVelocity = Vector3.Zero;
        } // end function RemoveForces
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // An entity with a hull (Width x Height x Depth about its world position, ignoring the world
    // matrix's scale) that the object manager moves and collides.
    //
    public class CollidableEntity : SceneEntity
    {
        public float Width { get; set; } = 1.0f;
        public float Height { get; set; } = 1.0f;
        public float Depth { get; set; } = 1.0f;
        public float Mass { get; set; } = 1.0f;
        public HullType HullType { get; set; } = HullType.Box;
        public bool AffectedByGravity { get; set; }
        public CollisionMovement CollisionMove { get; } = new CollisionMovement();

        public event CollisionReactDelegate CollisionReactEvent;

        // a sphere hull is as wide as the largest of the three sizes, every way
        public override BoundingBox WorldBoundingBox
        {
            get
            {
                Vector3 half = new Vector3(Width, Height, Depth) / 2.0f;
                if (HullType == HullType.Sphere)
                {
                    half = new Vector3(Math.Max(Width, Math.Max(Height, Depth)) / 2.0f);
                }
                return new BoundingBox(World.Translation - half, World.Translation + half);
            }
        }

        // moves the entity to the position, keeping the rest of its world matrix
        internal void SetPosition(Vector3 position)
        {
            Matrix world = World;
            world.Translation = position;
            World = world;
        } // end function SetPosition

        internal bool RaiseCollision(IMovableObject collidee)
        {
            bool collision_handled = false;
            if (CollisionReactEvent != null)
            {
                CollisionReactEvent(this, collidee, new CollisionPoint(World.Translation), ref collision_handled);
            }
            return collision_handled;
        } // end function RaiseCollision
    }
}

namespace SynapseGaming.LightingSystem.Collision.Controllers
{
    public interface ICharacterController
    {
        PlayerIndex PlayerIndex { get; set; }
    }

    // the controller that moves a character for a player's input; the scene has one
    public class PhysicsMoveCharacterController : ICharacterController
    {
        public static List<ICharacterController> CharacterControllers { get; } = new List<ICharacterController> { new PhysicsMoveCharacterController() };

        public PlayerIndex PlayerIndex { get; set; }
    }
}
