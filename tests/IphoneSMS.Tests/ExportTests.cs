/*
 * Tests the PDF export and its licence gate by driving Form1's private members on a separate UI
 * thread. The first test writes two contacts' conversations straight into a PDF and inspects its
 * pages. The second expects only the licence window when Save to PDF or Print is clicked without a
 * licence.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using WindowsApplication1;
using Xunit;

public class ExportTests
{
    [Fact]
    public void Save_to_PDF_writes_each_contact_on_a_page_of_its_own_with_its_photo()
    {
        var home = new Home();
        home.AddBackup("device1", "14.2", false, Home.Ios14Messages);
        // Saved under the attachment's hashed name so that message 1's photo is found; its width
        // of 40 is what marks it on a page.
        using (var photo = new Bitmap(40, 30)) photo.Save(Path.Combine(home.Backups, "device1", Home.PhotoFile), ImageFormat.Png);
        string pdf = Path.Combine(home.Root, "messages.pdf");

        Home.OnUiThread(() =>
        {
            using (Form1 form = Home.Open())
            {
                // What export_button_Click does once its dialog has given the file name.
                var doc = new Document(PageSize.Letter);
                PdfWriter.GetInstance(doc, new FileStream(pdf, FileMode.Create));
                doc.Open();
                Home.Call(form, "AddNumber", "+15550111", doc);
                Home.Call(form, "AddNumber", "+15550122", doc);
                // Close writes out the file, which is read back only after the UI thread has
                // ended.
                doc.Close();
            }
        });

        var reader = new PdfReader(pdf);
        Assert.Equal(2, reader.NumberOfPages);
        Assert.Contains(40, ImageWidths(reader, 1));
        // Page 2 holds the conversation with +15550122, which has no attachment.
        Assert.DoesNotContain(40, ImageWidths(reader, 2));
        Assert.NotEmpty(ImageWidths(reader, 2));   // the bubble's tail
    }

    static int[] ImageWidths(PdfReader reader, int page)
    {
        // Reads the width of each image XObject on the page after resolving its indirect
        // reference.
        PdfDictionary images = reader.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
        return images.Keys.Select(k => ((PdfDictionary)PdfReader.GetPdfObject(images.Get(k))).GetAsNumber(PdfName.Width).IntValue).ToArray();
    }

    [Fact]
    public void Unlicensed_Save_to_PDF_and_Print_open_the_licence_window_instead()
    {
        var home = new Home();
        home.AddBackup("device1", "14.2", false, Home.Ios14Messages);

        Home.OnUiThread(() =>
        {
            using (Form1 form = Home.Open())
            {
                Home.Get<ListView>(form, "elenco").Items[0].Checked = true;
                foreach (string button in new[] { "export_button", "print_button" })
                {
                    // Each click must open the licence window and nothing else, and the step
                    // cancels it.
                    var seen = Home.WithDialogs(() => Home.Get<Button>(form, button).PerformClick(), w => Home.Click(w, "Cancel"));
                    Assert.Equal(new[] { Home.LicenceWindow }, seen);
                }
            }
        });
    }
}
