using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using DPSF.ParticleSystems;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;

namespace AskMyAvatar.Tests
{
    //
    // The park as the player plays it: the avatars' questions and the stats dialog, the
    // tenth-answer milestone, snowballs, the presents that dress the snowman, the postbox, the
    // pause menu, walking and the camera, the snow, and the debug menu's options.
    //
    [Collection("Game")]
    public class ParkTests
    {
        private const int DEBUG_MENU_MISC = 5;
        private const int DEBUG_MENU_AVATARS = 6;
        private const int DEBUG_MENU_CAMERA = 7;
        private const int DEBUG_MENU_QUESTIONS = 10;

        // An avatar of the park with a question for the player ("?" over it): active, not the
        // player's, ready to ask, and with no other avatar about it, so that it is the one that
        // asks when the player stops by it.
        private static int AvatarWithAQuestion(AskMyAvatarGame game, int other_than)
        {
            AvatarManagerXbox manager = game.mAvatarManager;
            Func<int, bool> is_other = i => i != manager.mSignedInPlayerIndex && manager.mAvatars[i].IsActive();
            for (int i = 0; i < manager.mAvatars.Count; i++)
            {
                if (is_other(i) && i != other_than
                    && manager.mAvatars[i].mTimeUntilMessageDisplay <= TimeSpan.Zero && manager.mAvatars[i].mTimeForNewMessageTimer <= TimeSpan.Zero
                    && Enumerable.Range(0, manager.mAvatars.Count).All(j => j == i || is_other(j) == false
                        || Vector3.Distance(manager.mAvatars[i].mPosition, manager.mAvatars[j].mPosition) > 3.0f))
                {
                    return i;
                }
            }
            return -1;
        }

        // The player walks up to an avatar with a question and stops by it; it asks its question.
        // Gives the avatar.
        private static int MeetAnAvatar(TestGame test, int other_than = -1)
        {
            AskMyAvatarGame game = test.Game;
            int avatar = -1;
            test.RunUntil(() => (avatar = AvatarWithAQuestion(game, other_than)) >= 0, 20.0f);
            test.StandAt(game.mAvatarManager.mAvatars[avatar].mPosition + new Vector3(0.6f, 0.0f, 0.0f));
            test.RunUntil(() => game.IsAvatarDialogEnabled_AndAttachedToAvatar(), 1.0f);
            Assert.Equal(avatar, game.mAvatarDialog.mAvatarIndex);
            return avatar;
        }

        // Y or N (the first press finishes the typing): the stats dialog comes over the question.
        private static void Answer(TestGame test, Keys key)
        {
            test.TapUntil(key, () => test.Game.IsStatsDialogEnabled());
        }

        // OK closes the stats dialog, and the question with it.
        private static void CloseStats(TestGame test)
        {
            test.TapUntil(Keys.Enter, () => test.Game.IsStatsDialogEnabled() == false);
        }

        private static char AnswerCode(QuestionManager.eQuestionState state)
        {
            return (char)('0' + (int)state);
        }

        // F1 opens the debug menu, on its main page at the top in a new game; Down to the page's
        // line and Enter opens the page.
        private static void OpenDebugMenuPage(TestGame test, int main_line)
        {
            test.Press(Keys.F1);
            Assert.True(test.Game.IsDebugMenuActive());
            for (int i = 0; i < main_line; i++)
            {
                test.Press(Keys.Down);
            }
            test.Press(Keys.Enter);
        }

        // The player, 2.5 behind the place (the player faces -Z), throws a snowball at it.
        private static void ThrowAt(TestGame test, Vector3 place)
        {
            test.StandAt(place + new Vector3(0.0f, 0.0f, 2.5f));
            test.Press(Keys.Space);
        }

        // In trial, the answer is the player's (in the score list too) and the stats dialog shows
        // the trial message, not the others' answers. Closing it sends the question away from the
        // avatar for 30 seconds. The camera eases to the questions' view.
        [Fact]
        public void Question_AnsweredInTrial_ShowsTheTrialMessage_AndClosingSendsTheQuestionAway()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                QuestionManager questions = game.mPlayField.mQuestionManager;
                int avatar = MeetAnAvatar(test);
                int question = game.mAvatarManager.mAvatars[avatar].mQuestionIndex;
                Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__DISPLAYED, questions.mQuestions[question].mState);
                test.RunUntil(() => Math.Abs(game.camera.mFieldOfView - Globals.CAMERA_FOV__QUESTIONS) < 0.01f);

                Answer(test, Keys.N);
                Assert.Equal("YOU SAID NO!", game.mStatsDialog.mHeaderText);
                Assert.Equal(Globals.TRIAL_MESSAGE, game.mStatsDialog.mMessageText);
                Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO, questions.mQuestions[question].mState);
                Assert.Equal(AnswerCode(QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO), game.GetScores().getQuestionsInfoFromGamertag(0, "Player")[question]);

                CloseStats(test);
                Assert.False(game.IsAvatarDialogEnabled() && game.mAvatarDialog.mAvatarIndex == avatar);
                Assert.DoesNotContain(question, questions.mQuestionsAvailable);
                Assert.True(game.mAvatarManager.mAvatars[avatar].mTimeUntilMessageDisplay > TimeSpan.FromSeconds(29));
            }
        }

        // With the game bought, the stats dialog counts the players who gave the same answer and
        // their share of all who answered: the player and two others said YES, one said NO.
        [Fact]
        public void Question_AnsweredInTheBoughtGame_GivesTheOthersAnswers()
        {
            Guide.SimulateTrialMode = false;
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                int avatar = MeetAnAvatar(test);
                int question = game.mAvatarManager.mAvatars[avatar].mQuestionIndex;
                int count = game.mPlayField.mQuestionManager.mQuestions.Count;
                foreach (var other in new[] { Tuple.Create("A", QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES),
                                              Tuple.Create("B", QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES),
                                              Tuple.Create("C", QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO) })
                {
                    char[] answers = new string('0', count).ToCharArray();
                    answers[question] = AnswerCode(other.Item2);
                    game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry(other.Item1, new string(answers)));
                }

                Answer(test, Keys.Y);
                Assert.Equal("YOU SAID YES!", game.mStatsDialog.mHeaderText);
                Assert.Contains("3 players answered YES", game.mStatsDialog.mMessageText);
                Assert.Contains("75%", game.mStatsDialog.mMessageText);
            }
        }

        // Answers counted from the player's entry in the score list: closing the tenth brings the
        // milestone message, the ninth none.
        [Fact]
        public void TenthAnswer_BringsTheMilestoneMessage()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                for (int answered = 1; answered <= 10; answered++)
                {
                    MeetAnAvatar(test);
                    Answer(test, (answered % 2 == 0) ? Keys.Y : Keys.N);
                    CloseStats(test);
                    Assert.Equal(answered == 10, game.IsMessageDialogEnabled());
                }
                Assert.Equal("CONGRATS!", game.mMessageDialog.mHeaderText);
                Assert.Contains("10 questions", game.mMessageDialog.mMessageText);
            }
        }

        // A snowball thrown at an avatar hits it: it is marked ("!" for five seconds) and counted
        // in "n/30", and the hit bursts into debris with one ring on the X axis that fades away.
        [Fact]
        public void Snowball_HitOnAnAvatarMarksAndCountsIt_WithABurst()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                int avatar = -1;
                test.RunUntil(() => (avatar = AvatarWithAQuestion(game, -1)) >= 0, 20.0f);
                ThrowAt(test, game.mAvatarManager.mAvatars[avatar].mPosition);
                // the one it flies at, or one that walked in between
                test.RunUntil(() => game.mAvatarManager.mAvatars.Any(a => a.mWasHitBySnowball), 3.0f);

                AvatarManagerBase.tAvatarInfo hit = game.mAvatarManager.mAvatars.Single(a => a.mWasHitBySnowball);
                Assert.True(hit.mWasHitBySnowball);
                Assert.True(hit.mHitBySnowballTimer > TimeSpan.FromSeconds(3));
                Snowball.tSnowballHitsInfo hits = TestGame.Read<Snowball.tSnowballHitsInfo>(game.mPlayField.mSnowball, "mSnowballHitsInfo");
                Assert.Equal("1/30", hits.mMessage);

                ExplosionDebrisParticleSystem burst = TestGame.Read<ExplosionDebrisParticleSystem>(game.mPlayField.mSnowball, "mcExplosionDebrisParticleSystem");
                ExplosionDebrisParticleSystem.Shockwave ring = burst.Particles.OfType<ExplosionDebrisParticleSystem.Shockwave>().Single();
                Assert.Equal(Vector3.UnitX, ring.Normal);
                Assert.Contains(burst.Particles, particle => particle != ring);
                test.RunFor(0.5f);
                Assert.InRange(ring.Size, 2.0f, 3.0f);
                Assert.InRange(ring.Color.A, 80, 125);
                test.RunFor(0.6f);
                Assert.Empty(burst.Particles);
            }
        }

        // Each live present gives a part ("Your gift is ..."); taken to the snowman and answered
        // Yes it is put on, and the next present shows. The fifth part dresses him.
        [Fact]
        public void Presents_DressTheSnowmanPartByPart()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                // avatars that wander up would ask their own questions first
                test.RunUntil(() => game.mAvatarManager.mAvatarLoader.mAvatarLoadingState == AvatarLoaderBase.eAvatarLoadingState.AVATAR_LOADING_STATE__DONE, 30.0f);
                game.DisableAllAvatars_ExceptPlayer();
                Snowman snowman = game.mPlayField.mSnowman;
                SceneObject[] parts = { snowman.mCarrotObject, snowman.mCoalObject, snowman.mScarfObject, snowman.mHatObject, snowman.mButtonsObject };
                Assert.All(parts, part => Assert.Equal(ObjectVisibility.None, part.Visibility));

                for (int attached = 0; attached < Snowman.MAX_SNOWMAN_PARTS; attached++)
                {
                    SceneObject present = snowman.mPresentObjects.Single(p => p.Visibility != ObjectVisibility.None);
                    test.StandAt(present.RenderableMeshes[0].World.Translation);
                    test.RunUntil(() => game.IsMessageDialogEnabled(), 1.0f);
                    Assert.Equal(ObjectVisibility.None, present.Visibility);
                    Assert.StartsWith("Your gift is\n", game.mMessageDialog.mMessageText);
                    Assert.True(game.mMessageDialog.mMessageText.Length > "Your gift is\n".Length);
                    test.TapUntil(Keys.Y, () => game.IsMessageDialogEnabled() == false);

                    test.StandAt(snowman.mSnowmanObject.RenderableMeshes[0].World.Translation + new Vector3(0.0f, 0.0f, 1.0f));
                    test.RunUntil(() => game.IsAvatarDialogEnabled_AndAttachedToSnowman(), 1.0f);
                    test.TapUntil(Keys.Y, () => game.IsAvatarDialogEnabled() == false);
                    Assert.Equal(attached + 1, parts.Count(part => part.Visibility != ObjectVisibility.None));
                }

                test.RunUntil(() => game.IsMessageDialogEnabled(), 1.0f);
                Assert.Equal(Globals.DRESSING_SNOWMAN_ACHIEVEMENT_MESSAGE, game.mMessageDialog.mMessageText);
                Assert.All(snowman.mPresentObjects, p => Assert.Equal(ObjectVisibility.None, p.Visibility));
            }
        }

        // Stopping at the postbox asks to mail an invitation; Yes opens the Guide's compose screen
        // (the stand-in writes the message to standard output).
        [Fact]
        public void Postbox_YesMailsTheInvitation()
        {
            using (TestGame test = new TestGame("Mailer"))
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                test.StandAt(game.mPlayField.mPostbox.mPostboxObject.RenderableMeshes[0].World.Translation + new Vector3(0.0f, 0.0f, 1.0f));
                test.RunUntil(() => game.IsAvatarDialogEnabled_AndAttachedToPostbox(), 1.0f);
                Assert.Equal(Globals.POSTBOX_GAME_INVITE_MESSAGE, game.mAvatarDialog.GetCurrentMessage());

                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                Console.SetOut(output);
                try
                {
                    test.TapUntil(Keys.Y, () => game.IsAvatarDialogEnabled() == false);
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("Message from Mailer", output.ToString());
                Assert.Contains("Season's Greetings from Ask My Avatar (Winter)!", output.ToString());
            }
        }

        // Escape opens the pause menu. RESET MY ANSWERS asks first: No keeps the answers, Yes makes
        // every question new again. QUIT signs the player out and goes back to PRESS START.
        [Fact]
        public void PauseMenu_ResetAsksFirst_AndQuitGoesBackToPressStart()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                QuestionManager questions = game.mPlayField.mQuestionManager;
                int question = game.mAvatarManager.mAvatars[MeetAnAvatar(test)].mQuestionIndex;
                Answer(test, Keys.Y);
                CloseStats(test);

                test.Press(Keys.Escape);
                Assert.True(game.IsPauseMenuEnabled());
                test.Press(Keys.Down);
                test.Press(Keys.Enter);
                Assert.True(game.IsConfirmationDialogEnabled());
                test.TapUntil(Keys.N, () => game.IsConfirmationDialogEnabled() == false);
                Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES, questions.mQuestions[question].mState);
                Assert.Equal(questions.mQuestions.Count - 1, questions.mQuestionsAvailable.Count);

                test.Press(Keys.Enter);
                test.TapUntil(Keys.Y, () => game.IsConfirmationDialogEnabled() == false);
                Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__NOT_DISPLAYED, questions.mQuestions[question].mState);
                Assert.Equal(questions.mQuestions.Count, questions.mQuestionsAvailable.Count);

                test.Press(Keys.Down);
                test.Press(Keys.Enter);
                test.RunUntil(() => test.IsOnScreen(AskMyAvatarGame.Actions.GAMESTATE_PRESS_START_SCREEN));
                Assert.False(game.IsPauseMenuEnabled());
                Assert.Equal("", game.GetSignedInGamerTag());
            }
        }

        // The player walks the way the camera looks with Up, turns to where it walks, and stops at
        // the hard world bounds; the camera follows to its place behind and above the player.
        [Fact]
        public void Player_WalksWhereTheCameraLooks_StopsAtTheBounds_AndTheCameraFollows()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                PlayerCollider player = game.mPlayerCollider;
                Vector3 start = player.World.Translation;
                for (int frame = 0; frame < 30; frame++)
                {
                    test.Frame(Keys.Up);
                }
                Assert.InRange(start.Z - player.World.Translation.Z, PlayerCollider.WALK_SPEED * 0.45f, PlayerCollider.WALK_SPEED * 0.55f);
                Assert.Equal(start.X, player.World.Translation.X, 3);
                Assert.Equal(Vector3.Forward, player.direction);

                test.RunFor(3.0f);
                Vector3 look_at = new Vector3(player.World.Translation.X, Camera.LOOK_AT_HEIGHT, player.World.Translation.Z);
                Assert.True(Vector3.Distance(look_at + Camera.FOLLOW_OFFSET, game.camera.Position) < 0.1f, game.camera.Position.ToString());

                test.StandAt(new Vector3(Globals.HARD_WORLD_BOUNDS__LEFT + 1.0f, 0.0f, start.Z));
                for (int frame = 0; frame < 40; frame++)
                {
                    test.Frame(Keys.Left);
                }
                Assert.Equal(Globals.HARD_WORLD_BOUNDS__LEFT, player.World.Translation.X, 3);
                Assert.Equal(MathHelper.ToRadians(-90.0f), player.RotationY, 3);
            }
        }

        // Snow keeps falling about the player, and follows the player who moves.
        [Fact]
        public void Snow_FallsAboutThePlayer()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                SnowParticleSystem snow = TestGame.Read<SnowParticleSystem>(TestGame.Read<Snow>(game.mWeatherManager, "mSnow"), "mcSnowParticleSystem");
                test.RunFor(2.0f);
                Vector3 player = game.mPlayerCollider.World.Translation;
                Assert.NotEmpty(snow.Particles);
                Assert.True(snow.Particles.Count <= SnowParticleSystem.MAX_SNOWFLAKES);
                Assert.All(snow.Particles, flake => Assert.True(flake.Velocity.Y < 0 && flake.Position.Y > 0 && Math.Abs(flake.Position.X - player.X) < SnowParticleSystem.SNOW_AREA_HALF_SIZE + 5));

                Vector3 walked_to = player + new Vector3(-25.0f, 0.0f, 0.0f);
                test.StandAt(walked_to);
                test.RunFor(SnowParticleSystem.SNOW_MAX_HEIGHT / SnowParticleSystem.FALL_SPEED_MIN + 0.5f);
                Assert.All(snow.Particles, flake => Assert.True(Math.Abs(flake.Position.X - walked_to.X) < SnowParticleSystem.SNOW_AREA_HALF_SIZE + 5));
            }
        }

        // Debug menu, QUESTIONS, Force Question: the chosen question is the one the next avatar
        // asks. Set past the last question (LEFT from <NONE> gives 501), the avatar asks as with
        // no question forced.
        [Fact]
        public void DebugMenu_ForceQuestion_IsAsked_AndPastTheLastQuestionTheAvatarAsksAsUsual()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToPark();
                QuestionManager questions = game.mPlayField.mQuestionManager;
                OpenDebugMenuPage(test, DEBUG_MENU_QUESTIONS);
                test.Press(Keys.Down);
                test.Press(Keys.Down);
                for (int i = 0; i < 3; i++)
                {
                    test.Press(Keys.Right);
                }
                test.Press(Keys.F1);
                Assert.Equal(2, game.mDebugMenu.mForceQuestionIndex);

                int first = MeetAnAvatar(test);
                Assert.Equal(2, game.mAvatarManager.mAvatars[first].mQuestionIndex);
                test.StandAt(game.mPlayerCollider.World.Translation + new Vector3(0.0f, 0.0f, 6.0f));
                test.RunUntil(() => game.IsAvatarDialogEnabled() == false, 1.0f);

                test.Press(Keys.F1);
                for (int i = 0; i < 4; i++)
                {
                    test.Press(Keys.Left);
                }
                test.Press(Keys.F1);
                Assert.True(game.mDebugMenu.mForceQuestionIndex >= questions.mQuestions.Count);

                int second = MeetAnAvatar(test, first);
                int asked = game.mAvatarManager.mAvatars[second].mQuestionIndex;
                Assert.Contains(asked, questions.mQuestionsAvailable);
                Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__DISPLAYED, questions.mQuestions[asked].mState);
            }
        }

        // Debug menu, MISC, Toggle HUD hides what the HUD draws (here the online panel of a
        // detailed-info player, in gray at the bottom left), and brings it back.
        [Fact]
        public void DebugMenu_ToggleHud_HidesTheHudAndBringsItBack()
        {
            using (TestGame test = new TestGame("DevTester01"))
            {
                AskMyAvatarGame game = test.Game;
                Func<int> hud_pixels = () =>
                {
                    Color[] screen = new Color[AskMyAvatarGame.gScreenSize_Width * AskMyAvatarGame.gScreenSize_Height];
                    game.GraphicsDevice.GetBackBufferData(screen);
                    int count = 0;
                    for (int y = (int)(AskMyAvatarGame.gScreenSize_Height * 0.8f); y < AskMyAvatarGame.gScreenSize_Height; y++)
                    {
                        for (int x = 0; x < AskMyAvatarGame.gScreenSize_Width / 2; x++)
                        {
                            count += (screen[y * AskMyAvatarGame.gScreenSize_Width + x] == Color.Gray) ? 1 : 0;
                        }
                    }
                    return count;
                };
                test.ToPark();
                Assert.True(hud_pixels() > 0);

                OpenDebugMenuPage(test, DEBUG_MENU_MISC);
                test.Press(Keys.Enter);
                Assert.False(game.IsDebugMenuActive());
                Assert.Equal(0, hud_pixels());

                test.Press(Keys.F1);
                test.Press(Keys.Enter);
                Assert.True(hud_pixels() > 0);
            }
        }

        // Debug menu, AVATARS, Toggle Disable Avatars: every disabled avatar's collider leaves the
        // scene, so a snowball passes where it stood; toggled again, each avatar's collider stands
        // in the scene once, as it did before.
        [Fact]
        public void DebugMenu_DisableAvatars_TakesTheirCollidersOutOfTheScene()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                AvatarManagerXbox manager = null;
                Func<List<AvatarCollider>> colliders = () =>
                {
                    List<SceneEntity> entities = new List<SceneEntity>();
                    game.mSceneInterface.ObjectManager.FindFast(entities);
                    return entities.OfType<AvatarCollider>().ToList();
                };
                Func<List<AvatarCollider>> others_colliders = () => Enumerable.Range(0, manager.mAvatars.Count)
                    .Where(i => i != manager.mSignedInPlayerIndex && manager.mAvatars[i].IsActive())
                    .Select(i => manager.mAvatars[i].mAvatarCollider).ToList();
                test.ToPark();
                manager = game.mAvatarManager;
                int avatar = -1;
                test.RunUntil(() => (avatar = AvatarWithAQuestion(game, -1)) >= 0, 20.0f);
                Assert.Equal(colliders().Count, colliders().Distinct().Count());
                Assert.Subset(new HashSet<AvatarCollider>(colliders()), new HashSet<AvatarCollider>(others_colliders()));

                Vector3 place = manager.mAvatars[avatar].mPosition;
                OpenDebugMenuPage(test, DEBUG_MENU_AVATARS);
                test.Press(Keys.Enter);
                Assert.True(game.mDebugMenu.mDebugOption_DisableAvatars);
                Assert.False(manager.mAvatars[avatar].IsActive());
                Assert.DoesNotContain(colliders(), collider => collider.mAvatarIndexAttachedTo != manager.mSignedInPlayerIndex);
                ThrowAt(test, place);
                test.RunFor(2.0f);
                Assert.DoesNotContain(manager.mAvatars, a => a.mWasHitBySnowball);

                test.Press(Keys.F1);
                test.Press(Keys.Enter);
                Assert.True(manager.mAvatars[avatar].IsActive());
                Assert.Equal(colliders().Count, colliders().Distinct().Count());
                Assert.Subset(new HashSet<AvatarCollider>(colliders()), new HashSet<AvatarCollider>(others_colliders()));
            }
        }

        // Debug menu, CAMERA, Toggle Free Cam: the camera flies by itself (W forward) and the
        // player stays; toggled off, it follows the player again. Opening the debug menu in the
        // park pauses the audio: the other sounds stop, and only the music comes back.
        [Fact]
        public void DebugMenu_FreeCamFliesOnItsOwn_AndTheMenuPausesTheAudio()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                AudioManager audio = game.mcAudioManager;
                test.ToPark();
                Assert.True(audio.IsPlaying(AudioManager.MUSIC_CUE));
                test.Press(Keys.F1);
                Assert.False(audio.IsPlaying(AudioManager.MUSIC_CUE));
                test.Press(Keys.F1);
                Assert.True(audio.IsPlaying(AudioManager.MUSIC_CUE));

                test.RunFor(3.0f);
                Vector3 player = game.mPlayerCollider.World.Translation;
                Vector3 camera = game.camera.Position;
                OpenDebugMenuPage(test, DEBUG_MENU_CAMERA);
                test.Press(Keys.Enter);
                Assert.True(game.IsFreeCamActive());
                for (int frame = 0; frame < 30; frame++)
                {
                    test.Frame(Keys.W);
                }
                Assert.True(Vector3.Distance(camera, game.camera.Position) > Camera.FREE_CAM_MOVE_SPEED * 0.4f);
                Assert.Equal(player, game.mPlayerCollider.World.Translation);

                test.Press(Keys.F1);
                test.Press(Keys.Enter);
                Assert.False(game.IsFreeCamActive());
                test.RunFor(3.0f);
                Assert.True(Vector3.Distance(camera, game.camera.Position) < 0.1f);
            }
        }
    }
}
