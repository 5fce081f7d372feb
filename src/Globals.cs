#region Using Statements
using System;

using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
#endregion

namespace AskMyAvatar
{
    public class Globals
    {
        // EPSILON
        //
        // Used for checking if floating point numbers are zero
        public const float EPSILON = 0.00001f;

        public const float WORLD_SCALE_MULTIPLIER = 100.0f;

        public const Boolean INVERT_Y_AXIS = true;

        // WORLD_BOUNDS
        //
        // Serves to define the "walls" in the world beyond which the player
        // and the avatars cannot move
        public const float WORLD_BOUNDS__TOP = -60;
        /// <summary>
        /// Z grows from TOP -60 to BOTTOM -7, so TOP is the smaller value. The play area is 63 wide
        /// in X and 53 deep in Z. The spawner splits it into quadrants and needs RIGHT greater than
        /// LEFT.
        /// </summary>
        public const float WORLD_BOUNDS__LEFT = 8;
        public const float WORLD_BOUNDS__RIGHT = 71;
        public const float WORLD_BOUNDS__BOTTOM = -7;
        /// <summary>
        /// Each hard bound lies 2 units beyond the matching bound above: -62, 6, 73 and -5 against
        /// -60, 8, 71 and -7.
        /// </summary>
        public const float HARD_WORLD_BOUNDS__TOP = -62;
        public const float HARD_WORLD_BOUNDS__LEFT = 6;
        public const float HARD_WORLD_BOUNDS__RIGHT = 73;
        public const float HARD_WORLD_BOUNDS__BOTTOM = -5;
        public const float WORLD_BOUNDS__CENTER_RECT_SIZE = 8;


        // AVATARS
        //
        // These are the defaults avatar settings when the avatarbase does game/avatar
        // mode initializations
        public const int MAX_AVATARS = 31;

        public const float AVATAR_NOT_TOO_CLOSE_TO_PLAYER_BUT_CAN_BE_SEEN = 3;
        public const float AVATAR_ROTATION_SPEED_WHEN_FACING_PLAYER = 1.0f;
        public const float PLAYER_DISTANCE_TO_AVATAR_BEFORE_DISPLAYING_MESSAGE = 1.3f;
        public const float ANGLE_OF_CONE_FOR_PLAYER_WALKING_INTO_AVATAR = 20.0f;
        public const float ANGLE_OF_CONE_FOR_PLAYER_ENGAGING_AVATAR = 45.0f;
        public const float AVATAR_DISTANCE_TO_PLAYER_TO_ENABLE_SHADOWS = 13;
        public const float NUM_SECONDS_FOR_AVATAR_TO_RETAIN_MESSAGE = 30.0f;
        public const float NUM_SECONDS_UNTIL_AVATAR_CAN_DISPLAY_MESSAGE_AGAIN = 30.0f;
        public const float NUM_SECONDS_TO_SHOW_EXCLAMATION_WHEN_HIT_BY_SNOWBALL = 5.0f;

        public const String AVATARS__PLACEHOLDER_FOR_CUSTOM = "Placeholder for Custom Avatar";

        public const int MAX_QUESTIONS = 501;
        /// <summary>
        /// -1 lies outside any list index, so it cannot be mistaken for a real question.
        /// </summary>
        public const int INVALID_QUESTION_INDEX = -1;

        public const int MAX_WITDH_FOR_WORD_WRAPPING = 450;

        public const int MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE = 5000;

        // SYNCING ONLINE GAMERS AND QUESTIONS

        // Stop syncing during the game
        public const Boolean ONLINE__STOP_SYNCING_DURING_GAME = false;
        public const int ONLINE_SLEEP_DURATION_DURING_MENUS = 4;
        public const int ONLINE_SLEEP_DURATION_DURING_GAME = 20;

        // UseFixedCameraMode changes from a unique camera experience for the left, right, and jump
        // of the  NEW Xbox 360 controller. For the non-fixed camera version, if the view of the
        // character is too far in any of the three directions, the camera will shift the view
        // to fit the character back into the "personal space" of the Deja Vu II design
        public const Boolean USE_FIXED_CAMERA_MODE = true;

        // We need the ability to narrow the display and zoom at the same time therefore
        // we use a cool perspective-based trick rather than the statndard view frustum rendering
        public const float CAMERA_FOV__IN_GAME = 40.0f;
        /// <summary>
        /// The pause and question views use half the in-game field of view, 20 against 40.
        /// </summary>
        public const float CAMERA_FOV__PAUSE_MENU = 20.0f;
        public const float CAMERA_FOV__QUESTIONS = 20.0f;

        // FOV_TRANSITION_SPEED_DEFAULT - handles all movements of the avatar by the player or
        // tossing the snowball or a snowball hitting the player. BUT to eliminate jerkiness in
        // some situations, certain speeds have been increased
        public const float FOV_TRANSITION_SPEED_DEFAULT = 0.2f;
        /// <summary>
        /// These are the increased speeds, 0.95 against the default 0.2.
        /// </summary>
        public const float FOV_TRANSITION_SPEED_TO_FROM_PAUSE_MENU = 0.95f;
        public const float FOV_TRANSITION_SPEED_TO_FROM_QUESTIONS_MENU = 0.95f;
        
        // PARTICLE SYSTEM
        // We found that as the number of updates approaches 200 per second, there is an impact
        // on performance. so the particle system only gets updated 30 times per second and
        // then they manually update their number of particles positions to increase particle movement
        // smoothness.
        public const int miPARTICLE_SYSTEM_UPDATES_PER_SECOND = 30;
        public const float BUTTON_DISABLED_TRANSPARENCY = 130;

        // must match the string in UX_System/EventStrings.cs
        public const String EVENT_STRING__GameCouldNotBeSaved = "Your Game could not be saved.\n\nMake sure your storage device\nis connected.";

        public const float HOT_SQUARE_SPIN_SPEED = 0.15f;

        /// <summary>
        /// Line breaks in these message strings are placed by hand with \n, not left to word
        /// wrapping.
        /// </summary>
        public const String TRIAL_MESSAGE = "See how your answers stack up\nwith others when you buy the game\nand sign in with XBox Live Gold!";
        public const String GAME_INVITE_MESSAGE = "Season's Greetings from Ask My Avatar (Winter)!";
        public const String POSTBOX_NAME = "POSTBOX";
        /// <summary>
        /// Same 1.3 as the avatar message distance. The snowman uses a wider 1.6.
        /// </summary>
        public const float PLAYER_DISTANCE_TO_POSTBOX_BEFORE_DISPLAYING_MESSAGE = 1.3f;
        public const String POSTBOX_GAME_INVITE_MESSAGE = "Would you like to mail an\ninvitation to your friends?";

        public const String SNOWMAN_DIALOG_HEADER = "SNOWMAN";
        public const String DRESSING_SNOWMAN_ACHIEVEMENT_HEADER = "CONGRATS!";
        public const String DRESSING_SNOWMAN_ACHIEVEMENT_MESSAGE = "You've dressed\nthe Snowman!";
        public const float PLAYER_DISTANCE_TO_SNOWMAN_BEFORE_DISPLAYING_MESSAGE = 1.6f;
        public const float PLAYER_DISTANCE_TO_PRESENT_BEFORE_OPENING_IT = 1.3f;
        public const String SNOWMAN_PART_NAME_CARROT = "Snowman_Carrot";
        public const String PICKUP_MESSAGE_FOR_CARROT = "a Carrot!";
        public const String ATTACH_MESSAGE_FOR_CARROT = "Would you like to attach the carrot\nto the snowman?";
        public const String SNOWMAN_PART_NAME_COAL = "Snowman_Coal";
        public const String PICKUP_MESSAGE_FOR_COAL = "Coal!";
        public const String ATTACH_MESSAGE_FOR_COAL = "Would you like to attach the coal\nto the snowman?";
        public const String SNOWMAN_PART_NAME_SCARF = "Snowman_Scarf";
        public const String PICKUP_MESSAGE_FOR_SCARF = "a Scarf!";
        public const String ATTACH_MESSAGE_FOR_SCARF = "Would you like to attach the scarf\nto the snowman?";
        public const String SNOWMAN_PART_NAME_HAT = "Snowman_Hat";
        public const String PICKUP_MESSAGE_FOR_HAT = "a Hat!";
        public const String ATTACH_MESSAGE_FOR_HAT = "Would you like to attach the hat\nto the snowman?";
        public const String SNOWMAN_PART_NAME_BUTTONS = "Snowman_Buttons";
        public const String PICKUP_MESSAGE_FOR_BUTTONS = "Buttons!";
        public const String ATTACH_MESSAGE_FOR_BUTTONS = "Would you like to attach the buttons\nto the snowman?";
    }
}
