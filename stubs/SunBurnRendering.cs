// Stand-in for the SunBurn lighting system's scene entities (namespace
// SynapseGaming.LightingSystem.Rendering), as the game uses them. A plain stand-in written from the
// game's calls: entities keep a world matrix and world bounds that follow it; nothing is drawn.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Collision;

namespace SynapseGaming.LightingSystem.Rendering
{
    /////////////////////////////////////////////////////////////////////////////
    //
    // Anything placed in the scene: a name, a world matrix, and bounds in world space that are
    // worked out again whenever the world matrix changes.
    //
    public class SceneEntity : IMovableObject
    {
        private Matrix mWorld = Matrix.Identity;
        protected BoundingBox mObjectSpaceBoundingBox;
        protected BoundingBox mWorldBoundingBox;

        public string Name { get; set; } = "";
        public ObjectVisibility Visibility { get; set; } = ObjectVisibility.Rendered;
        public UpdateType UpdateType { get; set; } = UpdateType.Automatic;
        public CollisionType CollisionType { get; set; } = CollisionType.None;

        public Matrix World
        {
            get { return mWorld; }
            set { mWorld = value; CalculateBounds(); }
        }

        public virtual BoundingBox WorldBoundingBox { get { return mWorldBoundingBox; } }

        public virtual void CalculateBounds()
        {
            mWorldBoundingBox = TransformBox(mObjectSpaceBoundingBox, mWorld);
        } // end function CalculateBounds

        // the box around the 8 transformed corners of the given box
        protected static BoundingBox TransformBox(BoundingBox box, Matrix transform)
        {
            Vector3[] corners = box.GetCorners();
            Vector3.Transform(corners, ref transform, corners);
            return BoundingBox.CreateFromPoints(corners);
        } // end function TransformBox
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // One drawable part of a scene object, placed in the object by MeshToObject.
    //
    public class RenderableMesh
    {
        private SceneObject mOwner;
        internal BoundingBox mMeshBoundingBox;

        public Matrix MeshToObject { get; set; }
        public Matrix World { get { return MeshToObject * mOwner.World; } }

        internal RenderableMesh(SceneObject owner, Matrix mesh_to_object, BoundingBox mesh_bounds)
        {
            mOwner = owner;
            MeshToObject = mesh_to_object;
            mMeshBoundingBox = mesh_bounds;
        }
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // A scene object made of renderable meshes; its world bounds hold all of its meshes.
    //
    public class SceneObject : SceneEntity
    {
        public List<RenderableMesh> RenderableMeshes { get; } = new List<RenderableMesh>();

        // one renderable mesh per part of the model mesh, each bounded by the mesh's sphere
        public SceneObject(ModelMesh mesh)
        {
            BoundingBox mesh_bounds = BoundingBox.CreateFromSphere(mesh.BoundingSphere);
            for (int part = 0; part < mesh.MeshParts.Count; part++)
            {
                RenderableMeshes.Add(new RenderableMesh(this, mesh.ParentBone.Transform, mesh_bounds));
            }
            CalculateBounds();
        }

        // a blank box: one renderable mesh with the given bounds
        public SceneObject(string name, BoundingBox mesh_bounds)
        {
            Name = name;
            RenderableMeshes.Add(new RenderableMesh(this, Matrix.Identity, mesh_bounds));
            CalculateBounds();
        }

        public override void CalculateBounds()
        {
            mWorldBoundingBox = TransformBox(RenderableMeshes[0].mMeshBoundingBox, RenderableMeshes[0].World);
            foreach (RenderableMesh mesh in RenderableMeshes)
            {
                mWorldBoundingBox = BoundingBox.CreateMerged(mWorldBoundingBox, TransformBox(mesh.mMeshBoundingBox, mesh.World));
            }
        } // end function CalculateBounds
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // An avatar in the scene: its renderer and description, bounds of an avatar's size standing at
    // its world matrix, and the pose taken from the animation applied to it.
    //
    public class Avatar : SceneEntity
    {
        public static readonly BoundingBox AVATAR_BOUNDS = new BoundingBox(new Vector3(-0.35f, 0.0f, -0.35f), new Vector3(0.35f, 1.8f, 0.35f));

        private IAvatarAnimation mAnimation;

        public AvatarRenderer Renderer { get; private set; }
        public AvatarDescription Description { get; private set; }
        public Matrix[] BoneTransforms { get; } = new Matrix[AvatarRenderer.BoneCount];

        public Avatar(AvatarRenderer renderer, AvatarDescription description)
        {
            Renderer = renderer;
            Description = description;
            mObjectSpaceBoundingBox = AVATAR_BOUNDS;
            CalculateBounds();
        }

        public void ApplyAnimation(IAvatarAnimation animation)
        {
            mAnimation = animation;
        } // end function ApplyAnimation

        // poses the avatar's bones from the animation last applied, at its current position
        public void Update(GameTime gameTime)
        {
            mAnimation.BoneTransforms.CopyTo(BoneTransforms, 0);
        } // end function Update
    }
}
