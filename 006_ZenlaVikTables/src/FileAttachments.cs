/*
 * Reads and writes rows of tblFileAttachments, where each row ties a file path and name to a
 * record elsewhere through the SourceTable, SourceField and SourceId columns. The property
 * accessors get and set named fields of the base handler's current record. The query methods build
 * SQL text by concatenation and run it either through the shared Command or through an adapter
 * from SDDBConnection on the same connection and transaction. SqlWhere and the EscapeSql pair form
 * the common filter builder. GetSqlSelect supplies a dialect-specific select, with employee name,
 * state description and a computed file extension, which several queries wrap as the derived table
 * V. Every method that uses Command calls CommandClear in finally, whether or not the statement
 * succeeded.
 */
using ZallaFen;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Table handler bound to tblFileAttachments. Both constructors hand the connection, and
    /// optionally a transaction, to the base and then run Init, so the field metadata is set up
    /// before any property is read.
    /// </summary>
    public class FileAttachments : TableHandlerDb
    {
        public FileAttachments(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }

        /// <summary>
        /// Takes a transaction as well as the connection. Otherwise it is identical to the first
        /// constructor, including the call to Init.
        /// </summary>
        public FileAttachments(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }

        /// <summary>
        /// Loads the field list for tblFileAttachments through the base Init. It then changes the
        /// type code of DateCreated to the date type.
        /// </summary>
        private void Init()
        {
            Init("tblFileAttachments");

            //DateCreated
            int iIndex = FieldIndex("DateCreated");
            // This runs after Init("tblFileAttachments"), so the field array is filled and
            // FieldIndex can find DateCreated by name.
            _arrFields[iIndex].TypeCode = DataTypes.enuPeldaTix.TypeDate;
        }

        #region Public Interfaces

        #region Fields

        /// <summary>
        /// There is no setter, so the key can only be read from a loaded record. Locate selects and
        /// orders rows by this value.
        /// </summary>
        public object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }

        /// <summary>
        /// SourceTable, SourceField and SourceId together form the filter used by SqlWhere, Count,
        /// Exists, DeleteX, Locate and the first Query overloads.
        /// </summary>
        public object SourceTable
        {
            get { return FieldValGet("SourceTable"); }
            set { FieldValSet("SourceTable", value); }
        }

        public object SourceField
        {
            get { return FieldValGet("SourceField"); }
            set { FieldValSet("SourceField", value); }
        }

        /// <summary>
        /// SourceId may hold a composite pipe-separated key, such as one built by GenerateDocID or
        /// GenerateEmailID. AlternateFilePath splits it on '|'.
        /// </summary>
        public object SourceId
        {
            get { return FieldValGet("SourceId"); }
            set { FieldValSet("SourceId", value); }
        }

        public object FilePath
        {
            get { return FieldValGet("FilePath"); }
            set { FieldValSet("FilePath", value); }
        }

        public object FileName
        {
            get { return FieldValGet("FileName"); }
            set { FieldValSet("FileName", value); }
        }

        /// <summary>
        /// Details is parsed by ContentId and OCRText. It may carry key=value text containing
        /// "ContentId=" or "OCRText=", or a bare value that those two properties classify by its
        /// number of spaces.
        /// </summary>
        public object Details
        {
            get { return FieldValGet("Details"); }
            set { FieldValSet("Details", value); }
        }

        /// <summary>
        /// FreeField1 to FreeField5 are read as five nested levels by the GetHierarchyLevel
        /// methods, and each can be matched exactly by the free-field Query overload.
        /// </summary>
        public object FreeField1
        {
            get { return FieldValGet("FreeField1"); }
            set { FieldValSet("FreeField1", value); }
        }

        public object FreeField2
        {
            get { return FieldValGet("FreeField2"); }
            set { FieldValSet("FreeField2", value); }
        }

        public object FreeField3
        {
            get { return FieldValGet("FreeField3"); }
            set { FieldValSet("FreeField3", value); }
        }

        public object FreeField4
        {
            get { return FieldValGet("FreeField4"); }
            set { FieldValSet("FreeField4", value); }
        }

        public object FreeField5
        {
            get { return FieldValGet("FreeField5"); }
            set { FieldValSet("FreeField5", value); }
        }

        /// <summary>
        /// Add fills UserCreated and DateCreated. GetSqlSelect joins UserCreated to tblEmployees.ID
        /// to produce the Employee and Shortcut columns.
        /// </summary>
        public object UserCreated
        {
            get { return FieldValGet("UserCreated"); }
            set { FieldValSet("UserCreated", value); }
        }

        public object DateCreated
        {
            get { return FieldValGet("DateCreated"); }
            set { FieldValSet("DateCreated", value); }
        }

        public object Version
        {
            get { return FieldValGet("Version"); }
            set { FieldValSet("Version", value); }
        }

        /// <summary>
        /// GetSqlSelect matches this value against tblConstants.Nr in group DMSSTATE to produce
        /// StateDescription.
        /// </summary>
        public object IdState
        {
            get { return FieldValGet("IdState"); }
            set { FieldValSet("IdState", value); }
        }

        public object LockedUser
        {
            get { return FieldValGet("LockedUser"); }
            set { FieldValSet("LockedUser", value); }
        }

        /// <summary>
        /// UsedLockGuidsTable and UsedLockGuids return the distinct values of this column across
        /// the whole table.
        /// </summary>
        public object LockID
        {
            get { return FieldValGet("LockID"); }
            set { FieldValSet("LockID", value); }
        }

        /// <summary>
        /// Converts Details and the trimmed FileName to strings and delegates to the static
        /// GetContentId. The result is "" when neither rule there finds an id.
        /// </summary>
        public string ContentId
        {
            get
            {
                return GetContentId(DataHandler.CString(Details), DataHandler.CString(FileName).Trim());
            }
        }

        /// <summary>
        /// Picks OCR text out of Details. When a marker is present, it returns everything after the
        /// first "OCRText=". Otherwise it returns the whole of Details only if the trimmed text has
        /// at least two spaces. For example, "a=1;OCRText=Hello world" gives "Hello world", while
        /// "scan.pdf" gives "".
        /// </summary>
        public string OCRText
        {
            get
            {
                string sDetails = DataHandler.CString(Details);
                string sOCRText = "";

                if (sDetails.Contains("OCRText="))
                {
                    int position = sDetails.IndexOf("OCRText=");
                    // Adding 8, the length of "OCRText=", starts the substring right after the
                    // marker. The substring runs to the end of Details, so any later key=value
                    // text is included.
                    sOCRText = sDetails.Substring(position + 8);
                }
                else
                {
                    // Bare Details with two or more spaces counts as OCR text here. GetContentId
                    // accepts bare Details only when it has fewer than two spaces, so the same
                    // bare value is never taken as both.
                    int spaceCount = StringUtilities.CountChars(sDetails.Trim(), ' ');
                    if (spaceCount >= 2)
                        sOCRText = sDetails;
                }

                return sOCRText;
            }
        }

        /// <summary>
        /// Select text without the Details column, built for this handler's database type. Several
        /// queries below wrap it as the derived table V.
        /// </summary>
        public string SqlSelect
        {
            get { return GetSqlSelect(false); }
        }

        /// <summary>
        /// Same select text with A.Details added after the free fields.
        /// </summary>
        public string SqlSelectDetails
        {
            get { return GetSqlSelect(true); }
        }

        /// <summary>
        /// Builds a file name prefixed from the parts of SourceId. When SourceId splits on '|' into
        /// at least three parts, the result is part 0 formatted with "00", part 1 unchanged and
        /// part 2 formatted with "00000000", joined by underscores and followed by FileName. With
        /// an empty SourceId, or fewer than three parts, the plain FileName is returned. Any parts
        /// after the third are ignored.
        /// </summary>
        public string AlternateFilePath
        {
            get 
            {
                string sPath = DataHandler.CString(FileName);

                string sSourceId = DataHandler.CString(SourceId);
                if (!string.IsNullOrEmpty(sSourceId))
                {
                    string sVal = DataHandler.CString(sSourceId);
                    string[] values = sVal.Split('|');
                    if (values.Length > 2)
                        sPath = DataHandler.FormatValue(values[0], "00") + "_" + values[1] + "_" + DataHandler.FormatValue(values[2], "00000000") + "_" + DataHandler.CString(FileName);  
                }
                return sPath; 
            }
        }

        #endregion

        /// <summary>
        /// Finds a content id in Details in one of two ways. If Details contains "ContentId=", it
        /// is parsed as a ParamString and the ContentId value is returned as text. Otherwise
        /// Details itself is the id when its trimmed form has fewer than two spaces and it starts
        /// with the trimmed file name. For example, "photo.jpg@x1" with file name "photo.jpg" is
        /// returned unchanged, while "some scanned page text" gives "". An empty Details always
        /// yields "".
        /// </summary>
        public static string GetContentId(string sDetails, string sFileName)
        {
            string sContentID = "";

            if (sDetails.Contains("ContentId="))
            {
                ParamString strDetails = new ParamString(sDetails);
                sContentID = strDetails.GetValue("ContentId").ToString();
            }
            else
            {
                int spaceCount = StringUtilities.CountChars(sDetails.Trim(), ' ');
                if (spaceCount < 2 && sDetails.StartsWith(DataHandler.CString(sFileName).Trim()))
                    sContentID = sDetails;
            }

            return sContentID;
        }

        /// <summary>
        /// Copies the attachment rows of one document to another with a single INSERT ... SELECT
        /// run on the server. Only rows whose SourceTable is 'tblDocs' and whose SourceId equals
        /// the source key are selected. Each copy keeps its SourceTable, path, name, details, free
        /// fields, creator, creation date, state and version. SourceField and SourceId are
        /// rewritten to the destination key form. IdAuto, LockedUser and LockID are not in the
        /// column list. For example, copying doc 5, type 2, company 1 to doc 9 of the same type and
        /// company reads SourceId '5|2|1' and writes '9|2|1'.
        /// </summary>
        public void CopyDocsAttachments(int IdDocSource, int IdDocTypeSource, int IdCompanySource, int IdDocDestination, int IdDocTypeDestination, int IdCompanyDestination)
        {
            try
            {
                string sqlStatement = "INSERT INTO tblFileAttachments (SourceTable, SourceField, SourceId, FilePath, FileName, Details, FreeField1,FreeField2, FreeField3, FreeField4, FreeField5, UserCreated, DateCreated, IdState, Version) ";

                // E-mails and incoming e-mails are keyed by a single "ID" field in company|type|doc
                // order. All other types use "IdDoc|IdDocType|IdCompany" in doc|type|company
                // order. The source and destination are tested separately, so a copy can cross
                // from one key form to the other.
                if (IdDocTypeDestination == DocsMerchandise.cDocTypeEMail || IdDocTypeDestination == DocsMerchandise.cDocTypeEMailIn)
                    sqlStatement += "SELECT SourceTable, 'ID', '" + GenerateEmailID(IdDocDestination, IdDocTypeDestination, IdCompanyDestination) + "', ";
                else
                    sqlStatement += "SELECT SourceTable, 'IdDoc|IdDocType|IdCompany', '" + GenerateDocID(IdDocDestination, IdDocTypeDestination, IdCompanyDestination) + "', ";
                 
                // The columns of this SELECT must line up, position for position, with the INSERT
                // column list at the start of the statement.
                sqlStatement += "FilePath, FileName, Details, FreeField1, FreeField2, FreeField3, FreeField4, FreeField5, UserCreated, DateCreated, IdState, Version FROM tblFileAttachments ";
                
                if (IdDocTypeSource == DocsMerchandise.cDocTypeEMail || IdDocTypeSource == DocsMerchandise.cDocTypeEMailIn)
                    sqlStatement += SqlWhere("tblDocs", "ID", GenerateEmailID(IdDocSource, IdDocTypeSource, IdCompanySource));
                else
                    sqlStatement += SqlWhere("tblDocs", "IdDoc|IdDocType|IdCompany", GenerateDocID(IdDocSource, IdDocTypeSource, IdCompanySource));

                Command.CommandText = sqlStatement;
                // Attaches the handler's transaction to the command before the insert runs.
                Command.Transaction = Transaction;
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any failure is passed on to the handler with ThrowException.
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Builds the document key in doc|type|company order. For example, (5, 2, 1) gives "5|2|1".
        /// </summary>
        public string GenerateDocID(int IdDoc, int IdDocType, int IdCompany)
        {
            return IdDoc.ToString() + "|" + IdDocType.ToString() + "|" + IdCompany.ToString();
        }
        /// <summary>
        /// Builds the key in reverse, company|type|doc order. For example, (5, 2, 1) gives "1|2|5".
        /// A row written with one form is not matched by a filter built with the other.
        /// </summary>
        public string GenerateEmailID(int IdDoc, int IdDocType, int IdCompany)
        {
            return IdCompany.ToString() + "|" + IdDocType.ToString() + "|" + IdDoc.ToString();
        }

        /// <summary>
        /// Instance shortcut that passes this handler's mDatabaseType to the static builder.
        /// </summary>
        string GetSqlSelect(bool bUseDetails)
        {
            return GetSqlSelect(bUseDetails, mDatabaseType);
        }

        /// <summary>
        /// Builds the shared select with alias A for the attachments and E for employees. The
        /// statement ends after the join, with no WHERE, so callers append SqlWhere and a sort
        /// clause or wrap the whole text as a derived table. The LEFT JOIN keeps attachments that
        /// have no matching employee; for those, Shortcut and Employee come back null.
        /// </summary>
        public static string GetSqlSelect(bool bUseDetails, DataHandler.SupportedDatabases mDatabaseType)
        {
            string sSelect = "SELECT ";

            // TOP (100) PERCENT is added only for the two SQL Server types. It limits nothing,
            // because it keeps every row.
            if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
                sSelect += " TOP (100) PERCENT ";

            sSelect += "A.IdAuto, A.FileName, A.FilePath, A.SourceTable, A.SourceField, A.SourceId, A.UserCreated, A.DateCreated, A.Version, A.IdState, E.Shortcut, ";

            //Freefields
            sSelect += "A.FreeField1, A.FreeField2, A.FreeField3, A.FreeField4, A.FreeField5, ";

            //Details
            if (bUseDetails)
                sSelect += "A.Details, ";

            // Employee name concatenation differs by dialect: CONCAT for MySQL and MariaDB, and +
            // for the other types. On the MySQL/MariaDB branch the Grouping column is passed
            // through DataHandler.EscapeSqlField. StateDescription comes from a scalar subquery
            // and is null when no DMSSTATE constant has that number.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MySql:
                case DataHandler.SupportedDatabases.MariaDB:
                    sSelect += "CONCAT(E.Surname,' ',E.Forename) AS Employee, (SELECT C.Lettering FROM tblConstants AS C WHERE C." + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + " ='DMSSTATE' AND C.Nr=A.IdState) AS StateDescription, ";
                    break;
                default:
                    sSelect += "(E.Surname + ' ' + E.Forename) AS Employee,  (SELECT C.Lettering FROM tblConstants AS C WHERE C.Grouping='DMSSTATE' AND C.Nr=A.IdState) AS StateDescription, ";
                    break;
            }

            // Extension is computed in SQL, without the dot, so that callers can filter and group
            // on it. SQL Server and MySQL/MariaDB find the last dot by reversing the trimmed name.
            // For example, "report.final.pdf" reverses to "fdp.lanif.troper", the first dot is at
            // 4, and the right-hand 3 characters give "pdf". On SQL Server a name without a dot
            // gives ''.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // Access looks only at the last five characters. For "report.pdf", RIGHT(...,
                    // 5) is "t.pdf" and INSTR finds the dot at 2. RIGHT(name, 3) is then "pdf",
                    // which contains no dot, so the outer RIGHT keeps all 3 characters.
                    sSelect += "RIGHT(RIGHT(RTRIM(Filename), 5 - INSTR(RIGHT(RTRIM(Filename),5),'.')), LEN(RIGHT(RTRIM(Filename), 5 - INSTR(RIGHT(Rtrim(Filename),5),'.'))) - INSTR(RIGHT(RTRIM(Filename), 5 - INSTR(RIGHT(RTRIM(Filename),5),'.')), '.')) AS Extension ";
                    break;
                case DataHandler.SupportedDatabases.MySql:
                case DataHandler.SupportedDatabases.MariaDB:
                    sSelect += "RIGHT(RTRIM(Filename), INSTR(REVERSE(RTRIM(Filename)), '.') - 1) AS Extension ";
                    break;
                case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                case DataHandler.SupportedDatabases.SqlServerExpress:
                    sSelect += "CASE WHEN CHARINDEX('.', REVERSE(RTRIM(Filename))) > 0 THEN RIGHT(RTRIM(Filename), CHARINDEX('.', REVERSE(RTRIM(Filename))) - 1) ELSE '' END AS Extension ";
                    break;
            }

            sSelect += " FROM tblFileAttachments AS A LEFT JOIN tblEmployees AS E ON A.UserCreated = E.ID ";

            return sSelect;
        }

        /// <summary>
        /// Prepares a new record through base.Add, then stamps the creator and creation time.
        /// UserCreated is msUserId, or "ADMIN" when msUserId is null or empty. DateCreated is the
        /// local DateTime.Now, stored in the field that Init typed as a date.
        /// </summary>
        public override void Add()
        {
            base.Add();
            
            UserCreated = msUserId;

            if(string.IsNullOrEmpty(msUserId))
                UserCreated = "ADMIN";

            DateCreated = DateTime.Now;
        }

        /// <summary>
        /// Counts rows whose three source columns equal the arguments exactly. Unlike SqlWhere, an
        /// empty argument is not dropped here: it requires the column to equal ''. A null argument
        /// stays null through EscapeSql and is concatenated as "", so it behaves the same as an
        /// empty one.
        /// </summary>
        public int Count(string sourceTable, string sourceField, string sourceId)
        {
            int iCount = 0;
            try
            {
                string sqlSelect = "SELECT COUNT(*) FROM " + Tablename + " WHERE SourceTable='" + EscapeSql(sourceTable, mDatabaseType)
                                   + "' AND sourceField='" + EscapeSql(sourceField, mDatabaseType)
                                   + "' AND SourceId='" + EscapeSql(sourceId, mDatabaseType) + "'";

                Command.CommandText = sqlSelect;
                // ExecuteScalar returns the COUNT(*) value as an object, and DataHandler.CInt
                // converts it to int.
                iCount = DataHandler.CInt(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                iCount = 0;
            }
            finally
            {
                CommandClear();
            }

            return iCount;
        }

        /// <summary>
        /// Deletes every row matched by SqlWhere. Empty or null arguments add no condition. With
        /// all three empty, SqlWhere returns "" and the DELETE has no filter, so it removes every
        /// row of tblFileAttachments.
        /// </summary>
        public void DeleteX(string sourceTable, string sourceField, string sourceId)
        {
            try
            {
                string sqlStatement = "DELETE FROM " + Tablename + SqlWhere(sourceTable, sourceField, sourceId);

                Command.CommandText = sqlStatement;
                // Attaches the handler's transaction so that the delete runs inside it.
                Command.Transaction = Transaction;
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Returns true when at least one row matches SqlWhere. As in DeleteX, empty arguments
        /// widen the filter, so all three empty asks whether the table has any row at all.
        /// </summary>
        public bool Exists(string sourceTable, string sourceField, string sourceId, ExHandler.enuExHandling OnEx)
        {
            bool bExists = false;
            try
            {
                string sqlStatement = "SELECT Count(*) FROM " + Tablename + SqlWhere(sourceTable, sourceField, sourceId);
                Command.CommandText = sqlStatement;
                if (Convert.ToInt32(Command.ExecuteScalar()) != 0)
                    bExists = true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }

            return bExists;
        }

        /// <summary>
        /// Loads one row into the handler's field array, chosen by IdAuto and direction among the
        /// rows matching the source filter. FindFirst takes the nearest IdAuto at or below idAuto,
        /// and FindNext the nearest at or above. MovePrevious and MoveNext take the nearest
        /// strictly below or above. MoveFirst and MoveLast ignore idAuto, and any other direction
        /// needs an exact match. For example, with rows 3, 7 and 12 and idAuto 8: FindFirst and
        /// MovePrevious give 7, FindNext and MoveNext give 12, and an exact match fails.
        /// </summary>
        public bool Locate(int idAuto, string sourceTable, string sourceField, string sourceId,
                            TableHandler.enuMoveDirections iDirection, ExHandler.enuExHandling iOnEx)
        {
            IDataReader dr = null;
            String strSQL, strQueryExtended;

            try
            {
                strSQL = "";
                // SqlWhere returns a clause that starts with " WHERE ". Removing the keyword
                // leaves only the conditions, so they can follow " AND ". An empty filter becomes
                // 1=1 so that the AND still forms valid SQL.
                string where = SqlWhere(sourceTable, sourceField, sourceId).Replace("WHERE", "").Trim();
                if (where.Length == 0)
                    where = "1=1";
                switch (iDirection)
                {
                    // TOP 1 serves Access and SQL Server, and LIMIT 1 serves MySQL and MariaDB.
                    // The ORDER BY on IdAuto decides which single row is the nearest one.
                    case TableHandler.enuMoveDirections.FindFirst:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                strSQL = "SELECT TOP 1 * FROM " + Tablename
                                       + " WHERE IdAuto <= " + idAuto
                                       + " AND " + where
                                       + " ORDER BY IdAuto DESC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                strSQL = "SELECT * FROM " + Tablename
                                      + " WHERE IdAuto <= " + idAuto
                                      + " AND " + where
                                      + " ORDER BY IdAuto DESC LIMIT 1";
                                break;
                        }

                        break;
                    case TableHandler.enuMoveDirections.FindNext:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                strSQL = "SELECT TOP 1 * FROM " + Tablename
                                       + " WHERE IdAuto >= " + idAuto
                                       + " AND " + where
                                       + " ORDER BY IdAuto ASC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                strSQL = "SELECT * FROM " + Tablename
                                      + " WHERE IdAuto >= " + idAuto
                                      + " AND " + where
                                      + " ORDER BY IdAuto ASC LIMIT 1";
                                break;
                        }

                        break;
                    case TableHandler.enuMoveDirections.MoveFirst:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                strSQL = "SELECT TOP 1 * FROM " + Tablename
                                          + " WHERE " + where
                                          + " ORDER BY IdAuto ASC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                strSQL = "SELECT * FROM " + Tablename
                                         + " WHERE " + where
                                         + " ORDER BY IdAuto ASC LIMIT 1";
                                break;
                        }
                        break;
                    case TableHandler.enuMoveDirections.MovePrevious:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                strSQL = "SELECT TOP 1 * FROM " + Tablename
                                      + " WHERE IdAuto < " + idAuto
                                      + " AND " + where
                                      + " ORDER BY IdAuto DESC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                strSQL = "SELECT * FROM " + Tablename
                                      + " WHERE IdAuto < " + idAuto
                                      + " AND " + where
                                      + " ORDER BY IdAuto DESC LIMIT 1";
                                break;
                        }
                        break;
                    case TableHandler.enuMoveDirections.MoveNext:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                strSQL = "SELECT TOP 1 * FROM " + Tablename
                                      + " WHERE IdAuto > " + idAuto
                                      + " AND " + where
                                      + " ORDER BY IdAuto ASC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                strSQL = "SELECT * FROM " + Tablename
                                      + " WHERE IdAuto > " + idAuto
                                      + " AND " + where
                                      + " ORDER BY IdAuto ASC LIMIT 1";
                                break;
                        }
                        break;
                    case TableHandler.enuMoveDirections.MoveLast:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                strSQL = "SELECT TOP 1 * FROM " + Tablename
                                          + " WHERE " + where
                                          + " ORDER BY IdAuto DESC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                strSQL = "SELECT * FROM " + Tablename
                                       + " WHERE " + where
                                       + " ORDER BY IdAuto DESC LIMIT 1";
                                break;
                        }

                        break;
                    default:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                strSQL = "SELECT TOP 1 * FROM " + Tablename
                                       + " WHERE IdAuto=" + idAuto
                                       + " AND " + where;
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                strSQL = "SELECT * FROM " + Tablename
                                       + " WHERE IdAuto=" + idAuto
                                       + " AND " + where
                                       + " LIMIT 1";
                                break;
                        }
                        break;
                }

                Command.CommandText = strSQL;
                dr = Command.ExecuteReader();

                // On a hit, the row is copied into the field array and CancelUpdate is called on
                // the handler before IsNothing is cleared. The method then returns true.
                if (dr.Read())
                {
                    FillFieldArray(dr);
                    CancelUpdate();
                    IsNothing = false;
                    dr.Close();

                    return true;
                }
                else
                {
                    // On a miss, ActualPosition reports RecordNotFound with the id and table name,
                    // and every other direction reports NoRecordDisplayed. Because this happens
                    // inside the try, anything ThrowException raises reaches the catch below and
                    // is handled with iOnEx.
                    if (iDirection == TableHandler.enuMoveDirections.ActualPosition)
                        _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, idAuto, Tablename);
                    else
                        _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.NoRecordDisplayed);

                    return false;
                }
            }
            catch (Exception ex)
            {
                // Errors are handled according to the caller's iOnEx, and the method returns
                // false.
                _clsExHandler.HandleException(ex, iOnEx);

                return false;
            }
            finally
            {
                // The reader is closed and disposed, and the command cleared, on every path,
                // including the early returns above.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }

                CommandClear();
            }
        }

        /// <summary>
        /// Doubles each single quote so that the value can sit inside a quoted SQL literal. For
        /// example, O'Neil becomes O''Neil. A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// For MySQL and MariaDB, backslashes are doubled as well before the quotes are handled.
        /// For example, C:\docs\O'Neil becomes C:\\docs\\O''Neil. Other database types get quote
        /// doubling only.
        /// </summary>
        private static string EscapeSql(string value, DataHandler.SupportedDatabases databaseType)
        {
            if (value != null && (databaseType == DataHandler.SupportedDatabases.MySql || databaseType == DataHandler.SupportedDatabases.MariaDB))
                value = value.Replace("\\", "\\\\");

            return EscapeSql(value);
        }

        /// <summary>
        /// Builds a WHERE clause with a leading space from the non-empty source values, joined by
        /// AND. Null or empty values add no condition. For example, ("tblDocs", "", "5|2|1") gives
        /// " WHERE SourceTable='tblDocs' AND SourceId='5|2|1'". When all three are empty, the
        /// result is "".
        /// </summary>
        public string SqlWhere(string sourceTable, string sourceField, string sourceId)
        {
            string sWhere = "";

            if (!string.IsNullOrEmpty(sourceTable))
                sWhere = " WHERE SourceTable='" + EscapeSql(sourceTable, mDatabaseType) + "'";
            if (!string.IsNullOrEmpty(sourceField))
            {
                if (string.IsNullOrEmpty(sWhere))
                    sWhere = " WHERE ";
                else
                    sWhere += " AND ";

                sWhere += "SourceField='" + EscapeSql(sourceField, mDatabaseType) + "'";
            }
            if (!string.IsNullOrEmpty(sourceId))
            {
                if (string.IsNullOrEmpty(sWhere))
                    sWhere = " WHERE ";
                else
                    sWhere += " AND ";

                sWhere += "SourceId='" + EscapeSql(sourceId, mDatabaseType) + "'";
            }

            return sWhere;
        }

        /// <summary>
        /// Shortcut with no sort text and without the Details column.
        /// </summary>
        public DataTable Query(string sourceTable, string sourceField, string sourceId, ExHandler.enuExHandling OnEx)
        {
            return Query(sourceTable, sourceField, sourceId, OnEx, "", false);
        }

        public DataTable Query(string sourceTable, string sourceField, string sourceId, ExHandler.enuExHandling OnEx, string sort)
        {
            return Query(sourceTable, sourceField, sourceId, OnEx, sort, false);
        }

        /// <summary>
        /// Runs the shared select filtered by SqlWhere. The sort text is appended unchanged, so it
        /// needs its own leading space and keyword, such as " ORDER BY A.FileName". The adapter
        /// fills a new DataSet, and its first table is returned. On failure the error is handled
        /// with OnEx and null is returned, so callers must check for null.
        /// </summary>
        public DataTable Query(string sourceTable, string sourceField, string sourceId, ExHandler.enuExHandling OnEx, string sort, bool useDetails)
        {
            try
            {
                string sSql = GetSqlSelect(useDetails)
                            + SqlWhere(sourceTable, sourceField, sourceId)
                            + sort;

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                return mdstable.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Returns the same SQL text that Query would run, without executing it. This overload
        /// leaves Details out.
        /// </summary>
        public string QueryString(string sourceTable, string sourceField, string sourceId, string sort)
        {
            return GetSqlSelect(false)
                    + SqlWhere(sourceTable, sourceField, sourceId)
                    + sort;
        }

        /// <summary>
        /// Same as the overload above, but useDetails decides whether A.Details is selected.
        /// </summary>
        public string QueryString(string sourceTable, string sourceField, string sourceId, string sort, bool useDetails)
        {
            return GetSqlSelect(useDetails)
                    + SqlWhere(sourceTable, sourceField, sourceId)
                    + sort;
        }

        /// <summary>
        /// Wraps SqlSelect as V so that the computed Extension alias can be filtered, because an
        /// alias cannot be used in the WHERE of its own SELECT. The extension must be given without
        /// the dot, for example "pdf".
        /// </summary>
        public DataTable Query(string fileExtension, ExHandler.enuExHandling OnEx)
        {
            try
            {
                string sSql = "SELECT * FROM (" + SqlSelect + ") AS V WHERE Extension = '" + EscapeSql(fileExtension, mDatabaseType) + "'";

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                return mdstable.Tables[0];

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Shortcut for a whole year, with month 0 meaning no month condition.
        /// </summary>
        public DataTable Query(int Year, ExHandler.enuExHandling OnEx)
        {
            return Query(Year, 0, OnEx);
        }

        /// <summary>
        /// Year 0 selects rows whose DateCreated is null. Any other year matches YEAR(DateCreated).
        /// A month above 0 adds a MONTH(DateCreated) condition, and 0 or less adds none. The filter
        /// sits outside V, so it reads the DateCreated column exposed by the select.
        /// </summary>
        public DataTable Query(int Year, int Month, ExHandler.enuExHandling OnEx)
        {
            try
            {
                string sSql = "SELECT * FROM (" + SqlSelect + ") AS V ";

                if (Year == 0)
                    sSql += " WHERE DateCreated IS NULL";
                else
                    sSql += " WHERE YEAR(DateCreated) = " + Year.ToString();

                if (Month > 0)
                    sSql += " AND MONTH(DateCreated) = " + Month.ToString();

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                return mdstable.Tables[0];

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Filters the shared select, without Details, by exact free-field values. Each non-empty
        /// argument adds one equality, joined with AND. For example, ("A", "", "C", "", "") gives "
        /// WHERE FreeField1 = 'A' AND FreeField3 = 'C'". When all five are empty, every row is
        /// returned.
        /// </summary>
        public DataTable Query(string freeField1, string freeField2, string freeField3, string freeField4, string freeField5, ExHandler.enuExHandling OnEx)
        {
            try
            {
                string sSql = SqlSelect;

                string where = "";

                if (!string.IsNullOrEmpty(freeField1))
                    where = " WHERE FreeField1 = '" + EscapeSql(freeField1, mDatabaseType) + "'";

                if (!string.IsNullOrEmpty(freeField2))
                {
                    if (string.IsNullOrEmpty(where))
                        where = " WHERE ";
                    else
                        where += " AND ";

                    where += "FreeField2 = '" + EscapeSql(freeField2, mDatabaseType) + "'";
                }
                if (!string.IsNullOrEmpty(freeField3))
                {
                    if (string.IsNullOrEmpty(where))
                        where = " WHERE ";
                    else
                        where += " AND ";

                    where += "FreeField3 = '" + EscapeSql(freeField3, mDatabaseType) + "'";
                }
                if (!string.IsNullOrEmpty(freeField4))
                {
                    if (string.IsNullOrEmpty(where))
                        where = " WHERE ";
                    else
                        where += " AND ";

                    where += "FreeField4 = '" + EscapeSql(freeField4, mDatabaseType) + "'";
                }
                if (!string.IsNullOrEmpty(freeField5))
                {
                    if (string.IsNullOrEmpty(where))
                        where = " WHERE ";
                    else
                        where += " AND ";

                    where += "FreeField5 = '" + EscapeSql(freeField5, mDatabaseType) + "'";
                }

                sSql += where;

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                return mdstable.Tables[0];

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Lists the distinct computed extensions by wrapping SqlSelect as V. The Contains check
        /// keeps the list free of repeats after each value is converted by DataHandler.CString. The
        /// list follows the order of the rows the database returns.
        /// </summary>
        public List<string> UsedFileExtensions(ExHandler.enuExHandling OnEx)
        {
            List<string> lstExtensions = new List<string>();

            try
            {
                string sSql = "SELECT DISTINCT Extension FROM (" + SqlSelect + ") AS V";

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                string sValue = "";

                for (int i = 0; i < mdstable.Tables[0].Rows.Count; i++)
                {
                    sValue = DataHandler.CString(mdstable.Tables[0].Rows[i]["Extension"]);
                    if (!lstExtensions.Contains(sValue))
                        lstExtensions.Add(sValue);
                }

                mdstable.Dispose();

                return lstExtensions;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Lists the distinct years of DateCreated as strings. The year is taken from V, so it is
        /// computed over the same rows as the shared select.
        /// </summary>
        public List<string> UsedYears(ExHandler.enuExHandling OnEx)
        {
            List<string> lstYears = new List<string>();

            try
            {
                string sSql = "SELECT DISTINCT YEAR(DateCreated) AS YearCreated FROM (" + SqlSelect + ") AS V";

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                string sValue = "";

                for (int i = 0; i < mdstable.Tables[0].Rows.Count; i++)
                {
                    sValue = DataHandler.CString(mdstable.Tables[0].Rows[i]["YearCreated"]);
                    if (!lstYears.Contains(sValue))
                        lstYears.Add(sValue);
                }

                mdstable.Dispose();

                return lstYears;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Reads the distinct SourceTable values straight from the table, without the joined
        /// select.
        /// </summary>
        public List<string> UsedSourceTables(ExHandler.enuExHandling OnEx)
        {
            List<string> lstTables = new List<string>();

            try
            {
                string sSql = "SELECT DISTINCT SourceTable FROM " + Tablename;

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                string sValue = "";

                for (int i = 0; i < mdstable.Tables[0].Rows.Count; i++)
                {
                    sValue = DataHandler.CString(mdstable.Tables[0].Rows[i]["SourceTable"]);
                    if (!lstTables.Contains(sValue))
                        lstTables.Add(sValue);
                }

                mdstable.Dispose();

                return lstTables;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Returns the distinct LockID values as a DataTable. Copy detaches the result from the
        /// DataSet, which is disposed right after. On failure the error is handled with OnEx and
        /// null is returned.
        /// </summary>
        public DataTable UsedLockGuidsTable(ExHandler.enuExHandling OnEx)
        {
            DataTable dtBoUsedLockGuids = null;

            try
            {
                string sSql = "SELECT DISTINCT LockID FROM " + Tablename;

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                dtBoUsedLockGuids = mdstable.Tables[0].Copy();

                mdstable.Dispose();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }

            return dtBoUsedLockGuids;
        }

        /// <summary>
        /// Flattens UsedLockGuidsTable into a list of strings, using the same OnEx. If that call
        /// returns null, reading Rows raises inside this try, so the catch handles it with OnEx
        /// again and null is returned.
        /// </summary>
        public List<string> UsedLockGuids(ExHandler.enuExHandling OnEx)
        {
            List<string> lstTables = new List<string>();

            try
            {
                DataTable dtLockIds = UsedLockGuidsTable(OnEx);
                string sValue = "";

                for (int i = 0; i < dtLockIds.Rows.Count; i++)
                {
                    sValue = DataHandler.CString(dtLockIds.Rows[i]["LockID"]);
                    if (!lstTables.Contains(sValue))
                        lstTables.Add(sValue);
                }

                return lstTables;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// The first level is FreeField1 with no filter.
        /// </summary>
        public List<string> GetHierarchyFirstLevel(ExHandler.enuExHandling OnEx)
        {
            return GetHierarchyLevel(1, OnEx);
        }

        public List<string> GetHierarchyLevel(int iLevel, ExHandler.enuExHandling OnEx)
        {
            return GetHierarchyLevel(iLevel, "", OnEx);
        }

        /// <summary>
        /// Reads the distinct values of FreeField{iLevel}, sorted ascending, and only levels 1 to 5
        /// name a FreeField property above. A non-empty sPreviousLevel filters on the immediately
        /// preceding column only, not on all ancestors. For example, level 2 with "Invoices" gives
        /// SELECT DISTINCT FreeField2 ... WHERE FreeField1 = 'Invoices' ORDER BY FreeField2 ASC.
        /// GetHierarchyLevel3 to 5 instead match every ancestor.
        /// </summary>
        public List<string> GetHierarchyLevel(int iLevel, string sPreviousLevel, ExHandler.enuExHandling OnEx)
        {
            List<string> lstFolders = new List<string>();

            try
            {
                string sFreeField = "FreeField" + iLevel.ToString();
                string sSql = "SELECT DISTINCT " + sFreeField + " FROM " + Tablename;

                if (!string.IsNullOrEmpty(sPreviousLevel))
                    sSql += " WHERE FreeField" + (iLevel - 1).ToString() + " = '" + EscapeSql(sPreviousLevel, mDatabaseType) + "'";

                sSql += " ORDER BY " + sFreeField + " ASC";

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                string sValue = "";

                for (int i = 0; i < mdstable.Tables[0].Rows.Count; i++)
                {
                    sValue = DataHandler.CString(mdstable.Tables[0].Rows[i][sFreeField]);
                    if (!lstFolders.Contains(sValue))
                        lstFolders.Add(sValue);
                }

                mdstable.Dispose();

                return lstFolders;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Lists the third level under both ancestors. An empty ancestor argument is compared as ''
        /// rather than dropped, unlike the filter in GetHierarchyLevel.
        /// </summary>
        public List<string> GetHierarchyLevel3(string sLevel1, string sLevel2, ExHandler.enuExHandling OnEx)
        {
            List<string> lstFolders = new List<string>();

            try
            {
                string sSql = "SELECT DISTINCT FreeField3 FROM " + Tablename;

                sSql += " WHERE FreeField1='" + EscapeSql(sLevel1, mDatabaseType) + "' AND FreeField2='" + EscapeSql(sLevel2, mDatabaseType) + "'";

                sSql += " ORDER BY FreeField3 ASC";

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                string sValue = "";

                for (int i = 0; i < mdstable.Tables[0].Rows.Count; i++)
                {
                    sValue = DataHandler.CString(mdstable.Tables[0].Rows[i]["FreeField3"]);
                    if (!lstFolders.Contains(sValue))
                        lstFolders.Add(sValue);
                }

                mdstable.Dispose();

                return lstFolders;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Lists the fourth level, requiring exact matches on FreeField1 to FreeField3. Empty
        /// arguments match only empty columns.
        /// </summary>
        public List<string> GetHierarchyLevel4(string sLevel1, string sLevel2, string sLevel3, ExHandler.enuExHandling OnEx)
        {
            List<string> lstFolders = new List<string>();

            try
            {
                string sSql = "SELECT DISTINCT FreeField4 FROM " + Tablename;

                sSql += " WHERE FreeField1='" + EscapeSql(sLevel1, mDatabaseType) + "' AND FreeField2='" + EscapeSql(sLevel2, mDatabaseType) + "' AND FreeField3='" + EscapeSql(sLevel3, mDatabaseType) + "'";

                sSql += " ORDER BY FreeField4 ASC";

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                string sValue = "";

                for (int i = 0; i < mdstable.Tables[0].Rows.Count; i++)
                {
                    sValue = DataHandler.CString(mdstable.Tables[0].Rows[i]["FreeField4"]);
                    if (!lstFolders.Contains(sValue))
                        lstFolders.Add(sValue);
                }

                mdstable.Dispose();

                return lstFolders;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }

        /// <summary>
        /// Lists the fifth level, requiring exact matches on FreeField1 to FreeField4. The database
        /// sorts the result, and the Contains check keeps only the first of any values that convert
        /// to the same string.
        /// </summary>
        public List<string> GetHierarchyLevel5(string sLevel1, string sLevel2, string sLevel3, string sLevel4, ExHandler.enuExHandling OnEx)
        {
            List<string> lstFolders = new List<string>();

            try
            {
                string sSql = "SELECT DISTINCT FreeField5 FROM " + Tablename;

                sSql += " WHERE FreeField1='" + EscapeSql(sLevel1, mDatabaseType) + "' AND FreeField2='" + EscapeSql(sLevel2, mDatabaseType) + "' AND FreeField3='" + EscapeSql(sLevel3, mDatabaseType) + "' AND FreeField4='" + EscapeSql(sLevel4, mDatabaseType) + "'";

                sSql += " ORDER BY FreeField5 ASC";

                var mdstable = new DataSet();
                IDataAdapter mydataadapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                mydataadapter.Fill(mdstable);

                string sValue = "";

                for (int i = 0; i < mdstable.Tables[0].Rows.Count; i++)
                {
                    sValue = DataHandler.CString(mdstable.Tables[0].Rows[i]["FreeField5"]);
                    if (!lstFolders.Contains(sValue))
                        lstFolders.Add(sValue);
                }

                mdstable.Dispose();

                return lstFolders;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);

                return null;
            }
        }
        #endregion
    }
}
