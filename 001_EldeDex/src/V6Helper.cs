namespace EldeDex
{
    using System;
    using System.IO;
    using Microsoft.Office.Interop.Excel;
    using NordeVan.Tools;

    /// <summary>
    /// Restores a document whose content arrives Base64-encoded in the workbook custom data,
    /// writing it beside the original file and reopening it in Excel.
    /// </summary>
    public static class V6Helper
    {
        public static void ExtractV6Document(SageWorkbook sageWorkbook)
        {
            string documentUrl = sageWorkbook.CustomData.documentUrl;
            string serverUrl = sageWorkbook.CustomData.serverUrl;
            string fullName = sageWorkbook.Workbook.FullName;

            // Convert.FromBase64String throws on malformed input rather than returning null, so a
            // bad payload leaves the placeholder workbook still open.
            var bytes = Convert.FromBase64String(sageWorkbook.CustomData.docContent);

            if (bytes == null)
            {
                sageWorkbook.Workbook.Close(XlSaveAction.xlDoNotSaveChanges);
                DocumentHelper.TryDeleteFile(fullName);
                return;
            }


            // The placeholder must be closed and deleted before writing so its path is free for
            // the restored content.
            sageWorkbook.Workbook.Close(XlSaveAction.xlDoNotSaveChanges);
            DocumentHelper.TryDeleteFile(fullName);

            // seek the file format from the first bytes
            string format = ".xls";
            // zip archive? OpenXml format 
            if (bytes.Length >= 4 && bytes[0] == 'P' && bytes[1] == 'K' && bytes[2] == 0x03 && bytes[3] == 0x04) format = ".xlsx";


            var nf = fullName;

            // write file
            int n = 0;
            // At most two attempts: the first beside the original, the second in the temp folder
            // once the first write has thrown.
            while (n < 2)
            {
                var fi = new FileInfo(fullName);
                nf = Path.ChangeExtension(fullName, format);
                int nLoop = 0;
                while (File.Exists(nf))
                {
                    nLoop++;
                    // For example "Report.xls" becomes "Report (1).xls": the name is looked for with
                    // the content's extension, so an existing file of that name is never overwritten.
                    nf = fi.Directory.FullName + "\\" + Path.GetFileNameWithoutExtension(fi.Name) + " (" + nLoop.ToString() + ")" + format;
                }

                n++;
                try
                {
                    using (var f = new System.IO.FileStream(nf, System.IO.FileMode.Create))
                    {
                        using (var writer = new System.IO.BinaryWriter(f))
                        {
                            writer.Write(bytes);
                            writer.Close();
                            n = 2;
                        }
                    }
                }
                catch (Exception e)
                {
                    // After the temp folder also failed, the user is told and no file is opened.
                    if (n == 2)
                    {
                        MessageHelper.ShowError(e.Message);
                        return;
                    }
                    fullName = Path.GetTempPath() + "\\" + fi.Name;

                }
            }


            // reopen it with Excel
            var wb = Globals.ThisAddIn.Application.Workbooks.Open(nf);
            if (wb == null) return;
            var sageWB = Globals.ThisAddIn.GetSageWorkbook(wb);
            if (sageWB == null) return;
            // The server and document URLs were read before the placeholder closed, so they are
            // carried over here.
            sageWB.CustomData.InitializeV6Doc(serverUrl, documentUrl);


            // Excel 365 sometime cannot repaint after opening a document, even if it is visible.
            // To revent this, we convert it if necessary

            if (format == ".xlsx")
            {
                wb.Save();
                return;
            }

            fullName = nf;
            nf = Path.ChangeExtension(nf, ".xlsx");
            // Prefixing underscores avoids overwriting an existing file of the same name.
            while (File.Exists(nf))
            {
                nf = Path.Combine(Path.GetDirectoryName(nf), "_" + Path.GetFileName(nf));
            }
            wb.ActiveSheet.Application.DisplayAlerts = false;

            wb.SaveAs(nf, XlFileFormat.xlOpenXMLWorkbook);
            wb.ActiveSheet.Application.DisplayAlerts = true;
            wb.Close();
            DocumentHelper.TryDeleteFile(fullName);
            wb = Globals.ThisAddIn.Application.Workbooks.Open(nf);
        }

    }
}
