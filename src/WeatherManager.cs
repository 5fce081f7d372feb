/*
 * Turns falling snow on and off and runs it each frame only while it is on. Initialize creates the
 * Snow object and must come before LoadContent, Enable, Disable and Update. mWeatherState decides
 * whether Update and Disable reach the snow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using DPSF;
using DPSF.ParticleSystems;

namespace AskMyAvatar
{
    public class WeatherManager
    {
        enum eWeatherState
        {
            WEATHER_NONE,
            WEATHER_SNOW,
            /// <summary>
            /// Count follows the real states and equals their number.
            /// </summary>
            Count
        }

        private AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get
            {
                return askmyavatar_game;
            }
            set
            {
                askmyavatar_game = value;
            }
        }
        Snow mSnow;
        eWeatherState mWeatherState;

        public void Initialize(AskMyAvatarGame askmyavatar_game)
        {
            AskMyAvatarGame = askmyavatar_game;
            mSnow = new Snow();
            mSnow.Initialize(askmyavatar_game);
        }

        public void LoadContent()
        {
            mSnow.LoadContent();
        }

        public void UnloadContent()
        {

        }

        /// <summary>
        /// Always selects snow, even when it is already on, and calls Snow.Enable every time.
        /// </summary>
        public void Enable()
        {
            mWeatherState = eWeatherState.WEATHER_SNOW;
            mSnow.Enable();
        }

        /// <summary>
        /// Snow.Disable is called only while snow is on, so repeated Disable calls reach it once.
        /// The state ends as WEATHER_NONE either way.
        /// </summary>
        public void Disable()
        {
            if (mWeatherState == eWeatherState.WEATHER_SNOW)
            {
                mSnow.Disable();
            }
            mWeatherState = eWeatherState.WEATHER_NONE;
        }

        public void Update(GameTime game_time)
        {
            if (mWeatherState == eWeatherState.WEATHER_SNOW)
            {
                mSnow.Update(game_time);
            }
        }
    }

}
