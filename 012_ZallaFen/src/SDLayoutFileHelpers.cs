/*
 * Finds the layout XML files in a directory that belong to the same form and control as a given
 * file or control. Each lookup builds an SDXmlLayoutFile to parse or compose a file name, then
 * Search4Files narrows Directory.GetFiles with a search pattern. It parses every candidate name in
 * turn and keeps the files whose parsed form and control names equal the requested ones.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace ZallaFen
{
    public class SDLayoutFileHelpers
    {
        public static string GetFormFromFile(string sXmlPath)
        {
            SDXmlLayoutFile of = new SDXmlLayoutFile(sXmlPath);
            return of.FormName;
        }

        public static SDLayoutType GetLayoutTypeFromFile(string sXmlPath)
        {
            SDXmlLayoutFile of = new SDXmlLayoutFile(sXmlPath);
            return of.LayoutType;
        }

        /// <summary>
        /// Returns null for a null or empty path; otherwise it returns a list, which may be empty.
        /// The directory is taken from the given file's own path.
        /// </summary>
        public static List<string> GetAllFilesForControl(string sXmlPath)
        {
            List<string> lsFound = null;

            if (!string.IsNullOrEmpty(sXmlPath))
            {
                SDXmlLayoutFile of = new SDXmlLayoutFile(sXmlPath);
                string sDirectory = Routines.FilePath(sXmlPath);
                lsFound = Search4Files(sDirectory, of.FormName, of.ControlName, sXmlPath, of.ControlIndex);
            }
            return lsFound;
        }

        /// <summary>
        /// No parsing happens here, so any name containing the form name followed by an underscore
        /// matches. For example, "frmA" gives "*frmA_*.xml", which also matches "xfrmA_1.xml". An
        /// empty directory argument yields an empty list.
        /// </summary>
        public static List<string> GetAllFilesForForm(string sDirectory, string sFormName)
        {
            List<string> lsFound = new List<string>();

            if (!string.IsNullOrEmpty(sDirectory))
            {
                string sPattern = "*" + sFormName + "_*.xml";
                string[] sFiles = System.IO.Directory.GetFiles(sDirectory, sPattern, SearchOption.TopDirectoryOnly);
                for (int i = 0; i < sFiles.Length; i++)
                {
                    lsFound.Add(sFiles[i]);
                }
            }
            return lsFound;
        }

        public static List<string> GetAllFilesForControl(Control ctlX, string sDirectory)
        {
            return GetAllFilesForControl(ctlX, sDirectory, "");
        }

        /// <summary>
        /// The control must sit on a form, because FindForm().Name is read. The user part is left
        /// empty, and the composed FilePath is passed on so Search4Files can parse it back into a
        /// search pattern.
        /// </summary>
        public static List<string> GetAllFilesForControl(Control ctlX, string sDirectory, string sControlIndex)
        {
            List<string> lsFound = null;

            if (!string.IsNullOrEmpty(sDirectory))
            {
                SDXmlLayoutFile of = new SDXmlLayoutFile(sDirectory, ctlX.FindForm().Name, ctlX.Name, "", sControlIndex);
                lsFound = Search4Files(sDirectory, of.FormName, of.ControlName, of.FilePath, sControlIndex);
            }
            return lsFound;
        }

        /// <summary>
        /// The form and control comparisons use ==, so they are ordinal and case-sensitive.
        /// </summary>
        private static List<string> Search4Files(string sDirectory, string sFormName, string sControlName, string sDefaultFilename = "", string sControlIndex = "", string sGridType = "")
        {
            List<string> lsFound = new List<string>();
            string sPattern = "*.xml";

            // Pattern choice: "*.xml" by default. If the default file name parses to a form name,
            // its own pattern is used. Otherwise the text before the first underscore is used,
            // e.g. "abc_def" gives "abc*.xml".
            if (!string.IsNullOrEmpty(sDefaultFilename))
            {
                SDXmlLayoutFile of = new SDXmlLayoutFile(sDefaultFilename);
                if (!string.IsNullOrEmpty(of.FormName))
                {
                    sPattern = of.SearchPattern;
                }
                else
                {
                    string[] sFileParts;
                    string sFileName = Routines.FileName(sDefaultFilename, false);
                    if (sFileName.Contains("_"))
                    {
                        sFileParts = sFileName.Split('_');
                        sPattern = sFileParts[0] + "*.xml";
                    }
                }
            }

            string[] sFiles = Directory.GetFiles(sDirectory, sPattern, SearchOption.TopDirectoryOnly);
            for (int i = 0; i < sFiles.Length; i++)
            {
                SDXmlLayoutFile of = new SDXmlLayoutFile(sFiles[i]);
                // Candidates whose names do not parse have empty form and control names, so they
                // match only an empty request.
                if (sFormName == of.FormName && sControlName == of.ControlName)
                {
                    lsFound.Add(sFiles[i]);
                }
            }
            return lsFound;
        }
    }
}
