using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using WindowsApplication1;
using Xunit;

// Every test changes process-wide settings (the config and music folders) and drives windows.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A user's folders in a temp folder, holding iTunes backups made by the tests, and the means to
/// drive Form1 as the program does.
/// </summary>
public class Home
{
    public const string SmsDbName = "3d0d7e5fb2ce288813306e4d4636395e047a3d28";
    public const string AddressBookName = "31bb7ba8914766d4ba40d6dfb6113c8b614be442";

    // Messages of a current backup (iOS 13 and later): a named contact (Bob, by his exact number),
    // one named by the number's last digits only (Carol), an unknown +number and a group chat.
    public const string Ios14Messages =
        "create table handle (ROWID integer primary key, id text);" +
        "create table message (ROWID integer primary key, handle_id integer, is_from_me integer, service text," +
        " date integer, text text, subject text, cache_roomnames text);" +
        "create table chat (ROWID integer primary key, chat_identifier text);" +
        "create table chat_message_join (chat_id integer, message_id integer);" +
        "create table chat_handle_join (chat_id integer, handle_id integer);" +
        "create table attachment (ROWID integer primary key, filename text);" +
        "create table message_attachment_join (message_id integer, attachment_id integer);" +
        "insert into handle values (1, '+15550111'), (2, '+15550122'), (3, '+15550999');" +
        "insert into chat values (1, '+15550111'), (2, '+15550122'), (3, '+15550999'), (4, 'chat42');" +
        "insert into message values (1, 1, 0, 'SMS', 600000000000000000, 'Hello from Bob', null, null)," +
        " (2, 1, 1, 'iMessage', 600000100000000000, 'Hi Bob', null, null)," +
        " (3, 2, 0, 'SMS', 600000200000000000, 'From Carol', 'Plans', null)," +
        " (4, 3, 1, 'SMS', 600000300000000000, 'To a stranger', null, null)," +
        " (5, 1, 0, 'iMessage', 600000400000000000, 'Hello all', null, 'chat42');" +
        "insert into chat_message_join values (1, 1), (1, 2), (2, 3), (3, 4), (4, 5);" +
        "insert into chat_handle_join values (4, 1), (4, 2);" +
        "insert into attachment values (1, '~/Library/SMS/Attachments/ab/01/IMG_0001.png');" +
        "insert into message_attachment_join values (1, 1);";

    public const string AddressBook =
        "create table ABPerson (ROWID integer primary key, first text, last text, organization text);" +
        "create table ABMultiValue (record_id integer, value text);" +
        "insert into ABPerson values (1, 'Bob', 'Stone', null), (2, 'Carol', null, null);" +
        "insert into ABMultiValue values (1, '+1 555 0111'), (2, '(555) 0122');";

    // SHA-1 of "MediaDomain-Library/SMS/Attachments/ab/01/IMG_0001.png": the photo's name in a backup.
    public const string PhotoFile = "054f5769d0cbf6f3a15c431cb5f26da55ef3e92d";

    public const string LicenceWindow = "To unlock the 'Print' and 'SaveToPdf' buttons you need a license. Use the Purchase button to proceed. If you already purchased the license enter your email and press OK.";

    public readonly string Root = Path.Combine(Path.GetTempPath(), "iphonesms-" + Guid.NewGuid().ToString("N"));
    public string Backups { get { return Path.Combine(Root, "home", ".config", "Apple Computer", "MobileSync", "Backup"); } }

    /// <summary>
    /// Points the config folder (ApplicationData under Mono) at this home, and the music folder at
    /// one whose iTunes library names an empty media folder, so that the program looks nowhere else.
    /// </summary>
    public Home()
    {
        string music = Path.Combine(Root, "home", "Music");
        Directory.CreateDirectory(Path.Combine(music, "iTunes"));
        Directory.CreateDirectory(Path.Combine(Root, "media"));
        File.WriteAllText(Path.Combine(music, "iTunes", "iTunes Music Library.xml"),
            "<plist><dict><key>Music Folder</key><string>file://" + Root + "/media/</string></dict></plist>");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "home", ".config"));
        Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", music);
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
    }

    /// <summary>
    /// Makes a backup folder: Info.plist, the message database (in the folder, or in 3d/ for the
    /// newer layout) and the address book beside it; returns the message database's path.
    /// </summary>
    public string AddBackup(string id, string version, bool newLayout, string messagesSql, string addressBookSql = AddressBook)
    {
        string folder = Path.Combine(Backups, id);
        string dbFolder = newLayout ? Path.Combine(folder, "3d") : folder;
        string abFolder = newLayout ? Path.Combine(folder, "31") : folder;
        Directory.CreateDirectory(dbFolder);
        Directory.CreateDirectory(abFolder);
        File.WriteAllText(Path.Combine(folder, "Info.plist"),
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>\n" +
            "<key>Display Name</key><string>Ann's iPhone</string>\n" +
            "<key>Phone Number</key><string>+1 555 0100</string>\n" +
            "<key>Product Type</key><string>iPhone12,1</string>\n" +
            "<key>Product Version</key><string>" + version + "</string>\n</dict></plist>\n");
        string db = Path.Combine(dbFolder, SmsDbName);
        Sql(db, messagesSql);
        Sql(Path.Combine(abFolder, AddressBookName), addressBookSql);
        return db;
    }

    public static void Sql(string db, string sql)
    {
        using (var cnn = new SQLiteConnection("Data Source=" + db))
        {
            cnn.Open();
            new SQLiteCommand(cnn) { CommandText = sql }.ExecuteNonQuery();
        }
    }

    /// <summary>Runs body on a thread of its own, as a WinForms program runs, and rethrows its failure.</summary>
    public static void OnUiThread(Action body)
    {
        Exception error = null;
        var thread = new Thread(() => { try { body(); } catch (Exception e) { error = e; } });
        thread.IsBackground = true;
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the UI thread hung");
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// Form1 created and loaded as Program starts it (Load runs when it is first shown); a message
    /// box on the way fails the test.
    /// </summary>
    public static Form1 Start()
    {
        var form = new Form1();
        Assert.Empty(WithDialogs(() => { form.Show(); Application.DoEvents(); }));
        return form;
    }

    /// <summary>Starts the program and clicks its first backup, as a user opens it, with no message box.</summary>
    public static Form1 Open()
    {
        Form1 form = Start();
        ListView backups = Get<ListView>(form, "backups");
        backups.Items[0].Focused = true;
        Assert.Empty(WithDialogs(() => Call(form, "importSMSFromItunes_Click", backups, EventArgs.Empty)));
        return form;
    }

    /// <summary>
    /// Runs act, which opens modal windows; each time a new one comes on top, the next step gets it
    /// (a step that doesn't close it hands over to a window opened over it). Returns the texts of
    /// the windows seen: a message box's message, else the window's title and labels.
    /// </summary>
    public static List<string> WithDialogs(Action act, params Action<Form>[] steps)
    {
        var seen = new List<string>();
        Form last = null;
        int next = 0;
        DateTime deadline = DateTime.Now.AddSeconds(30);
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (top == null || top == last && DateTime.Now < deadline) return;
            last = top;
            FieldInfo message = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            seen.Add(message != null ? (string)message.GetValue(top)
                : string.Join(" ", top.Controls.OfType<Label>().Select(l => l.Text).Prepend(top.Text)).Trim());
            if (next < steps.Length && DateTime.Now < deadline) steps[next++](top);
            else top.Close();
        };
        timer.Start();
        try { act(); }
        finally { timer.Dispose(); }
        Assert.Equal(steps.Length, next);
        return seen;
    }

    public static void Click(Form window, string button)
    {
        window.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>Calls one of Form1's private methods, with the exception it throws unwrapped.</summary>
    public static object Call(object target, string method, params object[] args)
    {
        try
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }
}
