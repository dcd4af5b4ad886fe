/*
 * Writes text lines to a protocol file through a StreamWriter that the constructor opens, first
 * writing the description followed by a blank line. An error while opening or writing is either
 * swallowed or rethrown wrapped, as enuExHandling selects. WriteLine returns false when an error
 * was swallowed. Once opening has failed, or after Dispose, FileIsOpen is false and every
 * WriteLine fails with "No file is open !".
 */
using System;
using System.IO;

namespace ZallaFen
{
	#region Protocoll Handler
	public class ProtocolHandler
	{
		#region Variables
		
		private StreamWriter mWriter;
		
		public enum enuExHandling
		{
			ExIgnore = 0, // ignore exceptions
			ExThrow = 2 // throw exceptions
		}
		#endregion

		#region Constructor
		public ProtocolHandler(string description, string path, bool append, enuExHandling onEx)
		{
			try
			{
				// If opening fails with ExIgnore, mWriter stays null and the object remains
				// usable, but nothing can be written.
				mWriter = new StreamWriter(path, append);
				// Appending NewLine before WriteLine adds its own line end leaves one blank line
				// after the description.
				mWriter.WriteLine(description + mWriter.NewLine);
			}
				
			catch(Exception ex)
			{
				HandleException(ex, onEx);
			}
		}
		#endregion

		#region Properties
		public bool FileIsOpen
		{
			get
			{
				return !(mWriter == null);
			}
		}
		#endregion

		#region internal Methoden
		public void Dispose()
		{
			try
			{
				if (mWriter != null)
				{
					mWriter.Close();
				}
				mWriter = null;
			}
			catch{}
			GC.SuppressFinalize(this);
		}

		public bool WriteLine (string text)
		{
			// This overload never throws; failures only show as a false result.
			return WriteLine (text, enuExHandling.ExIgnore);
		}
		public bool WriteLine(string text, enuExHandling onEx)
		{
			try
			{
				if (!this.FileIsOpen)
				{
					throw new Exception ("No file is open !");
				}
				mWriter.WriteLine(text);
				return true;
			}
						
			catch(Exception ex)
			{
				HandleException(ex, onEx);
				return false;
			}

		}


		#endregion
		#region Private Functions

		// Rethrow the exception if requested
		static private void HandleException(Exception ex, enuExHandling iFct)
		{
			if (ex != null)
			{
				switch (iFct)
				{
					case enuExHandling.ExThrow:
						// Rethrows a new exception with the same message and the original as inner
						// exception; ExIgnore falls through and the error is dropped.
						throw new Exception(ex.Message, ex);
				}
				ex = null;
			}
		}


		#endregion
	}
	#endregion

}
