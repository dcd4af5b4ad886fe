/*
 * Maps between a layout file name and its parts (layout type, control name, form name, user id,
 * control index, grid type) and a glob pattern for related files. The path constructor parses the
 * name: it needs a ".xml" ending and at least two underscores. It classifies the file by prefix,
 * then fills the user id, control name and form name in that order. GetFormName relies on the user
 * id and control name already being set. The part constructors compose a path and pattern through
 * InitFromStrings, and every value is read-only after construction.
 */
using System;

namespace ZallaFen
{
    public class SDXmlLayoutFile
    {
        #region Members
        /// <summary>
        /// The split parts and the underscore count (parts minus one) are shared by GetUserId,
        /// GetControlName and GetFormName.
        /// </summary>
        private string[] msFileParts;
        private int miUnderlineCount;
        private string msFilePath = "";
        private string msFileName = "";
        private string msUserId = "";
        private string msControlName = "";
        private string msControlIndex = "";
        private string msSearchPattern = "";
        private string msGridType = "";
        private string msFormName = "";
        /// <summary>
        /// Stays Unknown when no prefix rule matches. In that case the user id, control name and
        /// form name remain empty.
        /// </summary>
        private SDLayoutType type = SDLayoutType.LayoutTypeUnknown;
        #endregion

        #region Constructor
        public SDXmlLayoutFile(string sPath)
        {
            msFilePath = sPath;
            // EndsWith(".xml") is case-sensitive, so a name ending in ".XML" is not parsed at all.
            if (!string.IsNullOrEmpty(msFilePath) && msFilePath.EndsWith(".xml"))
            {
                msFileName = Routines.FileName(msFilePath, true);
                msFileParts = msFileName.Split('_');
                miUnderlineCount = msFileParts.Length - 1;
                // For example, "grdA_frmB_u.xml" splits into three parts, giving a count of 2, so
                // it is parsed. "grdA_u.xml" has a count of 1, so only FilePath and FileName are
                // set.
                if (miUnderlineCount > 1)
                {
                    type = GetLayoutType();
                    msUserId = GetUserId();
                    msControlName = GetControlName();
                    msFormName = GetFormName();
                }
            }
        }

        public SDXmlLayoutFile(string sDirectory, string sFormName, string sControlName, string sUser)
        {
            msUserId = sUser;
            msControlName = sControlName;
            msFormName = sFormName;
            InitFromStrings(sDirectory);
        }

        public SDXmlLayoutFile(string sDirectory, string sFormName, string sControlName, string sUser, string sControlIndex)
        {
            msUserId = sUser;
            msControlName = sControlName;
            msFormName = sFormName;
            msControlIndex = sControlIndex;
            InitFromStrings(sDirectory);
        }

        public SDXmlLayoutFile(string sDirectory, string sFormName, string sControlName, string sUser, string sControlIndex, string sGridType)
        {
            msUserId = sUser;
            msControlName = sControlName;
            msFormName = sFormName;
            msControlIndex = sControlIndex;
            msGridType = sGridType;
            InitFromStrings(sDirectory);
        }
        #endregion

        #region Public Properties

        public SDLayoutType LayoutType
        {
            get
            {
                return type;
            }
        }

        public string UserId
        {
            get
            {
                return msUserId;
            }
        }

        public string ControlName
        {
            get
            {
                return msControlName;
            }
        }

        public string ControlIndex
        {
            get
            {
                return msControlIndex;
            }
        }

        public string GridType
        {
            get
            {
                return msGridType;
            }
        }

        public string FileName
        {
            get
            {
                return msFileName;
            }
        }

        public string SearchPattern
        {
            get
            {
                return msSearchPattern;
            }
        }

        public string FilePath
        {
            get
            {
                return msFilePath;
            }
        }

        public string FormName
        {
            get
            {
                return msFormName;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Control names are tested case-insensitively. A "grd" or "grid" prefix is checked first,
        /// so "grdLayoutControl1" counts as a grid. For example, control "grdA", form "frmB" and
        /// user "u" give grdA_frmB_u.xml with the pattern "grdA_*frmB*.xml". Adding index "2" gives
        /// grdA_2_frmB_u.xml with the pattern "grdA_2_frmB*.xml".
        /// </summary>
        private void InitFromStrings(string sDirectory)
        {
            string sDir = Routines.AddSlashToPath(sDirectory, true);
            string sControlNameLower = msControlName.ToLower();

            if (sControlNameLower.StartsWith("grd") || sControlNameLower.StartsWith("grid"))
            {
                type = SDLayoutType.LayoutTypeGrid;
                if (string.IsNullOrEmpty(msControlIndex))
                {
                    if (string.IsNullOrEmpty(msGridType))
                    {
                        msFilePath = sDir + msControlName + "_" + msFormName + "_" + msUserId + ".xml";
                    }
                    else
                    {
                        msFilePath = sDir + msControlName + "_" + msGridType + "_" + msFormName + "_" + msUserId + ".xml";
                    }
                    msSearchPattern = msControlName + "_*" + msFormName + "*.xml";
                }
                else
                {
                    if (string.IsNullOrEmpty(msGridType))
                    {
                        msFilePath = sDir + msControlName + "_" + msControlIndex + "_" + msFormName + "_" + msUserId + ".xml";
                    }
                    else
                    {
                        msFilePath = sDir + msControlName + "_" + msGridType + "_" + msControlIndex + "_" + msFormName + "_" + msUserId + ".xml";
                    }
                    // A grid type, when given, sits between the control name and the index, e.g. grdX_Card_2_frmA*.xml.
                    msSearchPattern = msControlName + "_" + (string.IsNullOrEmpty(msGridType) ? "" : msGridType + "_") + msControlIndex + "_" + msFormName + "*.xml";
                }
            }
            else if (sControlNameLower.Contains("layoutcontrol"))
            {
                type = SDLayoutType.LayoutTypeControl;
                msFilePath = sDir + msControlName + "_" + msFormName + "_" + msUserId + ".xml";
                msSearchPattern = msControlName + "_" + msFormName + "*.xml";
            }
            else if (sControlNameLower.Contains("barmanager"))
            {
                type = SDLayoutType.LayoutTypeBar;
                // Bar files put the form first and the control last, e.g. frmB_u_barManager1.xml
                // with the pattern "frmB*_barManager1.xml".
                msFilePath = sDir + msFormName + "_" + msUserId + "_" + msControlName + ".xml";
                msSearchPattern = msFormName + "*_" + msControlName + ".xml";
            }
            // For a control name that matches no rule, the path and pattern stay empty and the
            // parts array stays null.
            if (!string.IsNullOrEmpty(msFilePath))
            {
                msFileName = Routines.FileName(msFilePath, true);
                msFileParts = msFileName.Split('_');
                miUnderlineCount = msFileParts.Length - 1;
            }
        }

        /// <summary>
        /// Used only after GetLayoutType has set the type. Grid and layout-control files take the
        /// last part, e.g. [grdA, frmB, u.xml] gives "u". Bar files yield a user only with exactly
        /// two underscores, e.g. frmB_u_barManager1.xml gives "u".
        /// </summary>
        private string GetUserId()
        {
            string sUserId = "";
            switch (type)
            {
                case SDLayoutType.LayoutTypeGrid:
                case SDLayoutType.LayoutTypeControl:
                    //EntwurfSuche hat als Formname frmDocsSearching und sUser_ am Ende, deshalb unterscheiden
                    if (msFileParts[1] == "frmDocsSearching")
                    {
                        sUserId = msFileParts[miUnderlineCount - 1].Replace(".xml", "");
                    }
                    else
                    {
                        sUserId = msFileParts[miUnderlineCount].Replace(".xml", "");
                    }
                    break;

                case SDLayoutType.LayoutTypeBar:
                    if (miUnderlineCount == 2)
                    {
                        sUserId = msFileParts[1];
                    }
                    break;
            }
            return sUserId;
        }

        /// <summary>
        /// Grid and layout-control names start with the control name. Bar names end with it, so the
        /// ".xml" is stripped there.
        /// </summary>
        private string GetControlName()
        {
            string sControlName = "";

            switch (type)
            {
                case SDLayoutType.LayoutTypeGrid:
                case SDLayoutType.LayoutTypeControl:
                    sControlName = msFileParts[0];
                    break;

                case SDLayoutType.LayoutTypeBar:
                    sControlName = msFileParts[miUnderlineCount].Replace(".xml", "");
                    break;
            }
            return sControlName;
        }

        private SDLayoutType GetLayoutType()
        {
            SDLayoutType type = SDLayoutType.LayoutTypeUnknown;
            string sFileNameLower = Routines.FileName(msFileName, false).ToLower();

            // A "frm" prefix marks a bar file, because only bar names put the form first.
            if (sFileNameLower.StartsWith("frm"))
            {
                type = SDLayoutType.LayoutTypeBar;
            }
            else if (sFileNameLower.StartsWith("grd") || sFileNameLower.StartsWith("grid"))
            {
                type = SDLayoutType.LayoutTypeGrid;
            }
            else if (sFileNameLower.Contains("layoutcontrol"))
            {
                type = SDLayoutType.LayoutTypeControl;
            }
            return type;
        }

        /// <summary>
        /// The form name is cut out by length: the "control_" prefix (plus "card_" or "layout_" for
        /// grids) is skipped, and the user id plus 5 characters for "_" and ".xml" is dropped from
        /// the end. A name too short for these lengths makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetFormName()
        {
            string sFormName = "";
            string sFileNameLower = Routines.FileName(msFileName, false).ToLower();

            switch (type)
            {
                case SDLayoutType.LayoutTypeGrid:
                    // The card and layout checks run on the lowercased name, but the prefix length
                    // matches the original name, so Substring still cuts at the right place.
                    string sASCLayout = msControlName + "_";
                    if (sFileNameLower.Contains("_card_"))
                    {
                        sASCLayout = sASCLayout + "card_";
                        msGridType = "Card";
                    }
                    if (sFileNameLower.Contains("_layout_"))
                    {
                        sASCLayout = sASCLayout + "layout_";
                        msGridType = "Layout";
                    }
                    // For example, "grdA_2_frmB_u.xml" is 17 characters long with a prefix of 5
                    // and a user of 1, so Substring(5, 17 - 11) gives "2_frmB".
                    sFormName = msFileName.Substring(sASCLayout.Length, msFileName.Length - (sASCLayout.Length + msUserId.Length + 5));
                    if (sFormName.Contains("_"))
                    {
                        string[] sParts;
                        string sGridFormName = "";
                        sParts = sFormName.Split('_');

                        // Parts that DataHandler.IsNumeric rejects are rejoined with "_", so form
                        // names that contain underscores survive. A numeric part becomes the
                        // control index, and the last one wins. "2_frmB" gives index "2" and form
                        // "frmB".
                        for (int i = 0; i < sParts.Length; i++)
                        {
                            if (!DataHandler.IsNumeric(sParts[i]))
                            {
                                if (!string.IsNullOrEmpty(sGridFormName))
                                {
                                    sGridFormName = sGridFormName + "_";
                                }
                                sGridFormName = sGridFormName + sParts[i];
                            }
                            else
                            {
                                msControlIndex = sParts[i];
                            }
                        }
                        if (!string.IsNullOrEmpty(sGridFormName))
                        {
                            sFormName = sGridFormName;
                        }
                    }
                    // The pattern reuses the original-case prefix, e.g. "grdA_" + "2_" +
                    // "frmB*.xml". This matches what InitFromStrings composes for the same parts.
                    if (string.IsNullOrEmpty(msControlIndex))
                    {
                        msSearchPattern = msFileName.Substring(0, sASCLayout.Length) + sFormName + "*.xml";
                    }
                    else
                    {
                        msSearchPattern = msFileName.Substring(0, sASCLayout.Length) + msControlIndex + "_" + sFormName + "*.xml";
                    }
                    break;

                case SDLayoutType.LayoutTypeControl:
                    string sLayoutControl = msControlName + "_";
                    // For example, "layoutControl1_frmMain_u1.xml" is 29 characters: 29 - (15 + 2
                    // + 5) = 7 characters from index 15, which gives "frmMain".
                    sFormName = msFileName.Substring(sLayoutControl.Length, msFileName.Length - (sLayoutControl.Length + msUserId.Length + 5));
                    msSearchPattern = msControlName + "_" + sFormName + "*.xml";
                    break;

                case SDLayoutType.LayoutTypeBar:
                    // The bar form name is simply the first part, before the user id and the
                    // control name.
                    sFormName = msFileParts[0];
                    msSearchPattern = sFormName + "*_" + msControlName + ".xml";
                    break;
            }
            return sFormName;
        }
        #endregion
    }
}
