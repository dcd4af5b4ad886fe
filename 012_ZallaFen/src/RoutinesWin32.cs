using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ZallaFen
{
    /// <summary>Operating-system routines: registry values, owner windows, the machine's address, web client set-up.</summary>
    public static class RoutinesWin32
    {
        /// <summary>Reads values from the registry.</summary>
        public static class Registry
        {
            /// <summary>A value of a key below the root ("" where the key or value is missing).</summary>
            public static string GetValueFromRegistry(Microsoft.Win32.RegistryKey root, string subKey, string valueName)
            {
                try
                {
                    using (Microsoft.Win32.RegistryKey key = root.OpenSubKey(subKey))
                    {
                        object value = key == null ? null : key.GetValue(valueName);
                        return value == null ? "" : value.ToString();
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }

            /// <summary>A value of a key below HKEY_CURRENT_USER\Software.</summary>
            public static string GetValueFromRegistry(string subKey, string valueName)
            {
                return GetValueFromRegistry(Microsoft.Win32.Registry.CurrentUser, @"Software\" + subKey, valueName);
            }
        }

        /// <summary>Facts of the operating system.</summary>
        public static class OSInfo
        {
            /// <summary>64 on a 64-bit system, else 32.</summary>
            public static int Bits
            {
                get { return Environment.Is64BitOperatingSystem ? 64 : 32; }
            }
        }

        /// <summary>A window handle as dialog owner.</summary>
        public class WindowWrapper : IWin32Window
        {
            private readonly IntPtr mHandle;

            public WindowWrapper(IntPtr handle)
            {
                mHandle = handle;
            }

            public IntPtr Handle
            {
                get { return mHandle; }
            }
        }

        /// <summary>A form of this program, found by its handle.</summary>
        public class Window
        {
            private readonly Form mForm;

            public Window(IntPtr handle)
            {
                mForm = Control.FromHandle(handle) as Form;
            }

            /// <summary>True when the window is the active one.</summary>
            public bool IsTopMostWindow
            {
                get { return mForm != null && Form.ActiveForm == mForm; }
            }

            /// <summary>True when the window of the handle is the active form of this program.</summary>
            public static bool IsForegroundWindow(IntPtr handle)
            {
                Form form = Form.ActiveForm;
                return form != null && form.Handle == handle;
            }

            /// <summary>Brings the window to the front and activates it.</summary>
            public void Activate()
            {
                if (mForm == null) return;
                if (mForm.WindowState == FormWindowState.Minimized) mForm.WindowState = FormWindowState.Normal;
                mForm.BringToFront();
                mForm.Activate();
            }
        }

        /// <summary>The machine's first IPv4 address ("" where it has none).</summary>
        public static string IPAddress
        {
            get
            {
                try
                {
                    System.Net.IPAddress address = Dns.GetHostAddresses(Dns.GetHostName())
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                    return address == null ? "" : address.ToString();
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        /// <summary>Lets web clients use TLS 1.2, which the https services ask for.</summary>
        public static void PrepareWebClientForSSL()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }
}
