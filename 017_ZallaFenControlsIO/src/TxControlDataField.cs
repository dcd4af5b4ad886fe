/*
 * Stores one data field's placement (row, text row, column, page), its text formatting and whether
 * it may appear in a header or footer. Sorting orders fields by Row. The constructor marks every
 * position as -1 until it is set. FontSize holds twentieths of a point, and FontHeight derives
 * whole points from it.
 */
using System;

namespace ZallaFen.Controls.IO
{
	public class TxControlDataField: IComparable
	{
		private int miID;
		private string msName="";
		private string msFormat;
		private string msDescription;
		private int miRow;
		private int miCol;
		private int miPage;
		private int miTextRow;
		private bool mbAllowInHeader;
		private bool mbAllowInFooter;
		private bool mbIsItalic;
		private bool mbIsBold;
		private int miFontSize;
		
		/// <summary>
		/// Only Row is compared, so two fields on the same row compare equal whatever their Col or
		/// Page. A null argument or any other type fails the "is" test and throws
		/// ArgumentException.
		/// </summary>
		public int CompareTo(Object obj)
		{
			if(obj is TxControlDataField)
			{
				TxControlDataField obj2 = (TxControlDataField)obj;
				return this.Row.CompareTo(obj2.Row);
			}
			else
				throw new System.ArgumentException("Objekt ist kein TxControlDataField");
		}
		/// <summary>
		/// Because positions start at -1, a field that has not been placed sorts before every field
		/// with row 0 or higher.
		/// </summary>
		public TxControlDataField()
		{
			this.Row = -1;
			this.TextRow = -1;
			this.Col = -1;
			this.Page = -1;
			this.miFontSize = 0;
		}

		public bool AllowInHeader
		{
			get{return this.mbAllowInHeader;}
			set{this.mbAllowInHeader = value;}
		}
		public bool AllowInFooter
		{
			get{return this.mbAllowInFooter;}
			set{this.mbAllowInFooter = value;}
		}
		public bool IsItalic
		{
			get{return this.mbIsItalic;}
			set{this.mbIsItalic = value;}
		}
		public bool IsBold
		{
			get{return this.mbIsBold;}
			set{this.mbIsBold = value;}
		}
		
		public int ID
		{
			get {return miID;}
			set{miID=value;}
		}
		public string Name
		{
			get {return msName;}
			set{msName = value;}
		}
		public string Format
		{
			get{return msFormat;}
			set{msFormat=value;}
		}
		public string Description
		{
			get {return msDescription;}
			set{msDescription = value;}
		}
		public int Row
		{
			get{return miRow;}
			set{miRow=value;}
		}
		public int TextRow
		{
			get{return miTextRow;}
			set{miTextRow=value;}
		}
		public int Col
		{
			get {return miCol;}
			set{miCol=value;}
		}
		public int Page
		{
			get{return miPage;}
			set{miPage=value;}
		}

		/// <summary>
		/// size of the font in 1/20 of a point
		/// </summary>
		public int FontSize
		{
			get{return miFontSize;}
			set{miFontSize = value;}
		}
		public int FontHeight
		{
			// Integer division truncates, so 230 (11.5 pt) gives 11, and any size below 20 gives
			// 0.
			get{return miFontSize/20;}
		}


		public override string ToString() {
			return "TxControlDataField: " + ZallaFen.DataHandler.CString(miID) + " - " + msName;
		}

	}
}
