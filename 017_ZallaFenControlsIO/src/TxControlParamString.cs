/*
 * Passes the parameter text unchanged to the ParamString base constructor.
 */
using ZallaFen.Controls;
using ZallaFen;

namespace ZallaFen.Controls.IO
{
	public class TxControlParamString : ParamString
	{
		
		public TxControlParamString(string Params) : base(Params)
		{

		}
	}
}
