using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using AskMyAvatar;

namespace AskMyAvatar
{
  /// <summary>
  /// holds all avatars and is a general interface for dealing with avatars
  /// xbox object initializes variables the same as the base class object
  /// </summary>
  public class AvatarManagerXbox : AvatarManagerBase
  {
    /// <summary>
    /// This only forwards to the base Initialize, so the Xbox manager starts with the same loader,
    /// animator, spawner and player index as the base class.
    /// </summary>
    public void Initialize(AskMyAvatarGame askmyavatar)
    {
      base.Initialize(askmyavatar);
    }
  }
}
