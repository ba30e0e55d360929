/*
 * Copies every page of a PDF into a new document and has a page-event handler draw extras on top
 * of each page. The extras are either text marks and Logo images taken from Hashtables, or a
 * centred header, footer and logo image from bytes. Each AddHeaderFooter overload imports a page
 * at its rotated size and counter-rotates it with a transform so it shows upright. The writer then
 * raises OnEndPage for that page, which draws on the same direct content. The two PdfPageEvents
 * constructors fill disjoint sets of fields, and OnEndPage draws only what is set.
 */
using System;
using System.Collections;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Diagnostics;

namespace com.peldero {
    public class Watermark {
        private Watermark() { }
        /// <summary>
        /// 添加文字，logo水印
        /// </summary>
        /// <param name="pdf">pdf</param>
        /// <param name="texts">文字水印</param>
        /// <param name="logos">logo水印</param>
        /// <returns></returns>
        public static byte[] AddHeaderFooter(byte[] pdf, Hashtable texts, Hashtable logos) {
            // In this overload, the texts values must be TextMark and the logos values Logo, since
            // OnEndPage casts them. Either table may be null.
            PdfReader reader = null;
            MemoryStream os = new MemoryStream();
            try {
                Document document = new Document();
                reader = new PdfReader(pdf);
                PdfWriter writer = PdfWriter.GetInstance(document, os);
                writer.PageEvent = new PdfPageEvents(texts, logos);
                // This keeps document.Close from closing os, so ToArray can still read the result.
                writer.CloseStream = false;

                // Open must come before NewPage and any drawing on DirectContent. It also lets
                // OnOpenDocument prepare the fonts, content and logo that OnEndPage needs.
                document.Open();

                PdfImportedPage page = null;

                // Iterate over all pages of the source file
                int pageCount = reader.NumberOfPages;
                PdfContentByte content = writer.DirectContent;

                for (int i = 1; i <= pageCount; i++) {
                    // The size must be set before NewPage, which starts a page with it. Each
                    // page's marks are drawn by OnEndPage when the next NewPage or document.Close
                    // ends that page.
                    document.SetPageSize(reader.GetPageSizeWithRotation(i));
                    document.NewPage();

                    // Imported pages carry no rotation, so a rotated source page is drawn through
                    // a matrix a, b, c, d, e, f that maps x, y to a*x + c*y + e and b*x + d*y + f.
                    page = writer.GetImportedPage(reader, i);
                    int rotation = reader.GetPageRotation(i);
                    // 旋转  
                    if (rotation == 90) {
                        // For 90 the map is x' = y and y' = H - x, where H is the rotated height.
                        // A 600 by 800 page rotated to 800 by 600 maps its corner 600,0 to 0,0 and
                        // its corner 0,800 to 800,600.
                        content.AddTemplate(page, 0.0f, -1.0f, 1.0f, 0.0f, 0, reader.GetPageSizeWithRotation(i).Height);
                    } else if (rotation == 270) {
                        // For 270 the map is x' = W - y and y' = x, where W is the rotated width.
                        content.AddTemplate(page, 0.0f, 1.0f, -1.0f, 0.0f, reader.GetPageSizeWithRotation(i).Width, 0);
                    } else if (rotation == 180) {
                        // For 180 both axes flip and shift by the full width and height.
                        content.AddTemplate(page, -1.0f, 0.0f, 0.0f, -1.0f, reader.GetPageSizeWithRotation(i).Width, reader.GetPageSizeWithRotation(i).Height);
                    } else {
                        // Any other rotation value, 0 included, draws the page as it is.
                        content.AddTemplate(page, 1f, 0, 0, 1, 0, 0);
                    }
                }
                // Close ends the last page, firing its OnEndPage, and writes the file before
                // ToArray reads it.
                document.Close();
                return os.ToArray();
            } catch (Exception ex) {
                Debug.WriteLine(ex);
                throw ex;
            } finally {
                if (reader != null) reader.Close();
                if (os != null) os.Close();
            }
        }
        /// <summary>
        /// 添加页眉页脚
        /// </summary>
        /// <param name="pdf">pdf源文件</param>
        /// <param name="headerStr">页眉文字</param>
        /// <param name="footerStr">页脚文字</param>
        /// <param name="logo">logo水印</param>
        /// <returns></returns>
        public static byte[] AddHeaderFooter(byte[] pdf, string headerStr, string footerStr, byte[] logo) {
            // In this overload, header and footer text are centred at the top and bottom of each
            // page. The logo bytes, if any, become an image shown on every page.
            PdfReader reader = null;
            MemoryStream os = new MemoryStream();
            try {
                Document document = new Document();
                reader = new PdfReader(pdf);
                PdfWriter writer = PdfWriter.GetInstance(document, os);
                writer.PageEvent = new PdfPageEvents(headerStr, footerStr, logo);
                writer.CloseStream = false;

                document.Open();

                PdfImportedPage page = null;

                // Iterate over all pages of the source file
                int pageCount = reader.NumberOfPages;
                PdfContentByte content = writer.DirectContent;

                // This is the same page copy and counter-rotation as in the Hashtable overload.
                for (int i = 1; i <= pageCount; i++) {
                    document.SetPageSize(reader.GetPageSizeWithRotation(i));
                    document.NewPage();

                    page = writer.GetImportedPage(reader, i);
                    int rotation = reader.GetPageRotation(i);
                    // 旋转  
                    if (rotation == 90) {
                        content.AddTemplate(page, 0.0f, -1.0f, 1.0f, 0.0f, 0, reader.GetPageSizeWithRotation(i).Height);
                    } else if (rotation == 270) {
                        content.AddTemplate(page, 0.0f, 1.0f, -1.0f, 0.0f, reader.GetPageSizeWithRotation(i).Width, 0);
                    } else if (rotation == 180) {
                        content.AddTemplate(page, -1.0f, 0.0f, 0.0f, -1.0f, reader.GetPageSizeWithRotation(i).Width, reader.GetPageSizeWithRotation(i).Height);
                    } else {
                        content.AddTemplate(page, 1f, 0, 0, 1, 0, 0);
                    }
                }
                document.Close();
                return os.ToArray();
            } catch (Exception ex) {
                Debug.WriteLine(ex);
                throw ex;
            } finally {
                if (reader != null) reader.Close();
                if (os != null) os.Close();
            }
        }
    }
    /// <summary>
    /// Page-event handler shared by both AddHeaderFooter overloads; only OnOpenDocument and
    /// OnEndPage do any work, and the other events are left empty.
    /// </summary>
    class PdfPageEvents : IPdfPageEvent {
        Hashtable texts;

        private BaseFont _headerFont = null;
        private BaseFont _footerFont = null;
        private PdfContentByte _content;

        /// <summary>
        /// These are empty by default, so with the Hashtable constructor OnEndPage skips the header
        /// and footer.
        /// </summary>
        private string headerStr = string.Empty;
        private string footerStr = string.Empty;
        private byte[] logo;
        private Image img;
        private Hashtable logos;

        public PdfPageEvents(string headerStr, string footerStr, byte[] logo) {
            this.headerStr = headerStr;
            this.footerStr = footerStr;
            this.logo = logo;
        }
        public PdfPageEvents(Hashtable texts, Hashtable logos) {
            this.texts = texts;
            this.logos = logos;
        }
        #region IPdfPageEvent 成员
        public void OnOpenDocument(PdfWriter writer, Document document) {
            // Helvetica-Bold is used for the header, and Helvetica for the footer and the text
            // marks. Both use the CP1252 encoding and are not embedded.
            _headerFont = BaseFont.CreateFont("Helvetica-Bold", BaseFont.CP1252, false);
            _footerFont = BaseFont.CreateFont("Helvetica", BaseFont.CP1252, false);
            _content = writer.DirectContent;

            if (logo != null && logo.Length > 0) {
                img = iTextSharp.text.Image.GetInstance(logo);
                // Scaling is done once here, and OnEndPage reuses this one Image and its scaled
                // size on every page.
                img.ScalePercent(30f);
            }
        }
        public void OnStartPage(PdfWriter writer, Document document) {
        }

        public void OnEndPage(PdfWriter writer, Document document) {
            // The same Image instance is added on every page, at 30% scale, centred horizontally and
            // 40 units below the top edge of that page.
            if (img != null) {
                img.SetAbsolutePosition(writer.PageSize.Width / 2 - img.ScaledWidth / 2, writer.PageSize.Height - 40 - img.ScaledHeight);
                _content.AddImage(img);
            }

            if (logos != null) {
                // Each Logo already holds its absolute position and size, so it lands at the same
                // spot on every page.
                foreach (Logo l in logos.Values) {
                    _content.AddImage(l._Logo);
                }
            }
            if (headerStr.Length > 0) {
                _content.BeginText();
                _content.SetFontAndSize(_headerFont, 10f);
                // The header baseline is 15 units below the top edge of each page, as the footer's is
                // 15 above the bottom.
                _content.ShowTextAligned(Element.ALIGN_CENTER, headerStr, writer.PageSize.Width / 2, writer.PageSize.Height - 15, 0);
                _content.EndText();
            }
            if (footerStr.Length > 0) {
                _content.BeginText();
                _content.SetFontAndSize(_footerFont, 8f);
                _content.ShowTextAligned(Element.ALIGN_CENTER, footerStr, writer.PageSize.Width / 2, 15, 0);
                _content.EndText();
            }
            if (texts != null) {
                // Every TextMark value has X = 5 and Y = 20, so all marks are drawn at the same
                // point near the bottom left of the page, in red 8-point Helvetica.
                foreach (TextMark tm in texts.Values) {
                    _content.BeginText();
                    _content.SetFontAndSize(_footerFont, 8f);
                    _content.SetColorFill(BaseColor.Red);
                    _content.MoveText(tm.X, tm.Y);
                    _content.ShowText(tm.Text);
                    _content.EndText();
                }
            }
        }

        public void OnCloseDocument(PdfWriter writer, Document document) {
        }

        public void OnParagraph(PdfWriter writer, Document document, float paragraphPosition) {
        }

        public void OnParagraphEnd(PdfWriter writer, Document document, float paragraphPosition) {
        }

        public void OnChapter(PdfWriter writer, Document document, float paragraphPosition, Paragraph title) {
        }

        public void OnChapterEnd(PdfWriter writer, Document document, float paragraphPosition) {
        }

        public void OnSection(PdfWriter writer, Document document, float paragraphPosition, int depth, Paragraph title) {
        }

        public void OnSectionEnd(PdfWriter writer, Document document, float paragraphPosition) {
        }

        public void OnGenericTag(PdfWriter writer, Document document, Rectangle rect, string text) {
        }

        #endregion
    }
}
