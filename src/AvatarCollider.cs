/*
 * Defines the physics body for an avatar: a gravity-affected box of mass 5, with a 0.75 by 0.75
 * footprint and a height of 1, created unattached.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;

namespace AskMyAvatar
{
    public class AvatarCollider : CollidableEntity
    {
        public int mAvatarIndexAttachedTo;

        public AvatarCollider() : base()
        {
            UpdateType = UpdateType.Full;
            CollisionType = CollisionType.Initiator;
            AffectedByGravity = true;
            Mass = 5.0f;
            HullType = HullType.Box;

            Width = 0.75f;
            Depth = 0.75f;
            Height = 1.0f;


            // Starts at the manager's invalid index, so the collider belongs to no avatar until
            // this field is set.
            mAvatarIndexAttachedTo = AvatarManagerBase.INVALID_AVATAR_INDEX;
        }
    }
}
