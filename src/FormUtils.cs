/*
 * Lists the AcroForm field names of a PDF as keys of a Hashtable whose values are all null. The
 * table is ready to be filled and passed to FdfMerge.doMerge(pdf, Hashtable), which skips any key
 * still null.
 */
using System;
using System.Collections;
using iTextSharp.text.pdf;

namespace com.peldero {
    public class FormUtils {
        public FormUtils() { }
        /// <summary>
        /// 解析pdf表单，得到表单名称
        /// </summary>
        /// <param name="pdf"></param>
        /// <returns></returns>
        public static Hashtable ParserForm(byte[] pdf) {
            Hashtable table = new Hashtable();
            PdfReader reader=null;
            try {
                reader = new PdfReader(pdf);
                PrAcroForm form = reader.AcroForm;
                // A PDF without a form yields an empty table.
                if (form != null) {
                    foreach (PrAcroForm.FieldInformation fi in form.Fields) {
                        // A name seen twice is kept once.
                        if (!table.Contains(fi.Name)) table.Add(fi.Name, null);
                    }
                }
                return table;
            } catch (Exception ex) {
                throw ex;
            } finally {
                if (reader != null) reader.Close();
            }
        }
    }
}
