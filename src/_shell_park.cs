namespace AskMyAvatar { public class EnvironmentManager {} public class ObjectEntity { public virtual void Update(Microsoft.Xna.Framework.GameTime g){} public virtual void UnloadContent(){} public virtual void SetDefaultObjectVisibilityOptions(){}
 public virtual void LoadContent(AskMyAvatarGame a, SynapseGaming.LightingSystem.Core.SceneInterface s, Microsoft.Xna.Framework.Matrix m){}
 public virtual void Initialize(AskMyAvatarGame a, SynapseGaming.LightingSystem.Core.SceneInterface s, string p, Microsoft.Xna.Framework.Matrix m){}
 public virtual void Game_StartNewOrResume(Microsoft.Xna.Framework.GameTime g){} public virtual void Game_StartNew(Microsoft.Xna.Framework.GameTime g){} public virtual void Game_Resume(Microsoft.Xna.Framework.GameTime g){} public virtual void Game_End(Microsoft.Xna.Framework.GameTime g){} public virtual void Enable(){} public virtual void Disable(){} } }

