using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace Redemption
{
	// Summary:
	//     Enumerates possible MailItem attachment types.
	[TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoAttachmentType")]
	public enum rdoAttachmentType
	{
		// Summary:
		//     Equals to the olByValue of Outlook.
		olByValue = 1,
		// Summary:
		//     Equals to the olByReference of Outlook.
		olByReference = 4,
		// Summary:
		//     Equals to the olEmbeddedItem of Outlook.
		olEmbeddedItem = 5,
		// Summary:
		//     Equals to an 'object linking and embedding' attachment. Outlook has
		//     no such constant. The object will be automatically embedded into the
		//     message.
		olOLE = 6,
		//OneDrive file
		olOneDrive = 7,
		//General alias for "web attachment"
		olByWebReference = 7
	}

	// Summary:
	//     Enumerates a Recipient.AddressEntry.Gender.
	[TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoGender")]
	public enum rdoGender
	{
		// Summary:
		//     Corresponds to 'Unspecified'
		rdoUnspecified = 0,
		// Summary:
		//     Corresponds to 'Male'
		rdoMale = 2,
		// Summary:
		//     Corresponds to 'Female'
		rdoFemale = 1
	}

	// Summary:
	//     Enumerates possible types of a UserProperty.
	[TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoUserPropertyType")]
	public enum rdoUserPropertyType
	{
		// Summary:
		//     Equals to the olOutlookInternal of Outlook.
		olOutlookInternal = 0,
		// Summary:
		//     Equals to the olText of Outlook.
		olText = 1,
		// Summary:
		//     Equals to the olNumber of Outlook.
		olNumber = 3,
		// Summary:
		//     Equals to the olDateTime of Outlook.
		olDateTime = 5,
		// Summary:
		//     Equals to the olYesNo of Outlook.
		olYesNo = 6,
		// Summary:
		//     Equals to the olDuration of Outlook.
		olDuration = 7,
		// Summary:
		//     Equals to the olKeywords of Outlook.
		olKeywords = 11,
		// Summary:
		//     Equals to the olPercent of Outlook.
		olPercent = 12,
		// Summary:
		//     Equals to the olCurrency of Outlook.
		olCurrency = 14,
		// Summary:
		//     Equals to the olFormula of Outlook.
		olFormula = 18,
		// Summary:
		//     Equals to the olCombination of Outlook.
		olCombination = 19,
		// Summary:
		//     Equals to the olInteger of Outlook.
		olInteger = 20
	}
	/// <summary>
	/// Representation of the Redemption RDOSession object
	/// </summary>
	[TypeIdentifier]
	[Guid("E54C5168-AA8C-405F-9C14-A4037302BD9D")]
	[ComImport]
	public interface IRDOSession
	{
		/// <summary>
		/// Read through DispId 2; the member order and DispIds must stay as declared, because calls
		/// are bound by the COM interface layout and ids, not by the member names.
		/// </summary>
		bool LoggedOn
		{
			[DispId(2)]
			get;
		}

		/// <summary>
		/// Every argument is optional and marshalled as a VARIANT; an omitted one is passed as
		/// missing, not as null or false.
		/// </summary>
		[DispId(4)]
		void Logon([In][Optional][MarshalAs(UnmanagedType.Struct)] object ProfileName, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Password, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ShowDialog, [In][Optional][MarshalAs(UnmanagedType.Struct)] object NewSession, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ParentWindowHandle, [In][Optional][MarshalAs(UnmanagedType.Struct)] object NoMail);

		/// <summary>
		/// Both strings are marshalled as BSTR and neither is optional.
		/// </summary>
		[DispId(5)]
		void LogonExchangeMailbox([In][MarshalAs(UnmanagedType.BStr)] string User, [In][MarshalAs(UnmanagedType.BStr)] string ServerName);

		/// <summary>
		/// Returned as a COM interface pointer, so each read gives a live COM object rather than a
		/// copied collection.
		/// </summary>
		RDOStores Stores
		{
			[DispId(6)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The folder kind is passed as the enum's integer value, so rdoDefaultFolders values must
		/// match the COM side.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(7)]
		RDOFolder GetDefaultFolder([In] rdoDefaultFolders FolderType);

		/// <summary>
		/// The store entry ID and flags may be omitted; the message entry ID is always required.
		/// </summary>
		[DispId(9)]
		[return: MarshalAs(UnmanagedType.Interface)]
		RDOMail GetMessageFromID([In][MarshalAs(UnmanagedType.BStr)] string EntryIDMessage, [In][Optional][MarshalAs(UnmanagedType.Struct)] object EntryIDStore, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Flags);

		[DispId(10)]
		[return: MarshalAs(UnmanagedType.Interface)]
		RDOFolder GetFolderFromID([In][MarshalAs(UnmanagedType.BStr)] string EntryIDFolder, [In][Optional][MarshalAs(UnmanagedType.Struct)] object EntryIDStore, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Flags);

		/// <summary>
		/// The first argument is a VARIANT, so a name, an address or an object can be passed in the
		/// same slot.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(16)]
		RDOFolder GetSharedDefaultFolder([In][MarshalAs(UnmanagedType.Struct)] object NameOrAddressOrObject, [In] rdoDefaultFolders rdoDefaultFolder);

		/// <summary>
		/// DispId 18 must stay bound to Logoff.
		/// </summary>
		[DispId(18)]
		void Logoff();

		RDOAccounts Accounts
		{
			[DispId(19)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// CreateNew defaults to false at the call site when the caller leaves it out.
		/// </summary>
		[DispId(20)]
		[return: MarshalAs(UnmanagedType.Interface)]
		RDOMail GetMessageFromMsgFile([In][MarshalAs(UnmanagedType.BStr)] string FileName, [In] bool CreateNew = false);
	}
}
