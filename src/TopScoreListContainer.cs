using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace AskMyAvatar
{
    //***************************************************************************************************
    //  TopScoreListContainer.cs
    //  The score lists, one per game mode: one entry per gamertag, in rank order (most questions
    //  answered first), saved with the game and shared with other consoles by the sync manager
    //***************************************************************************************************
    public class TopScoreListContainer : IOnlineSyncTarget
    {
        public const int GAME_MODE__DEFAULT = 0;

        // The layout of the saved list; a save of another major version is not read
        public const int SAVE_MAJOR_VERSION = 1;
        public const int SAVE_MINOR_VERSION = 0;

        private AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        List<TopScoreEntry>[] mScoreLists;
        int mListSize;

        // The entries (with their game mode) being sent to a peer, and how many are sent
        List<KeyValuePair<int, TopScoreEntry>> mEntriesToSend = new List<KeyValuePair<int, TopScoreEntry>>();
        int mNumEntriesSent;
        bool mIsSynchronizing;

        //***********************************************************
        // TopScoreListContainer()
        //***********************************************************
        public TopScoreListContainer(int num_game_modes, int list_size, AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
            mListSize = list_size;
            mScoreLists = new List<TopScoreEntry>[num_game_modes];
            for (int i = 0; i < num_game_modes; i++)
            {
                mScoreLists[i] = new List<TopScoreEntry>();
            }
        } // end function TopScoreListContainer

        //***********************************************************
        // TopScoreListContainer() -- reads a list that save() wrote
        //***********************************************************
        public TopScoreListContainer(BinaryReader reader, int major_version, int minor_version, AskMyAvatarGame askmyavatar)
            : this(ReadNumGameModes(reader, major_version), reader.ReadInt32(), askmyavatar)
        {
            for (int list_index = 0; list_index < mScoreLists.Length; list_index++)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    addEntry(list_index, ReadEntry(reader), null);
                }
            }
        } // end function TopScoreListContainer

        static int ReadNumGameModes(BinaryReader reader, int major_version)
        {
            if (major_version != SAVE_MAJOR_VERSION)
            {
                throw new InvalidDataException("Score list of unknown version " + major_version);
            }
            return reader.ReadInt32();
        } // end function ReadNumGameModes

        //***********************************************************
        // save()
        //***********************************************************
        public void save(BinaryWriter writer)
        {
            writer.Write(mScoreLists.Length);
            writer.Write(mListSize);
            foreach (List<TopScoreEntry> list in mScoreLists)
            {
                writer.Write(list.Count);
                foreach (TopScoreEntry entry in list)
                {
                    WriteEntry(writer, entry);
                }
            }
        } // end function save

        /////////////////////////////////////////////////////////////////////
        // An entry as saved and sent: gamertag, compressed questions info, date
        /////////////////////////////////////////////////////////////////////
        void WriteEntry(BinaryWriter writer, TopScoreEntry entry)
        {
            if (entry.mCompressedQuestionsInfo == null)
            {
                entry.mCompressedQuestionsInfo = AskMyAvatarGame.mPlayField.mQuestionManager.CompressQuestionInfo(entry.QuestionsInfo);
            }
            writer.Write(entry.Gamertag);
            writer.Write(entry.mCompressedQuestionsInfo);
            writer.Write(entry.mDateTicks);
        } // end function WriteEntry

        TopScoreEntry ReadEntry(BinaryReader reader)
        {
            string gamertag = reader.ReadString();
            string compressed = reader.ReadString();
            TopScoreEntry entry = new TopScoreEntry(gamertag, AskMyAvatarGame.mPlayField.mQuestionManager.DecompressQuestionInfo(compressed));
            entry.mCompressedQuestionsInfo = compressed;
            entry.mDateTicks = reader.ReadInt64();
            return entry;
        } // end function ReadEntry

        //***********************************************************
        // getFullListSize()
        //***********************************************************
        public int getFullListSize(int listIndex)
        {
            return mScoreLists[listIndex].Count;
        }

        //***********************************************************
        // removeTopEntry()
        //***********************************************************
        public void removeTopEntry(int listIndex)
        {
            if (mScoreLists[listIndex].Count > 0)
            {
                mScoreLists[listIndex].RemoveAt(0);
            }
        }

        //***********************************************************
        // addEntry() -- the entry replaces an older one of its gamertag, and takes its place in
        // rank order after those that answered as many; the last falls off a full list
        //***********************************************************
        public void addEntry(int listIndex, TopScoreEntry entry, OnlineDataSyncManager sync_manager)
        {
            List<TopScoreEntry> list = mScoreLists[listIndex];
            entry.mNumQuestionsAnswered = AskMyAvatarGame.mPlayField.mQuestionManager.CalculateNumQuestionsAnswered(entry.QuestionsInfo);

            int old_index = list.FindIndex(e => e.Gamertag == entry.Gamertag);
            if (old_index >= 0)
            {
                if (list[old_index].mDateTicks > entry.mDateTicks)
                {
                    return;
                }
                if (list[old_index].mNumQuestionsAnswered == entry.mNumQuestionsAnswered)
                {
                    list[old_index] = entry;
                    entry = null;
                }
                else
                {
                    list.RemoveAt(old_index);
                }
            }

            if (entry != null)
            {
                int index = list.FindIndex(e => e.mNumQuestionsAnswered < entry.mNumQuestionsAnswered);
                list.Insert((index < 0) ? list.Count : index, entry);
                if (list.Count > mListSize)
                {
                    list.RemoveAt(list.Count - 1);
                }
            }

            if (sync_manager != null)
            {
                sync_manager.notifyDataChanged();
            }
        } // end function addEntry

        //***********************************************************
        // containsEntryForGamertag()
        //***********************************************************
        public bool containsEntryForGamertag(int listIndex, string gamertag)
        {
            return mScoreLists[listIndex].Exists(e => e.Gamertag == gamertag);
        }

        //***********************************************************
        // getQuestionsInfoFromGamertag() -- "" when the gamertag has no entry
        //***********************************************************
        public string getQuestionsInfoFromGamertag(int listIndex, string gamertag)
        {
            TopScoreEntry entry = mScoreLists[listIndex].Find(e => e.Gamertag == gamertag);
            return (entry == null) ? "" : entry.QuestionsInfo;
        }

        //***********************************************************
        // getPercentageOfSameResponses() -- of the players who answered the question, the share
        // in percent who gave this answer; count is how many gave it
        //***********************************************************
        public int getPercentageOfSameResponses(int listIndex, int question_index, QuestionManager.eQuestionState state, out int count)
        {
            int num_answered = 0;
            count = 0;
            foreach (TopScoreEntry entry in mScoreLists[listIndex])
            {
                if (question_index < entry.QuestionsInfo.Length)
                {
                    int answer = entry.QuestionsInfo[question_index] - '0';
                    if (answer == (int)QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES ||
                        answer == (int)QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO)
                    {
                        num_answered++;
                        if (answer == (int)state)
                        {
                            count++;
                        }
                    }
                }
            }
            return (num_answered == 0) ? 0 : (count * 100) / num_answered;
        } // end function getPercentageOfSameResponses

        /////////////////////////////////////////////////////////////////////
        // Paging. A page is the array given; page N holds ranks N * page length + 1 onward.
        // The filtered list is the signed-in gamer and their friends, with their ranks in the
        // full list.
        /////////////////////////////////////////////////////////////////////

        //***********************************************************
        // fillPageFromFullList()
        //***********************************************************
        public void fillPageFromFullList(int listIndex, int pageIndex, TopScoreEntry[] page)
        {
            FillPage(listIndex, null, pageIndex, page);
        }

        //***********************************************************
        // fillPageFromFilteredList()
        //***********************************************************
        public void fillPageFromFilteredList(int listIndex, int pageIndex, TopScoreEntry[] page, SignedInGamer gamer)
        {
            FillPage(listIndex, GetFilteredIndices(listIndex, gamer), pageIndex, page);
        }

        //***********************************************************
        // getFilteredListSize()
        //***********************************************************
        public int getFilteredListSize(int listIndex, SignedInGamer gamer)
        {
            return GetFilteredIndices(listIndex, gamer).Count;
        }

        //***********************************************************
        // fillPageThatContainsGamertagFromFullList() -- returns the page, -1 (and an empty page)
        // when the gamertag has no entry
        //***********************************************************
        public int fillPageThatContainsGamertagFromFullList(int listIndex, TopScoreEntry[] page, string gamertag)
        {
            int position = mScoreLists[listIndex].FindIndex(e => e.Gamertag == gamertag);
            return FillPage(listIndex, null, (position < 0) ? -1 : position / page.Length, page);
        }

        //***********************************************************
        // fillPageThatContainsGamertagFromFilteredList()
        //***********************************************************
        public int fillPageThatContainsGamertagFromFilteredList(int listIndex, TopScoreEntry[] page, SignedInGamer gamer)
        {
            List<TopScoreEntry> list = mScoreLists[listIndex];
            List<int> indices = GetFilteredIndices(listIndex, gamer);
            int position = indices.FindIndex(i => list[i].Gamertag == gamer.Gamertag);
            return FillPage(listIndex, indices, (position < 0) ? -1 : position / page.Length, page);
        }

        // The full-list positions of the gamer's and their friends' entries
        List<int> GetFilteredIndices(int listIndex, SignedInGamer gamer)
        {
            HashSet<string> gamertags = new HashSet<string>();
            gamertags.Add(gamer.Gamertag);
            foreach (FriendGamer friend in gamer.GetFriends())
            {
                gamertags.Add(friend.Gamertag);
            }

            List<TopScoreEntry> list = mScoreLists[listIndex];
            List<int> indices = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                if (gamertags.Contains(list[i].Gamertag))
                {
                    indices.Add(i);
                }
            }
            return indices;
        } // end function GetFilteredIndices

        // Fills the page from the full list, or from the given positions in it; empty slots are null
        int FillPage(int listIndex, List<int> indices, int pageIndex, TopScoreEntry[] page)
        {
            List<TopScoreEntry> list = mScoreLists[listIndex];
            int count = (indices == null) ? list.Count : indices.Count;
            for (int i = 0; i < page.Length; i++)
            {
                int position = pageIndex * page.Length + i;
                page[i] = null;
                if (pageIndex >= 0 && position < count)
                {
                    int full_list_index = (indices == null) ? position : indices[position];
                    page[i] = list[full_list_index];
                    page[i].RankAtLastPageFill = full_list_index + 1;
                }
            }
            return pageIndex;
        } // end function FillPage

        /////////////////////////////////////////////////////////////////////
        // IOnlineSyncTarget: every entry is sent as a record (game mode, then the entry);
        // a record received is merged as addEntry merges
        /////////////////////////////////////////////////////////////////////
        public bool startSynchronization()
        {
            if (mIsSynchronizing)
            {
                return false;
            }
            mIsSynchronizing = true;
            return true;
        }

        public void endSynchronization()
        {
            mIsSynchronizing = false;
            mEntriesToSend.Clear();
        }

        public void prepareForSending()
        {
            mEntriesToSend.Clear();
            mNumEntriesSent = 0;
            for (int list_index = 0; list_index < mScoreLists.Length; list_index++)
            {
                foreach (TopScoreEntry entry in mScoreLists[list_index])
                {
                    mEntriesToSend.Add(new KeyValuePair<int, TopScoreEntry>(list_index, entry));
                }
            }
        } // end function prepareForSending

        // Writes the next record; false when all are sent
        public bool writeTransferRecord(PacketWriter writer)
        {
            if (mNumEntriesSent >= mEntriesToSend.Count)
            {
                return false;
            }
            writer.Write(mEntriesToSend[mNumEntriesSent].Key);
            WriteEntry(writer, mEntriesToSend[mNumEntriesSent].Value);
            mNumEntriesSent++;
            return true;
        } // end function writeTransferRecord

        public bool readTransferRecord(PacketReader reader)
        {
            int list_index = reader.ReadInt32();
            addEntry(list_index, ReadEntry(reader), null);
            return true;
        } // end function readTransferRecord
    }
}
