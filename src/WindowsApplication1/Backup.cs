/*
 * Holds the details of one backup: its folder and message database, date, user number and name,
 * version, device model and message count. Each property reads and writes its own private field
 * directly, with no checks and no derived values, so values are kept exactly as callers set them.
 * No property depends on another.
 */
using System;

namespace WindowsApplication1
{
    class Backup
    {
        private string dbfolder;
        private string smsdb;
        private DateTime date;
        private string userNumber;
        private string userName;
        private string version;
        private int versionNumber;
        private string model;
        /// <summary>
        /// Number of messages in the backup's message database, counted when the backup is found.
        /// </summary>
        private int smsCount;

        public string DBFolder
        {
            get { return dbfolder; }
            set { dbfolder = value; }
        }

        public string SmsDB
        {
            get { return smsdb; }
            set { smsdb = value; }
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public string UserNumber
        {
            get { return userNumber; }
            set { userNumber = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// This is set on its own, apart from the Version string, and nothing here keeps the two in
        /// step.
        /// </summary>
        public int VersionNumber
        {
            get { return versionNumber; }
            set { versionNumber = value; }
        }

        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        public int SmsCount
        {
            get { return smsCount; }
            set { smsCount = value; }
        }
    }
}
