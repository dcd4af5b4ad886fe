/*
 * Declares layout kinds; LayoutTypeUnknown is 99, apart from the 1 to 3 range.
 */
using System.Windows.Forms;

namespace ZallaFen
{
	public enum SDLayoutType { LayoutTypeGrid = 1, LayoutTypeControl = 2, LayoutTypeBar = 3, LayoutTypeUnknown = 99 };
}
