/*
 * Reads and writes EDIFACT messages held as text files. Reader loads a file in its constructor and
 * splits it on the apostrophe terminator. InitializeProperties then walks the segments by their
 * three-letter tags into one EdiDocument. The last party (NAD), contact (CTA) and line item (LIN)
 * seen decide where later RFF, CTA, COM, QTY, MOA and similar segments land, and UNS moves MOA 124
 * from item to document total. Writer turns an EdiDocument back into text through GetString, which
 * chains the GetString methods of EdiAdress, EdiContact and EdiLineItem, while static helpers map
 * document type codes through an in-memory table and convert dates and decimal numbers to and from
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZallaFen
{
	/// <summary>
	/// Holds no state of its own; it only nests the reader, the writer, the model types and the
	/// static conversion helpers they share.
	/// </summary>
	public class EdiFileHandler
	{
		/// <summary>
		/// Parsing happens in two steps: the constructor reads the text, and Document stays an
		/// empty EdiDocument with IsInitialized false until InitializeProperties has been called
		/// and has run to the end.
		/// </summary>
		public class Reader
		{
			/// <summary>
			/// Segments from splitting the whole text on the apostrophe; each keeps any line break
			/// that preceded its tag, which is why tag and qualifier reads go through
			/// RemoveNewLines.
			/// </summary>
			private string[] sArray;
			/// <summary>
			/// Set only by a parse pass that finishes without an exception; a failed pass leaves it
			/// unchanged.
			/// </summary>
			private bool bIsInitialized;
			private string mPath = "";
			/// <summary>
			/// Created once per Reader and filled in place, so a second InitializeProperties call
			/// parses into the same object: LIN items are appended to Positions again, and ADU
			/// notes and payment terms are appended again.
			/// </summary>
			private EdiDocument clsEdiDocument;
			private string sContent = "";
			/// <summary>
			/// Throws before any field is set when the path does not exist; read errors from
			/// ReadFile also surface from the constructor, so a constructed Reader always holds the
			/// file's text.
			/// </summary>
			public Reader(string path)
			{
				if (File.Exists(path))
				{
					mPath = path;
					clsEdiDocument = new EdiDocument();
				}
				else
				{
					throw new Exception("Datei existiert nicht !");
				}
				ReadFile();
			}
			public bool IsInitialized
			{
				get
				{
					return bIsInitialized;
				}
			}
			public string[] Lines
			{
				get
				{
					return sArray;
				}
			}
			public string Content
			{
				get
				{
					return sContent;
				}
			}
			public string FilePath
			{
				get
				{
					return mPath;
				}
			}
			public EdiDocument Document
			{
				get
				{
					return clsEdiDocument;
				}
			}
			/// <summary>
			/// Reads with Encoding.Default, the same encoding Writer uses, so text written by
			/// Writer is read back with matching characters.
			/// </summary>
			private void ReadFile()
			{
				using (StreamReader sr = new StreamReader(mPath, Encoding.Default))
				{
					sContent = sr.ReadToEnd();
				}
				// The terminator after the last segment leaves a final element that is empty or
				// holds only line breaks, and InitializeProperties skips it by its length check.
				// Example: "UNH+1+ORDERS'BGM+220+7'" splits into "UNH+1+ORDERS", "BGM+220+7" and
				// "".
				sArray = sContent.Split(new char[]
				{
					'\''
				});
			}
			/// <summary>
			/// Makes a single pass over the segments in file order, and each case reads fields by
			/// fixed element positions after splitting on '+' or ':'. Any exception, such as an
			/// index past the end of a split, is wrapped with the failing segment index. The order
			/// of segments matters, because header and item targets are chosen by whether a LIN has
			/// been seen yet.
			/// </summary>
			public void InitializeProperties()
			{
				// Holds the index in the segment array, not a text line number; the catch block
				// reports this number.
				int lineNr = 0;
				try
				{
					string[] sElements = null;
					string[] sSubElements = null;
					string sFunction = "";
					// Qualifier of the last header NAD that matched a known party, or "" after one
					// that did not. RFF ZZZ, VA, ARB and FC and the CTA and COM cases attach to
					// that party. Only header NADs change it, so after the first LIN it keeps its
					// last header value.
					string sAdressType = "";
					// Function code of the last CTA that created a contact, so that a following
					// COM can find that contact through GetEdiContact.
					string sContactType = "";
					// UNS switches this on and nothing switches it off; from then on MOA 124 goes
					// to the document VAT total instead of the current item.
					bool bTotalDiscussion = false;
					// clsI stays null until the first LIN and is never reset afterwards, so every
					// DTM, ALC, PCD, NAD and FTX AAA after the first LIN is treated as item data.
					EdiAdress clsL = null;
					EdiContact clsC = null;
					EdiLineItem clsI = null;
					for (int i = 0; i < this.sArray.Length; i++)
					{
						lineNr = i;
						// Skips segments of three or fewer characters after trimming, which drops
						// the empty tail element and very short fragments before the
						// three-character tag is taken.
						if (this.sArray[i].Trim().Length <= 3)
						{
							continue;
						}
						// Dispatches on the first three characters once line breaks are removed;
						// tags not listed here, such as UNA, UNT and UNZ, are ignored. The splits
						// inside each case use the raw segment, so element 0 can still start with
						// a line break.
						switch (StringUtilities.RemoveNewLines(this.sArray[i]).Substring(0, 3))
						{
						// BGM fills document type, number and the optional function code, and the
						// DocumentType setter also fills MessageType from the type table while it
						// is still empty. Example: "BGM+220+4711+9" gives type 220, number 4711
						// and function code 9.
						case "BGM":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							this.clsEdiDocument.DocumentType = sElements[1];
							this.clsEdiDocument.DocNumber = sElements[2];
							this.clsEdiDocument.MessageFunctionCode = StringUtilities.RemoveNewLines(this.AssignArrayValue(sElements, 3));
							break;
						// DTM is split on ':', so element 0 is "DTM+qualifier", element 1 the date
						// text and element 2 the format. A DTM without a format component fails on
						// the index, and the catch reports it.
						case "DTM":
							sElements = this.sArray[i].Split(new char[]
							{
								':'
							});
							sFunction = StringUtilities.RemoveNewLines(sElements[0]).Replace("DTM+", "");
							// Before the first LIN, only qualifiers 137, 171 and 727 are stored,
							// as order, reference and placement dates. After it, only 2 and 69 are
							// kept, both as the current item's delivery time, and other qualifiers
							// are dropped.
							if (clsI == null)
							{
								switch (sFunction)
								{
								case "137":
									this.clsEdiDocument.OrderDateText = sElements[1];
									// The date setter rewrites the text field in format 203, so
									// the raw text stored on the line above survives only in that
									// form. A 102 input gains "0000" for hour and minute, and an
									// unknown format gives MinValue, whose text is "101010000".
									this.clsEdiDocument.OrderDate = EdiFileHandler.GetDateFromString(this.clsEdiDocument.OrderDateText, sElements[2]);
									break;
								case "171":
									this.clsEdiDocument.ReferenceDateText = sElements[1];
									this.clsEdiDocument.ReferenceDate = EdiFileHandler.GetDateFromString(this.clsEdiDocument.ReferenceDateText, sElements[2]);
									break;
								case "727":
									this.clsEdiDocument.PlacementDateText = sElements[1];
									this.clsEdiDocument.PlacementDate = EdiFileHandler.GetDateFromString(this.clsEdiDocument.PlacementDateText, sElements[2]);
									break;
								}
							}
							else if (sFunction == "2" || sFunction == "69")
							{
								clsI.DeliveryTime = EdiFileHandler.GetDateFromString(sElements[1], sElements[2]);
							}
							break;
						// ALC element 1 is the allowance or charge flag and element 2 its text.
						// Both go to the header before the first LIN and to the current item after
						// it, and missing elements become "" through AssignArrayValue.
						case "ALC":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							if (clsI == null)
							{
								this.clsEdiDocument.AllowanceCharge = this.AssignArrayValue(sElements, 1);
								this.clsEdiDocument.AllowanceChargeText = this.AssignArrayValue(sElements, 2);
							}
							else
							{
								clsI.AllowanceCharge = this.AssignArrayValue(sElements, 1);
								clsI.AllowanceChargeText = this.AssignArrayValue(sElements, 2);
							}
							break;
						case "UNS":
							bTotalDiscussion = true;
							break;
						// TOD is read only for function "6", with the terms in element 3. A plain
						// value is stored as it is, while a value with ':' has its non-empty
						// components joined by spaces. Example: "TOD+6++A::B" splits into "A", ""
						// and "B" and stores "A B".
						case "TOD":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							sFunction = this.AssignArrayValue(sElements, 1);
							if (sFunction == "6")
							{
								sFunction = this.AssignArrayValue(sElements, 3);
								if (!sFunction.Contains(":"))
								{
									this.clsEdiDocument.TermsOfDelivery = sFunction;
									break;
								}
								sElements = sFunction.Split(new char[]
								{
									':'
								});
								sFunction = "";
								for (int j = 0; j < sElements.Length; j++)
								{
									if (!string.IsNullOrEmpty(sElements[j]))
									{
										if (!string.IsNullOrEmpty(sFunction))
										{
											sFunction += " ";
										}
										sFunction += sElements[j];
									}
								}
								this.clsEdiDocument.TermsOfDelivery = sFunction;
							}
							break;
						// Only tax qualifier 7 is read, and the rate is the last '+' element with
						// all colons removed. Example: "TAX+7+VAT+++:::19" gives ":::19", then
						// "19" for conversion, which is the shape Writer emits.
						case "TAX":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							sFunction = this.AssignArrayValue(sElements, 1);
							if (sFunction == "7")
							{
								this.clsEdiDocument.Tax = EdiFileHandler.Convert2Double(sElements[sElements.Length - 1].Replace(":", ""));
							}
							break;
						// CUX is split on ':', so element 0 is "CUX+2", element 1 the currency and
						// element 2 its qualifier; a first qualifier other than 2 is ignored.
						case "CUX":
							sElements = this.sArray[i].Split(new char[]
							{
								':'
							});
							sFunction = StringUtilities.RemoveNewLines(sElements[0]).Replace("CUX+", "");
							if (sFunction == "2")
							{
								sFunction = this.AssignArrayValue(sElements, 2);
								// Qualifier 3 sets the reference currency, and 9 sets the order
								// currency plus the rate from the last component. Example:
								// "CUX+2:USD:9:1.1" stores USD and converts "1.1" as the rate,
								// while "CUX+2:EUR:3" only sets the reference currency.
								switch (sFunction)
								{
								case "3":
									this.clsEdiDocument.CurrencyReference = this.AssignArrayValue(sElements, 1);
									break;
								case "9":
									this.clsEdiDocument.CurrencyOrder = this.AssignArrayValue(sElements, 1);
									this.clsEdiDocument.CurrencyRateBase = EdiFileHandler.Convert2Double(sElements[sElements.Length - 1]);
									break;
								}
							}
							break;
						// PCD element 1 is "qualifier:percent". Qualifier 1 marks an allowance "A"
						// and 2 a charge "C"; any other qualifier leaves the flag as it was but
						// still stores the percent. Example: "PCD+2:5.5:1" sets "C" and converts
						// "5.5", matching EdiLineItem.GetString output.
						case "PCD":
							sSubElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							sElements = sSubElements[1].Split(new char[]
							{
								':'
							});
							if (clsI == null)
							{
								switch (sElements[0])
								{
								case "1":
									this.clsEdiDocument.AllowanceCharge = "A";
									break;
								case "2":
									this.clsEdiDocument.AllowanceCharge = "C";
									break;
								}
								this.clsEdiDocument.AllowanceChargePercent = EdiFileHandler.Convert2Double(this.AssignArrayValue(sElements, 1));
							}
							else
							{
								switch (sElements[0])
								{
								case "1":
									clsI.AllowanceCharge = "A";
									break;
								case "2":
									clsI.AllowanceCharge = "C";
									break;
								}
								clsI.AllowanceChargePercent = EdiFileHandler.Convert2Double(this.AssignArrayValue(sElements, 1));
							}
							break;
						// FTX picks the target by element 1 and takes the text from the last '+'
						// element with every colon removed, so "FTX+AFM+++Title" gives "Title" and
						// a text containing ':' loses those colons. Most qualifiers overwrite; ADU
						// appends on a new line.
						case "FTX":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							switch (sElements[1])
							{
							case "AFM":
								this.clsEdiDocument.Title = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "ADU":
								sFunction = sElements[sElements.Length - 1].Replace(":", "");
								if (!string.IsNullOrEmpty(sFunction))
								{
									if (string.IsNullOrEmpty(this.clsEdiDocument.Note))
									{
										this.clsEdiDocument.Note = sFunction;
									}
									else
									{
										this.clsEdiDocument.Note = this.clsEdiDocument.Note + Environment.NewLine + sFunction;
									}
								}
								break;
							case "ZZZ":
								this.clsEdiDocument.PackingTerms = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "SUR":
								this.clsEdiDocument.SupplierRemarks = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "TRA":
								this.clsEdiDocument.TransportInformation = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "AAH":
								this.clsEdiDocument.CustomsInformation = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "HAN":
								this.clsEdiDocument.HandlingInstructions = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "QQD":
								this.clsEdiDocument.QualityDemands = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "ABC":
								this.clsEdiDocument.ConditionSalePurchase = sElements[sElements.Length - 1].Replace(":", "");
								break;
							// Before the first LIN, AAA replaces the whole header note, including
							// notes gathered from ADU. After it, the text fills the item's first
							// description, then its free text, and further AAA segments are
							// dropped.
							case "AAA":
								if (clsI == null)
								{
									this.clsEdiDocument.Note = sElements[sElements.Length - 1].Replace(":", "");
								}
								else if (string.IsNullOrEmpty(clsI.DescriptionLine1))
								{
									// The test above reads the DescriptionLine1 getter, which
									// falls back to FreeText and LongText. Once either of those is
									// set, the text goes to FreeText instead or is dropped.
									clsI.DescriptionLine1 = sElements[sElements.Length - 1].Replace(":", "");
								}
								else if (string.IsNullOrEmpty(clsI.FreeText))
								{
									clsI.FreeText = sElements[sElements.Length - 1].Replace(":", "");
								}
								break;
							}
							break;
						// UNB keeps sender and recipient up to their first ':' and the interchange
						// reference from element 5. Element 7, when present, goes to MessageType,
						// whose setter also resets DocumentType. Text from GetString has an empty
						// element 7, so both are cleared here and then restored by the UNH and BGM
						// that follow.
						case "UNB":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							this.clsEdiDocument.SenderNumber = sElements[2].Split(new char[]
							{
								':'
							})[0];
							this.clsEdiDocument.RecipientNumber = sElements[3].Split(new char[]
							{
								':'
							})[0];
							this.clsEdiDocument.ReferenceNumber = sElements[5];
							if (sElements.Length > 7)
							{
								this.clsEdiDocument.MessageType = sElements[7];
							}
							break;
						// UNH stores the message reference and the type before its first ':', and
						// the MessageType setter then maps the type back to an ID. Example: type
						// "orders" matches two table rows, so only the first ID is used, and BGM
						// later overwrites it with its own element 1.
						case "UNH":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							this.clsEdiDocument.MessageReferenceNumber = sElements[1];
							this.clsEdiDocument.MessageType = sElements[2].Split(new char[]
							{
								':'
							})[0];
							break;
						// PAT is read only for type "1" with element 2 starting "AGREE". The last
						// element has its colons turned into spaces and "AGREE" removed before
						// trimming, and each match is appended after ", ". Example: Writer's
						// "PAT+1+AGREE:::net 30:" becomes "net 30".
						case "PAT":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							if (sElements[1] == "1" && sElements[2].StartsWith("AGREE"))
							{
								if (!string.IsNullOrEmpty(this.clsEdiDocument.TermsOfPayment))
								{
									this.clsEdiDocument.TermsOfPayment += ", ";
								}
								this.clsEdiDocument.TermsOfPayment += sElements[sElements.Length - 1].Replace(":", " ").Replace("AGREE", "").Trim();
							}
							break;
						// RFF is split on ':', so the qualifier is element 0 without "RFF+", and
						// the value is the last component with colons removed.
						case "RFF":
							sElements = this.sArray[i].Split(new char[]
							{
								':'
							});
							sFunction = StringUtilities.RemoveNewLines(sElements[0]).Replace("RFF+", "");
							switch (sFunction)
							{
							case "AST":
								this.clsEdiDocument.CompanyId = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "ZZZ":
								// ZZZ goes to the document only while no known header party is
								// current; once a NAD has set sAdressType, it goes to that party.
								// GetString writes the document RFFs before any NAD, which keeps
								// this split when the text is read back.
								if (string.IsNullOrEmpty(sAdressType))
								{
									this.clsEdiDocument.MutualReferenceNumber = sElements[sElements.Length - 1].Replace(":", "");
								}
								else
								{
									clsL = this.clsEdiDocument.GetEdiAdress(sAdressType);
									clsL.MutualReferenceNumber = sElements[sElements.Length - 1].Replace(":", "");
								}
								break;
							case "AOE":
								this.clsEdiDocument.SenderReferenceNumber = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "AOF":
								this.clsEdiDocument.RecieverReferenceNumber = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "ON":
								this.clsEdiDocument.OrderNumber = sElements[sElements.Length - 1].Replace(":", "");
								break;
							case "VA":
								// VA, ARB and FC are stored only on the current header party and
								// are dropped when there is none.
								if (!string.IsNullOrEmpty(sAdressType))
								{
									clsL = this.clsEdiDocument.GetEdiAdress(sAdressType);
									clsL.VATNumber = sElements[sElements.Length - 1].Replace(":", "");
								}
								break;
							case "ARB":
								if (!string.IsNullOrEmpty(sAdressType))
								{
									clsL = this.clsEdiDocument.GetEdiAdress(sAdressType);
									clsL.DUNSNumber = sElements[sElements.Length - 1].Replace(":", "");
								}
								break;
							case "FC":
								if (!string.IsNullOrEmpty(sAdressType))
								{
									clsL = this.clsEdiDocument.GetEdiAdress(sAdressType);
									clsL.FiscalNumber = sElements[sElements.Length - 1].Replace(":", "");
								}
								break;
							}
							break;
						// NAD reads fixed positions matching EdiAdress.GetString: 1 qualifier, 2
						// number up to ':', 3 organisation code and text, 4 name, 5 street, 6
						// city, 8 ZIP, 9 country. Element 7 is skipped, and missing positions
						// yield "".
						case "NAD":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							clsL = new EdiAdress();
							clsL.Number = this.AssignArrayValue(sElements, 2, true);
							clsL.Name = this.AssignArrayValue(sElements, 4);
							clsL.Street = this.AssignArrayValue(sElements, 5);
							clsL.City = this.AssignArrayValue(sElements, 6);
							clsL.ZIP = this.AssignArrayValue(sElements, 8);
							clsL.CountryCode = this.AssignArrayValue(sElements, 9);
							sFunction = this.AssignArrayValue(sElements, 3);
							if (!string.IsNullOrEmpty(sFunction))
							{
								// Only the first two ':' components are used. "D1:Sales" gives
								// code "D1" and text "Sales", and an element of just ":", as
								// GetString writes for empty values, gives two empty strings.
								if (sFunction.Contains(":"))
								{
									clsL.OrganisationCode = sFunction.Split(new char[]
									{
										':'
									})[0];
									clsL.OrganisationText = sFunction.Split(new char[]
									{
										':'
									})[1];
								}
								else
								{
									clsL.OrganisationCode = sFunction;
								}
							}
							// Before the first LIN, a known qualifier stores the fresh address on
							// the document, replacing any earlier one of that type with its
							// contacts, and makes it the current party. An unknown qualifier
							// clears the current party, so its RFF, CTA and COM segments are
							// ignored.
							if (clsI == null)
							{
								switch (sElements[1])
								{
								case "SU":
									this.clsEdiDocument.Supplier = clsL;
									break;
								case "BY":
									this.clsEdiDocument.Buyer = clsL;
									break;
								case "II":
									this.clsEdiDocument.Invoicer = clsL;
									break;
								case "IV":
									this.clsEdiDocument.InvoiceRecipient = clsL;
									break;
								case "CA":
									this.clsEdiDocument.Carrier = clsL;
									break;
								case "SF":
									this.clsEdiDocument.Shipper = clsL;
									break;
								case "PR":
									this.clsEdiDocument.Payer = clsL;
									break;
								case "PE":
									this.clsEdiDocument.PaymentRecipient = clsL;
									break;
								case "CN":
									this.clsEdiDocument.Consignee = clsL;
									break;
								default:
									clsL = null;
									break;
								}
								if (clsL != null)
								{
									sAdressType = sElements[1];
								}
								else
								{
									sAdressType = "";
								}
							}
							else if (!string.IsNullOrEmpty(clsL.Name))
							{
								// After the first LIN, any NAD with a name becomes the current
								// item's stock location whatever its qualifier, and sAdressType
								// keeps its header value.
								clsI.StockLocation = clsL;
							}
							break;
						// CTA needs a current header party and reads element 2 as
						// "department:name"; a recognised function replaces that contact slot with
						// a new contact and makes it current for COM. An element 2 without ':'
						// fails on index 1, and the catch reports it.
						case "CTA":
							if (string.IsNullOrEmpty(sAdressType))
							{
								break;
							}
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							sFunction = sElements[1];
							clsL = this.clsEdiDocument.GetEdiAdress(sAdressType);
							// Reset so that an unrecognised function leaves clsC null and clears
							// sContactType below, which makes the following COM segments be
							// skipped.
							clsC = null;
							if (clsL == null)
							{
								break;
							}
							switch (sFunction)
							{
							case "PD":
								sSubElements = sElements[2].Split(new char[]
								{
									':'
								});
								clsC = new EdiContact(sSubElements[0], sSubElements[1]);
								clsL.PurchaseContact = clsC;
								break;
							case "IC":
								sSubElements = sElements[2].Split(new char[]
								{
									':'
								});
								clsC = new EdiContact(sSubElements[0], sSubElements[1]);
								clsL.InformationContact = clsC;
								break;
							case "NT":
								sSubElements = sElements[2].Split(new char[]
								{
									':'
								});
								clsC = new EdiContact(sSubElements[0], sSubElements[1]);
								clsL.EDIContact = clsC;
								break;
							case "SU":
								sSubElements = sElements[2].Split(new char[]
								{
									':'
								});
								clsC = new EdiContact(sSubElements[0], sSubElements[1]);
								clsL.SupplierContact = clsC;
								break;
							case "AD":
								sSubElements = sElements[2].Split(new char[]
								{
									':'
								});
								clsC = new EdiContact(sSubElements[0], sSubElements[1]);
								clsL.AccountingContact = clsC;
								break;
							}
							if (clsC != null)
							{
								sContactType = sFunction;
							}
							else
							{
								sContactType = "";
							}
							break;
						// COM is split on ':', so element 1 is the channel (EM, TE or FX) and
						// element 0 is "COM+number". The number has "COM+" and every '?' removed,
						// so "COM+a?+b:TE" stores "a+b" as the telephone.
						case "COM":
							if (string.IsNullOrEmpty(sContactType) || string.IsNullOrEmpty(sAdressType))
							{
								break;
							}
							sElements = this.sArray[i].Split(new char[]
							{
								':'
							});
							// Looks up the contact of the last CTA type on the current party. Each
							// NAD creates an address without contacts, so a COM only lands on a
							// contact whose CTA followed the current NAD.
							clsC = this.clsEdiDocument.GetEdiContact(sAdressType, sContactType);
							if (clsC == null)
							{
								break;
							}
							switch (sElements[1])
							{
							case "EM":
								clsC.Email = StringUtilities.RemoveNewLines(sElements[0]).Replace("COM+", "").Replace("?", "");
								break;
							case "TE":
								clsC.Telephone = StringUtilities.RemoveNewLines(sElements[0]).Replace("COM+", "").Replace("?", "");
								break;
							case "FX":
								clsC.Fax = StringUtilities.RemoveNewLines(sElements[0]).Replace("COM+", "").Replace("?", "");
								break;
							}
							break;
						// LIN reads the line number from element 1. When more elements exist, it
						// reads the action code from 2, article and item type from 3
						// ("article:type") and the configuration level from 5. The item is added
						// to Positions at once, so every later item segment changes the object
						// already in the list.
						case "LIN":
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							clsI = new EdiLineItem();
							clsI.Line = DataHandler.CInt(sElements[1]);
							if (sElements.Length > 2)
							{
								clsI.ActionRequest = DataHandler.CInt(sElements[2]);
								clsI.ArticleNumber = this.AssignArrayValue(sElements, 3, true);
								// Element 3 must contain ':', because component 1 is read
								// directly. "LIN+1+1+A4711" fails here and the catch reports it,
								// while GetString always writes "article:type".
								clsI.ItemType = StringUtilities.RemoveNewLines(sElements[3].Split(new char[]
								{
									':'
								})[1]);
								clsI.ConfigurationLevel = DataHandler.CInt(this.AssignArrayValue(sElements, 5));
							}
							this.clsEdiDocument.Positions.Add(clsI);
							break;
						// PIA is ignored before the first LIN. Type 1 scans elements 2 to 4 as
						// "value:code" for DW drawing number, EC revision and DR drawing revision,
						// matching GetString. Type 5 reads element 2 as "value:SA" for the
						// supplier article number.
						case "PIA":
							if (clsI != null)
							{
								sElements = this.sArray[i].Split(new char[]
								{
									'+'
								});
								if (DataHandler.CInt(sElements[1]) == 1)
								{
									for (int k = 2; k < 5; k++)
									{
										sFunction = this.AssignArrayValue(sElements, k);
										if (!string.IsNullOrEmpty(sFunction) && sFunction.Contains(":"))
										{
											switch (sFunction.Split(new char[]
											{
												':'
											})[1])
											{
											case "DW":
												clsI.DrawingNumber = sFunction.Split(new char[]
												{
													':'
												})[0];
												break;
											case "EC":
												clsI.RevisionNumber = sFunction.Split(new char[]
												{
													':'
												})[0];
												break;
											case "DR":
												clsI.DrawingRevisionNumber = sFunction.Split(new char[]
												{
													':'
												})[0];
												break;
											}
										}
									}
								}
								if (DataHandler.CInt(sElements[1]) == 5)
								{
									sFunction = StringUtilities.RemoveNewLines(this.AssignArrayValue(sElements, 2));
									if (!string.IsNullOrEmpty(sFunction) && sFunction.Contains(":"))
									{
										if (sFunction.Split(new char[]
										{
											':'
										})[1] == "SA")
										{
											clsI.SupplierArticleNumber = sFunction.Split(new char[]
											{
												':'
											})[0];
										}
									}
								}
							}
							break;
						// An IMD whose element 3 starts with "SA" holds a supplier article number
						// in ':' component 3. Example: GetString's "IMD+B++SA:::S-1:" splits on
						// ':' into "IMD+B++SA", "", "", "S-1" and "", storing "S-1".
						case "IMD":
							{
								if (clsI == null)
								{
									break;
								}
								sElements = this.sArray[i].Split(new char[]
								{
									'+'
								});
								if (sElements[3].StartsWith("SA"))
								{
									sElements = this.sArray[i].Split(new char[]
									{
										':'
									});
									clsI.SupplierArticleNumber = sElements[3];
									break;
								}
								string sQualifier = sElements[1];
								// The qualifier comes from element 1 and the description kind from
								// the last '+' element before its ':'. The whole segment is then
								// split on ':', and its non-empty components from index 1 on are
								// joined with line breaks as the default text.
								string sArticleElement = sElements[sElements.Length - 1].Split(new char[]
								{
									':'
								})[0];
								sFunction = "";
								sElements = this.sArray[i].Split(new char[]
								{
									':'
								});
								for (int l = 1; l < sElements.Length; l++)
								{
									if (!string.IsNullOrEmpty(sElements[l]))
									{
										if (!string.IsNullOrEmpty(sFunction))
										{
											sFunction += Environment.NewLine;
										}
										sFunction += sElements[l];
									}
								}
								switch (sQualifier)
								{
								// Qualifier A with kind BP takes ':' component 3 as the first
								// description line and component 4 as the long text, which
								// reverses GetString's "IMD+A++BP:::line:long". Any other A kind
								// stores the joined text as long text.
								case "A":
									if (sArticleElement == "BP")
									{
										clsI.DescriptionLine1 = sElements[3];
										if (sElements.Length > 4)
										{
											clsI.LongText = sElements[4];
										}
									}
									else
									{
										clsI.LongText = sFunction;
									}
									break;
								// Qualifier B stores the joined text as free text; for GetString's
								// "IMD+B++MF:::note:" that is just "note".
								case "B":
									clsI.FreeText = sFunction;
									break;
								// Qualifier C takes ':' component 2 as a qualifier and component 3
								// as an article number, used only for "8" when the LIN gave none.
								// Example: "IMD+C++X:Y:8:ART" gives "ART".
								case "C":
									sQualifier = sElements[2];
									sElements = sElements[3].Split(new char[]
									{
										':'
									});
									if (sQualifier == "8" && string.IsNullOrEmpty(clsI.ArticleNumber))
									{
										clsI.ArticleNumber = sElements[0];
									}
									break;
								}
								break;
							}
						// QTY element 1 is "qualifier:value:unit". Qualifiers 21 and 1 set the
						// ordered and discrete quantities with the unit, while 113 and 73 set the
						// for-delivery and outstanding quantities. Qualifier 47 fills the ordered
						// quantity only while it is still zero; 21, 1 and 47 need the unit
						// component.
						case "QTY":
							if (clsI == null)
							{
								break;
							}
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							sFunction = sElements[1];
							sElements = sFunction.Split(new char[]
							{
								':'
							});
							switch (DataHandler.CInt(sElements[0]))
							{
							case 21:
								clsI.QuantityOrdered = EdiFileHandler.Convert2Double(sElements[1]);
								clsI.Measure = StringUtilities.RemoveNewLines(sElements[2]);
								break;
							case 113:
								clsI.QuantityForDelivery = EdiFileHandler.Convert2Double(sElements[1]);
								break;
							case 73:
								clsI.QuantityOutstanding = EdiFileHandler.Convert2Double(sElements[1]);
								break;
							case 1:
								clsI.QuantityDiscrete = EdiFileHandler.Convert2Double(sElements[1]);
								clsI.Measure = StringUtilities.RemoveNewLines(sElements[2]);
								break;
							case 47:
								if (clsI.QuantityOrdered == 0.0)
								{
									clsI.QuantityOrdered = EdiFileHandler.Convert2Double(sElements[1]);
									clsI.Measure = StringUtilities.RemoveNewLines(sElements[2]);
								}
								break;
							}
							break;
						// MOA is ignored before the first LIN, so a message without line items
						// keeps all three document totals at zero. Code 203 sets the item net
						// value, and 124 sets the item VAT before UNS and the document VAT after
						// it. Codes 125 and 128 always set document totals.
						case "MOA":
							if (clsI == null)
							{
								break;
							}
							sElements = this.sArray[i].Split(new char[]
							{
								'+'
							});
							sFunction = sElements[1];
							sElements = sFunction.Split(new char[]
							{
								':'
							});
							switch (DataHandler.CInt(sElements[0]))
							{
							case 203:
								clsI.PositionNetValue = EdiFileHandler.Convert2Double(sElements[1]);
								break;
							case 124:
								if (!bTotalDiscussion)
								{
									clsI.PositionVatValue = EdiFileHandler.Convert2Double(sElements[1]);
								}
								else
								{
									this.clsEdiDocument.TotalVatAmount = EdiFileHandler.Convert2Double(sElements[1]);
								}
								break;
							case 125:
								this.clsEdiDocument.TotalNetAmount = EdiFileHandler.Convert2Double(sElements[1]);
								break;
							case 128:
								this.clsEdiDocument.TotalAmount = EdiFileHandler.Convert2Double(sElements[1]);
								break;
							}
							break;
						// PRI is read only within a line item: AAA is the net price, AAB the gross
						// price and ABL the base price, each from component 1 of element 1.
						case "PRI":
							if (clsI != null)
							{
								sElements = this.sArray[i].Split(new char[]
								{
									'+'
								});
								sFunction = sElements[1];
								sElements = sFunction.Split(new char[]
								{
									':'
								});
								switch (sElements[0])
								{
								case "AAA":
									clsI.PiecePriceNet = EdiFileHandler.Convert2Double(sElements[1]);
									break;
								case "AAB":
									clsI.PiecePriceGross = EdiFileHandler.Convert2Double(sElements[1]);
									break;
								case "ABL":
									clsI.PiecePriceBase = EdiFileHandler.Convert2Double(sElements[1]);
									break;
								}
							}
							break;
						}
					}
					this.bIsInitialized = true;
				}
				catch (Exception ex)
				{
					// Keeps the original exception as InnerException and puts the segment index in
					// the message. Values stored before the failing segment remain on Document.
					throw new Exception(string.Concat(new string[]
					{
						"Fehler beim EDI Import in Zeile ",
						lineNr.ToString(),
						Environment.NewLine,
						ex.Message
					}), ex);
				}
			}
			private string AssignArrayValue(string[] sArray, int iField)
			{
				return this.AssignArrayValue(sArray, iField, false);
			}
			/// <summary>
			/// Returns "" for any index at or past the end of the array. Larger indices fail the
			/// Length test, and an index equal to Length throws inside the try, where the empty
			/// catch swallows it. With bdoSplit the element is cut at its first ':'. Example:
			/// ["NAD","SU","123:9"] with index 2 gives "123", and index 3 gives "".
			/// </summary>
			private string AssignArrayValue(string[] sArray, int iField, bool bdoSplit)
			{
				string sRet = "";
				try
				{
					if (sArray.Length >= iField)
					{
						if (bdoSplit)
						{
							sRet = sArray[iField].Split(new char[]
							{
								':'
							})[0];
						}
						else
						{
							sRet = sArray[iField];
						}
					}
				}
				catch (Exception)
				{
				}
				return sRet;
			}
		}
		/// <summary>
		/// Holds a target path and a document; nothing is written until WriteFile, and the document
		/// can be swapped through Document before then.
		/// </summary>
		public class Writer
		{
			private string mPath = "";
			private EdiDocument clsEdiDocument;
			public Writer(string path)
			{
				this.mPath = path;
				this.clsEdiDocument = new EdiDocument();
			}
			public Writer(string path, EdiDocument document)
			{
				this.mPath = path;
				this.clsEdiDocument = document;
			}
			public EdiDocument Document
			{
				get
				{
					return this.clsEdiDocument;
				}
				set
				{
					this.clsEdiDocument = value;
				}
			}
			/// <summary>
			/// Returns false only when Document is null. Otherwise it replaces any existing file
			/// with the text from EdiDocument.GetString and returns true. I/O errors reach the
			/// caller as exceptions instead of a false result.
			/// </summary>
			public bool WriteFile()
			{
				bool bSuccess = false;
				try
				{
					if (this.clsEdiDocument != null)
					{
						if (File.Exists(this.mPath))
						{
							File.Delete(this.mPath);
						}
						using (StreamWriter sw = new StreamWriter(this.mPath, false, Encoding.Default))
						{
							sw.AutoFlush = true;
							sw.Write(this.clsEdiDocument.GetString());
							sw.Close();
						}
						bSuccess = true;
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
				return bSuccess;
			}
		}
		/// <summary>
		/// Holds the header data, parties and line items of one message, and GetString serialises
		/// them in a fixed segment order. Currencies default to "EUR" with rate 1.0, and these
		/// defaults are written as they stand.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class EdiDocument
		{
			private double dAllowanceChargePercent;
			private double dTotalAmount;
			private double dTotalVatAmount;
			private double dTotalNetAmount;
			private double dTax;
			private string sDocumentType = "";
			private string sDocNumber = "";
			private string sMessageFunctionCode = "";
			private string sMessagetype = "";
			private string sMessageReferenceNumber = "";
			private EdiLineItemCollection colRecords;
			/// <summary>
			/// The three date texts hold format-203 strings, and GetString emits a DTM only when a
			/// text is non-empty. The DateTime fields feed these texts only through their setters.
			/// </summary>
			private string sOrderDate = "";
			private string sOrderNumber = "";
			private DateTime dOrderDate = DateTime.MinValue;
			private string sReferenceDate = "";
			private DateTime dReferenceDate = DateTime.MinValue;
			private string sPlacementDate = "";
			private DateTime dPlacementDate = DateTime.MinValue;
			private string sTitle = "";
			private string sNote = "";
			private string sMutualReferenceNumber = "";
			private string sPackingTerms = "";
			private string sPaymentTerms = "";
			private string sSupplierRemarks = "";
			private string sTransportInformation = "";
			private string sTermsOfDelivery = "";
			private string sCustomsInformation = "";
			private string sHandlingInstructions = "";
			private string sConditionSalePurchase = "";
			private string sQualityDemands = "";
			private string sSenderNumber = "";
			private string sRecipientNumber = "";
			private string sReferenceNumber = "";
			private string sCompanyID = "";
			private string sSenderReferenceNumber = "";
			private string sRecieverReferenceNumber = "";
			private string sReferenceCurrency = "EUR";
			private string sOrderCurrency = "EUR";
			private double dCurrencyBase = 1.0;
			private string sAllowanceCharge = "";
			private string sAllowanceChargeText = "";
			private EdiAdress eSupplier;
			private EdiAdress eBuyer;
			private EdiAdress eInvoicer;
			private EdiAdress eInvoiceRecipient;
			private EdiAdress eCarrier;
			private EdiAdress eShipper;
			private EdiAdress ePayer;
			private EdiAdress ePayerRecipient;
			private EdiAdress eConsignee;
			public EdiDocument()
			{
				this.colRecords = new EdiLineItemCollection();
			}
			[DisplayName("Lieferant")]
			public EdiAdress Supplier
			{
				get
				{
					return this.eSupplier;
				}
				set
				{
					this.eSupplier = value;
				}
			}
			[DisplayName("Käufer")]
			public EdiAdress Buyer
			{
				get
				{
					return this.eBuyer;
				}
				set
				{
					this.eBuyer = value;
				}
			}
			[DisplayName("Rechnungssteller")]
			public EdiAdress Invoicer
			{
				get
				{
					return this.eInvoicer;
				}
				set
				{
					this.eInvoicer = value;
				}
			}
			[DisplayName("Rechnungsempfänger")]
			public EdiAdress InvoiceRecipient
			{
				get
				{
					return this.eInvoiceRecipient;
				}
				set
				{
					this.eInvoiceRecipient = value;
				}
			}
			[DisplayName("Spediteur")]
			public EdiAdress Carrier
			{
				get
				{
					return this.eCarrier;
				}
				set
				{
					this.eCarrier = value;
				}
			}
			[DisplayName("Warenversender")]
			public EdiAdress Shipper
			{
				get
				{
					return this.eShipper;
				}
				set
				{
					this.eShipper = value;
				}
			}
			[DisplayName("Payer/Regulierer")]
			public EdiAdress Payer
			{
				get
				{
					return this.ePayer;
				}
				set
				{
					this.ePayer = value;
				}
			}
			[DisplayName("Zahlungsempfänger")]
			public EdiAdress PaymentRecipient
			{
				get
				{
					return this.ePayerRecipient;
				}
				set
				{
					this.ePayerRecipient = value;
				}
			}
			[DisplayName("Warenempfänger")]
			public EdiAdress Consignee
			{
				get
				{
					return this.eConsignee;
				}
				set
				{
					this.eConsignee = value;
				}
			}
			[DisplayName("Währung (Referenz)")]
			public string CurrencyReference
			{
				get
				{
					return this.sReferenceCurrency;
				}
				set
				{
					this.sReferenceCurrency = value;
				}
			}
			[DisplayName("Währung (Bestellung)")]
			public string CurrencyOrder
			{
				get
				{
					return this.sOrderCurrency;
				}
				set
				{
					this.sOrderCurrency = value;
				}
			}
			[DisplayName("Währungskurs")]
			public double CurrencyRateBase
			{
				get
				{
					return this.dCurrencyBase;
				}
				set
				{
					this.dCurrencyBase = value;
				}
			}
			[DisplayName("Gesamtbetrag")]
			public double TotalAmount
			{
				get
				{
					return this.dTotalAmount;
				}
				set
				{
					this.dTotalAmount = value;
				}
			}
			[DisplayName("Gesamtbetrag Mehrwertsteuer")]
			public double TotalVatAmount
			{
				get
				{
					return this.dTotalVatAmount;
				}
				set
				{
					this.dTotalVatAmount = value;
				}
			}
			[DisplayName("Gesamtbetrag Netto")]
			public double TotalNetAmount
			{
				get
				{
					return this.dTotalNetAmount;
				}
				set
				{
					this.dTotalNetAmount = value;
				}
			}
			/// <summary>
			/// Adds the two calculated sums, each already rounded to two decimals. Example: net
			/// 100.004 and VAT 19.006 give 100.00 + 19.01 = 119.01.
			/// </summary>
			[DisplayName("Gesamtbetrag (berechnet)")]
			public double TotalAmountCalculated
			{
				get
				{
					return this.TotalVatAmountCalculated + this.TotalNetAmountCalculated;
				}
			}
			/// <summary>
			/// Sums the item PositionVatValue getters, which derive a value when none is stored,
			/// and rounds only the total. The net sum below works the same way over
			/// PositionNetValue.
			/// </summary>
			[DisplayName("Gesamtbetrag Mehrwertsteuer (berechnet)")]
			public double TotalVatAmountCalculated
			{
				get
				{
					double retValue = 0.0;
					for (int i = 0; i < this.colRecords.Count; i++)
					{
						retValue += this.colRecords[i].PositionVatValue;
					}
					return Math.Round(retValue, 2);
				}
			}
			[DisplayName("Gesamtbetrag Netto (berechnet)")]
			public double TotalNetAmountCalculated
			{
				get
				{
					double retValue = 0.0;
					for (int i = 0; i < this.colRecords.Count; i++)
					{
						retValue += this.colRecords[i].PositionNetValue;
					}
					return Math.Round(retValue, 2);
				}
			}
			[DisplayName("Kennzeichen Zu- oder Abschlag")]
			public string AllowanceCharge
			{
				get
				{
					return this.sAllowanceCharge;
				}
				set
				{
					this.sAllowanceCharge = value;
				}
			}
			[DisplayName("Zu- oder Abschlag in %")]
			public double AllowanceChargePercent
			{
				get
				{
					return this.dAllowanceChargePercent;
				}
				set
				{
					this.dAllowanceChargePercent = value;
				}
			}
			[DisplayName("Zu- oder Abschlag Beschreibung")]
			public string AllowanceChargeText
			{
				get
				{
					return this.sAllowanceChargeText;
				}
				set
				{
					this.sAllowanceChargeText = value;
				}
			}
			[DisplayName("Mehrwertsteuer in %")]
			public double Tax
			{
				get
				{
					return this.dTax;
				}
				set
				{
					this.dTax = value;
				}
			}
			[DisplayName("Dokument Typ")]
			public string DocumentType
			{
				get
				{
					return this.sDocumentType;
				}
				// Fills MessageType from the table only while it is empty; once it is set, a new
				// DocumentType leaves it unchanged. Example: on a new document, DocumentType "231"
				// sets MessageType "ordersp", and a later "220" keeps "ordersp".
				set
				{
					this.sDocumentType = value;
					if (string.IsNullOrEmpty(this.sMessagetype))
					{
						this.sMessagetype = EdiFileHandler.GetDocumentFileType(this.sDocumentType);
					}
				}
			}
			[DisplayName("Nachrichten Referenz Nummer")]
			public string MessageReferenceNumber
			{
				get
				{
					return this.sMessageReferenceNumber;
				}
				set
				{
					this.sMessageReferenceNumber = value;
				}
			}
			[DisplayName("Zahlungsbedingungen")]
			public string TermsOfPayment
			{
				get
				{
					return this.sPaymentTerms;
				}
				set
				{
					this.sPaymentTerms = value;
				}
			}
			[DisplayName("Lieferbedingungen")]
			public string TermsOfDelivery
			{
				get
				{
					return this.sTermsOfDelivery;
				}
				set
				{
					this.sTermsOfDelivery = value;
				}
			}
			/// <summary>
			/// English description from the table, with "unknown document" when the ID is not
			/// there.
			/// </summary>
			[DisplayName("Dokument Typ Text")]
			public string DocumentTypeText
			{
				get
				{
					string sRet = EdiFileHandler.GetDocumentDescription(this.sDocumentType);
					if (string.IsNullOrEmpty(sRet))
					{
						sRet = "unknown document";
					}
					return sRet;
				}
			}
			[DisplayName("Dokumentnummer")]
			public string DocNumber
			{
				get
				{
					return this.sDocNumber;
				}
				set
				{
					this.sDocNumber = value;
				}
			}
			[DisplayName("Sender Nummer")]
			public string SenderNumber
			{
				get
				{
					return this.sSenderNumber;
				}
				set
				{
					this.sSenderNumber = value;
				}
			}
			[DisplayName("Empfänger Nummer")]
			public string RecipientNumber
			{
				get
				{
					return this.sRecipientNumber;
				}
				set
				{
					this.sRecipientNumber = value;
				}
			}
			[DisplayName("Referenz Nummer")]
			public string ReferenceNumber
			{
				get
				{
					return this.sReferenceNumber;
				}
				set
				{
					this.sReferenceNumber = value;
				}
			}
			[DisplayName("Referenz Nummer Kunde")]
			public string SenderReferenceNumber
			{
				get
				{
					return this.sSenderReferenceNumber;
				}
				set
				{
					this.sSenderReferenceNumber = value;
				}
			}
			[DisplayName("Referenz Nummer Lieferant")]
			public string RecieverReferenceNumber
			{
				get
				{
					return this.sRecieverReferenceNumber;
				}
				set
				{
					this.sRecieverReferenceNumber = value;
				}
			}
			[DisplayName("Nachrichten Typ")]
			public string MessageType
			{
				get
				{
					return this.sMessagetype;
				}
				set
				{
					this.sMessagetype = value;
					// Every assignment overwrites DocumentType with the first matching table ID,
					// or with "" for an unknown type, so assign MessageType before DocumentType.
					// Example: "orders" yields "220" even where "224" was meant.
					this.sDocumentType = EdiFileHandler.GetDocumentIDFromFileType(this.sMessagetype);
				}
			}
			[DisplayName("Nachrichten Funktionscode")]
			public string MessageFunctionCode
			{
				get
				{
					return this.sMessageFunctionCode;
				}
				set
				{
					this.sMessageFunctionCode = value;
				}
			}
			[DisplayName("Positionen")]
			[TypeConverter(typeof(EdiLineItemCollectionConverter))]
			public EdiLineItemCollection Positions
			{
				get
				{
					return this.colRecords;
				}
				set
				{
					this.colRecords = value;
				}
			}
			[DisplayName("Nachrichten Funktionscode Beschreibung")]
			public string MessageFunction
			{
				// Enum.GetName returns null for a number not defined in EdiMessageFunction; a code
				// that converts to 9 gives "Original".
				get
				{
					return Enum.GetName(typeof(EdiFileHandler.EdiMessageFunction), DataHandler.CInt(this.sMessageFunctionCode));
				}
			}
			[DisplayName("Belegnummer")]
			public string OrderNumber
			{
				get
				{
					return this.sOrderNumber;
				}
				set
				{
					this.sOrderNumber = value;
				}
			}
			[DisplayName("Belegdatum Originaltext"), Browsable(false)]
			public string OrderDateText
			{
				get
				{
					return this.sOrderDate;
				}
				set
				{
					this.sOrderDate = value;
				}
			}
			[DisplayName("Belegdatum")]
			public DateTime OrderDate
			{
				get
				{
					return this.dOrderDate;
				}
				set
				{
					// Also rewrites the text in format 203. MinValue becomes "101010000", which is
					// non-empty, so GetString will then emit a DTM for it. The reference and
					// placement date setters work the same way.
					this.dOrderDate = value;
					this.sOrderDate = EdiFileHandler.SetDateTextFromDateTime(this.dOrderDate, "203");
				}
			}
			[DisplayName("Titel")]
			public string Title
			{
				get
				{
					return this.sTitle;
				}
				set
				{
					this.sTitle = value;
				}
			}
			[DisplayName("Notiz")]
			public string Note
			{
				get
				{
					return this.sNote;
				}
				set
				{
					this.sNote = value;
				}
			}
			[DisplayName("Lieferinformationen")]
			public string PackingTerms
			{
				get
				{
					return this.sPackingTerms;
				}
				set
				{
					this.sPackingTerms = value;
				}
			}
			[DisplayName("Lieferantenvermerk")]
			public string SupplierRemarks
			{
				get
				{
					return this.sSupplierRemarks;
				}
				set
				{
					this.sSupplierRemarks = value;
				}
			}
			[DisplayName("Einkaufsbedingungen")]
			public string ConditionSalePurchase
			{
				get
				{
					return this.sConditionSalePurchase;
				}
				set
				{
					this.sConditionSalePurchase = value;
				}
			}
			[DisplayName("Qualitätsansprüche")]
			public string QualityDemands
			{
				get
				{
					return this.sQualityDemands;
				}
				set
				{
					this.sQualityDemands = value;
				}
			}
			[DisplayName("Transportinformationen")]
			public string TransportInformation
			{
				get
				{
					return this.sTransportInformation;
				}
				set
				{
					this.sTransportInformation = value;
				}
			}
			[DisplayName("Zollinformationen")]
			public string CustomsInformation
			{
				get
				{
					return this.sCustomsInformation;
				}
				set
				{
					this.sCustomsInformation = value;
				}
			}
			[DisplayName("Mandant")]
			public string CompanyId
			{
				get
				{
					return this.sCompanyID;
				}
				set
				{
					this.sCompanyID = value;
				}
			}
			[DisplayName("Arbeitsanweisung")]
			public string HandlingInstructions
			{
				get
				{
					return this.sHandlingInstructions;
				}
				set
				{
					this.sHandlingInstructions = value;
				}
			}
			[DisplayName("DFÜ - Übertragungsnummer")]
			public string MutualReferenceNumber
			{
				get
				{
					return this.sMutualReferenceNumber;
				}
				set
				{
					this.sMutualReferenceNumber = value;
				}
			}
			[Browsable(false), DisplayName("Referenzdatum Originaltext")]
			public string ReferenceDateText
			{
				get
				{
					return this.sReferenceDate;
				}
				set
				{
					this.sReferenceDate = value;
				}
			}
			[DisplayName("Referenzdatum")]
			public DateTime ReferenceDate
			{
				get
				{
					return this.dReferenceDate;
				}
				set
				{
					this.dReferenceDate = value;
					this.sReferenceDate = EdiFileHandler.SetDateTextFromDateTime(this.dReferenceDate, "203");
				}
			}
			[Browsable(false), DisplayName("Erstelldatum Originaltext")]
			public string PlacementDateText
			{
				get
				{
					return this.sPlacementDate;
				}
				set
				{
					this.sPlacementDate = value;
				}
			}
			[DisplayName("Erstelldatum")]
			public DateTime PlacementDate
			{
				get
				{
					return this.dPlacementDate;
				}
				set
				{
					this.dPlacementDate = value;
					this.sPlacementDate = EdiFileHandler.SetDateTextFromDateTime(this.dPlacementDate, "203");
				}
			}
			/// <summary>
			/// Uses only its argument: "A" gives "Allowance", "C" gives "Charge", and anything
			/// else, including null, gives "unknown Charge".
			/// </summary>
			public string GetAllowanceChargeType(string sType)
			{
				string sRet = "";
				string s;
				if ((s = sType) != null)
				{
					if (!(s == "A"))
					{
						if (s == "C")
						{
							sRet = "Charge";
							return sRet;
						}
					}
					else
					{
						sRet = "Allowance";
						return sRet;
					}
				}
				sRet = "unknown Charge";
				return sRet;
			}
			/// <summary>
			/// Maps a party qualifier to the stored address. An unknown qualifier, "", null or a
			/// party never set gives null. The qualifier list matches the NAD cases in Reader and
			/// the party order in GetString.
			/// </summary>
			public EdiAdress GetEdiAdress(string sAdressType)
			{
				EdiAdress eRet = null;
				string s;
				switch (s = sAdressType)
				{
				case "SU":
					eRet = this.eSupplier;
					break;
				case "BY":
					eRet = this.eBuyer;
					break;
				case "II":
					eRet = this.eInvoicer;
					break;
				case "IV":
					eRet = this.eInvoiceRecipient;
					break;
				case "CA":
					eRet = this.eCarrier;
					break;
				case "SF":
					eRet = this.eShipper;
					break;
				case "PR":
					eRet = this.ePayer;
					break;
				case "PE":
					eRet = this.ePayerRecipient;
					break;
				case "CN":
					eRet = this.eConsignee;
					break;
				}
				return eRet;
			}
			/// <summary>
			/// Returns null when the party is missing, the contact type is unknown or that slot is
			/// empty.
			/// </summary>
			public EdiContact GetEdiContact(string sAdressType, string sContactType)
			{
				EdiContact eRet = null;
				EdiAdress eA = this.GetEdiAdress(sAdressType);
				if (eA != null)
				{
					string s;
					switch (s = sContactType)
					{
					case "PD":
						eRet = eA.PurchaseContact;
						break;
					case "IC":
						eRet = eA.InformationContact;
						break;
					case "NT":
						eRet = eA.EDIContact;
						break;
					case "SU":
						eRet = eA.SupplierContact;
						break;
					case "AD":
						eRet = eA.AccountingContact;
						break;
					}
				}
				return eRet;
			}
			/// <summary>
			/// Builds the whole interchange as one string with no added line breaks. The order is
			/// UNA, UNB, UNH, BGM, header DTM, FTX and RFF segments, the parties as SU, BY, II, IV,
			/// CA, SF, PR, PE, CN, then TAX, CUX, PAT, the placement date, the items, UNS, three
			/// MOA totals, UNT and UNZ. Optional header segments appear only when their text is
			/// non-empty.
			/// </summary>
			public string GetString()
			{
				// The UNB time comes from the local clock at each call, in the Export form
				// (two-digit year, month, day, ':', hour, minute), so two calls can give different
				// text.
				DateTime dDate = DateTime.Now;
				string sRet = "UNA:+.? 'UNB+UNOC:3+";
				sRet += this.sSenderNumber;
				sRet = sRet + "+" + this.sRecipientNumber;
				sRet = sRet + "+" + EdiFileHandler.SetDateTextFromDateTime(dDate, "Export");
				sRet = sRet + "+" + this.sReferenceNumber;
				// After the reference come five empty elements and a "0", so element 7 of UNB is
				// empty when Reader parses this text.
				sRet += "++++++0'";
				sRet += "UNH+";
				sRet = sRet + this.sMessageReferenceNumber + "+";
				// Appends the fixed components ":D:99B:UN" after the type; Reader keeps only the
				// part before the first ':'.
				sRet = sRet + this.sMessagetype + ":D:99B:UN'";
				sRet = sRet + "BGM+" + this.sDocumentType;
				sRet = sRet + "+" + this.sDocNumber;
				if (!string.IsNullOrEmpty(this.sMessageFunctionCode))
				{
					sRet = sRet + "+" + this.sMessageFunctionCode;
				}
				sRet += "'";
				if (!string.IsNullOrEmpty(this.sOrderDate))
				{
					sRet = sRet + "DTM+137:" + this.sOrderDate + ":203'";
				}
				if (!string.IsNullOrEmpty(this.sTitle))
				{
					sRet = sRet + "FTX+AFM+++" + this.sTitle + "'";
				}
				if (!string.IsNullOrEmpty(this.sNote))
				{
					sRet = sRet + "FTX+ADU+++" + this.sNote + "'";
				}
				if (!string.IsNullOrEmpty(this.sPackingTerms))
				{
					sRet = sRet + "FTX+ZZZ+++" + this.sPackingTerms + "'";
				}
				if (!string.IsNullOrEmpty(this.sSupplierRemarks))
				{
					sRet = sRet + "FTX+SUR+++" + this.sSupplierRemarks + "'";
				}
				if (!string.IsNullOrEmpty(this.sTransportInformation))
				{
					sRet = sRet + "FTX+TRA+++" + this.sTransportInformation + "'";
				}
				if (!string.IsNullOrEmpty(this.sCustomsInformation))
				{
					sRet = sRet + "FTX+AAH+++" + this.sCustomsInformation + "'";
				}
				if (!string.IsNullOrEmpty(this.sConditionSalePurchase))
				{
					sRet = sRet + "FTX+ABC+++" + this.sConditionSalePurchase + "'";
				}
				if (!string.IsNullOrEmpty(this.sCompanyID))
				{
					sRet = sRet + "RFF+AST:" + this.sCompanyID + "'";
				}
				if (!string.IsNullOrEmpty(this.sMutualReferenceNumber))
				{
					sRet = sRet + "RFF+ZZZ:" + this.sMutualReferenceNumber + "'";
				}
				if (!string.IsNullOrEmpty(this.sSenderReferenceNumber))
				{
					sRet = sRet + "RFF+AOE:" + this.sSenderReferenceNumber + "'";
				}
				if (!string.IsNullOrEmpty(this.sRecieverReferenceNumber))
				{
					sRet = sRet + "RFF+AOF:" + this.sRecieverReferenceNumber + "'";
				}
				if (!string.IsNullOrEmpty(this.sOrderNumber))
				{
					sRet = sRet + "RFF+ON:" + this.sOrderNumber + "'";
				}
				if (!string.IsNullOrEmpty(this.sReferenceDate))
				{
					sRet = sRet + "DTM+171:" + this.sReferenceDate + ":203'";
				}
				if (this.eSupplier != null)
				{
					sRet += this.eSupplier.GetString("SU");
				}
				if (this.eBuyer != null)
				{
					sRet += this.eBuyer.GetString("BY");
				}
				if (this.eInvoicer != null)
				{
					sRet += this.eInvoicer.GetString("II");
				}
				if (this.eInvoiceRecipient != null)
				{
					sRet += this.eInvoiceRecipient.GetString("IV");
				}
				if (this.eCarrier != null)
				{
					sRet += this.eCarrier.GetString("CA");
				}
				if (this.eShipper != null)
				{
					sRet += this.eShipper.GetString("SF");
				}
				if (this.ePayer != null)
				{
					sRet += this.ePayer.GetString("PR");
				}
				if (this.ePayerRecipient != null)
				{
					sRet += this.ePayerRecipient.GetString("PE");
				}
				if (this.eConsignee != null)
				{
					sRet += this.eConsignee.GetString("CN");
				}
				// TAX and both CUX segments are written even when the values are zero or still the
				// defaults. Example: rate 19 gives "TAX+7+VAT+++:::19'", which Reader turns back
				// into 19 by dropping the colons.
				sRet = sRet + "TAX+7+VAT+++:::" + EdiFileHandler.ConvertFromDouble(this.dTax) + "'";
				sRet = sRet + "CUX+2:" + this.sReferenceCurrency + ":3'";
				sRet = sRet + "CUX+2:" + this.sOrderCurrency + ":9:";
				sRet = sRet + EdiFileHandler.ConvertFromDouble(this.dCurrencyBase) + "'";
				if (!string.IsNullOrEmpty(this.sPaymentTerms))
				{
					sRet = sRet + "PAT+1+AGREE:::" + this.sPaymentTerms + ":'";
				}
				// The placement date stays before the line items, where the reader takes 727 as
				// a header date.
				if (!string.IsNullOrEmpty(this.sPlacementDate))
				{
					sRet = sRet + "DTM+727:" + this.sPlacementDate + ":203'";
				}
				for (int i = 0; i < this.colRecords.Count; i++)
				{
					sRet += this.colRecords[i].GetString();
				}
				sRet += "UNS+S'";
				// A stored total of exactly 0.0 counts as unset, so the sum calculated from the
				// items is written instead. Example: no stored net total and items with net 50 and
				// 25.5 give "MOA+125:75.5'".
				if (this.dTotalVatAmount == 0.0)
				{
					sRet = sRet + "MOA+124:" + EdiFileHandler.ConvertFromDouble(this.TotalVatAmountCalculated) + "'";
				}
				else
				{
					sRet = sRet + "MOA+124:" + EdiFileHandler.ConvertFromDouble(this.dTotalVatAmount) + "'";
				}
				if (this.dTotalNetAmount == 0.0)
				{
					sRet = sRet + "MOA+125:" + EdiFileHandler.ConvertFromDouble(this.TotalNetAmountCalculated) + "'";
				}
				else
				{
					sRet = sRet + "MOA+125:" + EdiFileHandler.ConvertFromDouble(this.dTotalNetAmount) + "'";
				}
				if (this.dTotalAmount == 0.0)
				{
					sRet = sRet + "MOA+128:" + EdiFileHandler.ConvertFromDouble(this.TotalAmountCalculated) + "'";
				}
				else
				{
					sRet = sRet + "MOA+128:" + EdiFileHandler.ConvertFromDouble(this.dTotalAmount) + "'";
				}
				// The UNT segment count is every segment from UNH through UNT itself. Split on the
				// terminator yields the UNA, UNB and all message segments plus one empty trailing
				// element, so "-2" drops UNA, UNB and the trailing empty piece and adds UNT itself.
				// Example: with UNA, UNB and 10 message segments the split gives 13 elements and
				// the count written is 11.
				int iFieldCount = sRet.Split(new char[]
				{
					'\''
				}).Length - 2;
				sRet = sRet + "UNT+" + iFieldCount.ToString() + "+" + this.sMessageReferenceNumber + "'";
				sRet = sRet + "UNZ+1+" + this.sReferenceNumber + "'";
				return sRet;
			}
		}
		/// <summary>
		/// Holds one party with its address, reference numbers and up to five contacts. GetString
		/// writes it as a NAD group that Reader's NAD, RFF, CTA and COM cases read back.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class EdiAdress
		{
			private string sAdressNumber = "";
			private string sOrganisationCode = "";
			private string sOrganisationText = "";
			private string sAdressName = "";
			private string sStreet = "";
			private string sZIP = "";
			private string sCity = "";
			private string sCountryCode = "";
			private string sVATNumber = "";
			private string sFiscalNumber = "";
			private string sDUNSNumber = "";
			private string sMutualReferenceNumber = "";
			private EdiContact ePurchaseContact;
			private EdiContact eInformationContact;
			private EdiContact eEdiContact;
			private EdiContact eSupplierContact;
			private EdiContact eAccountingContact;
			public EdiAdress()
			{
			}
			public EdiAdress(string name, string street, string zip, string city)
			{
				this.sAdressName = name;
				this.sStreet = street;
				this.sZIP = zip;
				this.sCity = city;
			}
			public EdiAdress(string number, string name, string street, string zip, string city)
			{
				this.sAdressNumber = number;
				this.sAdressName = name;
				this.sStreet = street;
				this.sZIP = zip;
				this.sCity = city;
			}
			[DisplayName("Nummer")]
			public string Number
			{
				get
				{
					return this.sAdressNumber;
				}
				set
				{
					this.sAdressNumber = value;
				}
			}
			[DisplayName("Abteilungscode")]
			public string OrganisationCode
			{
				get
				{
					return this.sOrganisationCode;
				}
				set
				{
					this.sOrganisationCode = value;
				}
			}
			[DisplayName("Abteilung")]
			public string OrganisationText
			{
				get
				{
					return this.sOrganisationText;
				}
				set
				{
					this.sOrganisationText = value;
				}
			}
			public string Name
			{
				get
				{
					return this.sAdressName;
				}
				set
				{
					this.sAdressName = value;
				}
			}
			[DisplayName("Strasse")]
			public string Street
			{
				get
				{
					return this.sStreet;
				}
				set
				{
					this.sStreet = value;
				}
			}
			[DisplayName("UID Nummer")]
			public string VATNumber
			{
				get
				{
					return this.sVATNumber;
				}
				set
				{
					this.sVATNumber = value;
				}
			}
			[DisplayName("DUNS Nummer")]
			public string DUNSNumber
			{
				get
				{
					return this.sDUNSNumber;
				}
				set
				{
					this.sDUNSNumber = value;
				}
			}
			[DisplayName("Steuernummer")]
			public string FiscalNumber
			{
				get
				{
					return this.sFiscalNumber;
				}
				set
				{
					this.sFiscalNumber = value;
				}
			}
			[DisplayName("DFÜ - Übertragungsnummer")]
			public string MutualReferenceNumber
			{
				get
				{
					return this.sMutualReferenceNumber;
				}
				set
				{
					this.sMutualReferenceNumber = value;
				}
			}
			[DisplayName("Postleitzahl")]
			public string ZIP
			{
				get
				{
					return this.sZIP;
				}
				set
				{
					this.sZIP = value;
				}
			}
			[DisplayName("Ort")]
			public string City
			{
				get
				{
					return this.sCity;
				}
				set
				{
					this.sCity = value;
				}
			}
			[DisplayName("Ländercode")]
			public string CountryCode
			{
				get
				{
					return this.sCountryCode;
				}
				set
				{
					this.sCountryCode = value;
				}
			}
			[DisplayName("Kontakt Einkauf")]
			public EdiContact PurchaseContact
			{
				get
				{
					return this.ePurchaseContact;
				}
				set
				{
					this.ePurchaseContact = value;
				}
			}
			[DisplayName("Kontakt Informationen")]
			public EdiContact InformationContact
			{
				get
				{
					return this.eInformationContact;
				}
				set
				{
					this.eInformationContact = value;
				}
			}
			[DisplayName("Kontakt Buchhaltung")]
			public EdiContact AccountingContact
			{
				get
				{
					return this.eAccountingContact;
				}
				set
				{
					this.eAccountingContact = value;
				}
			}
			[DisplayName("Kontakt EDI")]
			public EdiContact EDIContact
			{
				get
				{
					return this.eEdiContact;
				}
				set
				{
					this.eEdiContact = value;
				}
			}
			[DisplayName("Kontakt Lieferant")]
			public EdiContact SupplierContact
			{
				get
				{
					return this.eSupplierContact;
				}
				set
				{
					this.eSupplierContact = value;
				}
			}
			public string GetString(string sAdressType)
			{
				// The organisation code and text are always joined by ':', and element 7 is left
				// empty. An address without organisation data gives
				// "NAD+SU+n+:+name+street+city++zip+cc'".
				string sRet = "NAD+" + sAdressType + "+" + this.sAdressNumber + "+" + this.sOrganisationCode + ":" + this.sOrganisationText;
				sRet = sRet + "+" + this.sAdressName + "+" + this.sStreet + "+" + this.sCity + "++" + this.sZIP + "+" + this.sCountryCode + "'";
				if (!string.IsNullOrEmpty(this.sVATNumber))
				{
					sRet = sRet + "RFF+VA:" + this.sVATNumber + "'";
				}
				if (!string.IsNullOrEmpty(this.sDUNSNumber))
				{
					sRet = sRet + "RFF+ARB:" + this.sDUNSNumber + "'";
				}
				if (!string.IsNullOrEmpty(this.sFiscalNumber))
				{
					sRet = sRet + "RFF+FC:" + this.sFiscalNumber + "'";
				}
				if (!string.IsNullOrEmpty(this.sMutualReferenceNumber))
				{
					sRet = sRet + "RFF+ZZZ:" + this.sMutualReferenceNumber + "'";
				}
				// Contacts follow the RFF segments in the order PD, NT, AD, IC, SU. Each contact
				// brings its own COM segments, which Reader attaches to the contact of the CTA
				// before them.
				if (this.ePurchaseContact != null)
				{
					sRet += this.ePurchaseContact.GetString("PD");
				}
				if (this.eEdiContact != null)
				{
					sRet += this.eEdiContact.GetString("NT");
				}
				if (this.eAccountingContact != null)
				{
					sRet += this.eAccountingContact.GetString("AD");
				}
				if (this.eInformationContact != null)
				{
					sRet += this.eInformationContact.GetString("IC");
				}
				if (this.eSupplierContact != null)
				{
					sRet += this.eSupplierContact.GetString("SU");
				}
				return sRet;
			}
			/// <summary>
			/// Gives "Name (Number)", or whichever of the two is set, or "" when neither is.
			/// </summary>
			public override string ToString()
			{
				string sRet = "";
				if (!string.IsNullOrEmpty(this.sAdressName))
				{
					sRet = this.sAdressName;
				}
				if (!string.IsNullOrEmpty(this.sAdressNumber))
				{
					if (!string.IsNullOrEmpty(sRet))
					{
						sRet = sRet + " (" + this.sAdressNumber + ")";
					}
					else
					{
						sRet = this.sAdressNumber;
					}
				}
				return sRet;
			}
			public EdiAdress Copy()
			{
				return this.Copy(true);
			}
			/// <summary>
			/// Copies every scalar field into a new instance. With bIncludeContacts each contact is
			/// copied through EdiContact.Copy; otherwise all five contact slots of the copy are
			/// null.
			/// </summary>
			public EdiAdress Copy(bool bIncludeContacts)
			{
				return new EdiAdress
				{
					City = this.City,
					CountryCode = this.CountryCode,
					DUNSNumber = this.DUNSNumber,
					FiscalNumber = this.FiscalNumber,
					MutualReferenceNumber = this.MutualReferenceNumber,
					Name = this.Name,
					Number = this.Number,
					OrganisationCode = this.OrganisationCode,
					OrganisationText = this.OrganisationText,
					Street = this.Street,
					VATNumber = this.VATNumber,
					ZIP = this.ZIP,
					AccountingContact = (bIncludeContacts ? ((this.AccountingContact == null) ? null : this.AccountingContact.Copy()) : null),
					EDIContact = (bIncludeContacts ? ((this.EDIContact == null) ? null : this.EDIContact.Copy()) : null),
					InformationContact = (bIncludeContacts ? ((this.InformationContact == null) ? null : this.InformationContact.Copy()) : null),
					PurchaseContact = (bIncludeContacts ? ((this.PurchaseContact == null) ? null : this.PurchaseContact.Copy()) : null),
					SupplierContact = (bIncludeContacts ? ((this.SupplierContact == null) ? null : this.SupplierContact.Copy()) : null)
				};
			}
		}
		/// <summary>
		/// Holds a named contact with telephone, fax and e-mail. Its role comes from the EdiAdress
		/// slot it sits in, and GetString receives that role as the CTA function.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class EdiContact
		{
			private string sDepartment = "";
			private string sName = "";
			private string sTelephone = "";
			private string sFax = "";
			private string sEmail = "";
			public EdiContact()
			{
			}
			public EdiContact(string department, string name)
			{
				this.sDepartment = department;
				this.sName = name;
			}
			[DisplayName("Abteilung")]
			public string Department
			{
				get
				{
					return this.sDepartment;
				}
				set
				{
					this.sDepartment = value;
				}
			}
			public string Name
			{
				get
				{
					return this.sName;
				}
				set
				{
					this.sName = value;
				}
			}
			[DisplayName("Telefon")]
			public string Telephone
			{
				get
				{
					return this.sTelephone;
				}
				set
				{
					this.sTelephone = value;
				}
			}
			public string Fax
			{
				get
				{
					return this.sFax;
				}
				set
				{
					this.sFax = value;
				}
			}
			public string Email
			{
				get
				{
					return this.sEmail;
				}
				set
				{
					this.sEmail = value;
				}
			}
			/// <summary>
			/// Writes CTA with "department:name", followed by COM segments for telephone, fax and
			/// e-mail in that order, each only when set. Reader maps the TE, FX and EM codes back
			/// to the same fields.
			/// </summary>
			public string GetString(string sContactType)
			{
				string sRet = "";
				sRet = "CTA+" + sContactType + "+" + this.sDepartment + ":" + this.sName + "'";
				if (!string.IsNullOrEmpty(this.sTelephone))
				{
					sRet = sRet + "COM+" + this.sTelephone + ":TE'";
				}
				if (!string.IsNullOrEmpty(this.sFax))
				{
					sRet = sRet + "COM+" + this.sFax + ":FX'";
				}
				if (!string.IsNullOrEmpty(this.sEmail))
				{
					sRet = sRet + "COM+" + this.sEmail + ":EM'";
				}
				return sRet;
			}
			/// <summary>
			/// Shows the name with the e-mail in parentheses, falling back to the telephone when
			/// there is no e-mail; the fax never appears.
			/// </summary>
			public override string ToString()
			{
				string sRet = "";
				if (!string.IsNullOrEmpty(this.sName))
				{
					sRet = this.sName;
				}
				if (!string.IsNullOrEmpty(this.sEmail))
				{
					if (!string.IsNullOrEmpty(sRet))
					{
						sRet = sRet + " (" + this.sEmail + ")";
					}
					else
					{
						sRet = this.sEmail;
					}
				}
				else if (!string.IsNullOrEmpty(this.sTelephone))
				{
					if (!string.IsNullOrEmpty(sRet))
					{
						sRet = sRet + " (" + this.sTelephone + ")";
					}
					else
					{
						sRet = this.sTelephone;
					}
				}
				return sRet;
			}
			public EdiContact Copy()
			{
				return new EdiContact
				{
					Department = this.Department,
					Email = this.Email,
					Fax = this.Fax,
					Name = this.Name,
					Telephone = this.Telephone
				};
			}
		}
		/// <summary>
		/// Holds one message position. Values read from a file are stored as given, while the net
		/// and VAT getters derive amounts from prices and quantities when no value was stored.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class EdiLineItem
		{
			private int iLine;
			private int iActionRequest;
			private int iConfigurationLevel;
			private double dQuantityOrdered;
			private double dQuantityDiscrete;
			private double dQuantityOutstanding;
			private double dQuantity2Delivery;
			private double dAllowanceChargePercent;
			private double dPositionNetValue;
			private double dPositionVatValue;
			private double dPicePrice;
			private double dPicePriceGross;
			private double dPicePriceBase;
			private string sArticleNumber = "";
			private string sSupplierArticleNumber = "";
			private string sDescriptionLine1 = "";
			private string sDescriptionDetails = "";
			private string sFreeDetails = "";
			private string sItemType = "";
			private string sAllowanceCharge = "";
			private string sAllowanceChargeText = "";
			private string sDrawingNumber = "";
			private string sRevisionNumber = "";
			private string sDrawingRevisionNumber = "";
			/// <summary>
			/// DateTime.MinValue marks a missing delivery date and suppresses the DTM in GetString.
			/// </summary>
			private DateTime dDeliveryTime = DateTime.MinValue;
			private string sMeasure = "";
			private EdiAdress eStockLocation;
			public EdiLineItem()
			{
			}
			[DisplayName("Zeile")]
			public int Line
			{
				get
				{
					return this.iLine;
				}
				set
				{
					this.iLine = value;
				}
			}
			[DisplayName("Lagerort")]
			public EdiAdress StockLocation
			{
				get
				{
					return this.eStockLocation;
				}
				set
				{
					this.eStockLocation = value;
				}
			}
			[DisplayName("Buchungscode")]
			public int ActionRequest
			{
				get
				{
					return this.iActionRequest;
				}
				set
				{
					this.iActionRequest = value;
				}
			}
			/// <summary>
			/// Gives texts for action codes 1 to 3; any other code, including the default 0, gives
			/// the unknown text.
			/// </summary>
			[DisplayName("Buchungstext")]
			public string ActionRequestText
			{
				get
				{
					string sRet = "";
					switch (this.iActionRequest)
					{
					case 1:
						sRet = "Added";
						break;
					case 2:
						sRet = "Deleted";
						break;
					case 3:
						sRet = "Changed";
						break;
					default:
						sRet = "uknown Request";
						break;
					}
					return sRet;
				}
			}
			[DisplayName("Artikelnummer")]
			public string ArticleNumber
			{
				get
				{
					return this.sArticleNumber;
				}
				set
				{
					this.sArticleNumber = value;
				}
			}
			[DisplayName("Artikelnummer Lieferant")]
			public string SupplierArticleNumber
			{
				get
				{
					return this.sSupplierArticleNumber;
				}
				set
				{
					this.sSupplierArticleNumber = value;
				}
			}
			[DisplayName("Einheit")]
			public string Measure
			{
				get
				{
					return this.sMeasure;
				}
				set
				{
					this.sMeasure = value;
				}
			}
			[DisplayName("Konfigurationscode")]
			public int ConfigurationLevel
			{
				get
				{
					return this.iConfigurationLevel;
				}
				set
				{
					this.iConfigurationLevel = value;
				}
			}
			/// <summary>
			/// Gives texts for configuration levels 1 to 6; 0 or any other value gives the unknown
			/// text.
			/// </summary>
			[DisplayName("Konfigurationstext")]
			public string ConfigurationLevelText
			{
				get
				{
					string sRet = "";
					switch (this.iConfigurationLevel)
					{
					case 1:
						sRet = "purchased item";
						break;
					case 2:
						sRet = "production item";
						break;
					case 3:
						sRet = "generic item";
						break;
					case 4:
						sRet = "cost item";
						break;
					case 5:
						sRet = "Service";
						break;
					case 6:
						sRet = "external processing";
						break;
					default:
						sRet = "uknown Code";
						break;
					}
					return sRet;
				}
			}
			[DisplayName("Zu- oder Abschlag")]
			public string AllowanceCharge
			{
				get
				{
					return this.sAllowanceCharge;
				}
				set
				{
					this.sAllowanceCharge = value;
				}
			}
			[DisplayName("Zu- oder Abschlag %")]
			public double AllowanceChargePercent
			{
				get
				{
					return this.dAllowanceChargePercent;
				}
				set
				{
					this.dAllowanceChargePercent = value;
				}
			}
			[DisplayName("Zu- oder Abschlag Beschreibung")]
			public string AllowanceChargeText
			{
				get
				{
					return this.sAllowanceChargeText;
				}
				set
				{
					this.sAllowanceChargeText = value;
				}
			}
			[DisplayName("Lieferdatum")]
			public DateTime DeliveryTime
			{
				get
				{
					return this.dDeliveryTime;
				}
				set
				{
					this.dDeliveryTime = value;
				}
			}
			[DisplayName("Artikeltext")]
			public string DescriptionLine1
			{
				get
				{
					// Falls back to the free text and then to the long text when no first line is
					// stored. The setter writes only the first line, and GetString and ToString
					// read the stored field, not this fallback.
					string sRet = this.sDescriptionLine1;
					if (string.IsNullOrEmpty(sRet))
					{
						if (!string.IsNullOrEmpty(this.sFreeDetails))
						{
							sRet = this.sFreeDetails;
						}
						else if (!string.IsNullOrEmpty(this.sDescriptionDetails))
						{
							sRet = this.sDescriptionDetails;
						}
					}
					return sRet;
				}
				set
				{
					this.sDescriptionLine1 = value;
				}
			}
			[DisplayName("Menge bestellt")]
			public double QuantityOrdered
			{
				get
				{
					return this.dQuantityOrdered;
				}
				set
				{
					this.dQuantityOrdered = value;
				}
			}
			[DisplayName("Menge effektiv")]
			public double QuantityDiscrete
			{
				get
				{
					return this.dQuantityDiscrete;
				}
				set
				{
					this.dQuantityDiscrete = value;
				}
			}
			[DisplayName("Menge offen")]
			public double QuantityOutstanding
			{
				get
				{
					return this.dQuantityOutstanding;
				}
				set
				{
					this.dQuantityOutstanding = value;
				}
			}
			[DisplayName("Menge geliefert")]
			public double QuantityForDelivery
			{
				get
				{
					return this.dQuantity2Delivery;
				}
				set
				{
					this.dQuantity2Delivery = value;
				}
			}
			[DisplayName("Positionswert Netto")]
			public double PositionNetValue
			{
				get
				{
					double dRet = this.dPositionNetValue;
					// A stored value of exactly 0.0 counts as missing. The getter then multiplies
					// the net piece price, or the gross piece price when there is no positive net
					// price, by the ordered quantity, else the discrete one, else the for-delivery
					// one. Example: net price 2.5, ordered 0 and discrete 4 give 10.0.
					if (dRet == 0.0)
					{
						if (this.dPicePrice > 0.0)
						{
							double dQty = this.dQuantityOrdered;
							if (dQty == 0.0)
							{
								dQty = this.dQuantityDiscrete;
							}
							if (dQty == 0.0)
							{
								dQty = this.dQuantity2Delivery;
							}
							dRet = this.dPicePrice * dQty;
						}
						else if (this.dPicePriceGross > 0.0)
						{
							double dQty2 = this.dQuantityOrdered;
							if (dQty2 == 0.0)
							{
								dQty2 = this.dQuantityDiscrete;
							}
							if (dQty2 == 0.0)
							{
								dQty2 = this.dQuantity2Delivery;
							}
							dRet = this.dPicePriceGross * dQty2;
						}
					}
					return dRet;
				}
				set
				{
					this.dPositionNetValue = value;
				}
			}
			[DisplayName("Positionswert Mehrwertsteuer")]
			public double PositionVatValue
			{
				get
				{
					double dRet = this.dPositionVatValue;
					// Without a stored VAT value, the base is the gross piece price times the same
					// quantity chain as the net value; with no positive gross price the result
					// stays 0. Example: with only a gross price of 11.9 and quantity 10, base and
					// net are both 119, so the VAT returned is 0.
					if (dRet == 0.0)
					{
						if (this.dPicePriceGross > 0.0)
						{
							double dQty = this.dQuantityOrdered;
							if (dQty == 0.0)
							{
								dQty = this.dQuantityDiscrete;
							}
							if (dQty == 0.0)
							{
								dQty = this.dQuantity2Delivery;
							}
							dRet = this.dPicePriceGross * dQty;
						}
					}
					// Only a positive base derived from the gross price has the net value
					// subtracted; a stored VAT value stays as it is. Example: gross price
					// 11.90 × qty 10 = 119.00 minus net 100.00 gives 19.00.
					if (dRet > 0.0 && this.dPositionVatValue == 0.0)
					{
						dRet -= this.PositionNetValue;
					}
					return dRet;
				}
				set
				{
					this.dPositionVatValue = value;
				}
			}
			[DisplayName("Einzelpreis Netto")]
			public double PiecePriceNet
			{
				get
				{
					return this.dPicePrice;
				}
				set
				{
					this.dPicePrice = value;
				}
			}
			[DisplayName("Einzelpreis Mehrwertsteuer")]
			public double PiecePriceGross
			{
				get
				{
					return this.dPicePriceGross;
				}
				set
				{
					this.dPicePriceGross = value;
				}
			}
			[DisplayName("Einzelpreis Basis")]
			public double PiecePriceBase
			{
				get
				{
					return this.dPicePriceBase;
				}
				set
				{
					this.dPicePriceBase = value;
				}
			}
			[DisplayName("Artikelart Kürzel")]
			public string ItemType
			{
				get
				{
					return this.sItemType;
				}
				set
				{
					this.sItemType = value;
				}
			}
			/// <summary>
			/// Only "IN" and "SRV" have texts; any other code, including an empty one, gives the
			/// unknown text.
			/// </summary>
			[DisplayName("Artikelart")]
			public string ItemTypeText
			{
				get
				{
					string sRet = "";
					string s;
					if ((s = this.sItemType) != null)
					{
						if (!(s == "IN"))
						{
							if (s == "SRV")
							{
								sRet = "EAN.UCC Global Trade Item Number";
								return sRet;
							}
						}
						else
						{
							sRet = "Buyer’s item number";
							return sRet;
						}
					}
					sRet = "uknown item type";
					return sRet;
				}
			}
			[DisplayName("Zeichnungsnummer")]
			public string DrawingNumber
			{
				get
				{
					return this.sDrawingNumber;
				}
				set
				{
					this.sDrawingNumber = value;
				}
			}
			[DisplayName("Zeichnungsrevisionsnummer")]
			public string DrawingRevisionNumber
			{
				get
				{
					return this.sDrawingRevisionNumber;
				}
				set
				{
					this.sDrawingRevisionNumber = value;
				}
			}
			[DisplayName("Revisionsnummer")]
			public string RevisionNumber
			{
				get
				{
					return this.sRevisionNumber;
				}
				set
				{
					this.sRevisionNumber = value;
				}
			}
			[DisplayName("Langtext")]
			public string LongText
			{
				get
				{
					return this.sDescriptionDetails;
				}
				set
				{
					this.sDescriptionDetails = value;
				}
			}
			[DisplayName("Freitext")]
			public string FreeText
			{
				get
				{
					return this.sFreeDetails;
				}
				set
				{
					this.sFreeDetails = value;
				}
			}
			/// <summary>
			/// Writes LIN, PIA, the IMD descriptions, the non-zero quantities, the delivery date,
			/// the allowance data, MOA 203 and 124 from the getters and the non-zero prices.
			/// Reader's item cases read each of these back.
			/// </summary>
			public string GetString()
			{
				string sRet = "";
				// LIN always carries "article:type" and the configuration level in element 5,
				// which is the layout Reader needs, because it reads component 1 of element 3
				// without a check.
				sRet = string.Concat(new string[]
				{
					"LIN+",
					this.iLine.ToString(),
					"+",
					this.iActionRequest.ToString(),
					"+",
					this.sArticleNumber,
					":",
					this.sItemType,
					"++",
					this.ConfigurationLevel.ToString(),
					"'"
				});
				// PIA is written even when all three numbers are empty, giving
				// "PIA+1+:DW+:EC+:DR'".
				sRet = sRet + "PIA+1+" + this.sDrawingNumber + ":DW+" + this.sRevisionNumber + ":EC+" + this.sDrawingRevisionNumber + ":DR'";
				if (!string.IsNullOrEmpty(this.sDescriptionLine1))
				{
					sRet = sRet + "IMD+A++BP:::" + this.sDescriptionLine1 + ":";
					if (!string.IsNullOrEmpty(this.sDescriptionDetails))
					{
						sRet += this.sDescriptionDetails;
					}
					sRet += "'";
				}
				if (!string.IsNullOrEmpty(this.sSupplierArticleNumber))
				{
					sRet = sRet + "IMD+B++SA:::" + this.sSupplierArticleNumber + ":'";
				}
				if (!string.IsNullOrEmpty(this.sFreeDetails))
				{
					sRet = sRet + "IMD+B++MF:::" + this.sFreeDetails + ":'";
				}
				// Every non-zero quantity repeats the same unit, and Reader takes the unit back
				// only from QTY 21 or 1.
				if (this.dQuantityOrdered != 0.0)
				{
					sRet = sRet + "QTY+21:" + EdiFileHandler.ConvertFromDouble(this.dQuantityOrdered) + ":" + this.sMeasure + "'";
				}
				if (this.dQuantityOutstanding != 0.0)
				{
					sRet = sRet + "QTY+73:" + EdiFileHandler.ConvertFromDouble(this.dQuantityOutstanding) + ":" + this.sMeasure + "'";
				}
				if (this.dQuantity2Delivery != 0.0)
				{
					sRet = sRet + "QTY+113:" + EdiFileHandler.ConvertFromDouble(this.dQuantity2Delivery) + ":" + this.sMeasure + "'";
				}
				if (this.dQuantityDiscrete != 0.0)
				{
					sRet = sRet + "QTY+1:" + EdiFileHandler.ConvertFromDouble(this.dQuantityDiscrete) + ":" + this.sMeasure + "'";
				}
				// The delivery date is written with qualifier 69 in format 102, so it is read back
				// at midnight.
				if (this.dDeliveryTime != DateTime.MinValue)
				{
					sRet = sRet + "DTM+69:" + EdiFileHandler.SetDateTextFromDateTime(this.dDeliveryTime, "102") + ":102'";
				}
				// ALC carries only the flag. PCD follows when the percent is positive, with
				// qualifier 1 for "A" and 2 for any other flag. Example: "C" with 5.5 gives
				// "ALC+C'PCD+2:5.5:1'".
				if (!string.IsNullOrEmpty(this.sAllowanceCharge))
				{
					sRet = sRet + "ALC+" + this.sAllowanceCharge + "'";
					if (this.dAllowanceChargePercent > 0.0)
					{
						sRet += "PCD+";
						if (this.sAllowanceCharge == "A")
						{
							sRet += "1:";
						}
						else
						{
							sRet += "2:";
						}
						sRet = sRet + EdiFileHandler.ConvertFromDouble(this.dAllowanceChargePercent) + ":1'";
					}
				}
				// Both amounts are written through the getters, so derived values become stored
				// values when the text is read back.
				sRet = sRet + "MOA+203:" + EdiFileHandler.ConvertFromDouble(this.PositionNetValue) + "'";
				sRet = sRet + "MOA+124:" + EdiFileHandler.ConvertFromDouble(this.PositionVatValue) + "'";
				if (this.dPicePrice != 0.0)
				{
					sRet = sRet + "PRI+AAA:" + EdiFileHandler.ConvertFromDouble(this.dPicePrice) + "'";
				}
				if (this.dPicePriceGross != 0.0)
				{
					sRet = sRet + "PRI+AAB:" + EdiFileHandler.ConvertFromDouble(this.dPicePriceGross) + "'";
				}
				if (this.dPicePriceBase != 0.0)
				{
					sRet = sRet + "PRI+ABL:" + EdiFileHandler.ConvertFromDouble(this.dPicePriceBase) + "'";
				}
				return sRet;
			}
			/// <summary>
			/// Gives the line number, ". " and the stored first description with trailing
			/// whitespace removed; the fallback texts of DescriptionLine1 are not used here.
			/// </summary>
			public override string ToString()
			{
				string sRet = this.iLine.ToString() + ". ";
				if (!string.IsNullOrEmpty(this.sDescriptionLine1))
				{
					sRet += this.sDescriptionLine1.TrimEnd(new char[0]);
				}
				return sRet;
			}
		}
		/// <summary>
		/// The numbers are explicit, so the declaration order does not matter. MessageFunction
		/// turns a function code into one of these names by number, and a number missing here has
		/// no name.
		/// </summary>
		public enum EdiMessageFunction
		{
			Unknown,
			Cancellation = 1,
			Change = 4,
			Original = 9,
			Cancel = 17,
			TransactionOnHold = 23,
			NotAccepted = 27,
			Duplicate = 7,
			AcceptedWithoutAmendment = 29,
			Copy = 31,
			ConfirmationViaSpecificMeans = 42
		}
		/// <summary>
		/// Typed list over CollectionBase. As an ICustomTypeDescriptor it reports one property per
		/// item instead of its own members, so an expanded property view shows each line item as a
		/// row. The other members delegate to TypeDescriptor with noCustomTypeDesc set, which keeps
		/// them from calling back into this class.
		/// </summary>
		public class EdiLineItemCollection : CollectionBase, ICustomTypeDescriptor
		{
			public void Add(EdiFileHandler.EdiLineItem item)
			{
				base.List.Add(item);
			}
			public void Remove(EdiFileHandler.EdiLineItem item)
			{
				base.List.Remove(item);
			}
			public EdiFileHandler.EdiLineItem this[int index]
			{
				get
				{
					return (EdiFileHandler.EdiLineItem)base.List[index];
				}
			}
			public string GetClassName()
			{
				return TypeDescriptor.GetClassName(this, true);
			}
			public AttributeCollection GetAttributes()
			{
				return TypeDescriptor.GetAttributes(this, true);
			}
			public string GetComponentName()
			{
				return TypeDescriptor.GetComponentName(this, true);
			}
			public TypeConverter GetConverter()
			{
				return TypeDescriptor.GetConverter(this, true);
			}
			public EventDescriptor GetDefaultEvent()
			{
				return TypeDescriptor.GetDefaultEvent(this, true);
			}
			public PropertyDescriptor GetDefaultProperty()
			{
				return TypeDescriptor.GetDefaultProperty(this, true);
			}
			public object GetEditor(Type editorBaseType)
			{
				return TypeDescriptor.GetEditor(this, editorBaseType, true);
			}
			public EventDescriptorCollection GetEvents(Attribute[] attributes)
			{
				return TypeDescriptor.GetEvents(this, attributes, true);
			}
			public EventDescriptorCollection GetEvents()
			{
				return TypeDescriptor.GetEvents(this, true);
			}
			/// <summary>
			/// Properties are resolved against the collection itself, and the descriptors ignore
			/// the component and use the collection they captured.
			/// </summary>
			public object GetPropertyOwner(PropertyDescriptor pd)
			{
				return this;
			}
			public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				return this.GetProperties();
			}
			/// <summary>
			/// Builds fresh descriptors on each call, so their indices match the list at that
			/// moment; the attribute filter passed to the overload above is not applied.
			/// </summary>
			public PropertyDescriptorCollection GetProperties()
			{
				PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);
				for (int i = 0; i < base.List.Count; i++)
				{
					EdiFileHandler.EdiLineItemCollectionCollectionPropertyDescriptor pd = new EdiFileHandler.EdiLineItemCollectionCollectionPropertyDescriptor(this, i);
					pds.Add(pd);
				}
				return pds;
			}
		}
		/// <summary>
		/// Presents the item at one fixed index as a property named "#index", labelled "Position"
		/// plus the item's line number.
		/// </summary>
		public class EdiLineItemCollectionCollectionPropertyDescriptor : PropertyDescriptor
		{
			private EdiFileHandler.EdiLineItemCollection collection;
			private int index = -1;
			/// <summary>
			/// The index is captured at creation, so if the list shrinks afterwards, reads through
			/// an old descriptor fail in the collection indexer.
			/// </summary>
			public EdiLineItemCollectionCollectionPropertyDescriptor(EdiFileHandler.EdiLineItemCollection coll, int idx) : base("#" + idx.ToString(), null)
			{
				this.collection = coll;
				this.index = idx;
			}
			public override AttributeCollection Attributes
			{
				get
				{
					return new AttributeCollection(null);
				}
			}
			public override bool CanResetValue(object component)
			{
				return true;
			}
			public override Type ComponentType
			{
				get
				{
					return this.collection.GetType();
				}
			}
			public override string DisplayName
			{
				get
				{
					EdiFileHandler.EdiLineItem p = this.collection[this.index];
					return "Position " + p.Line.ToString();
				}
			}
			public override string Description
			{
				get
				{
					return this.DisplayName;
				}
			}
			public override object GetValue(object component)
			{
				return this.collection[this.index];
			}
			public override bool IsReadOnly
			{
				get
				{
					return false;
				}
			}
			public override string Name
			{
				get
				{
					return "#" + this.index.ToString();
				}
			}
			public override Type PropertyType
			{
				get
				{
					return this.collection[this.index].GetType();
				}
			}
			public override void ResetValue(object component)
			{
			}
			public override bool ShouldSerializeValue(object component)
			{
				return true;
			}
			/// <summary>
			/// Does nothing, like ResetValue, so a row's item cannot be replaced through the
			/// descriptor; edits reach the item only through its own expanded properties.
			/// </summary>
			public override void SetValue(object component, object value)
			{
			}
		}
		/// <summary>
		/// Shows a collection as "n Position(en)" when converted to text. Expansion and other
		/// conversions come from ExpandableObjectConverter, which picks up the collection's custom
		/// properties.
		/// </summary>
		internal class EdiLineItemCollectionConverter : ExpandableObjectConverter
		{
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
			{
				if (destType == typeof(string) && value is EdiFileHandler.EdiLineItemCollection)
				{
					return DataHandler.CString(((EdiFileHandler.EdiLineItemCollection)value).Count) + " Position(en)";
				}
				return base.ConvertTo(context, culture, value, destType);
			}
		}
		/// <summary>
		/// Builds a new table on every access, so each lookup below constructs its own copy; two
		/// IDs share the file type "orders".
		/// </summary>
		public static DataTable EdiDocumentTypes
		{
			get
			{
				return new DataTable("DocumentTypes")
				{
					Columns = 
					{
						{
							"ID",
							Type.GetType("System.String")
						},
						{
							"Description",
							Type.GetType("System.String")
						},
						{
							"Translation",
							Type.GetType("System.String")
						},
						{
							"Filetype",
							Type.GetType("System.String")
						}
					},
					Rows = 
					{
						new object[]
						{
							"220",
							"order",
							"Bestellung",
							"orders"
						},
						new object[]
						{
							"224",
							"urgent order",
							"Eilauftrag",
							"orders"
						},
						new object[]
						{
							"230",
							"purchase order change request",
							"Anfrage Bestelländerung",
							"ordchg"
						},
						new object[]
						{
							"231",
							"purchase order response",
							"Bestellantwort",
							"ordersp"
						}
					}
				};
			}
		}
		/// <summary>
		/// Doubles single quotes so the value stays one quoted literal inside a DataTable.Select
		/// filter. Null stays null, and the concatenation then yields "ID=''", which matches no
		/// row.
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
		/// <summary>
		/// Each of the four lookups filters that table on one column and returns a column of the
		/// first row found, or "" without a match. Example: GetDocumentDescription("231") gives
		/// "purchase order response".
		/// </summary>
		public static string GetDocumentDescription(string id)
		{
			string description = "";
			DataRow[] rows = EdiFileHandler.EdiDocumentTypes.Select("ID='" + EscapeFilterValue(id) + "'");
			if (rows.Length > 0)
			{
				description = rows[0]["Description"].ToString();
			}
			return description;
		}
		public static string GetDocumentTranslation(string id)
		{
			string translation = "";
			DataRow[] rows = EdiFileHandler.EdiDocumentTypes.Select("ID='" + EscapeFilterValue(id) + "'");
			if (rows.Length > 0)
			{
				translation = rows[0]["Translation"].ToString();
			}
			return translation;
		}
		public static string GetDocumentFileType(string id)
		{
			string filetype = "";
			DataRow[] rows = EdiFileHandler.EdiDocumentTypes.Select("ID='" + EscapeFilterValue(id) + "'");
			if (rows.Length > 0)
			{
				filetype = rows[0]["Filetype"].ToString();
			}
			return filetype;
		}
		/// <summary>
		/// With "orders", two rows match and only the first returned row's ID is used.
		/// </summary>
		public static string GetDocumentIDFromFileType(string filetype)
		{
			string id = "";
			DataRow[] rows = EdiFileHandler.EdiDocumentTypes.Select("Filetype='" + EscapeFilterValue(filetype) + "'");
			if (rows.Length > 0)
			{
				id = rows[0]["ID"].ToString();
			}
			return id;
		}
		/// <summary>
		/// Format 102 reads yyyyMMdd, and 203 reads yyyyMMddHHmm with seconds set to 0; any other
		/// format yields DateTime.MinValue. A text shorter than its format makes Substring throw,
		/// and invalid parts make the DateTime constructor throw.
		/// </summary>
		public static DateTime GetDateFromString(string sDateString, string sFormat)
		{
			DateTime dRet = DateTime.MinValue;
			// The format is the last component of a segment, so it can carry the line break before
			// the next segment; removing it lets such a format still match.
			sFormat = sFormat.Replace(Environment.NewLine, "");
			string s;
			if ((s = sFormat) != null)
			{
				if (!(s == "203"))
				{
					if (!(s == "102"))
					{
						return dRet;
					}
					dRet = new DateTime(DataHandler.CInt(sDateString.Substring(0, 4)), DataHandler.CInt(sDateString.Substring(4, 2)), DataHandler.CInt(sDateString.Substring(6, 2)));
				}
				else
				{
					dRet = new DateTime(DataHandler.CInt(sDateString.Substring(0, 4)), DataHandler.CInt(sDateString.Substring(4, 2)), DataHandler.CInt(sDateString.Substring(6, 2)), DataHandler.CInt(sDateString.Substring(8, 2)), DataHandler.CInt(sDateString.Substring(10, 2)), 0);
				}
			}
			return dRet;
		}
		/// <summary>
		/// Formats 203 and 102 give the long and short forms that GetDateFromString reads, "Export"
		/// gives yyMMdd:HHmm for UNB, and other formats give "". The year is not padded, and
		/// "Export" needs a four-digit year, otherwise Substring throws.
		/// </summary>
		public static string SetDateTextFromDateTime(DateTime dDate, string sFormat)
		{
			string sRet = "";
			string s;
			if ((s = sFormat) != null)
			{
				if (!(s == "203"))
				{
					if (!(s == "102"))
					{
						if (s == "Export")
						{
							sRet = dDate.Year.ToString().Substring(2, 2) + dDate.Month.ToString("00") + dDate.Day.ToString("00") + ":" + dDate.Hour.ToString("00") + dDate.Minute.ToString("00");
							return sRet;
						}
					}
					else
					{
						sRet = dDate.Year.ToString() + dDate.Month.ToString("00") + dDate.Day.ToString("00");
						return sRet;
					}
				}
				else
				{
					sRet = dDate.Year.ToString() + dDate.Month.ToString("00") + dDate.Day.ToString("00") + dDate.Hour.ToString("00") + dDate.Minute.ToString("00");
					return sRet;
				}
			}
			return sRet;
		}
		/// <summary>
		/// Replaces every '.' with the current culture's decimal separator before
		/// DataHandler.CDouble; under a culture using ',', "12.5" becomes "12,5".
		/// </summary>
		public static double Convert2Double(string sValue)
		{
			return DataHandler.CDouble(sValue.Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
		}
		/// <summary>
		/// Formats with the current culture and turns its decimal separator into '.', so 12.5 under
		/// a ',' culture gives "12.5". The general format gives exponent text for very large or
		/// small values, such as "1E-05".
		/// </summary>
		public static string ConvertFromDouble(double dValue)
		{
			return dValue.ToString().Replace(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
		}
	}
}
