/*
 * Manages the recipients attached to a privacy record through IdAutoPrivacy, each pointing to an
 * address by IdAdress. Query joins the recipients with tblAdress and looks up the country name for
 * listing. Count and DeleteX work on all recipients of one privacy record. The Adress property
 * gives a lazily created address handler that follows this handler's current transaction.
 */
using System;
using System.Data;
using ZallaFen;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
	public class Privacy_Recipients : TableHandlerDb
	{
		private Adress		mclsAdress;


		/// <summary>
		/// Konnstruktor
		/// </summary>
		/// <param name="conDb">Datenbankverbindung.</param>
		public Privacy_Recipients(IDbConnection conDb) : base(conDb)
		{
			Init();
		}
		public Privacy_Recipients(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
		{
			Init();
		}


		private void Init()
		{
			Init("tblPrivacy_Recipients");
				}


		/// <summary>
		/// Created once and reused. On each access it is moved onto the current transaction, so it
		/// joins whatever transaction this handler is in.
		/// </summary>
		public Adress Adress
		{
			get
			{
				if (mclsAdress == null)
				{
					mclsAdress				= new Adress(_conDb, Transaction);
				}
				else
				{
					mclsAdress.Transaction	= Transaction;
				}
				return mclsAdress;
			}
		}


		#region Property Accesses

		/// <summary>
		/// Read-only, because the value is only ever read from the stored record.
		/// </summary>
		public object IdAuto 
		{
			get{return FieldValGet("IdAuto");}
		}

		public object IdAutoPrivacy 
		{
			get { return FieldValGet("IdAutoPrivacy"); }
			set { FieldValSet("IdAutoPrivacy", value); }
		}
		public object IdAdress 
		{
			get { return FieldValGet("IdAdress"); }
			set { FieldValSet("IdAdress", value); }
		}
		public object Description 
		{
			get{return FieldValGet("Description");} 
			set{FieldValSet("Description", value);}
		}

		#endregion


		/// <summary>
		/// The inner join drops recipients whose IdAdress has no row in tblAdress. The A-prefixed
		/// aliases expose address fields next to R.*, and ACountry is resolved from tblCountries by
		/// IdCountry. On failure the result is null, unless OnEx throws.
		/// </summary>
		public DataTable Query(int IDAutoPrivacy, ExHandler.enuExHandling OnEx)
		{ // Abfrage
			try
			{
                string		SQL             = "SELECT R.*, A.CompanyName1, A.CompanyName2,  A.CompanyName1 AS ACompanyName1"
                                            + ", A.CompanyName2 AS ACompanyName2, A.Zip AS AZip, A.Street AS AStreet, A.City AS ACity, R.Description AS ADescription"
                                            + ",  A.ID AS AIdAdress, (SELECT Country FROM tblCountries WHERE Nr=A.IdCountry) AS ACountry "
                                            + "FROM " + Tablename + " AS R INNER JOIN tblAdress AS A ON A.ID = R.IdAdress "
                                            + "WHERE R.IdAutoPrivacy=" + IDAutoPrivacy.ToString();
				DataSet	    dataSSet		= new DataSet(Tablename);
                IDataAdapter adapter        = SDDBConnection.GetAdapter(_conDb, Transaction, SQL);
				adapter.Fill(dataSSet);
				return		dataSSet.Tables[0];
			}
			catch (System.Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return null;
			}					
		}


		/// <summary>
		/// Any error is ignored and 0 is returned, so a failed count cannot be told apart from an
		/// empty one.
		/// </summary>
		public int Count(int IDAutoPrivacy)
		{
			int				iCount	= 0;
			try
			{
                string      SQL     = "SELECT Count(IdAuto) FROM " + Tablename + " AS D WHERE D.IdAutoPrivacy=" + IDAutoPrivacy.ToString();

				Command.CommandText	= SQL;
				iCount				= DataHandler.CInt(Command.ExecuteScalar());
				return				iCount;
			}
			catch (System.Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
				return				iCount;
			}
			finally
			{
				CommandClear();
			}
		}


		/// <summary>
		/// The id must parse as a long. Otherwise the parse exception is rethrown through the
		/// handler before any delete runs.
		/// </summary>
		public void DeleteX(string sIDAutoPrivacy)
		{
			try
			{
				Command.CommandText	= "DELETE FROM " + Tablename + " WHERE IdAutoPrivacy=" + long.Parse(sIDAutoPrivacy);
				Command.ExecuteNonQuery();
			}
			catch (System.Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();
			}
		}
	}
}
