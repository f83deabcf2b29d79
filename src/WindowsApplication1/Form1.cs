/*
 * Finds message databases in phone backups on the local disk, shows one conversation at a time as
 * HTML in the preview browser, and can print that view or write chosen conversations to PDF with
 * iTextSharp. Form1_Load runs FileSearch over several backup roots, which fills DBPath; it then
 * sorts DBPath newest first and lists it in backups. Clicking a backup (importSMSFromItunes_Click)
 * stores its index in DBIndex, loads contacts through ReadAddressBook, reads every message through
 * GetSMS into lista_sms, and fills elenco with one row per distinct address.
 * elenco_SelectedIndexChanged and AddNumber both pick messages out of lista_sms by the raw number
 * kept in each row's Tag, and getImgPath uses DBIndex to find attachment files, so both depend on
 * the import step having run first. Printing and PDF export are enabled only when ExportEnabled is
 * set, either at load time from a registry value or after the popup's email check succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data.Common;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Net;
using System.Net.NetworkInformation;
using System.Web;
using System.Reflection;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Security.Cryptography;
using WindowsApplication1;
using IphoneSMS.Properties;

namespace WindowsApplication1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Set in Form1_Load as Major*1000 + Minor*100 + Build of the assembly version; for
        /// example, version 2.3.5 gives 2000 + 300 + 5 = 2305.
        /// </summary>
        private int SMSExportVersion;
        /// <summary>
        /// One log file per run, placed in the machine-wide application data folder and named with
        /// the time the form was created. WriteLog creates the file on first use and appends to it
        /// afterwards.
        /// </summary>
        private string logFile = Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData),
                    "dalroLia_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".log"
              );
        /// <summary>
        /// Copied from the chosen Backup on each import. It labels outgoing messages and the right
        /// side of the page header in both the HTML view and the PDF.
        /// </summary>
        private string UserNumber = "";
        private string UserName = "";
        /// <summary>
        /// GetSMS strips this character from message text in its newer-schema branch, so it does
        /// not show up in the rendered text; attachment images are added separately from
        /// sms.Attachments.
        /// </summary>
        private char PhotoObj = '￼';
        /// <summary>
        /// The unlock dialog built by OpenPopup; ClosePopup and the verification thread close it
        /// through this field.
        /// </summary>
        private Form popup;
        /// <summary>
        /// Kept as a field so the verification thread started by VerifyEmail can read the typed
        /// text after OpenPopup has returned control to the dialog.
        /// </summary>
        private TextBox emailInput;
        /// <summary>
        /// Folder of the running executable, ending with a backslash, set in Form1_Load. help.htm,
        /// header.htm, custom.ttf and the triangle images are all resolved against it.
        /// </summary>
        private string AppPath;
        /// <summary>
        /// TrueType file used for all PDF text, loaded with IDENTITY_H encoding so that characters
        /// outside Latin-1 can be written.
        /// </summary>
        private string fontpath;
        /// <summary>
        /// Gates both print_button_Click and export_button_Click; while it is false, those handlers
        /// open the unlock popup.
        /// </summary>
        private bool ExportEnabled;
        /// <summary>
        /// Holds one Person for each ABPerson row joined to ABMultiValue, so a contact with several
        /// stored values appears once per value. It stays null until ReadAddressBook succeeds once.
        /// </summary>
        private List<Person> addressBook;
        /// <summary>
        /// Maps a filtered number to its resolved name, with the name stored in First. A new list
        /// is created on each import, and only numbers that found a name are added.
        /// </summary>
        private List<Person> addressBookCache;
        /// <summary>
        /// All messages of the backup that is currently loaded. It is null when GetSMS hits a
        /// database error while reading.
        /// </summary>
        private List<SMS> lista_sms;
        /// <summary>
        /// Index into DBPath of the backup that was last clicked. It matches the backups list
        /// position because both lists are built in the same order.
        /// </summary>
        private int DBIndex;
        private List<Backup> DBPath = new List<Backup>();

        public Form1()
        {
            // Creates the designer controls and wires their handlers; backup discovery and all
            // data loading wait for Form1_Load.
            InitializeComponent();
        }

        /// <summary>
        /// Adds the seconds to midnight at the start of 1970, then adds the local UTC offset that
        /// applies at that moment, so daylight saving is applied per message. For example, 3600
        /// becomes one hour past the start; a zone at +1 hour then yields two hours past.
        /// </summary>
        private static DateTime ConvertFromUnixTimestamp(double timestamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dtDateTime = dtDateTime.AddSeconds(timestamp);
            //local timezone
            TimeSpan localOffset = TimeZone.CurrentTimeZone.GetUtcOffset(dtDateTime);
            dtDateTime = dtDateTime.Add(localOffset);
            return dtDateTime;
        }

        // Process all files in the directory passed in, recurse on any directories  
        // that are found, and process the files they contain. 
        private void FileSearch(string sDir, string FileName)
        {
            try
            {
                // Only subdirectories are scanned for matches, so a file lying directly in the
                // starting folder is never found; each folder's files are checked while its parent
                // is being iterated.
                foreach (string d in Directory.GetDirectories(sDir))
                {
                    try
                    {
                        // FileName is used as a search pattern, and the names passed in contain no
                        // wildcards, so only exact file-name matches are returned.
                        foreach (string f in Directory.GetFiles(d, FileName))
                        {
                            WriteLog("Found: " + f);
                            // The whole scan runs on the UI thread from Form1_Load; pumping
                            // messages here keeps the window painting while large backup trees are
                            // walked.
                            Application.DoEvents();
                            try
                            {
                                // Each candidate file gets its own try, so one unreadable or
                                // incomplete backup is logged and skipped without stopping the
                                // rest of the search.
                                Backup item = new Backup();
                                item.SmsDB = f;
                                string dbFolder = Path.GetDirectoryName(f);
                                
                                // Both branches leave DBFolder ending with a separator. For
                                // example, "C:\B\abc\3d" loses its last two characters and becomes
                                // "C:\B\abc\", while "C:\B\abc" gains a backslash. The Info.plist
                                // readers then call GetDirectoryName, which turns either form into
                                // "C:\B\abc", the backup root.
                                if (dbFolder.EndsWith(Path.DirectorySeparatorChar + "3d"))
                                    dbFolder = dbFolder.Substring(0, dbFolder.Length - 2);
                                else
                                    dbFolder += "\\";

                                item.DBFolder = dbFolder;
                                
                                WriteLog(f);
                                item.Date = File.GetLastWriteTime(f);
                                WriteLog(item.Date.ToString());
                                item.UserNumber = GetUserNumber(item.DBFolder);
                                WriteLog(item.UserNumber);
                                item.UserName = GetUserName(item.DBFolder);
                                WriteLog(item.UserName);
                                item.Version = GetiPhoneVersion(item.DBFolder);
                                WriteLog(item.Version);
                                // Takes the major number from the version string, so "12.4.1"
                                // gives 12; GetSMS picks its query by this value. An empty Version
                                // makes Int32.Parse throw, and the catch below then drops the
                                // backup.
                                item.VersionNumber = Int32.Parse(item.Version.Split('.')[0]);
                                item.Model = GetiPhoneModel(item.DBFolder);
                                WriteLog(item.Model);
                                item.SmsCount = CountSMS(item);
                                WriteLog(item.SmsCount.ToString());
                                // A backup is kept only when its message table has rows and a
                                // model was read from Info.plist; CountSMS returns 0 on any
                                // database error.
                                if (item.SmsCount > 0 && item.Model != "")
                                {
                                    DBPath.Add(item);
                                }
                            }
                            catch (Exception e)
                            {
                                WriteLog(e.InnerException + "\n" + e.StackTrace + "\n" + e.Message);
                            }
                        }
                        // Recursion comes after this folder's files have been handled, so the
                        // search goes depth first, and DBPath is later re-sorted by date anyway.
                        FileSearch(d, FileName);
                    }
                    catch (System.Exception e)
                    {
                        // Errors from a single subfolder, such as a denied directory, are logged
                        // and the loop moves on to the next sibling.
                        WriteLog(e.InnerException + "\n" + e.StackTrace + "\n" + e.Message);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Catches failures of the first directory listing, for example a root that does
                // not exist or an empty path from getItunesPath.
                WriteLog(e.InnerException + "\n" + e.StackTrace + "\n" + e.Message);
            }
        }

        private void test()
        {
            // Writes test.pdf to the current working directory as a single-cell table, using the
            // custom font with IDENTITY_H encoding; document and I/O errors are swallowed.
            Document document = new Document();
            try
            {
                string pdf = "test.pdf";
                PdfWriter.GetInstance(document, new FileStream(pdf, FileMode.Create));
                document.Open();
                BaseFont bf = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false);
                Chunk c = new Chunk();
                Font f = new Font(bf, c.Font.Size, c.Font.Style, c.Font.Color);
                c.Font = f;

                PdfPTable table = new PdfPTable(1);
                string addressInfo = "نام : ";

                PdfPCell cell = new PdfPCell(new Phrase(10f, addressInfo, c.Font));
                table.AddCell(cell);
                document.Add(table);
                document.Close();

            }
            catch (DocumentException)
            {
            }
            catch (IOException)
            {
            }

            document.Close();
        }

        /// <summary>
        /// Reverses UTF-16 code units, so "12345" becomes "54321". decodeAB uses it to compare
        /// numbers starting from their last digits.
        /// </summary>
        public static string ReverseString(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Builds a modal licence dialog with an email box and three buttons. ShowDialog blocks the
        /// caller until ClosePopup runs or a successful check closes the dialog, and the export or
        /// print that triggered it is not retried afterwards.
        /// </summary>
        public void OpenPopup()
        {
            popup = new Form();
            popup.Width = 500;
            popup.Height = 150;
            popup.Left = 300;
            popup.SizeGripStyle = SizeGripStyle.Hide;
            popup.ControlBox = false;

            Label label1 = new Label();
            label1.Text = "To unlock the 'Print' and 'SaveToPdf' buttons you need a license. Use the Purchase button to proceed. If you already purchased the license enter your email and press OK.";
            label1.Top = 10;
            label1.Width = 490;
            label1.Height = 40;
            label1.Left = 10;
            popup.Controls.Add(label1);

            // Stored in the emailInput field rather than a local because myMethodThatDoHttp reads
            // it later from another thread.
            emailInput = new TextBox();
            emailInput.Top = 50;
            emailInput.Width = 300;
            emailInput.Height = 20;
            emailInput.Left = 80;
            popup.Controls.Add(emailInput);

            Button button = new Button();
            button.Text = "Purchase";
            button.Top = 90;
            button.Width = 80;
            button.Height = 30;
            button.Left = 100;
            button.Click += PurchaseWeb;
            popup.Controls.Add(button);

            button = new Button();
            button.Text = "OK";
            button.Top = 90;
            button.Width = 80;
            button.Height = 30;
            button.Left = 200;
            button.Click += VerifyEmail;
            popup.Controls.Add(button);

            button = new Button();
            button.Text = "Cancel";
            button.Top = 90;
            button.Width = 80;
            button.Height = 30;
            button.Left = 300;
            button.Click += ClosePopup;
            popup.Controls.Add(button);

            // Modal, so export_button_Click, print_button_Click or unlock_Click stays inside this
            // call until the dialog closes.
            popup.ShowDialog();
        }

        public void VerifyEmail(object sender, EventArgs e)
        {
            // The check runs on a separate thread so that the network wait does not freeze the
            // modal dialog; every UI update from it goes back through Invoke.
            System.Threading.Thread thread = new System.Threading.Thread(myMethodThatDoHttp);
            thread.Start();
        }

        public void PurchaseWeb(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://shop.example/purchase.php");
        }

        public void myMethodThatDoHttp()
        {
            // Before any network call, the input is compared with the lowercase hex MD5 of the
            // current year and month formatted as yyyyMM, so the expected text changes each month.
            string AKEY = CalculateMD5Hash(DateTime.Now.ToString("yyyyMM"));
            if (emailInput.Text.ToLower() == AKEY)
            {
                // WriteKeyIntoRegistry takes the value first, so this stores the adapter serial
                // under the value name "registered". Form1_Load compares the two on the next
                // start.
                WriteKeyIntoRegistry(GetSerial(), "registered");
                // Closing the popup and changing controls must happen on the UI thread, so the
                // work is marshalled there; this also lets the blocked ShowDialog return.
                this.Invoke(new Action(() =>
                {
                    MessageBox.Show(this, "Thank you for your purchase!");
                    popup.Close();
                    ExportEnabled = true;
                    unlock.Visible = false;
                }));
            }
            else
            {
                try
                {
                    // The email is appended to the query string as typed, and only the bytes
                    // returned by one Read call are used, at most 256.
                    string a = "http://shop.example/check_activation.php?email=" + emailInput.Text;
                    HttpWebRequest hwreq = (HttpWebRequest)WebRequest.Create(a);
                    System.IO.Stream stream = ((HttpWebResponse)hwreq.GetResponse()).GetResponseStream();
                    byte[] buffer = new byte[256];
                    int bytes = stream.Read(buffer, 0, buffer.Length);
                    string result = System.Text.Encoding.UTF8.GetString(buffer, 0, bytes);
                    //check response
                    string key = CalculateMD5Hash("fab" + emailInput.Text);
                    if (String.Compare(result, key) == 0)
                    {
                        WriteKeyIntoRegistry(GetSerial(), "registered");
                        this.Invoke(new Action(() =>
                        {
                            MessageBox.Show(this, "Thank you for your purchase!");
                            popup.Close();
                            ExportEnabled = true;
                            unlock.Visible = false;
                        }));
                    }
                    else
                    {
                        this.Invoke(new Action(() =>
                        {
                            MessageBox.Show(this, "Email not registered.");
                        }));
                    }
                }
                catch (Exception)
                {
                    this.Invoke(new Action(() =>
                    {
                        MessageBox.Show(this, "The application requires Internet connection to validate your purchase!\nCheck your internet connection or verify if you activated a software firewall blocking the access of the application to Internet.");
                    }));
                }
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of the input, so non-ASCII characters turn into '?' before
        /// hashing. Each of the 16 hash bytes is written as two lowercase hex digits, for example
        /// 0x0A as "0a", giving a 32-character string.
        /// </summary>
        public string CalculateMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        public void ClosePopup(object sender, EventArgs e)
        {
            // Only closes the dialog; ExportEnabled and the registry are left as they were.
            popup.Close();
        }

        /// <summary>
        /// Keeps only digit runs, each optionally with one decimal point, and joins them, so
        /// spaces, dashes, plus signs, parentheses and letters disappear. An email-style address
        /// usually becomes empty or digits only.
        /// </summary>
        private String FilterNumbers(String unformattedNumber)
        {
            var phonePattern = "(\\d+\\.?\\d*|\\.\\d+)";
            var matches = Regex.Matches(unformattedNumber, phonePattern);
            var concatString = new StringBuilder();
            for (int i = 0; i != matches.Count; i++)
                concatString.Append(matches[i].Value);
            string res = concatString.ToString();
            // Up to two leading zeros are removed, so "0044 20 7946" becomes "0044207946" and then
            // "44207946", letting international-prefix and plus-sign forms of a number compare
            // equal.
            if (res.StartsWith("0")) res = res.Substring(1, res.Length - 1);
            if (res.StartsWith("0")) res = res.Substring(1, res.Length - 1);
            return res;
        }

        /// <summary>
        /// Turns a raw message address into a contact name, or returns it unchanged. The steps are
        /// a cache lookup, then an exact match on filtered digits, then a suffix match; only names
        /// that were found are cached. addressBookCache must already exist, and
        /// importSMSFromItunes_Click creates it before calling GetSMS.
        /// </summary>
        private String decodeAB(String number)
        {
            Boolean flag = false;
            if (number == null)
                return "";
            String final_number = number;
            number = FilterNumbers(number);
            // Addresses with no digits at all, such as handles without numbers, are returned
            // exactly as stored.
            if (number == "") return final_number;

            Person p1 = addressBookCache.Where(p => p.Address == number).FirstOrDefault();
            // The cache is keyed by the filtered digits, so differently formatted forms of the
            // same number share one entry.
            if (p1 != null) return p1.First;

            // addressBook is null when no address book has loaded yet; in that case the raw
            // address is shown.
            if (addressBook == null) return final_number;
             
            foreach (Person p in addressBook)
            {
                String a = p.Address;
                if (a != null)
                {
                     a = FilterNumbers(a);
                    // The loop stops at the first exact digit match. If that contact has no first,
                    // last or organization text, flag stays false and the fuzzy pass below still
                    // runs.
                    if (a.Length > 0 && a == number)
                    {
                        // Null name parts become empty strings when concatenated, and Trim removes
                        // the spaces left around missing parts.
                        String name = (p.First + " " + p.Last + " " + p.Organization).Trim();
                        if (name.Length > 0)
                        {
                            final_number = name;
                            flag = true;
                        }
                        break;
                    }
                }
            }


            // Comparing reversed strings checks whether the numbers share the same trailing
            // digits. For example, "393331234567" reversed begins with the reverse of
            // "3331234567", and the lengths differ by 2, so a number stored without its country
            // code still matches.
            String part = ReverseString(number);
              if(!flag) 
            foreach (Person p in addressBook)
            {
                String a = p.Address;
                if (a != null)
                {
                    a = FilterNumbers(a);
                    // Lengths may differ by at most 3 digits, which limits the prefix match to
                    // small differences such as a missing country code.
                    if (a.Length > 0 && Math.Abs(part.Length-a.Length)<4)
                        {
                            a = ReverseString(a);
                            if (part.IndexOf(a) == 0 || a.IndexOf(part) == 0)
                            {
                                String name = (p.First + " " + p.Last + " " + p.Organization).Trim();
                                if (name.Length > 0)
                                {
                                    final_number = name;
                                    flag = true;
                                }
                                break;
                            }
                        }
                }
            }
            // Only numbers that resolved to a name are cached, so numbers that stay unresolved are
            // compared against the whole address book again on every call.
            if (flag)
            {
                p1 = new Person();
                p1.Address = number;
                p1.First = final_number;
                addressBookCache.Add(p1);
            }
            return final_number;
        }

        /// <summary>
        /// Starts with "0" and appends the hex physical address of the first adapter that is Up in
        /// enumeration order; for example, "001A2B3C4D5E" gives "0001A2B3C4D5E". If no adapter is
        /// Up or the query throws, the result is just "0". The value changes if adapters change
        /// state or order.
        /// </summary>
        private String GetSerial()
        {
            String serial = "0";
            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in nics)
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        serial += adapter.GetPhysicalAddress().ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            { }
            return serial;
        }

        /// <summary>
        /// path is a DBFolder that ends with a separator, so GetDirectoryName gives the backup
        /// root, which holds Info.plist. The method returns "" when the file or the key is missing.
        /// The key must sit after position 0 in the file to be found.
        /// </summary>
        private string GetUserNumber(string path)
        {
            string info = Path.GetDirectoryName(path) + "\\Info.plist";
            if (!File.Exists(info))
                info = "";
            if (info != "")
            {
                System.IO.StreamReader file = new System.IO.StreamReader(info);
                string res = file.ReadToEnd();
                file.Close();

                string search = "<key>Phone Number</key>";
                int index = res.IndexOf(search);
                if (index > 0)
                {
                    // The value is the text between the first "<string>" after the key and the
                    // next "</string>"; for example, "<key>Phone Number</key><string>+1
                    // 555</string>" gives "+1 555". If no "<string>" follows, Substring throws,
                    // and FileSearch's catch drops the backup.
                    res = res.Substring(index);
                    search = "<string>";
                    index = res.IndexOf(search);
                    res = res.Substring(index);
                    int counter = res.IndexOf("</string>") - search.Length;
                    res = res.Substring(search.Length, counter);
                    return res;
                }
            }
            return "";
        }

        /// <summary>
        /// Same plist extraction as GetUserNumber, reading the value after the "Display Name" key;
        /// returns "" when the file or key is missing.
        /// </summary>
        private string GetUserName(string path)
        {
            string info = Path.GetDirectoryName(path) + "\\Info.plist";
            if (!File.Exists(info))
                info = "";
            if (info != "")
            {
                System.IO.StreamReader file = new System.IO.StreamReader(info);
                string res = file.ReadToEnd();
                file.Close();

                string search = "<key>Display Name</key>";
                int index = res.IndexOf(search);
                if (index > 0)
                {
                    res = res.Substring(index);
                    search = "<string>";
                    index = res.IndexOf(search);
                    res = res.Substring(index);
                    int counter = res.IndexOf("</string>") - search.Length;
                    res = res.Substring(search.Length, counter);
                    return res;
                }
            }
            return "";
        }

        /// <summary>
        /// Same extraction for the "Product Version" key. FileSearch parses the part before the
        /// first dot, so an empty result makes it drop the backup.
        /// </summary>
        private string GetiPhoneVersion(string path)
        {
            string info = Path.GetDirectoryName(path) + "\\Info.plist";
            if (!File.Exists(info))
                info = "";
            if (info != "")
            {
                System.IO.StreamReader file = new System.IO.StreamReader(info);
                string res = file.ReadToEnd();
                file.Close();

                string search = "<key>Product Version</key>";
                int index = res.IndexOf(search);
                if (index > 0)
                {
                    res = res.Substring(index);
                    search = "<string>";
                    index = res.IndexOf(search);
                    res = res.Substring(index);
                    int counter = res.IndexOf("</string>") - search.Length;
                    res = res.Substring(search.Length, counter);
                    return res;
                }
            }
            return "";
        }

        /// <summary>
        /// Same extraction for the "Product Type" key; FileSearch keeps a backup only when this is
        /// not empty.
        /// </summary>
        private string GetiPhoneModel(string path)
        {
            string info = Path.GetDirectoryName(path) + "\\Info.plist";
            if (!File.Exists(info))
                info = "";
            if (info != "")
            {
                System.IO.StreamReader file = new System.IO.StreamReader(info);
                string res = file.ReadToEnd();
                file.Close();

                string search = "<key>Product Type</key>";
                int index = res.IndexOf(search);
                if (index > 0)
                {
                    res = res.Substring(index);
                    search = "<string>";
                    index = res.IndexOf(search);
                    res = res.Substring(index);
                    int counter = res.IndexOf("</string>") - search.Length;
                    res = res.Substring(search.Length, counter);
                    return res;
                }
            }
            return "";
        }

        /// <summary>
        /// Looks for the contacts database under one fixed hashed name in three layouts: the flat
        /// name with ".mddata", the flat name alone, then a subfolder named after the name's first
        /// two characters. Each stored value becomes one Person in addressBook.
        /// </summary>
        private void ReadAddressBook(string path)
        {
            string db = path + "\\31bb7ba8914766d4ba40d6dfb6113c8b614be442.mddata";
            if (!File.Exists(db))
            {
                db = path + "\\31bb7ba8914766d4ba40d6dfb6113c8b614be442";
                if (!File.Exists(db))
                    db = "";
            }
            // When both flat names are missing, db was set to "", and File.Exists("") is false, so
            // the subfolder layout is tried next; if that is missing too, db stays "" and the
            // not-found message is shown.
            if (!File.Exists(db))
            {
                db = path + "\\31\\31bb7ba8914766d4ba40d6dfb6113c8b614be442";
                if (!File.Exists(db))
                    db = "";
            }
            if (db != "")
            {
                // The join gives one row per multi-value entry, so phone numbers and any other
                // stored values all land in Address; decodeAB filters them to digits before
                // comparing.
                String Dsql = "select rowid,first,last,organization, value from ABPerson " +
                         "join ABMultiValue on ABPerson.RowID = ABMultiValue.record_id";
                using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + db))
                {
                    try
                    {
                        // Any failure to open is reported as an encrypted backup, and addressBook
                        // keeps whatever it held before.
                        cnn.Open();
                    }
                    catch (SQLiteException e)
                    {
                        WriteLog(e.InnerException + "\n" + e.StackTrace + "\n" + e.Message);
                        MessageBox.Show("Your iPhone backup is encrypted. Open iTunes and disable the 'Encrypt iPhone Backup' option.");
                        Cursor.Current = Cursors.Default;
                        return;
                    }
                    using (SQLiteCommand cmd = new SQLiteCommand(cnn) { CommandText = Dsql })
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // The list is replaced only once the query is running, so a failed open
                        // leaves earlier contacts in place for decodeAB.
                        addressBook = new List<Person>();
                        while (reader.Read())
                        {
                            Person entry = new Person();
                            // SQLite returns integers as long, so the value is unboxed as long
                            // before being narrowed to int.
                            entry.RowId = (int)((long)reader["ROWID"]);
                            if (reader["first"] != DBNull.Value)
                                entry.First = (string)reader["first"];
                            if (reader["last"] != DBNull.Value)
                                entry.Last = (string)reader["last"];
                            if (reader["organization"] != DBNull.Value)
                                entry.Organization = (string)reader["organization"];
                            if (reader["value"] != DBNull.Value)
                                entry.Address = (string)reader["value"];      
                            addressBook.Add(entry);
                        }
                        reader.Close();
                    }
                    cnn.Close();
                }
            }
            else
            {
                MessageBox.Show("Address book not found!");
            }
        }

        /// <summary>
        /// Returns the row count of the message table. Any failure, such as a file that is not a
        /// database or has no such table, is logged and gives 0, and FileSearch then ignores that
        /// backup.
        /// </summary>
        private int CountSMS(Backup db)
        {
            try
            {
                using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + db.SmsDB))
                using (DbCommand cmd = new SQLiteCommand(cnn))
                {
                    cnn.Open();
                    cmd.CommandText = "select count(*) from message";
                    int c = Convert.ToInt32(cmd.ExecuteScalar());
                    cnn.Close();
                    return c;
                }
            }
            catch (Exception e)
            {
                WriteLog(e.InnerException + "\n" + e.StackTrace + "\n" + e.Message);
            }
            return 0;
        }

        /// <summary>
        /// Resolves a group chat's identifier to its participants. The chat ROWID is found first (0
        /// when there is no match, because a null scalar converts to 0), then the handle ids are
        /// joined with ";", for example "+1555;+1666". GetSMS later splits that list and resolves
        /// each entry. The caller's open connection is reused, not closed.
        /// </summary>
        private string getChatNames(Backup db, string chat_id, SQLiteConnection cnn)
        {
            DbCommand cmd;
            cmd = new SQLiteCommand(cnn);
            cmd.CommandText = "select ROWID from chat where chat_identifier = @chat_id";
            cmd.Parameters.Add(new SQLiteParameter("@chat_id", chat_id));
            int c = Convert.ToInt32(cmd.ExecuteScalar());
            cmd.Dispose();

            SQLiteCommand namesCmd = new SQLiteCommand(cnn)
            { CommandText = "select id from chat_handle_join left join handle on handle_id = rowid " +
                            "where chat_id = " + c.ToString()
            };
            SQLiteDataReader reader = namesCmd.ExecuteReader();

            string names = "";
            while (reader.Read())
            {
                if (names != "") names += ";";
                names += reader[0].ToString();
            }
            reader.Close();
            namesCmd.Dispose();
            return names;
        }

        /// <summary>
        /// Reads every message of one backup into SMS objects. The query is chosen by major version
        /// so that each branch produces the columns its row-reading code expects. Direction is
        /// filtered by inout, sorting by order, and each address is resolved to names through
        /// decodeAB. On a database error while reading it shows a message and returns null.
        /// </summary>
        private List<SMS> GetSMS(Backup db, string inout, string order)
        {
            List<SMS> lista = new List<SMS>();
            try
            {
                string Dsql = "";
                if (db.VersionNumber < 3)
                {
                    Dsql = "select * from message";
                }
                else if (db.VersionNumber < 5)
                {
                    // For versions 3 and 4, messages are joined to their pieces, keeping
                    // plain-text pieces or messages that have none, so one message can produce
                    // several rows.
                    Dsql = "select * from message left join msg_pieces on message.rowid = msg_pieces.message_id " +
                        "where content_type = 'text/plain' OR msg_pieces.part_id is null";
                }
                else if (db.VersionNumber < 6)
                {
                    // Version 5 uses the union of two halves: rows with a madrid handle or account
                    // get a fixed offset added to date, while plain rows keep their stored date.
                    // Both halves return the same column list, so the row code can read them the
                    // same way.
                    Dsql = "select" +
                        "  message.rowid as rowid, message.address as address, (message.date + 978307200) as date, message.flags as flags, message.text as text " +
                        " , msg_pieces.data as data, msg_pieces.content_type as content_type, message.recipients as recipients" +
                        " , message.madrid_handle as madrid_handle, madrid_account, madrid_date_read, madrid_date_delivered" +
                        " from message left join msg_pieces on message.rowid = msg_pieces.message_id" +
                        " where ((not (message.madrid_handle is null)) or (not (message.madrid_account is null)))" +
                        " UNION" +
                        " select" +
                        " message.rowid as rowid, message.address as address, message.date as date, message.flags as flags, message.text as text" +
                        " , msg_pieces.data as data, msg_pieces.content_type as content_type, message.recipients as recipients" +
                        " , madrid_handle, madrid_account, madrid_date_read, madrid_date_delivered" +
                        " from message left join msg_pieces on message.rowid = msg_pieces.message_id" +
                        " where (message.madrid_handle is null" +
                        " and message.madrid_account is null)" +
                        " and (content_type = 'text/plain' OR msg_pieces.part_id is null)";
                }
                else if (db.VersionNumber < 11)
                {
                    // Versions 6 to 10 add the same fixed offset so that the date can go straight
                    // into ConvertFromUnixTimestamp as seconds past 1970.
                    Dsql = "select handle.id as address, is_from_me, message.service as service, message.rowid as rowid," +
                            " (message.date + 978307200) as date, " +
                            " message.text as text, message.subject as subject, message.cache_roomnames as cache_roomnames" +
                            " from message left join handle on handle.rowid = message.handle_id";
                }
                else if (db.VersionNumber < 13)
                {
                    // Versions 11 and 12 first divide the stored date by 10^9 to bring it to the
                    // same seconds scale, then add the offset.
                    Dsql = "select handle.id as address, is_from_me, message.service as service, message.rowid as rowid," +
                            " ((message.date/1000000000) + 978307200) as date, message.text as text, message.subject as subject, message.cache_roomnames as cache_roomnames" +
                            " from message left join handle on handle.rowid = message.handle_id";
                }
                else
                {
                    // From version 13 the chat identifier is returned as address and the handle as
                    // address2, so even one-to-one messages take their address from the chat they
                    // belong to.
                    Dsql = "select chat.chat_identifier as address, handle.id as address2, is_from_me, message.service as service, message.rowid as rowid," +
                            " ((message.date / 1000000000) + 978307200) as date, " +
                            " message.text as text, message.subject as subject, message.cache_roomnames as cache_roomnames " +
                            " from message" +
                            " left join handle on handle.rowid = message.handle_id" +
                            " left join chat_message_join on message.ROWID = chat_message_join.message_id" +
                            " left  join chat on chat_message_join.chat_id = chat.ROWID";
                }
                // The match is case-sensitive, so only "Text" and "Number" change the sort. The
                // import passes "date", which falls to the default and sorts by Date.
                switch (order)
                {
                    case "Text":
                        Dsql += " order by Text";
                        break;
                    case "Number":
                        Dsql += " order by Address";
                        break;
                    case "Date":
                    default:
                        Dsql += " order by Date";
                        break;
                }

                // The suffix is built from today's UTC offset and used for every message, for
                // example "+0100" or "-0500" (the sign is added because the hhmm format has none).
                // A zero offset is written as "GMT".
                var offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                var time = (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm");
                if (time == "+0000") time = "GMT";
                // A fixed en-US culture keeps the day and month abbreviations in isoDate in
                // English whatever the system locale is.
                var culture = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag("en-US");

                SQLiteConnection cnn = new SQLiteConnection("Data Source=" + db.SmsDB);
                SQLiteCommand cmd = null;
                SQLiteDataReader r = null;
                try
                {
                    cnn.Open();
                    cmd = new SQLiteCommand(cnn);
                    cmd.CommandText = "select count(*) from message";
                    int count = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.CommandText = Dsql;
                    r = cmd.ExecuteReader();
                    while (r.Read())
                    {
                        // Reading runs on the UI thread, so this keeps the window responsive
                        // during long reads.
                        Application.DoEvents();
                        byte[] blob = new byte[1];
                        SMS sms = new SMS();
                        
                        sms.Text = "";
                        sms.RowId = (int)((long)r["ROWID"]);

                        sms.Imessage = false;
                        // In version 5, rows with a madrid handle or account are marked as
                        // messages of the other service. Their address falls back to "[Multiple]",
                        // and direction is set only when madrid_date_read is present; otherwise
                        // Dir stays null, and later rendering treats that as not incoming.
                        if (db.VersionNumber == 5)
                        {
                            //iMessages
                            if (r["madrid_handle"] != DBNull.Value || r["madrid_account"] != DBNull.Value)
                            {
                                sms.Imessage = true;
                                if (Convert.DBNull != r["madrid_handle"])
                                    sms.Address = (string)r["madrid_handle"];
                                else
                                    sms.Address = "[Multiple]";
                                if (r["date"] != DBNull.Value)
                                {
                                    sms.realDate = ConvertFromUnixTimestamp((long)r["date"]);
                                    sms.Date = ConvertFromUnixTimestamp((long)r["date"]).ToString();
                                    sms.isoDate = ConvertFromUnixTimestamp((long)r["date"]).ToString("ddd, dd MMM yyyy HH':'mm':'ss '" + time + "'", culture);
                                }
                                if (r["text"] != DBNull.Value)
                                {
                                    sms.Text += (string)r["text"];
                                }
                                if (r["madrid_date_read"] != DBNull.Value)
                                {
                                    // A nonzero delivered date marks the message as sent; zero
                                    // marks it as received.
                                    sms.Dir = ((long)r["madrid_date_delivered"] != 0) ? "out" : "in";
                                }
                            }
                            else
                            {
                                if (r["address"] != DBNull.Value)
                                    sms.Address = (string)r["address"];
                                if (r["date"] != DBNull.Value)
                                {
                                    sms.realDate = ConvertFromUnixTimestamp((long)r["date"]);
                                    sms.Date = ConvertFromUnixTimestamp((long)r["date"]).ToString();
                                    sms.isoDate = ConvertFromUnixTimestamp((long)r["date"]).ToString("ddd, dd MMM yyyy HH':'mm':'ss '" + time + "'", culture);
                                }
                                if (r["flags"] != DBNull.Value)
                                {
                                    // A flags value of 2 means incoming; every other non-null
                                    // value means outgoing.
                                    sms.Dir = ((long)r["flags"] == 2) ? "in" : "out";
                                }
                                if (r["text"] != DBNull.Value)
                                {
                                    sms.Text += (string)r["text"];
                                }
                            }
                        }
                        else if(db.VersionNumber == 3 || db.VersionNumber == 4)
                        {
                            if (r["address"] != DBNull.Value)
                                sms.Address = (string)r["address"];
                            if (r["date"] != DBNull.Value)
                            {
                                sms.realDate = ConvertFromUnixTimestamp((long)r["date"]);
                                // Only versions 3 and 4 format Date with a fixed pattern; the
                                // other branches use the current culture's default DateTime text.
                                sms.Date = ConvertFromUnixTimestamp((long)r["date"]).ToString("yyyy-MM-dd HH:mm:ss");
                                sms.isoDate = ConvertFromUnixTimestamp((long)r["date"]).ToString("ddd, dd MMM yyyy HH':'mm':'ss '" + time + "'", culture);
                            }
                            if (r["flags"] != DBNull.Value)
                            {
                                sms.Dir = ((long)r["flags"] == 2) ? "in" : "out";
                            }
                            if (r["text"] != DBNull.Value)
                            {
                                sms.Text += (string)r["text"];
                            }
                        }
                        else
                        {
                            if (r["address"] != DBNull.Value)
                                sms.Address = (string)r["address"];
                            if (r["date"] != DBNull.Value)
                            {
                                sms.realDate = ConvertFromUnixTimestamp((long)r["date"]);
                                sms.Date = ConvertFromUnixTimestamp((long)r["date"]).ToString();
                                sms.isoDate = ConvertFromUnixTimestamp((long)r["date"]).ToString("ddd, dd MMM yyyy HH':'mm':'ss '" + time + "'", culture);
                            }
                            if (r["is_from_me"] != DBNull.Value)
                            {
                                // is_from_me equal to 0 means received; any other value means
                                // sent.
                                sms.Dir = ((long)r["is_from_me"] == 0) ? "in" : "out";
                            }
                            string service = "";
                            if (r["service"] != DBNull.Value)
                            {
                                service = Convert.ToString(r["service"]);
                            }
                            // Only the exact service string "iMessage" sets Imessage; every other
                            // value, including null, leaves it false, which decides the outgoing
                            // style later.
                            if (service == "iMessage")
                            {
                                sms.Imessage = true;
                            }
                            else
                            {
                                sms.Imessage = false;
                            }
                            if (r["text"] != DBNull.Value)
                            {
                                sms.Text += ((string)r["text"]).Replace(PhotoObj.ToString(), "");
                            }
                            // Called only in this branch. The display and PDF code then loop over
                            // sms.Attachments, resolving each entry with getImgPath.
                            sms.getAttachments(db.SmsDB);
                            if (r["subject"] != DBNull.Value)
                            {
                                // A subject is put in front of the body, giving "subject: text",
                                // and when the body is empty only "subject: " shows.
                                sms.Text = (string)r["subject"] + ": " + sms.Text;
                            }
                            // For group messages the participant list from getChatNames replaces
                            // the single address, so Number later holds ids separated by
                            // semicolons.
                            if (r["cache_roomnames"] != DBNull.Value)
                            {
                                string chat_id = (string)r["cache_roomnames"];
                                sms.Address = getChatNames(db, chat_id, cnn);
                            }
                        }

                        //MMS info
                        try
                        {
                            // Only versions 3 to 5 have the data, content_type and recipients
                            // columns from msg_pieces, so this block is limited to them.
                            if (db.VersionNumber == 3 || db.VersionNumber == 4 || db.VersionNumber == 5)
                            {
                                if (r["data"] != DBNull.Value)
                                {
                                    blob = (byte[])r["data"];
                                    string contType = Convert.ToString(r["content_type"]);
                                    Encoding enc = Encoding.UTF8;

                                    // A blob starting with a zero byte is skipped. Plain-text
                                    // pieces are appended after an "[MMS] " marker; other content
                                    // types add nothing to the text.
                                    if (blob[0] != 0)
                                    {
                                        if (contType == "text/plain")
                                        {
                                            string chunk = enc.GetString(blob);
                                            sms.Text = sms.Text + "[MMS] " + chunk;
                                        }
                                        // A message with no address takes the first "<string>"
                                        // value from the recipients plist blob, and "-" when that
                                        // text cannot be found.
                                        if (sms.Address == null)
                                        {
                                            string recip = "";
                                            if (r["recipients"] != DBNull.Value)
                                            {
                                                byte[] blob1 = (byte[])r["recipients"];
                                                recip = enc.GetString(blob1);
                                            }
                                            try
                                            {
                                                recip = recip.Substring(recip.IndexOf("<string>") + "<string>".Length);
                                                recip = recip.Substring(0, recip.IndexOf("</string>"));
                                            }
                                            catch (System.Exception)
                                            {
                                                recip = "-";
                                            }
                                            sms.Address = recip;   //multiple contacts
                                        }
                                    }
                                }
                            }
                        }
                        catch (SQLiteException e)
                        {
                            WriteLog("MMS Management \n" + e.InnerException + "\n" + e.StackTrace + "\n" + e.Message);
                        }

                        // Number keeps the raw address, possibly a list separated by semicolons,
                        // and Address is rebuilt from resolved names. For example, "+1555;+1666"
                        // can become "Ann; +1666". The contact list and conversation lookups use
                        // Number, never the display text.
                        if (sms.Address == null) sms.Address = "";
                        sms.Number = sms.Address;
                        //multiple numbers
                        string[] numbers = sms.Number.Split(';');
                        sms.Address = "";
                        foreach (string number in numbers)
                        {
                            if (sms.Address != "") sms.Address += "; ";
                            sms.Address += decodeAB(number);
                        }

                        // The match ignores case; any value other than the three listed adds
                        // nothing, and a message with a null Dir is kept only with "both".
                        switch (inout.ToLower())
                        {
                            case "both":
                                lista.Add(sms);
                                break;
                            case "received only":
                                if (sms.Dir == "in")
                                    lista.Add(sms);
                                break;
                            case "sent only":
                                if (sms.Dir == "out")
                                    lista.Add(sms);
                                break;
                        }
                    }
                }
                catch (SQLiteException e)
                {
                    // This message shows while the read is under way; returning null tells
                    // importSMSFromItunes_Click to skip filling the contact list.
                    WriteLog(e.InnerException + "\n" + e.StackTrace + "\n" + e.Message);
                    MessageBox.Show("Can't read the selected iPhone backup from iTunes. Make sure you made a full backup of the phone and encryption and iCloud are disabled.\n\nThen select the latest backup from the left column.");
                    Cursor.Current = Cursors.Default;
                    return null;
                }
                finally
                {
                    if (r != null) r.Close();
                    if (cmd != null) cmd.Dispose();
                    cnn.Close();
                }
            }
            catch (SQLiteException e)
            {
                // Catches only SQLite errors raised outside the inner try. In that case the list
                // built so far, possibly empty, is returned instead of null.
                WriteLog(e.InnerException + "\n" + e.StackTrace + "\n" + e.Message);
                MessageBox.Show("Can't read the selected iPhone backup from iTunes. Make sure you made a full backup of the phone and encryption and iCloud are disabled.\n\nThen select the latest backup from the left column.");
            }
            return lista;
        }

        /// <summary>
        /// Wired to the backups list's Click. It loads the clicked backup: the address book first,
        /// then a new name cache, then all messages, so decodeAB resolves against this backup's
        /// contacts. Finally it rebuilds elenco with one row per distinct address.
        /// </summary>
        private void importSMSFromItunes_Click(object sender, EventArgs e)
        {
            // backups was filled in DBPath order after sorting, so the focused item's index
            // selects the matching Backup.
            DBIndex = ((ListView)sender).FocusedItem.Index;
            elenco.Items.Clear();
            elenco.Columns.Clear();
            Cursor.Current = Cursors.WaitCursor;
            spinner2.Enabled = true;
            spinner2.Visible = true;
            selectall.Enabled = false;
            UserNumber = DBPath[DBIndex].UserNumber;
            UserName = DBPath[DBIndex].UserName;

            ReadAddressBook(DBPath[DBIndex].DBFolder);

            // A new cache for each backup, because the same number can map to different names in
            // different backups.
            addressBookCache = new List<Person>();
            lista_sms = new List<SMS>();
            try
            {
                // If GetSMS throws something other than a SQLite error, lista_sms stays the empty
                // list assigned just above, so the code below still runs and shows no rows.
                lista_sms = GetSMS(DBPath[DBIndex], "both", "date");
            }
            catch (System.Exception err)
            {
                WriteLog(err.InnerException + "\n" + err.StackTrace + "\n" + err.Message);
            }

            if (lista_sms != null)
            {
                // Keeps only one Address and Number pair per distinct combination, ordered by the
                // displayed Address. Each row's Tag keeps the raw Number used later to select
                // messages.
                var LISTA = lista_sms.Select(s => new SMS { Address = s.Address, Number = s.Number })
                .GroupBy(g => new { g.Address, g.Number })
                .Select(s => s.FirstOrDefault())
                .OrderBy(o => o.Address);

                // Two passes put entries not starting with "+" first, meaning resolved names and
                // local-format numbers, and unresolved international numbers after them. Each part
                // keeps its alphabetical order.
                foreach (SMS sms in LISTA)
                {
                    if (!sms.Address.StartsWith("+"))
                    {
                        ListViewItem item = new ListViewItem(sms.Address);
                        item.Tag = sms.Number;
                        elenco.Items.Add(item);
                    }
                }
                foreach (SMS sms in LISTA)
                {
                    if (sms.Address.StartsWith("+"))
                    {
                        ListViewItem item = new ListViewItem(sms.Address);
                        item.Tag = sms.Number;
                        elenco.Items.Add(item);
                    }
                }

                // A single header-less Details column, as wide as the client area minus a vertical
                // scrollbar, shows one full-width row per contact.
                elenco.View = View.Details;
                elenco.HeaderStyle = ColumnHeaderStyle.None;
                ColumnHeader header = new ColumnHeader();
                header.Width = elenco.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
                elenco.Columns.Add(header);
            }
            spinner2.Enabled = false;
            spinner2.Visible = false;
            selectall.Enabled = true;
            Cursor.Current = Cursors.Default;
        }

        private string getItunesPath() //read path from itunes library 
        {
            try
            {
                string iTunes = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic) + "\\iTunes\\iTunes Music Library.xml";
                System.IO.StreamReader file = new System.IO.StreamReader(iTunes);
                string res = file.ReadToEnd();
                file.Close();
                string fullName = "";
                string search = "<key>Music Folder</key>";
                int index = res.IndexOf(search);
                if (index > 0)
                {
                    res = res.Substring(index);
                    search = "<string>";
                    index = res.IndexOf(search);
                    res = res.Substring(index);
                    int counter = res.IndexOf("</string>") - search.Length;
                    res = res.Substring(search.Length, counter);
                    res = res.Replace("file://", "");
                    res = res.Replace("localhost/", "");
                    res = res.Replace("/", "\\");
                    fullName = HttpUtility.UrlDecode(res);
                }

                return (fullName);
            }
            catch (Exception err)
            {
                WriteLog(err.InnerException + "\n" + err.StackTrace + "\n" + err.Message);
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Returns "" when the subkey does not exist, and null when the subkey exists but has no
        /// value of that name. Either way the comparison in Form1_Load then fails.
        /// </summary>
        private string GetKeyFromRegistry(string key)
        {
            string val = "";
            RegistryKey rk = Registry.CurrentUser;
            RegistryKey sk1 = rk.OpenSubKey("SOFTWARE\\dalroLia", true);
            if (sk1 != null)
                val = (string)sk1.GetValue(key);
            return val;
        }

        /// <summary>
        /// The value comes first and the value name second; the subkey under HKCU\SOFTWARE is
        /// created the first time it is needed.
        /// </summary>
        private void WriteKeyIntoRegistry(string value, string key)
        {
            RegistryKey rk = Registry.CurrentUser;
            RegistryKey sk1 = rk.OpenSubKey("SOFTWARE\\dalroLia", true);
            if (sk1 == null)
                sk1 = rk.CreateSubKey("SOFTWARE\\dalroLia");
            sk1.SetValue(key, value);
        }

        /// <summary>
        /// Downloads the whole response as ASCII and parses it as an integer, so a body like "12"
        /// followed by a line break gives 12. Any network error or text that is not a number gives
        /// 0.
        /// </summary>
        private int getOnlineVersion()
        {
            string res = "";
            byte[] recvData = new byte[8192];
            int bytes = 0;
            int version = 0;
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("http://www.updates.example/ver.asp");
                System.IO.Stream stream = httpWebRequest.GetResponse().GetResponseStream();
                do
                {
                    bytes = stream.Read(recvData, 0, recvData.Length);
                    if (bytes != 0)
                    {
                        res += Encoding.ASCII.GetString(recvData, 0, bytes);
                    }
                } while (bytes > 0);
            }
            catch (System.Exception err)
            {
                WriteLog(err.InnerException + "\n" + err.StackTrace + "\n" + err.Message);
            }
            int.TryParse(res, out version);
            return version;
        }

        /// <summary>
        /// AppPath must be set before this runs, and Form1_Load sets it first. Each %PATH% in the
        /// help page is replaced with the executable folder plus a backslash, so the page's
        /// relative resources load from the install folder.
        /// </summary>
        private void showHelp()
        {
            string helpFile = File.ReadAllText(AppPath + "help.htm");
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            path = path.Replace("%20", " ");
            path = path + @"\";
            helpFile = helpFile.Replace("%PATH%", path);
            preview.DocumentText = helpFile;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The licence counts as present when the stored "registered" value equals the current
            // adapter serial; a missing key yields "" or null, which never matches.
            if (GetSerial() == GetKeyFromRegistry("registered"))
            {
                ExportEnabled = true;
                unlock.Visible = false;
            }

            // Set before showHelp and before every other use of AppPath, because those paths are
            // built from it.
            AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            showHelp();

            preview.IsWebBrowserContextMenuEnabled = false;
            preview.AllowWebBrowserDrop = false;

            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            SMSExportVersion = ver.Major * 1000 + ver.Minor * 100 + ver.Build;

            fontpath = AppPath + "custom.ttf";

            this.Text = "iPhone Text Messages " + ver.Major + "." + ver.Minor + "." + ver.Build + " (c) 2021 - All rights reserved";
            WriteLog(this.Text);

            // The SQLite assembly has to sit next to the executable for any of the database reads
            // to work.
            if (!File.Exists(AppPath + "System.Data.SQLite.dll"))
            {
                MessageBox.Show("Some required files are missing. Please reinstall the program and launch it from the Start Menu.");
                Application.Exit();
            }

            Cursor.Current = Cursors.WaitCursor;

            // Backups are searched in the roaming application data folder under three database
            // file names, then in the local folder, then under the library's music folder.
            string iPhonePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Apple Computer\MobileSync\Backup";
            DBPath.Clear();
            FileSearch(iPhonePath, "3d0d7e5fb2ce288813306e4d4636395e047a3d28");
            FileSearch(iPhonePath, "3d0d7e5fb2ce288813306e4d4636395e047a3d28.mddata");
            FileSearch(iPhonePath, "0b1fe6f87c054ebb6d00cfafb6bacd343a7f6fa1.mddata");

            // Starts from the parent of the roaming application data folder; on OS major version 6
            // or later it goes up once more, so "...\AppData\Roaming" becomes the user profile
            // folder before the backup subpath is added.
            string appDataLocal = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
            if (Environment.OSVersion.Version.Major >= 6)
            {
                appDataLocal = Directory.GetParent(appDataLocal).ToString();
            }
            appDataLocal += @"\Apple\MobileSync\Backup";
            FileSearch(appDataLocal, "3d0d7e5fb2ce288813306e4d4636395e047a3d28");

            // getItunesPath reads the library XML again on each of these three calls; an empty
            // result makes FileSearch fail at once and log the error.
            FileSearch(getItunesPath(), "3d0d7e5fb2ce288813306e4d4636395e047a3d28");
            FileSearch(getItunesPath(), "3d0d7e5fb2ce288813306e4d4636395e047a3d28.mddata");
            FileSearch(getItunesPath(), "0b1fe6f87c054ebb6d00cfafb6bacd343a7f6fa1.mddata");

            // When no backup was found, the list stays empty, so importSMSFromItunes_Click cannot
            // be reached through a list item.
            if (DBPath.Count == 0)
            {
                MessageBox.Show("Warning: no SMS database found. Please check the configuration of iTunes and make a local backup. See the USER GUIDE on the right of this page for further information.");
                spinner.Enabled = false;
                spinner.Visible = false;
                return;
            }
            int i = 1;

            // Newest first. backups is filled in this order, so item index and DBPath index match
            // for DBIndex.
            DBPath = DBPath.OrderByDescending(b => b.Date).ToList();

            // One 64x64 image at index 0 serves every list item; the list is attached after the
            // items are added.
            ImageList imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new System.Drawing.Size(64, 64);
            imageList.Images.Add(Resources.iphone);
            foreach (Backup item in DBPath)
            {
                // The label shows the phone number when Info.plist had one and the model
                // otherwise, followed by the version; for example, "+15550100" plus version "12.4"
                // becomes the backup date, then "+15550100", then the version text.
                string model = item.UserNumber;
                if (model != "")
                    model += " iOS " + item.Version;
                else
                    model = item.Model + " iOS " + item.Version;

                string res = item.Date.ToString() + " " + model;
                backups.Items.Add(res, 0);
                i++;
            }
            spinner.Enabled = false;
            spinner.Visible = false;
            backups.LargeImageList = imageList;
        }

        private void Counter_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds spaces on the right until the length reaches size, so ("ab", 4) gives "ab  ";
        /// longer input is returned unchanged.
        /// </summary>
        private string padSpaces(String input, int size)
        {
            while (input.Length < size)
                input += " ";
            return input;
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens, writes one line of timestamp, tab and text, and closes the file on every call, so
        /// each entry is on disk before the next step runs.
        /// </summary>
        private void WriteLog(string log)
        {
            StreamWriter sw;
            if (!File.Exists(logFile))
            {
                sw = File.CreateText(logFile);
            }
            else
            {
                sw = File.AppendText(logFile);
            }
            sw.WriteLine(DateTime.Now.ToString() + "\t" + log);
            sw.Close();
        }

        private void selectall_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the checkbox state to every contact row; export_button_Click exports checked
            // rows before it looks at the selection.
            foreach (var item in elenco.Items)
            {
                ((ListViewItem)item).Checked = selectall.Checked;
            }
        }

        /// <summary>
        /// Runs on both selection and deselection; checking the focused item's Selected state skips
        /// the deselect event. Messages are picked by the raw Number in Tag and ordered by
        /// realDate, and every Tag came from lista_sms, so the conversation is never empty here.
        /// </summary>
        private void elenco_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ListViewItem focused = ((ListView)sender).FocusedItem;

                if (focused.Selected)
                {
                    string Number = focused.Tag.ToString();

                    List<SMS> conversation = lista_sms.Where(s => s.Number == Number).OrderBy(o => o.realDate).ToList();
                    // Shows the message count only until the full page replaces it at the end of
                    // this handler.
                    preview.DocumentText = conversation.Count().ToString();

                    // header.htm is read from disk on every selection and placed straight after
                    // <html>, so it supplies the page's head and the CSS classes used below.
                    string header = File.ReadAllText(AppPath + "header.htm");
                    string page = "<html>" + header + "<body>\n";

                    string Address = "";
                    string ph = "";
                    string me = "";
                    // When no name was resolved, Address equals Number, and the header shows the
                    // number alone instead of repeating it.
                    if (conversation[0].Address == conversation[0].Number)
                    {
                        Address = "<br />" + conversation[0].Number;
                        ph = conversation[0].Number;
                        me = UserName + "<br />" + UserNumber;
                    }
                    else
                    {
                        Address = conversation[0].Address + "<br />" + conversation[0].Number;
                        ph = conversation[0].Number;
                        me = UserName + "<br />" + UserNumber;
                    }
                    page += "<table cellpadding=0 cellspacing=0 style='width:100%;font-family:verdana;font-size:12px;font-weight:bold;border:0;margin:0px;'><tr style='background-color:#dadada;'><td style='text-align:left;padding:10px;'>" +
                        Address + "</td><td style='text-align:right;padding:10px;'>" + me + "</td></tr></table><br /><div style='padding:10px;'>";

                    // Incoming messages take the contact number as sender and use the "incoming"
                    // classes. Others take UserNumber and use "imessage" or "outgoing"; a message
                    // that is neither gets an empty class name, so only "_date" is applied.
                    foreach (var sms in conversation)
                    {
                        string direction = "";
                        string who = "";
                        if (sms.Dir == "in")
                        {
                            direction = "incoming";
                            who = ph;
                        }
                        else
                        {
                            if (sms.Imessage)
                                direction = "imessage";
                            else
                            if (sms.Dir == "out")
                                direction = "outgoing";
                            who = UserNumber;
                        }
                        // The text is HTML-encoded before being inserted into the page, so markup
                        // characters in messages show as text.
                        string msg = HttpUtility.HtmlEncode(sms.Text);
                        page += "<p class='" + direction + "_date'>" + who + "<br />" + sms.Date + "</p><br style='clear:both;'/>\n";
                        if (msg != "")
                        {
                            // Texts of four characters or fewer are padded with four non-breaking
                            // spaces on each side, so very short messages still get a visible
                            // bubble.
                            if (sms.Text.Length <= 4)
                                msg = "&nbsp;&nbsp;&nbsp;&nbsp;" + msg + "&nbsp;&nbsp;&nbsp;&nbsp;";
                            page += "<p class='" + direction + "'>" + msg + "</p><br style='clear:both;'/>\n";
                        }
                        try
                        {
                            // Attachment images are aligned left for incoming messages and right
                            // for the rest, and loaded from local file paths given by getImgPath.
                            foreach (String img in sms.Attachments)
                            {
                                if (sms.Dir == "in")
                                    page += "<div style='with:100%;text-align:left;'><img style='width:30%;' src='file://" + getImgPath(img) + "' /></div>";
                                else
                                    page += "<div style='with:100%;text-align:right;'><img style='width:30%;' src='file://" + getImgPath(img) + "' /></div>";
                            }
                        }
                        catch (Exception err)
                        {
                            WriteLog("reading attachments: " + err.InnerException + "\n" + err.StackTrace + "\n" + err.Message);
                        }
                    }
                    page += "</div>";

                    preview.DocumentText = page;
                }
            }
            catch (Exception err)
            {
                WriteLog("elenco_SelectedIndexChanged: " + err.InnerException + "\n" + err.StackTrace + "\n" + err.Message);
            }
        }

        /// <summary>
        /// Only runs the export when ExportEnabled is set. The conversations written are the
        /// checked rows, or the selected rows if none are checked. The PDF is then opened with the
        /// system's default handler.
        /// </summary>
        private void export_button_Click(object sender, EventArgs e)
        {
            try
            {
                if (ExportEnabled)
                {
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    saveFileDialog1.FilterIndex = 1;
                    saveFileDialog1.Filter = "File Adobe PDF|*.pdf";
                    saveFileDialog1.FileName = "iPhone-text-messages.pdf";

                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        Document doc = new Document(PageSize.Letter);
                        PdfWriter.GetInstance(doc, new FileStream(saveFileDialog1.FileName, FileMode.Create));
                        doc.Open();

                        int count = 0;
                        foreach (ListViewItem item in elenco.Items)
                        {
                            if (item.Checked)
                            {
                                string Number = item.Tag.ToString();
                                AddNumber(Number, doc);
                                count++;
                            }
                        }
                        if (count == 0)
                            foreach (ListViewItem item in elenco.Items)
                            {
                                if (item.Selected)
                                {
                                    string Number = item.Tag.ToString();
                                    AddNumber(Number, doc);
                                    count++;
                                }
                            }
                        // When no row is checked or selected, one page with an empty paragraph is
                        // added so that the document has content when it is closed.
                        if (count == 0)
                        {
                            doc.NewPage();
                            var para = new Paragraph("\n\n");
                            doc.Add(para);
                        }
                        doc.Close();
                        MessageBox.Show("The Pdf file has been generated!");
                        System.Diagnostics.Process.Start(saveFileDialog1.FileName);
                    }
                }
                else
                {
                    OpenPopup();
                }
            }
            catch (System.Exception err)
            {
                // Any failure, including in the file dialog or the writer, is shown to the user
                // rather than logged.
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Writes one conversation to the open document on a new page: a header table, a spacer,
        /// then for each message a text table, its attachment images and another spacer. Errors in
        /// one message or image are logged and that item is skipped.
        /// </summary>
        private void AddNumber(string Number, Document doc)
        {
            try
            {
                string Address = "";
                string ph = "";
                string me = "";

                Font normal = new Font(BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false), 10f, iTextSharp.text.Font.NORMAL, BaseColor.Black);
                Paragraph prg = new Paragraph("\n\n", normal);
                List<SMS> conversation = lista_sms.Where(s => s.Number == Number).OrderBy(o => o.realDate).ToList();
                // Same header rule as the HTML view: an unresolved address shows only the number
                // on the left, and the user's name and number go on the right.
                if (conversation[0].Address == conversation[0].Number)
                {
                    Address = "\n" + conversation[0].Number;
                    ph = conversation[0].Number;
                    me = UserName + "\n" + UserNumber;
                }
                else
                {
                    Address = conversation[0].Address + "\n" + conversation[0].Number;
                    ph = conversation[0].Number;
                    me = UserName + "\n" + UserNumber;
                }
                doc.NewPage();
                doc.Add(pdfHeader(Address + "\n\n", me + "\n\n"));
                doc.Add(prg);
                foreach (var sms in conversation)
                {
                    try
                    {
                        if (sms.Dir == "in")
                        {
                            doc.Add(pdfAddReceivedText(sms.Text + "\n\n", ph + " - " + sms.Date));
                        }
                        else
                        {
                            // Sent messages with Imessage set use the blue style and other
                            // outgoing messages the green one; a message that is neither adds no
                            // text table, but its attachments are still written.
                            if (sms.Imessage)
                                doc.Add(pdfAddSentiMessage(sms.Text + "\n\n", UserNumber + " - " + sms.Date));
                            else
                                if (sms.Dir == "out")
                                doc.Add(pdfAddSentText(sms.Text + "\n\n", UserNumber + " - " + sms.Date));
                        }
                        foreach (String img in sms.Attachments)
                        {
                            try
                            {
                                // Each image is loaded from the path getImgPath gives; a missing
                                // or unreadable file is logged and only that image is skipped.
                                iTextSharp.text.Image pic = iTextSharp.text.Image.GetInstance(getImgPath(img));
                                if (sms.Dir == "in")
                                    doc.Add(pdfPhotoLeft(pic));
                                else
                                    doc.Add(pdfPhotoRight(pic));
                            }
                            catch (Exception err)
                            {
                                WriteLog("Reading Image: " + err.InnerException + "\n" + err.StackTrace + "\n" + err.Message);
                            }
                        }
                        doc.Add(prg);

                    }
                    catch (Exception err)
                    {
                        WriteLog("Iterating Messages: " + err.InnerException + "\n" + err.StackTrace + "\n" + err.Message);
                    }
                }
            }
            catch (Exception err)
            {
                WriteLog("AddNumber: " + err.InnerException + "\n" + err.StackTrace + "\n" + err.Message);
            }
        }

        /// <summary>
        /// A two-column table locked at 500 points, with columns of 200 and 300; the contact goes
        /// on the left, the user on the right, with only top and bottom rules.
        /// </summary>
        private PdfPTable pdfHeader(string from, string to)
        {
            PdfPTable tab1 = new PdfPTable(2);
            float[] widths = new float[] { 200f, 300f };
            tab1.TotalWidth = 500f;
            tab1.LockedWidth = true;
            tab1.SetWidths(widths);

            Font bold = new Font(BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false), 10f, iTextSharp.text.Font.BOLD, BaseColor.Black);
            PdfPCell cell;
            cell = new PdfPCell(new Phrase(from, bold));
            cell.Colspan = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            cell.BorderWidthTop = 1;
            cell.BorderWidthBottom = 1;
            cell.BorderWidthLeft = 0;
            cell.BorderWidthRight = 0;
            tab1.AddCell(cell);

            cell = new PdfPCell(new Phrase(to, bold));
            cell.Colspan = 1;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell.BorderWidthTop = 1;
            cell.BorderWidthBottom = 1;
            cell.BorderWidthLeft = 0;
            cell.BorderWidthRight = 0;
            tab1.AddCell(cell);

            return tab1;
        }

        /// <summary>
        /// Builds a received message as a date row across both columns, then the text cell in the
        /// narrow 200-point left column with a RoundRectangle cell event and colors 229/229/234, an
        /// empty right cell, and a triangle image row. Callers append "\n\n", so a message that is
        /// exactly "\n\n" had empty text and gets only the date row.
        /// </summary>
        private PdfPTable pdfAddReceivedText(string msg, string date)
        {
            PdfPTable tab1 = new PdfPTable(2);
            float[] widths = new float[] { 200f, 300f };
            tab1.TotalWidth = 500f;
            tab1.LockedWidth = true;
            tab1.SetWidths(widths);
            tab1.KeepTogether = true;

            Font normal = new Font(BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false), 10f, iTextSharp.text.Font.NORMAL, BaseColor.Black);
            PdfPCell cell;
            cell = new PdfPCell(new Phrase(date, normal));
            cell.Colspan = 2;
            cell.Border = Rectangle.NO_BORDER;
            tab1.AddCell(cell);
            if (msg != "\n\n")
            {
                RoundRectangle rr = new RoundRectangle();
                rr.rColor = 229;
                rr.gColor = 229;
                rr.bColor = 234;
                cell = new PdfPCell { CellEvent = rr };
                cell.Border = Rectangle.NO_BORDER;
                cell.Phrase = new Phrase(msg, normal);
                // The run direction comes from the first character only; msg always carries the
                // "\n\n" suffix, so isArabic never sees an empty string.
                cell.RunDirection = isArabic(msg);
                tab1.AddCell(cell);
                cell = new PdfPCell();
                cell.Colspan = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.Border = Rectangle.NO_BORDER;
                tab1.AddCell(cell);
                var image = iTextSharp.text.Image.GetInstance(AppPath + "gray_triangle.png");
                image.Alignment = Image.MIDDLE_ALIGN;
                cell = new PdfPCell(image);
                cell.Colspan = 2;
                cell.Border = Rectangle.NO_BORDER;
                tab1.AddCell(cell);
            }
            return tab1;
        }

        /// <summary>
        /// Mirror of pdfAddReceivedText: widths 300/200 put the text cell in the narrow right
        /// column, colors 95/223/73, with the triangle image right-aligned under it.
        /// </summary>
        private PdfPTable pdfAddSentText(string msg, string date)
        {
            PdfPTable tab1 = new PdfPTable(2);
            float[] widths = new float[] { 300f, 200f };
            tab1.TotalWidth = 500f;
            tab1.LockedWidth = true;
            tab1.SetWidths(widths);
            tab1.KeepTogether = true;

            Font normal = new Font(BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false), 10f, iTextSharp.text.Font.NORMAL, BaseColor.Black);
            PdfPCell cell;
            cell = new PdfPCell(new Phrase(date, normal));
            cell.Colspan = 2;
            cell.Border = Rectangle.NO_BORDER;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            tab1.AddCell(cell);
            if (msg != "\n\n")
            {
                cell = new PdfPCell();
                cell.Colspan = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.Border = Rectangle.NO_BORDER;
                tab1.AddCell(cell);

                RoundRectangle rr = new RoundRectangle();
                rr.rColor = 95;
                rr.gColor = 223;
                rr.bColor = 73;
                cell = new PdfPCell { CellEvent = rr };
                cell.Border = Rectangle.NO_BORDER;
                cell.Phrase = new Phrase(msg, normal);
                cell.RunDirection = isArabic(msg);
                tab1.AddCell(cell);
                cell = new PdfPCell();
                cell.Colspan = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.Border = Rectangle.NO_BORDER;
                tab1.AddCell(cell);
                var image = iTextSharp.text.Image.GetInstance(AppPath + "green_triangle.png");
                image.Alignment = Image.RIGHT_ALIGN;
                cell = new PdfPCell(image);
                cell.Colspan = 1;
                cell.Border = Rectangle.NO_BORDER;
                tab1.AddCell(cell);
            }
            return tab1;
        }

        /// <summary>
        /// Same layout as pdfAddSentText with colors 19/139/253 and the blue triangle image;
        /// AddNumber uses it for sent messages that have Imessage set.
        /// </summary>
        private PdfPTable pdfAddSentiMessage(string msg, string date)
        {
            PdfPTable tab1 = new PdfPTable(2);
            float[] widths = new float[] { 300f, 200f };
            tab1.TotalWidth = 500f;
            tab1.LockedWidth = true;
            tab1.SetWidths(widths);
            tab1.KeepTogether = true;

            Font normal = new Font(BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false), 10f, iTextSharp.text.Font.NORMAL, BaseColor.Black);
            PdfPCell cell;
            cell = new PdfPCell(new Phrase(date, normal));
            cell.Colspan = 2;
            cell.Border = Rectangle.NO_BORDER;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            tab1.AddCell(cell);
            if (msg != "\n\n")
            {
                cell = new PdfPCell();
                cell.Colspan = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.Border = Rectangle.NO_BORDER;
                tab1.AddCell(cell);

                RoundRectangle rr = new RoundRectangle();
                rr.rColor = 19;
                rr.gColor = 139;
                rr.bColor = 253;
                cell = new PdfPCell { CellEvent = rr };
                cell.Border = Rectangle.NO_BORDER;
                cell.Phrase = new Phrase(msg, normal);
                cell.RunDirection = isArabic(msg);
                tab1.AddCell(cell);
                cell = new PdfPCell();
                cell.Colspan = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.Border = Rectangle.NO_BORDER;
                tab1.AddCell(cell);
                var image = iTextSharp.text.Image.GetInstance(AppPath + "blue_triangle.png");
                image.Alignment = Image.RIGHT_ALIGN;
                cell = new PdfPCell(image);
                cell.Colspan = 1;
                cell.Border = Rectangle.NO_BORDER;
                tab1.AddCell(cell);
            }
            return tab1;
        }

        /// <summary>
        /// Scales the image to 159 points wide and keeps its aspect ratio: a 640x480 image has
        /// ratio 1.333 and becomes 159 x 119.25. It sits in one cell spanning both columns with 20
        /// points of padding below.
        /// </summary>
        private PdfPTable pdfPhotoLeft(iTextSharp.text.Image image)
        {
            PdfPTable tab1 = new PdfPTable(2);
            float[] widths = new float[] { 200f, 300f };
            tab1.TotalWidth = 500f;
            tab1.LockedWidth = true;
            tab1.SetWidths(widths);
            tab1.KeepTogether = true;

            image.Alignment = Image.MIDDLE_ALIGN;
            double aspectRatio = image.Width / image.Height;
            image.ScaleAbsolute(159f, (float)(159 / aspectRatio));

            PdfPCell cell = new PdfPCell(image);
            cell.Colspan = 2;
            cell.Border = Rectangle.NO_BORDER;
            cell.PaddingBottom = 20f;
            tab1.AddCell(cell);
            return tab1;
        }

        /// <summary>
        /// Same scaling as pdfPhotoLeft, but the image goes in the 300-point right column and is
        /// right-aligned, with an empty left cell.
        /// </summary>
        private PdfPTable pdfPhotoRight(iTextSharp.text.Image image)
        {
            PdfPTable tab1 = new PdfPTable(2);
            float[] widths = new float[] { 200f, 300f };
            tab1.TotalWidth = 500f;
            tab1.LockedWidth = true;
            tab1.SetWidths(widths);
            tab1.KeepTogether = true;

            PdfPCell cell = new PdfPCell();
            cell.Colspan = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            cell.Border = Rectangle.NO_BORDER;
            tab1.AddCell(cell);

            image.Alignment = Image.RIGHT_ALIGN;
            double aspectRatio = image.Width / image.Height;
            image.ScaleAbsolute(159f, (float)(159 / aspectRatio));

            cell = new PdfPCell(image);
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell.Colspan = 1;
            cell.Border = Rectangle.NO_BORDER;
            cell.PaddingBottom = 20f;
            tab1.AddCell(cell);

            return tab1;
        }

        private void print_button_Click(object sender, EventArgs e)
        {
            // Prints whatever the preview holds at that moment, whether the help page or the last
            // selected conversation.
            if (ExportEnabled)
                preview.ShowPrintPreviewDialog();
            else
                OpenPopup();
        }

        private void preview_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

        private void contactus_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://shop.example#contactus");
        }

        private void unlock_Click(object sender, EventArgs e)
        {
            OpenPopup();
        }

        private void help_Click(object sender, EventArgs e)
        {
            showHelp();
        }

        /// <summary>
        /// Looks only at the first character: if it is one of the fixed letters in the string, the
        /// run is right-to-left, otherwise left-to-right.
        /// </summary>
        private int isArabic(string str)
        {
            string arabic = "ساینبتسیکبدثصکبثحصخبدوزطئظضچج";
            if (arabic.Contains(str[0]))
                return PdfWriter.RUN_DIRECTION_RTL;
            else
                return PdfWriter.RUN_DIRECTION_LTR;
        }

        /// <summary>
        /// Uses the backup loaded at DBIndex. GetDirectoryName on its DBFolder, which ends with a
        /// separator, gives the backup root; the file is looked for there first, then in a
        /// subfolder named after its first two characters, so "ab12..." falls back to
        /// root\ab\ab12.... A name shorter than two characters makes Substring throw, and the
        /// callers catch that.
        /// </summary>
        private string getImgPath(string img)
        {
            string path = "";
            string db = DBPath[DBIndex].DBFolder;
            path = Path.GetDirectoryName(db) + "\\" + img;
            if (!File.Exists(path))
                path = Path.GetDirectoryName(db) + "\\" + img.Substring(0, 2) + "\\" + img;
                
            return path;
        }
    }
}
