/*
 * Fits an image into a rectangle given by an identifier string, keeping the image's aspect ratio,
 * then aligns it inside that rectangle. The positioned and sized Image is exposed by _Logo, and
 * PdfPageEvents adds it to each page.
 */
using System;
using System.Collections.Generic;
using iTextSharp.text;
using System.Diagnostics;

namespace com.peldero {
    public class Logo {
        private iTextSharp.text.Image img;
        public Logo(string id, byte[] data, float imagewidth, float imageheight) {
            //要把此标识符转换为数组(x,(y),w,h,t
            id = id.Remove(0, "logox".Length);
            id = id.Replace("y", " ").Replace("w", " ").Replace("h", " ").Replace("O", " ").Replace("o", " ");
            string[] xywht = id.Split(' ');
            float x = float.Parse(xywht[0]);
            float y = float.Parse(xywht[1]);
            float w = float.Parse(xywht[2]);
            float h = float.Parse(xywht[3]);

            // orgW and orgH keep the field size for alignment once w and h shrink to the scaled
            // image. When image and field are both square, scaling is skipped and the image fills
            // the field.
            float orgW = w;
            float orgH = h;
            float tmpW = 0;
            float tmpH = 0;

            Debug.WriteLine(string.Format("x:{0}y:{1}w:{2}h{3}", x, y, w, h));

            float multi = 0;

            //对图片缩放的算法就是根据图片和该域的大小，计算出一个中间值multi,能作为图大和小元素重新设置大小的依据

            if (imagewidth != imageheight || w != h) {
                //第一次，按比例缩放
                if (imagewidth >= imageheight) {//水平长
                    // Example: a 200 by 100 image in a 100 by 100 field gives multi 2 and a 100 by
                    // 50 image, which fits, so there is no second pass.
                    multi = imagewidth / w;
                    tmpW = w;
                    tmpH = imageheight / multi;
                    if (tmpH > h) {//纵向长度超出该域的高，则按纵向再缩小
                        multi = tmpH / h;
                        tmpH = h;
                        tmpW = w / multi;
                    }
                } else {
                    if (imageheight > imagewidth) {//垂直长
                        multi = imageheight / h;
                        tmpW = imagewidth / multi;
                        tmpH = h;
                        if (tmpW > w) {//横向长度超出该域的宽，则按横向再缩小
                            multi = tmpW / w;
                            tmpW = w;
                            tmpH = h / multi;
                        }
                    }
                }
                w = tmpW;
                h = tmpH;
            }
            //此时，域的位置仍在左下角，图片当前属于该域的左下部分，接下来是对位置进行调整
            //从identity的编号（长度5）可判断，用户可以调整图片对齐的位置（9宫格中的） 
            if (xywht.Length == 5) {
                // The fifth part needs at least two letters, and case is ignored. For the first, r
                // or c shifts the image right or to the centre, and anything else keeps it left.
                // For the second, t or c shifts it up or to the middle, and anything else keeps it
                // at the bottom.
                string hAlign = xywht[4].Substring(0, 1);
                string vAlign = xywht[4].Substring(1, 1);
                //图片是宽度对齐
                if (hAlign.ToLower() == "r") {
                    x = x + orgW - w;
                } else if (hAlign.ToLower() == "c") {
                    x += (orgW - w) / 2;
                }

                //图片是纵向对齐
                if (vAlign.ToLower() == "t") {
                    y = y + orgH - h;
                } else if (vAlign.ToLower() == "c") {
                    y += (orgH - h) / 2;
                }
            } else {//默认为右上角
                // With no alignment part, the 100 by 50 example moves up by 50 and right by 0,
                // filling the top of the field.
                x = x + orgW - w;
                y = y + orgH - h;
            }
            img = iTextSharp.text.Image.GetInstance(data);
            img.SetAbsolutePosition(x, y);
            img.ScaleAbsoluteWidth(w);
            img.ScaleAbsoluteHeight(h);
        }

        public iTextSharp.text.Image _Logo {
            get { return img; }
        }
    }
}
