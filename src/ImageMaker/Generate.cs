using System.Collections.Generic;
using System.IO;
using FireFormInterfaces;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ImageMaker
{
    /// <summary>
    /// Fills copies of a one-page PDF form template, one page at a time, and saves the pages.
    /// </summary>
    public class Generate
    {
        private readonly byte[] template;
        private readonly bool isDraft;
        private readonly bool blue;
        private readonly List<byte[]> pages = new List<byte[]>();

        /// <summary>
        /// Keeps the template. Values are written in blue when blue is set, else in black, and
        /// every page carries the word DRAFT when isDraft is set.
        /// </summary>
        public Generate(Stream template, bool isDraft, bool blue)
        {
            MemoryStream copy = new MemoryStream();
            template.CopyTo(copy);
            this.template = copy.ToArray();
            this.isDraft = isDraft;
            this.blue = blue;
        }

        /// <summary>
        /// Adds a page: the template's page with each field named in data filled with its value,
        /// then flattened. Names the template lacks are left out.
        /// </summary>
        public void ApplyDataToPage(List<FieldData> data)
        {
            PdfReader reader = new PdfReader(template);
            MemoryStream output = new MemoryStream();
            PdfStamper stamper = new PdfStamper(reader, output);
            AcroFields fields = stamper.AcroFields;
            foreach (FieldData field in data)
            {
                if (fields.Fields.ContainsKey(field.Name))
                {
                    fields.SetFieldProperty(field.Name, "textcolor", blue ? BaseColor.Blue : BaseColor.Black, null);
                    fields.SetField(field.Name, field.Value);
                }
            }
            if (isDraft)
            {
                Rectangle size = reader.GetPageSize(1);
                PdfContentByte over = stamper.GetOverContent(1);
                over.BeginText();
                over.SetFontAndSize(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, false), 120);
                over.SetColorFill(BaseColor.LightGray);
                over.ShowTextAligned(Element.ALIGN_CENTER, "DRAFT", size.Width / 2, size.Height / 2, 45);
                over.EndText();
            }
            stamper.FormFlattening = true;
            stamper.Close();
            pages.Add(output.ToArray());
        }

        /// <summary>
        /// Writes all pages, in order, as one PDF at path.
        /// </summary>
        public void Save(string path)
        {
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                Document document = new Document();
                PdfCopy copy = new PdfCopy(document, file);
                document.Open();
                foreach (byte[] page in pages)
                {
                    PdfReader reader = new PdfReader(page);
                    // Flattening leaves an empty AcroForm that the copy would refer to without
                    // writing it.
                    reader.Catalog.Remove(PdfName.Acroform);
                    copy.AddPage(copy.GetImportedPage(reader, 1));
                }
                document.Close();
            }
        }

        /// <summary>
        /// Writes each page to its own temporary PDF file and returns their paths in page order.
        /// </summary>
        public List<string> SaveToFiles()
        {
            List<string> files = new List<string>();
            foreach (byte[] page in pages)
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, page);
                files.Add(path);
            }
            return files;
        }
    }
}
