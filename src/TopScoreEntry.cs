using System;

namespace AskMyAvatar
{
    //***************************************************************************************************
    //  TopScoreEntry.cs
    //  One player's line in the score list: the gamertag and the state of every question
    //  (one digit per question, QuestionManager's format)
    //***************************************************************************************************
    public class TopScoreEntry
    {
        string mGamertag;
        string mQuestionsInfo;

        public string Gamertag
        {
            get { return mGamertag; }
        }

        public string QuestionsInfo
        {
            get { return mQuestionsInfo; }
        }

        // The rank (1 = first) the entry had when a page was last filled with it
        public int RankAtLastPageFill;

        // When the entry was made (UTC ticks): of two entries for one gamertag the newer one is kept
        internal long mDateTicks;

        // Questions answered (YES or NO), the rank order; set by the list that holds the entry
        internal int mNumQuestionsAnswered;

        // QuestionsInfo in QuestionManager's compressed form, as saved and sent; made when first needed
        internal string mCompressedQuestionsInfo;

        //***********************************************************
        // TopScoreEntry()
        //***********************************************************
        public TopScoreEntry(string gamertag, string questions_info)
        {
            mGamertag = gamertag;
            mQuestionsInfo = questions_info;
            mDateTicks = DateTime.UtcNow.Ticks;
        }
    }
}
