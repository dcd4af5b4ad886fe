/*
 * Acts as a custom formatter for String.Format: GetFormat hands back this object for every
 * requested type, so Format receives each placeholder together with its format string. Format
 * turns the argument into text, with null becoming empty, and then applies the rule named by the
 * format string. Some names substitute a default for empty values, "Umlaute" replaces letter pairs
 * with umlauts, "KindOfRebat" maps codes to labels, and the MySql names reformat dates and times
 * through DataHandler.FormatValue. Any other format string returns the argument's text unchanged.
 */
using System;

namespace ZallaFen
{
	/// <summary>
	/// Klasse <see cref="SDCustomFormatter" />
	/// </summary>
	public class SDCustomFormatter : IFormatProvider, System.ICustomFormatter
	{
		#region Interface IFormatProvider
		/// <summary>
		/// Metode <see cref="ZallaFen.SDCustomFormatter.GetFormat" />
		/// </summary>
		public object GetFormat(Type type)
		{
			// Returning itself for any type, including ICustomFormatter, is what makes
			// String.Format route every placeholder to Format below.
			return this;
		}
		#endregion

		#region Interface ICustomFormatter
		/// <summary>
		/// Metode <see cref="ZallaFen.SDCustomFormatter.Format" />
		/// </summary>
		public string Format(string sformat, object arg, IFormatProvider formatProvider)
		{
			string sValue;
			if (arg != null)
			{
				sValue = arg.ToString();
			}
			else
			{
				// A null argument is treated exactly like an empty string by every case below.
				sValue = "";
			}
			switch (sformat)
			{
				#region SpecialPaths
				// This case and the five after it change only empty values; non-empty text passes
				// through unchanged.
				case "DocPath":
					if (string.IsNullOrEmpty(sValue))
					{
						sValue = "{AppPath}\\Docs";
					}
					break;
				case "Template":
					if (string.IsNullOrEmpty(sValue))
					{
						sValue = "default";
					}
					break;
				case "NextID":
					if (string.IsNullOrEmpty(sValue))
					{
						sValue = "1";
					}
					break;
				case "0":
					if (string.IsNullOrEmpty(sValue))
					{
						sValue = "0";
					}
					break;
				case "?":
					if (string.IsNullOrEmpty(sValue))
					{
						sValue = "?";
					}
					break;
				case "ADMIN":
					if (string.IsNullOrEmpty(sValue))
					{
						sValue = "ADMIN";
					}
					break;
				#endregion
				#region andere
				case "Umlaute":
					if (!string.IsNullOrEmpty(sValue))
					{
						// Text ending in "Steuerarten" only gets "Menue" replaced; other text has
						// every listed pair replaced wherever it occurs, so "Mueller" becomes
						// "Müller".
						if (!sValue.EndsWith("Steuerarten"))
						{
							sValue = sValue.Replace("oe", "ö");
							sValue = sValue.Replace("Ue", "Ü");
							sValue = sValue.Replace("Ae", "Ä");
							sValue = sValue.Replace("ae", "ä");
							sValue = sValue.Replace("Oe", "Ö");
							sValue = sValue.Replace("ue", "ü");
						}
						else
						{
							sValue = sValue.Replace("Menue", "Menü");
						}
					}
					break;
				case "KindOfRebat":
					// Codes other than "0", "1" and "2", including empty text, are returned as
					// they are.
					switch (sValue)
					{
						case "0":
							sValue = "Rabattsatz";
							break;
						case "1":
							sValue = "Nettopreis";
							break;
						case "2":
							sValue = "EK + Aufschlag";
							break;
					}
					break;

				case "MySqlDateTime":
					// Empty values are skipped, so FormatValue is only called with non-empty text.
					if (!string.IsNullOrEmpty(sValue))
					{
						sValue = DataHandler.FormatValue(sValue, "dd.MM.yyyy HH:mm");
					}
					break;
				case "MySqlDate":
					if (!string.IsNullOrEmpty(sValue))
					{
						sValue = DataHandler.FormatValue(sValue, DataTypes.enuPeldaTix.TypeDate);
					}
					break;
				case "MySqlTime":
					if (!string.IsNullOrEmpty(sValue))
					{
						sValue = DataHandler.FormatValue(sValue, "t");
					}
					break;
				default:
					break;
				#endregion
			}
			return sValue;
		}
		#endregion
	}
}
