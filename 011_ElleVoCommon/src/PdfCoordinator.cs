/*
 * Opens PDF documents at a requested page in the program Windows associates with .pdf files, and
 * finds report PDFs by name prefix under Reports in the current working directory. The viewer path
 * is read from the registry on first use and cached in pdfViewerPath; a failed lookup leaves it
 * empty, so it is retried on each later call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace ElleVo.Common
{
    /// <summary>
    /// PdfCoordinator is a singleton that opens PDF documents in the
    /// registered PDF viewer
    /// </summary>
    public class PdfCoordinator
    {
        public static PdfCoordinator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The /A argument passes an open action naming the page. With pageNum 3 and file
        /// C:\r\a.pdf this yields /A "page=3=OpenActions" "C:\r\a.pdf"; the quotes keep paths with
        /// spaces whole.
        /// </summary>
        private const string PdfOpenFileTemplate = "/A \"page={0}=OpenActions\" \"{1}\"";

        private string pdfViewerPath;
        private string PdfViewerPath
        {
            get
            {
                if (string.IsNullOrEmpty(pdfViewerPath))
                {
                    // The default value of HKEY_CLASSES_ROOT\.pdf names the file type whose open
                    // command is read next; the as-casts turn a missing or non-string value into
                    // null.
                    object result = Registry.GetValue(string.Format(@"HKEY_CLASSES_ROOT\{0}", ".pdf"), string.Empty, string.Empty);
                    string extensionName = result as string;
                    if (!string.IsNullOrEmpty(extensionName))
                    {
                        result = Registry.GetValue(string.Format(@"HKEY_CLASSES_ROOT\{0}\shell\open\command", extensionName), string.Empty, string.Empty);
                        string command = result as string;
                        if (!string.IsNullOrEmpty(command))
                        {
                            // Splitting on quotes takes the executable from a quoted command such
                            // as "C:\x\v.exe" "%1"; an unquoted command is cut after its .exe so
                            // that the arguments are dropped.
                            var tokens = command.Split(new[] {'"'}, StringSplitOptions.RemoveEmptyEntries);
                            if (tokens.Count() > 0)
                            {
                                pdfViewerPath = tokens[0];
                                // For an unquoted command C:\x\v.exe %1 the index is 6, so
                                // Substring(0, 10) keeps C:\x\v.exe; when no .exe is found the
                                // whole token is kept.
                                int exeEnd = pdfViewerPath.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                                if (!command.TrimStart().StartsWith("\"") && exeEnd >= 0)
                                {
                                    pdfViewerPath = pdfViewerPath.Substring(0, exeEnd + 4).Trim();
                                }
                            }
                        }
                    }
                }
                return pdfViewerPath;
            }
        }

        /// <summary>
        /// Shows an error box and starts nothing when no viewer is found; otherwise it launches the
        /// viewer without waiting for it to exit.
        /// </summary>
        public void SetPdfFile(string pdfFileName, int pageNum)
        {
            string pdfViewerPath = PdfViewerPath;
            if (string.IsNullOrEmpty(pdfViewerPath))
            {
                MessageBox.Show("PDF viewer not found.\n Please install a PDF viewer to view the document.", "PDF Viewer Error", MessageBoxButton.OK);
                return;
            }
            var process = new Process
            {
                StartInfo =
                {
                    FileName  = pdfViewerPath,
                    Arguments = string.Format(PdfOpenFileTemplate, pageNum, pdfFileName)
                }
            };
            process.Start();
        }

        /// <summary>
        /// Returns null when partialName is empty, the folder does not exist or no file matches;
        /// the extension test ignores case but the prefix test does not, and with several matches
        /// the first one GetFiles lists wins.
        /// </summary>
        public static string GetFullDocumentName(string subDirectory, string partialName)
        {
            if (partialName == string.Empty)
            {
                return null;
            }

            string fullName = null;
            string folderName = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "Reports"), subDirectory);
            if (Directory.Exists(folderName))
            {
                fullName = Directory.GetFiles(folderName).Where(file => Path.GetExtension(file).ToLower() == ".pdf"
                                                                             && Path.GetFileName(file).StartsWith(partialName))
                                                           .FirstOrDefault();
            }
            return fullName;
        }
        #region Fields

        /// <summary>
        /// Created once by the static initializer, so Instance always returns this same object.
        /// </summary>
        private static PdfCoordinator instance = new PdfCoordinator(); //singleton

        #endregion // Fields
    }
}
