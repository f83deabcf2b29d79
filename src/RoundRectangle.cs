/*
 * Draws a rounded-corner border around a PDF table cell as an iTextSharp cell event, stroked in
 * the RGB color given by the three public fields.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

public class RoundRectangle : IPdfPCellEvent
{
    public int rColor;
    public int gColor;
    public int bColor;
    public void CellLayout(PdfPCell cell, Rectangle rect,
      PdfContentByte[] canvas)
    {
        PdfContentByte cb = canvas[PdfPTable.LINECANVAS];
        // The trailing 8 is the corner radius, in PDF points.
        cb.RoundRectangle(
          rect.Left,
          rect.Bottom,
          rect.Width,
          rect.Height, 8);
        cb.SetLineWidth(0);
        cb.SetRgbColorStroke(rColor, gColor, bColor);
        cb.SetRgbColorFill(255, 255, 255);
        // Only the outline is painted, because no fill operation follows.
        cb.Stroke();
    }
}
