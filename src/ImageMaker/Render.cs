using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;

namespace ImageMaker
{
    /// <summary>
    /// Prints PDF files on pre-printed stock: one print job on the default printer, through the
    /// lp command.
    /// </summary>
    public class Render
    {
        private readonly List<string> files;
        private readonly PointF offset;
        private readonly SizeF sizeOffset;

        /// <summary>
        /// offset moves each page, in points, to the right and down; sizeOffset adds points to its
        /// width and height.
        /// </summary>
        public Render(List<string> files, PointF offset, SizeF sizeOffset)
        {
            this.files = files;
            this.offset = offset;
            this.sizeOffset = sizeOffset;
        }

        /// <summary>
        /// Sends every page of every file, in order and moved by the offsets, to the printer as
        /// one job, then deletes the files.
        /// </summary>
        public void PrintPdf()
        {
            string job = Path.GetTempFileName();
            using (FileStream output = new FileStream(job, FileMode.Create))
            {
                Document document = new Document();
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                foreach (string file in files)
                {
                    PdfReader reader = new PdfReader(file);
                    for (int number = 1; number <= reader.NumberOfPages; number++)
                    {
                        iTextSharp.text.Rectangle size = reader.GetPageSize(number);
                        document.SetPageSize(size);
                        if (document.IsOpen())
                        {
                            document.NewPage();
                        }
                        else
                        {
                            document.Open();
                        }
                        float scaleX = (size.Width + sizeOffset.Width) / size.Width;
                        float scaleY = (size.Height + sizeOffset.Height) / size.Height;
                        // PDF's y axis points up: the page's top left corner goes to offset.
                        writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, number), scaleX, 0, 0, scaleY,
                            offset.X, -offset.Y - sizeOffset.Height);
                    }
                }
                document.Close();
            }
            Process lp = Process.Start("lp", new[] { job });
            lp.WaitForExit();
            if (lp.ExitCode != 0)
            {
                throw new Exception("lp failed with exit code " + lp.ExitCode);
            }
            File.Delete(job);
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }
    }
}
