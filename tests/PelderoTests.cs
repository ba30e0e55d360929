/*
 * Tests form field listing, FDF merging with flattening, and header, footer, text-mark and logo
 * stamping. Input PDFs are built in memory with iTextSharp, and the results are read back with
 * PdfPig to check fields, words, colours and image bounds. Pages builds the multi-size inputs for
 * the stamping tests, and AssertFlattened holds the check shared by both merge tests. Coordinates
 * are compared with a tolerance or after rounding, because PdfPig returns positions as doubles.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using com.peldero;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PdfDocument = UglyToad.PdfPig.PdfDocument;
using TextOrientation = UglyToad.PdfPig.Content.TextOrientation;
using Xunit;

namespace com.peldero.Tests {
    public class PelderoTests {
        /// <summary>
        /// The fixture is read once, when the class is first used, from the working directory. If
        /// the file is missing, the static initializer throws and every test in the class fails.
        /// </summary>
        static readonly byte[] form = File.ReadAllBytes("form.pdf");
        // a 1x1 red PNG
        static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

        /// <summary>A PDF with one page of each size, the word "Page" on each.</summary>
        static byte[] Pages(params Rectangle[] sizes) {
            MemoryStream os = new MemoryStream();
            // The constructor size sets the first page. Each SetPageSize applies from the next
            // NewPage, and a NewPage on a still-empty page adds nothing in iText, so the output
            // has exactly one page per size.
            Document document = new Document(sizes[0]);
            PdfWriter writer = PdfWriter.GetInstance(document, os);
            document.Open();
            foreach (Rectangle size in sizes) {
                document.SetPageSize(size);
                document.NewPage();
                document.Add(new Paragraph("Page"));
            }
            document.Close();
            return os.ToArray();
        }

        /// <summary>
        /// For the fixture, ParserForm returns a Hashtable keyed by field name, and every value is
        /// null.
        /// </summary>
        [Fact]
        public void ParserFormListsEachFieldOnceWithNullValue() {
            Hashtable fields = FormUtils.ParserForm(form);
            // Keys are sorted before comparing because Hashtable enumeration order is unspecified.
            Assert.Equal(new[] { "city", "name" }, fields.Keys.Cast<string>().OrderBy(k => k));
            Assert.All(fields.Values.Cast<object>(), Assert.Null);
        }

        [Fact]
        public void ParserFormKeepsRepeatedNameOnceAndIsEmptyWithoutForm() {
            // one field, "name", with two widgets
            MemoryStream os = new MemoryStream();
            Document document = new Document(PageSize.A5);
            PdfWriter writer = PdfWriter.GetInstance(document, os);
            document.Open();
            document.Add(new Paragraph("Page"));
            // A single parent text field gets two widget kids, at y=100 and y=200, so one name
            // appears twice on the page but must be reported once.
            PdfFormField field = PdfFormField.CreateTextField(writer, false, false, 0);
            field.FieldName = "name";
            for (int y = 100; y <= 200; y += 100) field.AddKid(new TextField(writer, new Rectangle(50, y, 200, y + 20), null).GetTextField());
            writer.AddAnnotation(field);
            document.Close();
            Assert.Equal(new[] { "name" }, FormUtils.ParserForm(os.ToArray()).Keys.Cast<string>());
            // A PDF with no form must give an empty table; Assert.Empty would throw on a null
            // result.
            Assert.Empty(FormUtils.ParserForm(Pages(PageSize.A4)));
        }

        static void AssertFlattened(byte[] pdf, params string[] values) {
            using PdfDocument doc = PdfDocument.Open(pdf);
            // Either no AcroForm at all or an AcroForm with zero fields counts as flattened.
            Assert.True(!doc.TryGetForm(out var acroForm) || acroForm.Fields.Count == 0);
            // Words from all pages are joined, so each value only needs to appear as a substring.
            string text = string.Join(" ", doc.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
            foreach (string value in values) Assert.Contains(value, text);
        }

        [Fact]
        public void DoMergeFillsAndFlattensFromFdf() {
            // The minimal FDF has a root object whose /FDF /Fields array holds /T name and /V
            // value pairs.
            byte[] fdf = Encoding.ASCII.GetBytes("%FDF-1.2\n1 0 obj\n<</FDF<</Fields[<</T(name)/V(Bob)>><</T(city)/V(Rome)>>]>>>>\nendobj\ntrailer\n<</Root 1 0 R>>\n%%EOF\n");
            AssertFlattened(FdfMerge.doMerge(form, fdf), "Bob", "Rome");
        }

        [Fact]
        public void DoMergeFillsAndFlattensFromParsedTable() {
            // The parsed table is reused as merge input, so its keys match the form's field names
            // exactly.
            Hashtable fields = FormUtils.ParserForm(form);
            fields["name"] = "Alice";
            fields["city"] = "Paris";
            AssertFlattened(FdfMerge.doMerge(form, fields), "Alice", "Paris");
            // a field left null is not filled
            fields["city"] = null;
            AssertFlattened(FdfMerge.doMerge(form, fields), "Alice");
        }

        [Fact]
        public void AddHeaderFooterStampsRedTextMarksAndLogosOnEveryPage() {
            // The table keys are arbitrary ids; only the TextMark and Logo values are used.
            Hashtable texts = new Hashtable { { "t1", new TextMark("t1", "CONFIDENTIAL") } };
            Hashtable logos = new Hashtable { { "l1", new Logo("logox10y20w100h80", png, 200, 100) } };
            using PdfDocument doc = PdfDocument.Open(Watermark.AddHeaderFooter(Pages(PageSize.A4, PageSize.A5.Rotate().Rotate(), PageSize.A5.Rotate().Rotate().Rotate()), texts, logos));
            Assert.Equal(3, doc.NumberOfPages);
            foreach (var page in doc.GetPages()) {
                // Rotating by 180° and 270° keeps the page dimensions but gives the page a
                // rotation, and stamping must leave the existing text horizontal.
                Assert.Equal(TextOrientation.Horizontal, page.GetWords().Single(w => w.Text == "Page").TextOrientation);
                var mark = page.GetWords().Single(w => w.Text == "CONFIDENTIAL");
                Assert.Equal(5, mark.BoundingBox.Left, 0.5);
                Assert.Equal(20, mark.Letters[0].StartBaseLine.Y, 0.5);
                Assert.All(mark.Letters, l => Assert.Equal((1.0, 0.0, 0.0), l.Color.ToRGBValues()));
                var bounds = page.GetImages().Single().Bounds;
                // A 200x100 image in a 100x80 box scales by min(100/200, 80/100)=0.5 to 100x50. It
                // sits at x=10, and its bottom is y=20+80-50=50.
                Assert.Equal((10.0, 50.0, 100.0, 50.0), (Math.Round(bounds.Left), Math.Round(bounds.Bottom), Math.Round(bounds.Width), Math.Round(bounds.Height)));
            }
        }

        [Fact]
        public void AddHeaderFooterKeepsPageSizesAndStampsHeaderFooterAndLogo() {
            Rectangle[] sizes = { PageSize.A4, PageSize.A4.Rotate(), PageSize.A4.Rotate().Rotate(), PageSize.A4.Rotate().Rotate().Rotate(), new Rectangle(300, 200) };
            using PdfDocument doc = PdfDocument.Open(Watermark.AddHeaderFooter(Pages(sizes), "Head", "Foot", png));
            Assert.Equal(sizes.Length, doc.NumberOfPages);
            for (int i = 0; i < sizes.Length; i++) {
                var page = doc.GetPage(i + 1);
                // Stamping must not change the size PdfPig reports, including for rotated pages.
                Assert.Equal((sizes[i].Width, sizes[i].Height), ((float)page.Width, (float)page.Height));
                var words = page.GetWords().ToList();
                var word = words.Single(w => w.Text == "Page");
                Assert.InRange(word.BoundingBox.Top, 0, page.Height);
                Assert.Equal(TextOrientation.Horizontal, word.TextOrientation);
                Assert.InRange(page.Height - words.Single(w => w.Text == "Head").BoundingBox.Top, 0, 20);
                Assert.InRange(words.Single(w => w.Text == "Foot").BoundingBox.Bottom, 0, 20);
                var logo = Assert.Single(page.GetImages()).BoundingBox;
                // The logo is centred horizontally, and its top sits 40 units below the page top.
                Assert.Equal((page.Width / 2, page.Height - 40), (Math.Round(logo.Centroid.X, 1), Math.Round(logo.Top, 1)));
            }
        }

        /// <summary>
        /// Worked traces: 50x100 into 100x80 scales by 0.8 to 40x80, so x=10+(100-40)/2=40. 50x100
        /// into 20x80 scales by 0.4 to 20x40, so y=20+80-40=60. 100x100 into 100x80 gives 80x80, so
        /// x=10+100-80=30.
        /// </summary>
        [Theory]
        [InlineData("logox10y20w100h80", 200, 100, 10, 50, 100, 50)]     // 宽图，默认右上角
        [InlineData("logox10y20w100h20olb", 200, 100, 10, 20, 40, 20)]   // 宽图，高度仍超出
        [InlineData("logox10y20w100h80Occ", 50, 100, 40, 20, 40, 80)]    // 高图，居中
        [InlineData("logox10y20w20h80ort", 50, 100, 10, 60, 20, 40)]     // 高图，宽度仍超出
        [InlineData("logox10y20w100h80", 100, 100, 30, 20, 80, 80)]      // 方图，默认右上角
        public void LogoFitsImageInBoxAndAligns(string id, float imageWidth, float imageHeight, float x, float y, float w, float h) {
            // AbsoluteX and AbsoluteY give the image's lower-left corner, and ScaledWidth and
            // ScaledHeight give its size after fitting.
            Image img = new Logo(id, png, imageWidth, imageHeight)._Logo;
            Assert.Equal((x, y, w, h), (img.AbsoluteX, img.AbsoluteY, img.ScaledWidth, img.ScaledHeight));
        }
    }
}
