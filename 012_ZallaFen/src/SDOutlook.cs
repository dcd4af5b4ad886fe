/*
 * Gets an Outlook application COM object by late binding. It attaches to a running instance when
 * an OUTLOOK process exists, or otherwise creates one from the ProgID. The object is then driven
 * through reflection to open a mail item by entry ID from a default folder. Exceptions in either
 * method are passed to ExHandlerFunctions.HandleException with the caller's OnEx mode.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZallaFen
{
    /// <summary>
    /// Class for retrieving existing connections or open new ones
    /// </summary>
    public static class SDOutlook
    {
        private const string OUTLOOK_PROCESSNAME = "OUTLOOK";
        private const string OUTLOOK_APPLICATIONNAME = "Outlook.Application";

        public static object GetApplication(ExHandler.enuExHandling OnEx)
        {
            object objApp = null;

            try
            {
                // GetActiveObject is called only when an OUTLOOK process is found. If it throws,
                // the catch handles the exception and no new instance is created, so null is
                // returned.
                if (Process.GetProcessesByName(OUTLOOK_PROCESSNAME).Length > 0)
                {
                    objApp = Marshal.GetActiveObject(OUTLOOK_APPLICATIONNAME);
                }

                if (objApp == null)
                {
                    // GetTypeFromProgID returns null when the ProgID is not registered.
                    // CreateInstance then throws ArgumentNullException, which the catch handles.
                    Type typeOutlook = Type.GetTypeFromProgID(OUTLOOK_APPLICATIONNAME);
                    objApp = Activator.CreateInstance(typeOutlook);
                }
            }
            catch (Exception ex)
            {
                ExHandlerFunctions.HandleException(ex, "SDOutlook", OnEx);
            }

            return objApp;
        }

        public static bool DisplayMessageById(string sIdEntry, RedemptionHelper.OlDefaultFolders oFolder, ExHandler.enuExHandling OnEx)
        {
            bool bResult = false;

            try
            {
                // A null application from GetApplication makes the next InvokeMember throw
                // NullReferenceException. That exception reaches the catch, so the method returns
                // false.
                object objApplication = GetApplication(OnEx);
                object objNamespace = objApplication.GetType().InvokeMember("GetNamespace", BindingFlags.InvokeMethod, null, objApplication, new object[] { "MAPI" });
                object objOlFolder = objNamespace.GetType().InvokeMember("GetDefaultFolder", BindingFlags.InvokeMethod, null, objNamespace, new object[] { oFolder });
                object objMail = objOlFolder.GetType().InvokeMember("GetItemFromID", BindingFlags.InvokeMethod, null, objOlFolder, new object[] { sIdEntry });
                // OptionalParamBinding lets Display be invoked with an empty argument array,
                // leaving its optional parameter to the default.
                objMail.GetType().InvokeMember("Display", BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding, null, objMail, new object[] { });
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objMail);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objOlFolder);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objNamespace);
                // bResult becomes true only after every call, including Quit, has succeeded. An
                // exception part way through skips the remaining releases.
                objApplication.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, objApplication, new object[] { });
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objApplication);

                bResult = true;
            }
            catch (Exception ex)
            {
                ExHandlerFunctions.HandleException(ex, "SDOutlook", OnEx);
            }
            return bResult;
        }
    }
}
