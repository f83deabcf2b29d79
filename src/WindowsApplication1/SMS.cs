/*
 * Holds one message's fields and adds helpers around them. Two static methods pick the newest or
 * oldest message by realDate. getAttachments reads this message's attachment filenames from a
 * SQLite file and turns each one into a lowercase SHA-1 hex name, which it keeps in Attachments.
 * RowId must be set before getAttachments is called, because the query selects on it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Linq;
using System.Text;

namespace WindowsApplication1
{
    class SMS
    {
        private int rowid;
        private string address;
        private string number;
        private string date;
        private string isodate;
        private DateTime realdate;
        private string text;
        private string dir;
        private bool imessage;
        private List<string> attachments;

        public int RowId
        {
            get { return rowid; }
            set { rowid = value; }
        }

        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        public string Number
        {
            get { return number; }
            set { number = value; }
        }

        public string Date
        {
            get { return date; }
            set { date = value; }
        }

        public string isoDate
        {
            get { return isodate; }
            set { isodate = value; }
        }

        public DateTime realDate
        {
            get { return realdate; }
            set { realdate = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public string Dir
        {
            get { return dir; }
            set { dir = value; }
        }

        public bool Imessage
        {
            get { return imessage; }
            set { imessage = value; }
        }
        
        public List<string> Attachments
        {
            get { return attachments; }
            set { attachments = value; }
        }

        /// <summary>
        /// Orders a new list by realDate, newest first, and takes its head, so the caller's list
        /// keeps its order. An empty list gives DateTime.Now instead of throwing.
        /// </summary>
        public static DateTime getNewestSMSDate(List<SMS> sms)
        {
            DateTime newest = DateTime.Now;

            if (sms.Count > 0)
            {
                sms = sms.OrderByDescending(s => s.realDate).ToList();
                newest = sms[0].realDate;
            }

            return newest;
        }

        /// <summary>
        /// Mirrors getNewestSMSDate with ascending order, and also falls back to DateTime.Now for
        /// an empty list.
        /// </summary>
        public static DateTime getOldestDate(List<SMS> sms)
        {
            DateTime oldest = DateTime.Now;

            if (sms.Count > 0)
            {
                sms = sms.OrderBy(s => s.realDate).ToList();
                oldest = sms[0].realDate;
            }

            return oldest;
        }

        public int getAttachments(string SmsDB)
        {
            // Each call replaces the list, so results from an earlier call are dropped.
            attachments = new List<string>();

            using (SQLiteConnection sms_db = new SQLiteConnection("Data Source=" + SmsDB))
            {
                sms_db.Open();

                // The left join keeps join rows that have no matching attachment; their filename
                // converts to an empty string.
                string Query = "select filename from message_attachment_join left join attachment on attachment_id = rowid where message_id = " + RowId.ToString();
                SQLiteCommand querySMSDB = new SQLiteCommand(sms_db);
                querySMSDB.CommandText = Query;

                using (querySMSDB)
                using (SQLiteDataReader res = querySMSDB.ExecuteReader())
                while (res.Read())
                {
                    // A row that throws, such as a filename shorter than two characters, is
                    // skipped silently, so the count can be lower than the number of joined rows.
                    try
                    {
                        System.Security.Cryptography.SHA1CryptoServiceProvider sha1 =new System.Security.Cryptography.SHA1CryptoServiceProvider();

                        string filename = Convert.ToString(res[0]);
                        // For example, "~/Library/a.jpg" becomes "Library/a.jpg", which is then
                        // hashed as "MediaDomain-Library/a.jpg".
                        filename = filename.Remove(0, 2);
                        string hashfilename = "MediaDomain-" + filename;

                        byte[] crypto = sha1.ComputeHash(Encoding.UTF8.GetBytes(hashfilename));

                        // BitConverter writes bytes as "AB-CD-…". Removing the dashes and
                        // lowercasing turns SHA-1's 20 bytes into 40 hex characters.
                        string newdir = BitConverter.ToString(crypto).Replace("-", "").ToLower();

                        attachments.Add(newdir);
                    }
                    catch (Exception) { }
                }

                sms_db.Close();
            }

            return attachments.Count;
        }
    }
}
