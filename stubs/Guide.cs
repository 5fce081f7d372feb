// Stand-in for the Guide of XNA 4.0's GamerServices (sign-in, trial mode, keyboard prompt, message
// compose screen, Marketplace) and for GamerServicesComponent. A plain stand-in: the sign-in signs
// in the one local profile, whose gamertag is the ASKMYAVATAR_GAMERTAG environment variable
// ("Player" when unset); the game stays a trial and the Marketplace sells nothing; the keyboard
// prompt reads what is typed into the game window and shows it in the window title; messages that
// would be sent are written to standard output.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    //
    // The IAsyncResult of the Guide's and the avatars' requests; Complete stores the result and calls
    // the callback.
    //
    internal class GamerServicesAsyncResult : IAsyncResult
    {
        AsyncCallback mCallback;
        ManualResetEvent mCompletedEvent = new ManualResetEvent(false);

        public object AsyncState { get; private set; }
        public bool IsCompleted { get; private set; }
        public bool CompletedSynchronously { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return mCompletedEvent; } }
        public object Result { get; private set; }

        public GamerServicesAsyncResult(AsyncCallback callback, object async_state)
        {
            mCallback = callback;
            AsyncState = async_state;
        }

        public void Complete(object result, bool completed_synchronously)
        {
            Result = result;
            CompletedSynchronously = completed_synchronously;
            IsCompleted = true;
            mCompletedEvent.Set();
            if (mCallback != null)
            {
                mCallback(this);
            }
        } // end function Complete
    }

    /////////////////////////////////////////////////////////////////////////////
    public static class Guide
    {
        // The open keyboard prompt (null when none): its title line, the text so far and its request.
        static string msPromptTitle = null;
        static string msPromptText = null;
        static GamerServicesAsyncResult msPromptResult = null;

        //
        // No purchase can be made here, so the game is a trial. Only tests set this false.
        //
        public static bool SimulateTrialMode { get; set; } = true;
        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return msPromptResult != null; } }

        //
        // The prompt's title and the text typed so far, as the window title shows it; null when no
        // prompt is open.
        //
        internal static string KeyboardPromptLine
        {
            get { return IsVisible ? msPromptTitle + ": " + msPromptText + "_" : null; }
        }

        //
        // Signs the local profile in at PlayerIndex.One, named by ASKMYAVATAR_GAMERTAG (or "Player").
        //
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            string gamertag = Environment.GetEnvironmentVariable("ASKMYAVATAR_GAMERTAG");
            SignedInGamer.SignIn(PlayerIndex.One, string.IsNullOrEmpty(gamertag) ? "Player" : gamertag);
        } // end function ShowSignIn

        //
        // Opens the keyboard prompt with the default text. It stays open (IsVisible) until
        // TypeIntoKeyboardPrompt gets Enter or Escape. Only one prompt can be open at a time.
        //
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            if (IsVisible)
            {
                throw new InvalidOperationException("The Guide is already showing a keyboard prompt.");
            }
            msPromptTitle = title + " - " + description;
            msPromptText = defaultText ?? "";
            msPromptResult = new GamerServicesAsyncResult(callback, state);
            return msPromptResult;
        } // end function BeginShowKeyboardInput

        // The text entered, or null when the prompt was cancelled.
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((GamerServicesAsyncResult)result).Result;
        } // end function EndShowKeyboardInput

        //
        // One key typed into the open prompt: Enter completes it with the text, Escape cancels it,
        // Backspace removes the last character, and any other printable character is appended.
        //
        public static void TypeIntoKeyboardPrompt(Keys key, char character)
        {
            if (!IsVisible)
            {
                return;
            }

            if (key == Keys.Enter || key == Keys.Escape)
            {
                GamerServicesAsyncResult result = msPromptResult;
                msPromptResult = null;
                result.Complete(key == Keys.Enter ? msPromptText : null, false);
            }
            else if (key == Keys.Back)
            {
                if (msPromptText.Length > 0)
                {
                    msPromptText = msPromptText.Substring(0, msPromptText.Length - 1);
                }
            }
            else if (!char.IsControl(character))
            {
                msPromptText += character;
            }
        } // end function TypeIntoKeyboardPrompt

        //
        // There is no message service: the message that would be sent is written to standard output.
        //
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            string to = "recipients of the player's choice";
            if (recipients != null)
            {
                List<string> gamertags = new List<string>();
                foreach (Gamer gamer in recipients)
                {
                    gamertags.Add(gamer.Gamertag);
                }
                to = string.Join(", ", gamertags);
            }
            SignedInGamer sender = Gamer.SignedInGamers[player];
            Console.WriteLine("Message from " + (sender == null ? "nobody signed in" : sender.Gamertag) + " to " + to + ": " + text);
        } // end function ShowComposeMessage

        //
        // The Marketplace offer: nothing can be bought here, so the game stays a trial.
        //
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: no purchase can be made here; the game stays in trial mode.");
        } // end function ShowMarketplace
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // Feeds the keys typed into the game window to the Guide's keyboard prompt, and shows the open
    // prompt in the window title, putting the game's title back once it closes.
    //
    public class GamerServicesComponent : GameComponent
    {
        string mTitleBeforePrompt = null;

        public GamerServicesComponent(Game game) : base(game)
        {
            game.Window.TextInput += Window_TextInput;
        }

        void Window_TextInput(object sender, TextInputEventArgs e)
        {
            Guide.TypeIntoKeyboardPrompt(e.Key, e.Character);
            ShowKeyboardPromptInTitle();
        } // end function Window_TextInput

        public override void Update(GameTime gameTime)
        {
            ShowKeyboardPromptInTitle();
            base.Update(gameTime);
        } // end function Update

        void ShowKeyboardPromptInTitle()
        {
            string prompt_line = Guide.KeyboardPromptLine;
            if (prompt_line != null)
            {
                if (mTitleBeforePrompt == null)
                {
                    mTitleBeforePrompt = Game.Window.Title;
                }
                Game.Window.Title = prompt_line;
            }
            else if (mTitleBeforePrompt != null)
            {
                Game.Window.Title = mTitleBeforePrompt;
                mTitleBeforePrompt = null;
            }
        } // end function ShowKeyboardPromptInTitle
    }
}
