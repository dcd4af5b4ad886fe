/*
 * Static helpers that build SQL condition fragments as strings. ANDCondition and ORCondition turn
 * a space-separated search text into LIKE tests on one field. The ISNULLCondition overloads
 * produce a database-specific expression that replaces a null field with a space or an empty
 * string. The shorter ISNULLCondition overloads fill in defaults (include the space, no char
 * conversion, 50 characters) and call the five-parameter version.
 */
namespace ZallaFen
{
	/// <summary>
	/// Summary description for SQLSearchHelper.
	/// </summary>
	public class SQLSearchHelper
	{
		public SQLSearchHelper()
		{
		}

		/// <summary>
		/// Each space-separated token, with its apostrophes doubled, becomes one LIKE '%token%'
		/// test, and the tests are joined by AND. For example, red car on Name gives (Name LIKE
		/// '%red%' AND Name LIKE '%car%'). Empty tokens are kept, so a double space adds Name LIKE
		/// '%%'. A null search text returns an empty string.
		/// </summary>
		public static string ANDCondition(string Searchstring, string TableField)
		{
			string strCondition="";

			try
			{
				string[] Tokens=Searchstring.Split(' ');

				strCondition="(";

				for(int i=0;i<Tokens.Length;i++)
				{
					string strToken=Tokens[i].Replace("'","''");

					// While the condition still equals the opening bracket, the current token is
					// the first one and gets no joining operator.
					if(string.Compare(strCondition,"(")==0)  
					{
						strCondition+=TableField+" LIKE '%"+strToken+"%'";
					}
					else
					{
						strCondition+=" AND "+TableField+" LIKE '%"+strToken+"%'"; 
					}
				}

				strCondition+=")";

				return strCondition;
			}

			catch (System.Exception)
			{
				return strCondition;
			}
		}

		public static string ORCondition(string Searchstring, string TableField) 
		{
			string strCondition="";

			try
			{
				string[] Tokens=Searchstring.Split(' ');

				strCondition="(";

				for(int i=0;i<Tokens.Length;i++)
				{
					// Empty tokens from extra spaces are skipped unless the whole text is blank,
					// so a  b gives (F LIKE '%a%' OR F LIKE '%b%'), while an empty search keeps
					// its single token and gives (F LIKE '%%').
					if(Tokens[i].Length==0 && Searchstring.Trim().Length>0)
					{
						continue;
					}

					string strToken=Tokens[i].Replace("'","''");

					if(string.Compare(strCondition,"(")==0)  
					{
						strCondition+=TableField+" LIKE '%"+strToken+"%'";
					}
					else
					{
						strCondition+=" OR "+TableField+" LIKE '%"+strToken+"%'"; 
					}
				}

				strCondition+=")";

				return strCondition;
			}
			catch (System.Exception)
			{
				return strCondition;
			}
		}

		public static string ISNULLCondition(string TableField, DataHandler.SupportedDatabases DataBaseType)
		{
			return ISNULLCondition(TableField, true, DataBaseType, false, 50);
		}

		public static string ISNULLCondition(string TableField, DataHandler.SupportedDatabases DataBaseType, 
			bool bConvert2Char)
		{
			return ISNULLCondition(TableField, true, DataBaseType, bConvert2Char, 50);
		}

		public static string ISNULLCondition(string TableField, DataHandler.SupportedDatabases DataBaseType, 
			bool bConvert2Char, int iChars)
		{
			return ISNULLCondition(TableField, true, DataBaseType, bConvert2Char, iChars);
		}

		public static string ISNULLCondition(string TableField, bool bIncludeSpace, DataHandler.SupportedDatabases DataBaseType)
		{
			return ISNULLCondition(TableField, bIncludeSpace, DataBaseType, false, 50);
		}

		/// <summary>
		/// With bIncludeSpace the substitute and suffix are ' ', otherwise ''. For example, MySql
		/// with field Name gives CONCAT(IFNULL(Name, ' '), ' '), and SQL Server without conversion
		/// gives ISNULL(Name + ' ', ' '). bConvert2Char and iChars only affect the Access and SQL
		/// Server branches. A database type the switch does not list returns an empty string.
		/// </summary>
		public static string ISNULLCondition(string TableField, bool bIncludeSpace, DataHandler.SupportedDatabases DataBaseType, 
			bool bConvert2Char, int iChars) 
		{
			string strCondition="";

			try
			{
				string strSpace = "' '";
				if(bIncludeSpace == false)
				{
					strSpace = "''";
				}

				switch(DataBaseType)
				{
					case DataHandler.SupportedDatabases.MSAccess:
						if(bConvert2Char == false)
						{
							strCondition = "IIF(" + TableField + " Is NULL," + strSpace + "," + TableField + " + " + strSpace + ")";
						}
						else
						{
							strCondition = "IIF(" + TableField + " Is NULL," + strSpace + ", CStr( " + TableField + ") + " + strSpace + ")";
						}
						break;
					case DataHandler.SupportedDatabases.MicrosoftSqlServer:
					case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
					case DataHandler.SupportedDatabases.SqlServerExpress:
						if(bConvert2Char == false)
						{
							strCondition = "ISNULL(" + TableField + " + " + strSpace + ", " + strSpace + ")";
						}
						else
						{
							strCondition = "ISNULL(CONVERT(char (" + iChars.ToString() + "), " + TableField + ") + " + 
								strSpace + ", " + strSpace + ")";
						}
						break;
					case DataHandler.SupportedDatabases.MySql:
						strCondition = "CONCAT(IFNULL(" + TableField + ", " + strSpace + "), " + strSpace + ")";
						break;
					case DataHandler.SupportedDatabases.SqlAzure:
						strCondition = "CASE " + TableField + " WHEN " + TableField + " IS NULL THEN " + 
							strSpace + " ELSE " + TableField + " + " + strSpace + " END";
						break;
				}

				return strCondition;
			}
			catch (System.Exception)
			{
				return strCondition;
			}
		}
	}
}
