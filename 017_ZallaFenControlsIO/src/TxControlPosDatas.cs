/*
 * Pairs a type string with a data string. Both start null because the constructor assigns neither.
 */
using System;

namespace ZallaFen.Controls.IO
{
	public class TxControlPosDatas
	{
		private string msType;
		private string msDatas;
	
		public TxControlPosDatas()
		{

		}
		public string Type
		{
			get{return this.msType;}
			set{this.msType = value;}
		}
		public string Datas
		{
			get{return this.msDatas;}
			set{this.msDatas = value;}
		}
	}
}
