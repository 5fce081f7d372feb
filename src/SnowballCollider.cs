/*
 * Defines the physics body for a snowball: a scripted, gravity-affected sphere hull of mass 1 that
 * collides both ways.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;
#endregion

namespace AskMyAvatar
{
    public class SnowballCollider : CollidableEntity
    {
        public SnowballCollider()
        {
            UpdateType = UpdateType.Scripted;
            CollisionType = CollisionType.Both;
            AffectedByGravity = true;
            Mass = 1.0f;
            HullType = HullType.Sphere;
            // Width, depth and height are all 0.1, so the sphere hull measures the same on every
            // axis.
            Width = 0.1f;
            Depth = 0.1f;
            Height = 0.1f;
        }
    }
}
