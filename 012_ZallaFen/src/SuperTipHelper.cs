/*
 * Reads and edits the items of a DevExpress SuperToolTip, sorting each item by its exact runtime
 * type name. A ToolTipTitleItem that comes before the first ToolTipItem is treated as a title, and
 * one that comes after it as a footer. Every ToolTipItem counts as content, and every other item
 * type is skipped. Each method does nothing when the tip is null. The Set methods change all
 * matching items and add a new item only when none matched.
 */
using DevExpress.Utils;
using System.Drawing;

namespace ZallaFen
{
	public class SuperTipHelper
	{
		public static void ClearTitleItem(SuperToolTip tip)
		{
			if (tip != null)
			{
				// bEnd turns true at the first ToolTipItem, so only title items before it are
				// cleared. For example, in [Title A, Item B, Title C] only A is cleared.
				bool bEnd = false;
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						// The match is on the exact type name, so a subclass of ToolTipTitleItem
						// falls to default and is left untouched.
						case "ToolTipTitleItem":
							if (bEnd)
								continue;
							((ToolTipTitleItem) tip.Items[i]).Text = "";
							continue;
						case "ToolTipItem":
							if (bEnd)
								continue;
							bEnd = true;
							continue;
						default:
							continue;
					}
				}
			}
		}

		public static void SetTitleItem(SuperToolTip tip, string sTitle)
		{
			if (tip != null)
			{
				bool bEnd = false;
				bool bFound = false;
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						case "ToolTipTitleItem":
							if (bEnd)
								continue;
							((ToolTipTitleItem) tip.Items[i]).Text = sTitle;
							bFound = true;
							continue;
						case "ToolTipItem":
							if (bEnd)
								continue;
							bEnd = true;
							continue;
						default:
							continue;
					}
				}
				// AddTitle runs only when no title item came before the first ToolTipItem.
				if (!bFound)
					tip.Items.AddTitle(sTitle);
			}
		}

		public static void ClearFooterItem(SuperToolTip tip)
		{
			if (tip != null)
			{
				// Here bEnd works the other way: title items count only once a ToolTipItem has
				// been passed.
				bool bEnd = false;
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						case "ToolTipTitleItem":
							if (!bEnd)
								continue;
							((ToolTipTitleItem) tip.Items[i]).Text = "";
							continue;
						case "ToolTipItem":
							if (bEnd)
								continue;
							bEnd = true;
							continue;
						default:
							continue;
					}
				}
			}
		}

		public static void SetFooterItem(SuperToolTip tip, string sFooter)
		{
			if (tip != null)
			{
				bool bEnd = false;
				bool bFound = false;
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						case "ToolTipTitleItem":
							if (!bEnd)
								continue;
							((ToolTipTitleItem) tip.Items[i]).Text = sFooter;
							bFound = true;
							continue;
						case "ToolTipItem":
							if (bEnd)
								continue;
							bEnd = true;
							continue;
						default:
							continue;
					}
				}
				// The new footer is added with Items.Add instead of AddTitle, but it is still a
				// ToolTipTitleItem.
				if (!bFound)
				{
					ToolTipTitleItem titleItem = new ToolTipTitleItem();
					titleItem.Text = sFooter;
					tip.Items.Add(titleItem);
				}
			}
		}

		public static void ClearContentItem(SuperToolTip tip)
		{
			if (tip != null)
			{
				// No bEnd check here, so every ToolTipItem is cleared, wherever it sits.
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						case "ToolTipItem":
							((ToolTipItem) tip.Items[i]).Text = "";
							continue;
						default:
							continue;
					}
				}
			}
		}

		public static void SetContentItem(SuperToolTip tip, string sContent)
		{
			if (tip != null)
			{
				// Every ToolTipItem gets the same text; a new one is added only when the tip has
				// none.
				bool bFound = false;
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						case "ToolTipItem":
							((ToolTipItem) tip.Items[i]).Text = sContent;
							bFound = true;
							continue;
						default:
							continue;
					}
				}
				if (!bFound)
				{
					ToolTipItem toolTipItem = new ToolTipItem();
					toolTipItem.Text = sContent;
					tip.Items.Add(toolTipItem);
				}
			}
		}

		public static void SetIcon(SuperToolTip tip, Icon icon)
		{
			if (tip != null)
			{
				// Uses the same scan as SetTitleItem, so only title items give an icon; footers
				// keep theirs.
				bool bEnd = false;
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						case "ToolTipTitleItem":
							if (bEnd)
								continue;
							((ToolTipTitleItem) tip.Items[i]).Icon = icon;
							continue;
						case "ToolTipItem":
							if (bEnd)
								continue;
							bEnd = true;
							continue;
						default:
							continue;
					}
				}
			}
		}

		public static void SetIcon(SuperToolTip tip, GraphicsHelper.SystemIconType iconType)
		{
			SetIcon(tip, GraphicsHelper.GetSystemIcon(iconType));
		}

		/// <summary>
		/// Each title item overwrites icon in turn, so the result is the icon of the last title
		/// item before the first ToolTipItem. It is null when there is none or when tip is null.
		/// </summary>
		public static Icon GetIcon(SuperToolTip tip)
		{
			Icon icon = null;
			if (tip != null)
			{
				bool bEnd = false;
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						case "ToolTipTitleItem":
							if (bEnd)
								continue;
							icon = ((ToolTipTitleItem) tip.Items[i]).Icon;
							continue;
						case "ToolTipItem":
							if (bEnd)
								continue;
							bEnd = true;
							continue;
						default:
							continue;
					}
				}
			}
			return icon;
		}

		public static void AssignFont(SuperToolTip tip, string fontname)
		{
			if (tip != null)
			{
				for (int i = 0; i < tip.Items.Count; i++)
				{
					switch (tip.Items[i].GetType().Name)
					{
						case "ToolTipTitleItem":
							// Title items get a bold font of the given name at their current size,
							// whatever their earlier style.
							tip.Items[i].Appearance.Font = FontHelper.GetFontByName(fontname, tip.Items[i].Appearance.Font.Size, FontStyle.Bold);
							continue;
						case "ToolTipItem":
							// Content items pass their current font to FontHelper along with the
							// new name.
							tip.Items[i].Appearance.Font = FontHelper.GetFontFromFont(tip.Items[i].Appearance.Font, fontname);
							continue;
						default:
							continue;
					}
				}
			}
		}
	}
}
