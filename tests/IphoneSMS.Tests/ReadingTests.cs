/*
 * Tests how Form1 finds backups and reads their messages, contacts and attachments, reaching its
 * private members by reflection through the Home helpers. Each test builds a fresh backup from
 * SQL. Most tests open it as a user would, while FileSearch, GetSMS and getImgPath are called on a
 * Form1 that is never shown. The GetSMS theory supplies one schema per iOS version and compares
 * the messages as a single string of number, direction, Unix time, text and iMessage flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WindowsApplication1;
using Xunit;

public class ReadingTests
{
    [Fact]
    public void Opening_a_backup_lists_named_contacts_and_group_chats_then_unknown_numbers()
    {
        var home = new Home();
        home.AddBackup("device1", "14.2", true, Home.Ios14Messages);

        Home.OnUiThread(() =>
        {
            using (Form1 form = Home.Open())
            {
                var items = Home.Get<ListView>(form, "elenco").Items.Cast<ListViewItem>().ToList();
                // Named chats and the group chat come before the unknown number. Carol is matched
                // even though her entry holds only the last digits of the number. The group is
                // named by its members joined with "; ".
                Assert.Equal(new[] { "Bob Stone", "Bob Stone; Carol", "Carol", "+15550999" }, items.Select(i => i.Text));
                Assert.Equal(new object[] { "+15550111", "+15550111;+15550122", "+15550122", "+15550999" }, items.Select(i => i.Tag));
            }
        });
    }

    [Fact]
    public void Selecting_a_contact_builds_its_conversation_page()
    {
        var home = new Home();
        home.AddBackup("device1", "14.2", false, Home.Ios14Messages);

        Home.OnUiThread(() =>
        {
            using (Form1 form = Home.Open())
            {
                string log = Home.Get<string>(form, "logFile");
                // The log's length before the selection, so only text written by this call is
                // checked.
                long logged = new FileInfo(log).Length;
                ListView elenco = Home.Get<ListView>(form, "elenco");
                elenco.Items[0].Focused = true;
                elenco.Items[0].Selected = true;
                Home.Call(form, "elenco_SelectedIndexChanged", elenco, EventArgs.Empty);

                string added = File.ReadAllText(log).Substring((int)logged);
                // A log line made of the handler's name and a colon is treated as a failure inside
                // it.
                Assert.DoesNotContain("elenco_SelectedIndexChanged:", added);
            }
        });
    }

    [Fact]
    public void Select_all_checks_then_unchecks_every_contact()
    {
        var home = new Home();
        home.AddBackup("device1", "14.2", false, Home.Ios14Messages);

        Home.OnUiThread(() =>
        {
            using (Form1 form = Home.Open())
            {
                var items = Home.Get<ListView>(form, "elenco").Items.Cast<ListViewItem>();
                CheckBox selectall = Home.Get<CheckBox>(form, "selectall");
                // Setting Checked raises CheckedChanged at once, so the items have already changed
                // when the assertion runs.
                selectall.Checked = true;
                Assert.All(items, i => Assert.True(i.Checked));
                selectall.Checked = false;
                Assert.All(items, i => Assert.False(i.Checked));
            }
        });
    }

    [Fact]
    public void FileSearch_finds_a_backup_in_each_layout_and_skips_one_without_messages()
    {
        var home = new Home();
        home.AddBackup("old", "9.3", false, Home.Ios14Messages);
        home.AddBackup("new", "14.2", true, Home.Ios14Messages);
        // This message table has no rows and lacks the other tables, so FileSearch should leave
        // this backup out.
        home.AddBackup("empty", "14.2", false, "create table message (ROWID integer primary key, text text);");

        Home.OnUiThread(() =>
        {
            var form = new Form1();
            Home.Call(form, "FileSearch", home.Backups, Home.SmsDbName);

            // Ordering by the version string puts "14.2" before "9.3" because '1' sorts before
            // '9'. VersionNumber is checked in that same order, as 14 then 9.
            var found = Home.Get<List<Backup>>(form, "DBPath").OrderBy(b => b.Version).ToList();
            Assert.Equal(new[] { "14.2", "9.3" }, found.Select(b => b.Version));
            Assert.Equal(new[] { 14, 9 }, found.Select(b => b.VersionNumber));
            Assert.All(found, b => Assert.Equal(5, b.SmsCount));
            Assert.All(found, b => Assert.Equal("+1 555 0100", b.UserNumber));
            Assert.All(found, b => Assert.Equal("iPhone12,1", b.Model));
        });
    }

    [Fact]
    public void The_newest_and_oldest_dates_follow_the_dates_not_their_text()
    {
        // Under a month-first culture, Date reads "12/5/2019" and "1/1/2020", so as text December
        // would sort as the newer date. The results show that both methods compare realDate.
        var december = new SMS { realDate = new DateTime(2019, 12, 5) };
        var january = new SMS { realDate = new DateTime(2020, 1, 1) };
        var both = new List<SMS> { december, january };
        both.ForEach(s => s.Date = s.realDate.ToString());

        Assert.Equal(january.realDate, SMS.getNewestSMSDate(both));
        Assert.Equal(december.realDate, SMS.getOldestDate(both));
    }

    const string HandleAndAttachments =
        "create table handle (ROWID integer primary key, id text); insert into handle values (1, '+15550111');" +
        "create table attachment (ROWID integer primary key, filename text);" +
        "create table message_attachment_join (message_id integer, attachment_id integer);";
    const string MessageSince2001 =
        "create table message (ROWID integer primary key, handle_id integer, is_from_me integer, service text," +
        " date integer, text text, subject text, cache_roomnames text);";
    const string Pieces = "create table msg_pieces (message_id integer, part_id integer, data blob, content_type text);";

    /// <summary>
    /// Each row gives an iOS major version, a schema for it and the expected messages. For version
    /// 4, dates are Unix seconds, flags 2 reads as in and 3 as out, and an MMS piece adds "[MMS]
    /// pic". Version 5 adds madrid columns, and its madrid row counts seconds from 2001, so
    /// 621692900 + 978307200 = 1600000100. Versions 10 and 11 store the same moment in seconds and
    /// nanoseconds. Version 14 takes the number from the chat when handle_id is null. A subject
    /// gives "Re: Hi".
    /// </summary>
    [Theory]
    [InlineData(4, Pieces +
        "create table message (ROWID integer primary key, address text, date integer, flags integer, text text, recipients blob);" +
        "insert into message values (1, '+15550111', 1600000000, 2, 'Hello', null), (2, '+15550111', 1600000100, 3, 'Hi', null);" +
        "insert into msg_pieces values (2, 1, cast('pic' as blob), 'text/plain');",
        "+15550111 in 1600000000 Hello False|+15550111 out 1600000100 Hi[MMS] pic False")]
    [InlineData(5, Pieces +
        "create table message (ROWID integer primary key, address text, date integer, flags integer, text text, recipients blob," +
        " madrid_handle text, madrid_account text, madrid_date_read integer, madrid_date_delivered integer);" +
        "insert into message values (1, '+15550111', 1600000000, 2, 'Hello', null, null, null, null, null)," +
        " (2, null, 621692900, 0, 'Hi', null, '+15550111', 'me', 1, 621692901);",
        "+15550111 in 1600000000 Hello False|+15550111 out 1600000100 Hi True")]
    [InlineData(10, HandleAndAttachments + MessageSince2001 +
        "insert into message values (1, 1, 0, 'SMS', 621692800, 'Hello', null, null), (2, 1, 1, 'iMessage', 621692900, 'Hi', 'Re', null);",
        "+15550111 in 1600000000 Hello False|+15550111 out 1600000100 Re: Hi True")]
    [InlineData(11, HandleAndAttachments + MessageSince2001 +
        "insert into message values (1, 1, 0, 'SMS', 621692800000000000, 'Hello', null, null)," +
        " (2, 1, 1, 'iMessage', 621692900000000000, 'Hi', 'Re', null);",
        "+15550111 in 1600000000 Hello False|+15550111 out 1600000100 Re: Hi True")]
    [InlineData(14, HandleAndAttachments + MessageSince2001 +
        "create table chat (ROWID integer primary key, chat_identifier text); insert into chat values (1, '+15550111');" +
        "create table chat_message_join (chat_id integer, message_id integer); insert into chat_message_join values (1, 1), (1, 2);" +
        "insert into message values (1, 1, 0, 'SMS', 621692800000000000, 'Hello', null, null)," +
        " (2, null, 1, 'iMessage', 621692900000000000, 'Hi', 'Re', null);",
        "+15550111 in 1600000000 Hello False|+15550111 out 1600000100 Re: Hi True")]
    public void GetSMS_reads_each_schema_version(int version, string schema, string expected)
    {
        var home = new Home();
        string db = home.AddBackup("device1", version + ".0", false, schema);

        Home.OnUiThread(() =>
        {
            var form = new Form1();
            // This Form1 never loads an address book, so it is handed an empty contact list and
            // numbers stay unnamed.
            Home.Set(form, "addressBookCache", new List<Person>());
            var backup = new Backup { SmsDB = db, VersionNumber = version };

            var messages = (List<SMS>)Home.Call(form, "GetSMS", backup, "both", "date");

            Assert.Equal(expected, string.Join("|", messages.Select(s => s.Number + " " + s.Dir + " " +
                new DateTimeOffset(s.realDate).ToUnixTimeSeconds() + " " + s.Text + " " + s.Imessage)));
        });
    }

    [Fact]
    public void An_attachment_is_named_by_its_hashed_path_and_found_in_either_layout()
    {
        var home = new Home();
        string oldDb = home.AddBackup("old", "14.2", false, Home.Ios14Messages);
        string newDb = home.AddBackup("new", "14.2", true, Home.Ios14Messages);
        // The extra attachment row has no filename, and getAttachments counts only the one with a
        // path.
        Home.Sql(oldDb, "insert into attachment values (2, null); insert into message_attachment_join values (1, 2);");
        File.WriteAllText(Path.Combine(home.Backups, "old", Home.PhotoFile), "");
        // An empty file is enough. The old layout keeps it in the backup folder, the new one in a
        // subfolder named by the hash's first two characters.
        Directory.CreateDirectory(Path.Combine(home.Backups, "new", "05"));
        File.WriteAllText(Path.Combine(home.Backups, "new", "05", Home.PhotoFile), "");

        var sms = new SMS { RowId = 1 };
        Assert.Equal(1, sms.getAttachments(oldDb));
        Assert.Equal(new[] { Home.PhotoFile }, sms.Attachments);

        Home.OnUiThread(() =>
        {
            var form = new Form1();
            Home.Call(form, "FileSearch", home.Backups, Home.SmsDbName);
            for (int i = 0; i < 2; i++)
            {
                // DBIndex picks the found backup that getImgPath looks in, so indexes 0 and 1
                // cover both layouts.
                Home.Set(form, "DBIndex", i);
                Assert.True(File.Exists((string)Home.Call(form, "getImgPath", Home.PhotoFile)));
            }
        });
    }
}
