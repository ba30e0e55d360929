/*
 * Holds the text of a watermark that PdfPageEvents draws on each page; id is unused and the
 * position is fixed at 5, 20.
 */
using iTextSharp.text;

namespace com.peldero {
    /// <summary>
    /// 文字水印
    /// </summary>
    public class TextMark {
        private string text;
        private float x = 5;
        private float y = 20;
        public TextMark(string id, string text) {
            this.text = text;
        }

        public float X {
            get { return x; }
        }

        public float Y {
            get { return y; }
        }

        public string Text {
            get { return text; }
        }
    }
}
