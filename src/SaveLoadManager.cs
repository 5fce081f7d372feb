/*
 * Keeps one save file in a container on an EasyStorage SaveDevice. SaveScores writes the two
 * version numbers, then the play field's part, then the score list, and LoadScores reads them back
 * in the same order. InitializeEasyStorage must run first, because Save, Load, FileExists and
 * Delete use mSaveDevice without checking it.
 */
using System;
using System.IO;
using EasyStorage;

namespace AskMyAvatar
{
    //***************************************************************************************************
    //  SaveLoadManager.cs
    //  Saves and loads the game's one file -- the version, the play field's part and the score list --
    //  on the save device
    //***************************************************************************************************
    public class SaveLoadManager
    {
        const string CONTAINER_NAME = "SaveData";
        const string SCORES_FILE_NAME = "Scores.sav";

        private AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        SaveDevice mSaveDevice = null;

        //***********************************************************
        // Initialize()
        //***********************************************************
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
        }

        //***********************************************************
        // InitializeEasyStorage() -- opens the save device once
        //***********************************************************
        public void InitializeEasyStorage()
        {
            // Later calls keep the device already created.
            if (mSaveDevice == null)
            {
                mSaveDevice = new SaveDevice();
            }
        }

        public bool IsSaveDeviceReady()
        {
            // False before InitializeEasyStorage has run.
            return (mSaveDevice != null) && mSaveDevice.IsReady;
        }

        public bool IsBusy()
        {
            return (mSaveDevice != null) && mSaveDevice.IsBusy;
        }

        static string GetVersionString()
        {
            // For example, versions 2 and 1 give "2.1".
            return TopScoreListContainer.SAVE_MAJOR_VERSION + "." + TopScoreListContainer.SAVE_MINOR_VERSION;
        }

        //***********************************************************
        // SaveScores()
        //***********************************************************
        public void SaveScores()
        {
            // The order of the writes here must match the order of the reads in LoadScores.
            mSaveDevice.Save(CONTAINER_NAME, SCORES_FILE_NAME, delegate(Stream stream)
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(TopScoreListContainer.SAVE_MAJOR_VERSION);
                writer.Write(TopScoreListContainer.SAVE_MINOR_VERSION);
                // With a null reader, Serialize writes; LoadScores calls the same method with a
                // reader to read.
                AskMyAvatarGame.mPlayField.Serialize(null, writer, GetVersionString());
                AskMyAvatarGame.mMainMenu.mScoreboards.SaveScores(writer);
                writer.Flush();
            });
        } // end function SaveScores

        //***********************************************************
        // LoadScores() -- false when there is no file, or it is not one this version reads
        //***********************************************************
        public bool LoadScores()
        {
            bool loaded = false;

            // A missing file returns false without opening anything.
            if (mSaveDevice.FileExists(CONTAINER_NAME, SCORES_FILE_NAME) == false)
            {
                return false;
            }

            try
            {
                mSaveDevice.Load(CONTAINER_NAME, SCORES_FILE_NAME, delegate(Stream stream)
                {
                    BinaryReader reader = new BinaryReader(stream);
                    // The stored versions go to CreateScores, while the play field is given this
                    // build's version string.
                    int major_version = reader.ReadInt32();
                    int minor_version = reader.ReadInt32();
                    // The score list is read only when the play field accepts the data; otherwise
                    // loaded stays false.
                    if (AskMyAvatarGame.mPlayField.Serialize(reader, null, GetVersionString()) == true)
                    {
                        AskMyAvatarGame.mMainMenu.mScoreboards.CreateScores(reader, major_version, minor_version, AskMyAvatarGame);
                        loaded = true;
                    }
                });
            }
            catch (Exception e) when (e is EndOfStreamException || e is InvalidDataException)
            {
                // A truncated or malformed file counts as not loaded; other exceptions are not
                // caught here.
                loaded = false;
            }

            return loaded;
        } // end function LoadScores

        //***********************************************************
        // DeleteScoreFile()
        //***********************************************************
        public void DeleteScoreFile()
        {
            mSaveDevice.Delete(CONTAINER_NAME, SCORES_FILE_NAME);
        } // end function DeleteScoreFile
    }
}
