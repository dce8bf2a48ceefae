/*
 * Checks the printer classes through IPrint the way the host uses them, reading each produced PDF
 * back with PdfPig as a list of words per page. Each test form has a borrower name and 1234.5 of
 * interest, which the form prints as 1234.50. Positions are checked against 396, half of a
 * 792-point Letter page. PdfPig's y axis grows upward, so a bottom above 396 means the upper slot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FireFormData.Forms2023;
using FireFormInterfaces;
using FireFormPDF.Forms2023;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using Xunit;

namespace FireFormPDF.Tests
{
    /// <summary>
    /// Drives the printer classes as the host does. One class, because the print test sets PATH
    /// and PRINTER_OUT for the whole process.
    /// </summary>
    public class PrinterTests
    {
        private static List<object> Forms(params string[] borrowers)
        {
            return borrowers.Select(b => (object)new _1098 { BorrowerName = b, MortgageInterest = 1234.5m }).ToList();
        }

        /// <summary>
        /// The words are turned into lists before the using block disposes the document, so they
        /// stay readable afterwards.
        /// </summary>
        private static List<List<Word>> Pages(Stream pdf)
        {
            using (PdfDocument document = PdfDocument.Open(pdf))
            {
                return document.GetPages().Select(p => p.GetWords().ToList()).ToList();
            }
        }

        private static List<Word> Find(List<Word> page, string text)
        {
            return page.Where(w => w.Text == text).ToList();
        }

        public static IEnumerable<object[]> Layouts()
        {
            // Each class in the printer assembly that implements IPrint becomes one case of the
            // theory below.
            return typeof(Print_5150_L18A_1098_2023_OUTPUT).Assembly.GetTypes()
                .Where(t => t.IsClass && typeof(IPrint).IsAssignableFrom(t)).Select(t => new object[] { t });
        }

        [Theory]
        [MemberData(nameof(Layouts))]
        public void EveryLayoutFillsItsEmbeddedTemplate(Type layout)
        {
            IPrint printer = (IPrint)Activator.CreateInstance(layout);
            List<List<Word>> pages = Pages(printer.PrintToPDF(Forms("ALPHA"), new PrintParameters()));
            Assert.Single(pages);
            // Single means that one form fills only one slot, and that the name and the amount
            // each appear once.
            Assert.Single(Find(pages[0], "ALPHA"));
            Assert.Single(Find(pages[0], "1234.50"));
        }

        [Fact]
        public void PrintToPdfPutsSuccessiveFormsInTheSlotsOfEachPage()
        {
            List<List<Word>> pages = Pages(new Print_5150_L18A_1098_2023_OUTPUT().PrintToPDF(Forms("ALPHA", "BRAVO", "CHARLIE"), new PrintParameters()));
            // Three forms on two-slot pages: ALPHA takes the top and BRAVO the bottom of page 1,
            // CHARLIE takes the top of page 2, and BRAVO is not repeated.
            Assert.Equal(2, pages.Count);
            Assert.True(Find(pages[0], "ALPHA").Single().BoundingBox.Bottom > 396);
            Assert.True(Find(pages[0], "BRAVO").Single().BoundingBox.Bottom < 396);
            Assert.True(Find(pages[1], "CHARLIE").Single().BoundingBox.Bottom > 396);
            Assert.Empty(Find(pages[1], "BRAVO"));
        }

        [Fact]
        public void PrintSendsOneJobWhosePagesCarryTheOffset()
        {
            // The test expects the stub lp, put first on PATH, to leave exactly one job file in
            // this new folder.
            string printerOut = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("PRINTER_OUT", printerOut);
            Print_5151_L18B_1098_2023_FrVwng printer = new Print_5151_L18B_1098_2023_FrVwng();
            // 6.12 is 1 % of the 612-point width and -7.92 is -1 % of the 792-point height, so the
            // scales become 1.01 and 0.99.
            PrintParameters parameters = new PrintParameters { PrePrintedOffset = new PointF(20, 30), PrePrintedSizeOffset = new SizeF(6.12f, -7.92f) };

            // The PrintToPDF output is the baseline that the printed job's words are compared
            // against.
            List<List<Word>> unmoved = Pages(printer.PrintToPDF(Forms("ALPHA", "BRAVO"), parameters));
            printer.Print(Forms("ALPHA", "BRAVO"), parameters);

            string job = Directory.GetFiles(printerOut).Single();
            List<List<Word>> printed = Pages(File.OpenRead(job));
            Assert.Equal(2, printed.Count);
            Word before = Find(unmoved[1], "BRAVO").Single();
            Word after = Find(printed[1], "BRAVO").Single();
            // Letter is 612 x 792 points: the size offset stretches by 1 % and shrinks by 1 %,
            // keeping the moved top edge in place.
            Assert.Equal(before.BoundingBox.Left * 1.01 + 20, after.BoundingBox.Left, 2);
            // Render maps y to 0.99y - 30 + 7.92, which is the same as this expression. For
            // example, a word whose bottom is at 400 is expected at 373.92.
            Assert.Equal(792 - (792 - before.BoundingBox.Bottom) * 0.99 - 30, after.BoundingBox.Bottom, 2);
            Directory.Delete(printerOut, true);
        }

        [Fact]
        public void SameRecipientPageHoldsTheFormInEverySlot()
        {
            // SameRecipientPerPage is an alias of Dense, so each form fills every slot of its own
            // page. Two forms give two pages, each with two copies of its form.
            PrintParameters parameters = new PrintParameters { FormKind = PrintParameters.FormKindEnum.SameRecipientPerPage };
            List<List<Word>> pages = Pages(new Print_5151_L18B_1098_2022_OUPUT().PrintToPDF(Forms("ALPHA", "BRAVO"), parameters));
            Assert.Equal(2, pages.Count);
            Assert.Equal(2, Find(pages[0], "ALPHA").Count);
            Assert.Equal(2, Find(pages[1], "BRAVO").Count);
        }

        [Fact]
        public void SequentialDefaultDataGoesOnlyToTheSlotItsNameEndsWith()
        {
            PrintParameters parameters = new PrintParameters();
            // The name ends in slot number 2. NOTE should appear only in the lower slot of page 1,
            // and not on page 2, which holds only CHARLIE.
            parameters.DefaultData.Add(new FieldData { Name = "Box10#2", Value = "NOTE" });
            List<List<Word>> pages = Pages(new Print_5150_L18A_1098_2023_OUTPUT().PrintToPDF(Forms("ALPHA", "BRAVO", "CHARLIE"), parameters));
            Assert.True(Find(pages[0], "NOTE").Single().BoundingBox.Bottom < 396);
            Assert.Empty(Find(pages[1], "NOTE"));
        }

        [Fact]
        public void ListWithoutA1098IsRefused()
        {
            // A string is not a 1098, so the list holds no printable form. Assert.Throws needs the
            // thrown type to be exactly Exception.
            Exception error = Assert.Throws<Exception>(() => new Print_5151_L18B_1098_2023_OUPUT().Print(new List<object> { "not a form" }, new PrintParameters()));
            Assert.Equal("No printable forms found", error.Message);
        }
    }
}
