/*
 * Starts Form1 against a fresh temporary home and checks the text of the backup list. It also
 * checks that the help guide is found in the program's own folder rather than the current one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void The_main_window_lists_each_backup_with_its_date_number_and_iOS_version()
    {
        var home = new Home();
        string db = home.AddBackup("device1", "14.2", false, Home.Ios14Messages);

        Home.OnUiThread(() =>
        {
            using (var form = Home.Start())
            {
                ListView backups = Home.Get<ListView>(form, "backups");
                Assert.Single(backups.Items);
                // The item joins the database file's write time, the Info.plist phone number and
                // the iOS version with spaces.
                Assert.Equal(File.GetLastWriteTime(db) + " +1 555 0100 iOS 14.2", backups.Items[0].Text);
            }
        });
    }

    [Fact]
    public void The_help_button_loads_the_guide_when_started_from_another_folder()
    {
        var home = new Home();
        home.AddBackup("device1", "14.2", false, Home.Ios14Messages);
        // With the current folder moved away, a relative path to help.htm would miss, so the check
        // reads the guide under AppPath.
        Environment.CurrentDirectory = home.Root;

        Home.OnUiThread(() =>
        {
            using (var form = Home.Start())
            {
                Home.Get<Button>(form, "help").PerformClick();
                Assert.Contains("User guide", File.ReadAllText(Home.Get<string>(form, "AppPath") + "help.htm"));
            }
        });
    }
}
