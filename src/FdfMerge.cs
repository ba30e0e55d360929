/*
 * Both overloads fill the AcroForm fields of a PDF given as bytes, either from FDF data or from a
 * name-to-value table, then flatten the form and return the new PDF as bytes. Each opens a
 * PdfReader over the source and stamps it into an in-memory stream. In finally it closes the
 * readers and the stream once the bytes are taken.
 */
using System;
using System.Collections;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace com.peldero {
    /// <summary>
    /// fdf文件是表单填充数据，即通过fdf填充pdf中表单字段
    /// </summary>
    public class FdfMerge {
        /// <summary>
        /// 填充pdf
        /// </summary>
        /// <param name="pdf">pdf源文件</param>
        /// <param name="fdf">fdf文件</param>
        /// <returns></returns>
        public static byte[] doMerge(byte[] pdf, byte[] fdf) {
            PdfReader reader = null;
            MemoryStream os = new MemoryStream();
            FdfReader fdfreader = null;
            try {
                fdfreader = new FdfReader(fdf);
                reader = new PdfReader(pdf);
                PdfStamper stamper = new PdfStamper(reader, os);
                // This keeps stamper.Close from closing os, so ToArray can still read the finished
                // PDF.
                stamper.Writer.CloseStream = false;
                AcroFields form = stamper.AcroFields;
                // Fields named in the FDF are copied into the form, and form fields absent from it
                // keep their values.
                form.SetFields(fdfreader);
                // Flattening turns the field values into plain page content, so the result has no
                // editable fields left.
                stamper.FormFlattening = true;
                // Close writes the output, so it must come before ToArray or os would hold an
                // incomplete file.
                stamper.Close();
                return os.ToArray();
            } catch (Exception ex) {
                throw ex;
            } finally {
                if (fdfreader != null) fdfreader.Close();
                if (reader != null) reader.Close();
                if (os != null) os.Close();
            }
        }
        /// <summary>
        /// 填充pdf
        /// </summary>
        /// <param name="pdf">pdf源文件</param>
        /// <param name="fields">表单字段名称和值</param>
        /// <returns></returns>
        public static byte[] doMerge(byte[] pdf, Hashtable fields) {
            // Each value is written with ToString; a field left null in the table is not filled and
            // keeps what the form holds.
            PdfReader reader = null;
            MemoryStream os = new MemoryStream();
            try {
                reader = new PdfReader(pdf);
                PdfStamper stamper = new PdfStamper(reader, os);
                stamper.Writer.CloseStream = false;
                AcroFields form = stamper.AcroFields;
                foreach (string key in fields.Keys) {
                    if (fields[key] == null) continue;
                    form.SetField(key, fields[key].ToString());
                }
                stamper.FormFlattening = true;
                stamper.Close();
                return os.ToArray();
            } catch (Exception ex) {
                throw ex;
            } finally {
                if (reader != null) reader.Close();
                if (os != null) os.Close();
            }
        }
    }
}
