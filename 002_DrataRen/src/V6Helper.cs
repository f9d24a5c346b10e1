/*
 * Rebuilds a Word document from base64 content stored in a page's custom data. The open
 * placeholder is closed unsaved and its file deleted, and the decoded bytes are written under a
 * free name beside it, or in the temp folder if that write fails. The file is then opened in Word
 * and tagged with the server and document URLs; a legacy .doc is also converted to .docx and
 * reopened.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.IO;
using NordeVan.Tools;

namespace DrataRen
{
    public static class V6Helper
    {
        public static void ExtractV6Document(WordPage page)
        {
            // The URLs and file path are read here because the page's document is closed further
            // down.
            string documentUrl = page.CustomData.documentUrl;
            string serverUrl = page.CustomData.serverUrl;
            string storedBinaryPath = page.Doc.FullName;
            byte[] binaryData = Convert.FromBase64String(page.CustomData.docContent);
            if (binaryData == null)
            {
                // Cannot find document
                page.Doc.Close(WdSaveOptions.wdDoNotSaveChanges);
                DocumentHelper.TryDeleteFile(storedBinaryPath);
                return;
            }
            // The placeholder is closed without saving and its file deleted before the bytes are
            // written, so its name can be reused.
            page.Doc.Close(WdSaveOptions.wdDoNotSaveChanges);
            DocumentHelper.TryDeleteFile(storedBinaryPath);
            string extension = ".doc";
            // Content starting with the ZIP signature "PK\x03\x04" is a .docx package; anything
            // else is treated as a binary .doc.
            if (binaryData.Length >= 4 && binaryData[0] == 0x50 && binaryData[1] == 0x4b && binaryData[2] == 0x03 && binaryData[3] == 0x04)
                extension = ".docx";
            // binary data extraction
            string binaryFilePath = storedBinaryPath;
            // At most two attempts: the first in the placeholder's folder, the second in the temp
            // folder; a successful write sets tries to 2 to end the loop.
            for (int tries = 0; tries < 2; )
            {
                FileInfo info = new FileInfo(storedBinaryPath);
                binaryFilePath = Path.ChangeExtension(storedBinaryPath, extension);
                int index = 0;
                // Appends " (1)", " (2)" and so on until the name, with the content's extension, is
                // unused, so an existing file is never overwritten.
                while (File.Exists(binaryFilePath))
                {
                    index++;
                    // For C:\x\a.tmp and .docx this gives C:\x\a (1).docx, then C:\x\a (2).docx.
                    binaryFilePath = info.Directory.FullName + "\\" + Path.GetFileNameWithoutExtension(info.Name) + " (" + index.ToString() + ")" + extension;
                }
                tries++;
                try
                {
                    using (FileStream stream = new FileStream(binaryFilePath, FileMode.Create))
                    {
                        using (BinaryWriter writer = new BinaryWriter(stream))
                        {
                            writer.Write(binaryData);
                            writer.Close();
                            tries = 2;
                        }
                    }
                }
                // Permissions exception: after the temp folder also failed, the user is told and
                // no file is opened.
                catch(Exception ex)
                {
                    if (tries == 2)
                    {
                        MessageHelper.ShowError(ex.Message);
                        return;
                    }
                    // The retry keeps the same file name and recomputes the free name inside the
                    // temp folder.
                    storedBinaryPath = Path.Combine(Path.GetTempPath(), info.Name);
                }
            }
            Document doc = Globals.ThisAddIn.Application.Documents.Open(binaryFilePath);
            if (doc == null)
                return;
            WordPage newPage = Globals.ThisAddIn.GetWordPage(doc);
            if (newPage == null)
                return;
            // The URLs captured earlier are attached to the reopened document's custom data, since
            // the original page is gone.
            newPage.CustomData.InitializeV6Doc(serverUrl, documentUrl);
            if (extension == ".docx")
            {
                doc.Save();
                return;
            }

            storedBinaryPath = binaryFilePath;
            // A .doc file is saved again as .docx; an underscore in front of the file name avoids
            // overwriting an existing file.
            binaryFilePath = Path.ChangeExtension(binaryFilePath, ".docx");
            while (File.Exists(binaryFilePath))
            {
                // Underscores stack until the name is unused, for example a.docx, then _a.docx,
                // then __a.docx.
                binaryFilePath = Path.Combine(Path.GetDirectoryName(binaryFilePath), "_" + Path.GetFileName(binaryFilePath));
            }
            doc.SaveAs2(binaryFilePath, WdSaveFormat.wdFormatDocumentDefault);
            doc.Close();
            // The intermediate .doc is deleted once the .docx copy exists, and the converted file
            // is opened in its place.
            DocumentHelper.TryDeleteFile(storedBinaryPath);
            Globals.ThisAddIn.Application.Documents.Open(binaryFilePath);
        }
    }
}
