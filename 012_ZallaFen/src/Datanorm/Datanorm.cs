/*
 * Reads and writes semicolon-separated DATANORM text files line by line through the
 * AnsiFileHandler reader and writer. Reader reads the first line (the Vorlaufsatz) in its
 * constructor, rejects files whose first line does not start with "V", and derives Version 4 or 5
 * from fixed positions in that line; later ReadLine calls return the following records. Writer
 * counts every line it writes, so WriteEofRecord, called after the last record, can append an "E"
 * record carrying the total. DatanormRecords splits one record into its fields, checks the first
 * field against an expected record type, and can join the fields back into a line.
 */
using System;
using System.IO;
using System.Text;
using DataHandler = ZallaFen.DataHandler;
using AnsiFileHandler = ZallaFen.AnsiFileHandler;

namespace ZallaFen.Datanorm
{
	#region class Datanorm Reader Base
	public class Reader : IDisposable
	{
		#region Constants
		protected const string cMsgWrongFileFormat = "File is not conform with the DATANORM specification !";
		protected const string cMsgVersionNotSupported = "Only files conforming to DATANORM Version 4 or 5 are supported !";
		#endregion
		
		#region Variables
		
		protected AnsiFileHandler.Reader mAnsiReader;
		/// <summary>
		/// Holds the first line of the file, which InitReader reads before any caller can call
		/// ReadLine.
		/// </summary>
		private string msVorlaufsatz;
		/// <summary>
		/// Is 4 or 5 once the constructor has returned; any other header makes the constructor
		/// throw.
		/// </summary>
		private int miVersion;
		#endregion
		
		#region Constructor
		public Reader(string path)
		{
			// Without an explicit code page the file is read as windows_1252.
			InitReader(path, AnsiFileHandler.enuCodepages.windows_1252);
		}
		public Reader(string path, AnsiFileHandler.enuCodepages codePage)
		{
			InitReader(path, codePage);
		}

		#endregion

		#region Properties
		public AnsiFileHandler.enuCodepages CodePage
		{
			get
			{
				return mAnsiReader.Codepage;
			}
		}

		public string Vorlaufsatz
		{
			get
			{
				return msVorlaufsatz;
			}
		}

		public long FileLength
		{
			get
			{
				return mAnsiReader.FileLength;
			}
		}

		public int Version
		{
			get
			{
				return miVersion;
			}
		}
		#endregion

		#region internal Methods
		private void InitReader(string path, AnsiFileHandler.enuCodepages codePage)
		{
			mAnsiReader = new AnsiFileHandler.Reader(path);
			// Assigned before the first ReadLine below, so the code page is already set when the
			// header line is read.
			mAnsiReader.Codepage = codePage;
			this.msVorlaufsatz = this.ReadLine();
			int iLength = this.msVorlaufsatz.Length;
			if(!this.msVorlaufsatz.StartsWith("V"))
			{
				throw new Exception(path + "\n" + cMsgWrongFileFormat);
			}
			// Characters 2 and 3 equal to "05" mark version 5 unless "04" appears further on: in a
			// header of 125 or more characters it is checked at index 123, so "04" there gives
			// version 4 and anything else gives 5.
			if (this.msVorlaufsatz.Substring(2, 2) == "05")
			{
				if (iLength >= 125)
				{
					if(this.msVorlaufsatz.Substring(123,2) == "04")
					{
						this.miVersion = 4;
					}
					else
					{
						this.miVersion = 5;
					}
				}
				else
				{
					// A shorter header is judged by its last two characters; for a 100-character
					// header that is Substring(98, 2).
					if (this.msVorlaufsatz.Substring(iLength - 2,2) == "04")
					{
						this.miVersion = 4;
					}
					else
					{
						this.miVersion = 5;
					}
				}
			}
			else if (msVorlaufsatz.Substring(123, 2) == "04")
			{
				// A header without "05" at index 2 is accepted only when it carries "04" at index
				// 123.
				miVersion = 4;
			}
			else
			{
				throw new Exception(path + "\n" + cMsgVersionNotSupported);
			}
		}

		/// <summary>
		/// An empty line is returned as null, so a caller reading until null also stops at the
		/// first empty line.
		/// </summary>
		public string ReadLine()
		{
			string s = mAnsiReader.ReadLine();
			if (s == "")
			{
				return null;
			}
			return s;
		}
		public void Dispose()
		{
			// Any exception from disposing the underlying reader is swallowed, so Dispose itself
			// does not throw.
			try
			{
				if (mAnsiReader != null)
				{
				mAnsiReader.Dispose();
				}
			}
			catch{}
			GC.SuppressFinalize(this);
		}
		#endregion // internal Methods
	}

	#endregion // Datanorm Reader Base class

	#region class Datanorm Writer Base
	
	public class Writer : IDisposable
	{
		#region Variables
		protected AnsiFileHandler.Writer mAnsiWriter;

		/// <summary>
		/// Counts each line passed to WriteLine and is incremented once more by WriteEofRecord.
		/// </summary>
		private int miRecordsWrought;
		#endregion
		#region Constructor
		public Writer(string path)
		{
			mAnsiWriter = new AnsiFileHandler.Writer(path);
			mAnsiWriter.Codepage = AnsiFileHandler.enuCodepages.windows_1252;
			this.miRecordsWrought = 0;
		}

		public void WriteLine(string rec)
		{
			mAnsiWriter.WriteLine (rec);
			miRecordsWrought ++;
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// The count includes the end record itself: after three WriteLine calls this writes
		/// "E;4;".
		/// </summary>
		public void WriteEofRecord()
		{
					this.miRecordsWrought ++;
					mAnsiWriter.WriteLine("E;" + this.miRecordsWrought.ToString() + ";");
		}
		#endregion
		#region internal Methods
		public void Dispose()
		{
			try
			{
				if (mAnsiWriter != null)
				{
					mAnsiWriter.Dispose();
				}
			}
			catch{}
			GC.SuppressFinalize(this);
		}
		#endregion
	}
	#endregion // class Datanorm Writer Base
	#region class DatanormRecordsDatanormRecords
	public class DatanormRecords
	{
		#region Constants
		protected const string cMsgWrongRecordFormat = "Wrong format for this record-type !";
		#endregion

		#region Variables
		/// <summary>
		/// Set only by SplitAndCheckRecord; ToString needs it to have run first, because it reads
		/// marrFields.Length.
		/// </summary>
		protected string[] marrFields;
		protected object msSatzartenkennzeichen;
		protected char[] delimiter = ";".ToCharArray();
		#endregion

		#region constructor
		public DatanormRecords()
		{
		}
		#endregion 
		#region internal Methods

		protected void SplitAndCheckRecord(string rec, string satzart)
		{
			// Splits on every ';', so "A;N;123;" gives the four fields "A", "N", "123" and "".
			this.marrFields = rec.Split(delimiter);
			// An empty first field comes back as null from RecordPart and cannot match satzart.
			this.msSatzartenkennzeichen = RecordPart(marrFields, 0);
			if(DataHandler.CString(msSatzartenkennzeichen) != satzart)
				throw new Exception(DatanormRecords.cMsgWrongRecordFormat);
		}

		/// <summary>
		/// Returns null for a null array, for an index past the end, or for an empty field, so
		/// callers see "no value" the same way in all three cases.
		/// </summary>
		protected string RecordPart(string[] arrFields, int i)
		{
			string ret = null;
			if(arrFields != null)
				if(i < arrFields.Length)
					if(arrFields[i] != "")
						ret = arrFields[i];
			return ret;
		}
		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new StringBuilder("");
			// A ';' is appended after every field, so the empty field that Split produced from a
			// trailing ';' adds another: "A;1;" splits into "A", "1", "" and comes back as
			// "A;1;;".
			for (int i = 0; i < marrFields.Length; i++)
			{
				stringBuilder.Append(marrFields[i] + ";");
			}
			return stringBuilder.ToString();
		}
		#endregion
	}
	#endregion // class DatanormRecords
}
