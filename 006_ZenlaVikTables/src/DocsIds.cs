/*
 * Keeps one document-number record per company and document type in tblDocs_Ids and hands out the
 * next number. GetNextId creates a missing record, reads it, and follows UseNextDocIdFrom once to
 * another document type whose counter is shared. SetNextId follows the same link and writes the
 * last number plus Increment back to the record it lands on. Read, Exists and Delete use
 * parameters added through AddParameter and clear the shared command afterwards; reads load the
 * row into the field array that the Object properties expose.
 */
using System;
using System.Data;
using ZallaFen;

namespace ZenlaVik.Tables
{
   public class DocsIds : TableHandlerDb
   {
      #region overloaded constructor
      public DocsIds(IDbConnection conDb) : base(conDb)
      {
         Init();
      }
      public DocsIds(IDbConnection conDb, IDbTransaction transaction)
         : base(conDb, transaction)
      {
         Init();
      }
      #endregion

      #region Properties
      private void Init()
      {
         // IdCompany and IdDocType are marked together as the composite key.
         Init("tblDocs_Ids");
         int i = FieldIndex("IdCompany");
         _arrFields[i].PrimaryKey = true;
         i = FieldIndex("IdDocType");
         _arrFields[i].PrimaryKey = true;
      }
      public Object AllowWYSIWYGMode
      {
         get { return FieldValGet("AllowWYSIWYGMode"); }
         set { FieldValSet("AllowWYSIWYGMode", value); }
      }

      public Object DocPath
      {
         get { return FieldValGet("DocPath"); }
         set { FieldValSet("DocPath", value); }
      }

      public Object IdCompany
      {
         get { return FieldValGet("IdCompany"); }
         set { FieldValSet("IdCompany", value); }
      }
      public Object IdDocType
      {
         get { return FieldValGet("IdDocType"); }
         set { FieldValSet("IdDocType", value); }
      }
      
      /// <summary>
      /// SetNextId adds this to the last number; values below 1 count as 1.
      /// </summary>
      public Object Increment
      {
         get { return FieldValGet("Increment"); }
         set { FieldValSet("Increment", value); }
      }

      public Object NextDocId
      {
         get { return FieldValGet("NextDocId"); }
         set { FieldValSet("NextDocId", value); }
      }

      public Object Template
      {
         get { return FieldValGet("Template"); }
         set { FieldValSet("Template", value); }
      }

      public Object TemplateForMail
      {
         get { return FieldValGet("TemplateForMail"); }
         set { FieldValSet("TemplateForMail", value); }
      }

      public Object UseNextDocIdFrom
      {
         get { return FieldValGet("UseNextDocIdFrom"); }
         set { FieldValSet("UseNextDocIdFrom", value); }
      }

      public Object AdditionalFiles
      {
         get { return FieldValGet("AdditionalFiles"); }
         set { FieldValSet("AdditionalFiles", value); }
      }
      #endregion

      #region Methods
      public override void Add()
      {
         base.Add();
         // New records start with the document folder under {AppPath} and the Default template;
         // GetNextId relies on this when it creates a missing record.
         DocPath = "{AppPath}\\Docs\\";
         Template = "Default";
      }

      /// <summary>
      /// Alle Einträge zu einer Firma löschen
      /// </summary>
      public void Delete(Object idCompany)
      {
         try
         {
            string strSql = "DELETE FROM " + Tablename + " WHERE IdCompany=@IdCompany";
            Command.CommandText = strSql;
            // A null idCompany is sent as DBNull, and IdCompany=NULL matches no row in SQL, so
            // nothing is deleted.
            AddParameter("@IdCompany", idCompany);
            Command.ExecuteNonQuery();
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x);
         }
         finally
         {
            Command.Parameters.Clear();
            CommandClear();
         }
      }
      /// <summary>
      /// Gibt es schon Einträge zu einer Firma/Belegart
      /// </summary>
      public bool Exists(Object idCompany, Object idDocType, ExHandler.enuExHandling OnEx)
      {
         bool bExists = false;
         try
         {
            Command.CommandText = "SELECT COUNT(*) FROM " + Tablename + " WHERE IdCompany=@IdCompany AND IdDocType=@IdDocType";
            AddParameter("@IdCompany", idCompany);
            AddParameter("@IdDocType", idDocType);
            // Convert copes with whatever numeric type the provider returns for COUNT(*); any
            // non-zero count means the pair exists, and a failure leaves false.
            int iCount = Convert.ToInt32(Command.ExecuteScalar());
            if (iCount != 0)
            {
               bExists = true;
            }
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x, OnEx);
         }
         finally
         {
            Command.Parameters.Clear();
            CommandClear();
         }
         return bExists;
      }


      /// <summary>
      /// Nächste freie BelegNr. für die Firma/Belegart wird vom Ident entnommen. 
      /// </summary>
      public int GetNextId(int IdCompany, int IdDocType)
      {
         int iNextId = 0;
         try
         {
            // A missing pair first gets a fresh record written, so that the following Read finds
            // it.
            if (!Exists(IdCompany, IdDocType, ExHandler.enuExHandling.IgnoreException))
            {
               Add();
               this.IdCompany = IdCompany;
               this.IdDocType = IdDocType;
               Update();
            }
            Read(IdCompany, IdDocType, ExHandler.enuExHandling.ThrowException);
            // wenn UseNextDocIdFrom gefüllt ist, muss dieser Datensatz gelesen werden
            if (Convert.ToInt32(UseNextDocIdFrom) != 0)
            {
               // Only one level is followed: the linked record's own UseNextDocIdFrom is not
               // checked again. E.g. type 2 pointing to type 1 returns type 1's NextDocId.
               Read(IdCompany, UseNextDocIdFrom, ExHandler.enuExHandling.ThrowException);
            }
            iNextId = Convert.ToInt32(NextDocId);

         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x);
         }
         // Zero, a negative value or any failure above falls back to 1.
         if (iNextId > 0)
         {
            return iNextId;
         }
         else
         {
            return 1;
         }
      }
      /// <summary>
      /// Belegart zurückgeben, deren Nummernkreis für die Firma/Belegart verwendet wird
      /// </summary>
      public int GetUseNextDocIdFrom(int IdCompany, int IdDocType)
      {
         // Returns the linked document type, or 0 when there is no link or the read fails.
         int iId = 0;
         try
         {
            Read(IdCompany, IdDocType, ExHandler.enuExHandling.ThrowException);
            if (Convert.ToInt32(UseNextDocIdFrom) != 0)
            {
               iId = Convert.ToInt32(UseNextDocIdFrom);
            }

         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x);
         }
         return iId;
      }



      /// <summary>
      /// NextDocId erhöhen -> letzter Nr. + Increment 
      /// </summary>
      public void SetNextId(int IdCompany, int IdDocType, int IdLast)
      {
         try
         {
            Read(IdCompany, IdDocType, ExHandler.enuExHandling.ThrowException);
            // wenn UseNextDocIdFrom gefüllt ist, muss dieser Datensatz gelesen werden
            int iDocType;
            if (Convert.ToInt32(UseNextDocIdFrom) != 0)
            {
               iDocType = Convert.ToInt32(UseNextDocIdFrom);
               Read(IdCompany, iDocType, ExHandler.enuExHandling.ThrowException);
            }
            else
            {
               iDocType = IdDocType;
            }

            // Increment below 1 is treated as 1; e.g. IdLast=100 with Increment 0 stores 101, and
            // with Increment 5 stores 105.
            int iIncrement = Convert.ToInt32(Increment);
            if (iIncrement <= 0)
            {
               iIncrement = 1;
            }
            int iNextId = IdLast + iIncrement;
            // The UPDATE targets iDocType, so a linked type advances the shared counter of the
            // type it points to, not its own record.
            string strSql = @"UPDATE " + Tablename + @" SET NextDocId=" + iNextId + @" WHERE IdCompany=" + IdCompany + " AND IdDocType=" + iDocType;
            Command.CommandText = strSql;
            Command.ExecuteNonQuery();
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x);
         }
         finally
         {
            CommandClear();
         }
      }
      public bool Read(Object IdCompany, Object IdDocType, ExHandler.enuExHandling OnEx = ExHandler.enuExHandling.IgnoreException)
      {
         IDataReader drRead = null;
         bool bFound = false;
         try
         {
            DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeByte, "");
            string strSql = @"SELECT * FROM " + Tablename + @" WHERE IdCompany=@IdCompany AND IdDocType=@IdDocType";
            Command.CommandText = strSql;
            AddParameter("@IdCompany", IdCompany);
            AddParameter("@IdDocType", IdDocType);
            drRead = Command.ExecuteReader();
            // Only the first row is used, and its values replace the field array; that is why
            // GetNextId's second Read leaves the linked record's values in the properties.
            if (drRead.Read())
            {
               FillFieldArray(drRead);
               bFound = true;
            }
            else
            // Kein Datensatz gefunden
            {
               // If ThrowException raises, the catch hands it to HandleException with OnEx and
               // false is returned.
               _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, Tablename);
            }
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x, OnEx);
         }
         finally
         {
            if (drRead != null)
            {
               drRead.Close();
               drRead.Dispose();
            }
            // Parameters are cleared so that the next AddParameter calls start from an empty list
            // on the shared command.
            Command.Parameters.Clear();
            CommandClear();
         }
         return bFound;
      }

      /// <summary>
      /// Creates a provider-specific parameter on Command; null becomes DBNull.Value, which
      /// providers need in order to send SQL NULL.
      /// </summary>
      private void AddParameter(string name, Object value)
      {
         IDbDataParameter p = Command.CreateParameter();
         p.ParameterName = name;
         p.Value = value ?? DBNull.Value;
         Command.Parameters.Add(p);
      }

      #endregion
   }
}
