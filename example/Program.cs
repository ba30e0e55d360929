using System;
using System.Collections;
using System.IO;
using com.peldero;

// 示例: example <form.pdf> <out.pdf> (name=value ... | data.fdf)
// Lists the form's fields, fills and flattens the form, then adds a header and a footer.
byte[] pdf = File.ReadAllBytes(args[0]);
Hashtable fields = FormUtils.ParserForm(pdf);
foreach (string name in fields.Keys) Console.WriteLine(name);
byte[] filled;
if (args.Length > 2 && args[2].EndsWith(".fdf")) {
    filled = FdfMerge.doMerge(pdf, File.ReadAllBytes(args[2]));
} else {
    for (int i = 2; i < args.Length; i++) {
        string[] pair = args[i].Split('=', 2);
        fields[pair[0]] = pair[1];
    }
    filled = FdfMerge.doMerge(pdf, fields);
}
File.WriteAllBytes(args[1], Watermark.AddHeaderFooter(filled, "Filled form", "Made from " + Path.GetFileName(args[0]), null));
