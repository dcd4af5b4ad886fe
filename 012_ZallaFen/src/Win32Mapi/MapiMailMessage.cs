namespace Win32Mapi
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>A mail message for Simple MAPI: the recipient kinds and the interop layout of a recipient.</summary>
    public class MapiMailMessage
    {
        /// <summary>The MAPI recipient classes (MAPI_TO, MAPI_CC, MAPI_BCC).</summary>
        public enum RecipientType
        {
            To = 1,
            CC = 2,
            BCC = 3,
        }

        internal class MAPIHelperInterop
        {
            /// <summary>Simple MAPI's MapiRecipDesc.</summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public class MapiRecipDesc
            {
                public int reserved;
                public int recipClass;
                public string name;
                public string address;
                public int eIDSize;
                public IntPtr entryID;
            }
        }
    }

    /// <summary>A mail recipient: address, display name and kind.</summary>
    public class Recipient
    {
        public string Address;
        public string DisplayName;
        public MapiMailMessage.RecipientType RecipientType = MapiMailMessage.RecipientType.To;

        public Recipient(string address)
        {
            Address = address;
        }

        public Recipient(string address, string displayName) : this(address)
        {
            DisplayName = displayName;
        }

        public Recipient(string address, MapiMailMessage.RecipientType recipientType) : this(address)
        {
            RecipientType = recipientType;
        }

        public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType) : this(address, displayName)
        {
            RecipientType = recipientType;
        }

        /// <summary>The recipient as MapiRecipDesc; without a display name the address is its name.</summary>
        internal MapiMailMessage.MAPIHelperInterop.MapiRecipDesc GetInteropRepresentation()
        {
            MapiMailMessage.MAPIHelperInterop.MapiRecipDesc desc = new MapiMailMessage.MAPIHelperInterop.MapiRecipDesc();
            if (DisplayName == null)
            {
                desc.name = Address;
            }
            else
            {
                desc.name = DisplayName;
                desc.address = Address;
            }
            desc.recipClass = (int)RecipientType;
            return desc;
        }
    }
}
