/*
 * Holds the recipient lines of one document in tblDocs_Recipients, keyed by company, document
 * type, document and Line. The caller sets IdCompany, IdDocType and IdDoc first; Add, SqlCommand
 * and SqlWhere stamp these into the record, and Locate, DeleteAll and UpdateShipmentDatas use them
 * to scope their SQL. Records are found by Line through Locate, with Read as its exact-match form,
 * and wherever Line text enters SQL it first passes SqlLine to become a number. A computed Country
 * field is resolved through a Countries table created on first use, and UpdateShipmentDatas counts
 * shipments per line.
 */
namespace ZenlaVik.Tables
{
    using System;
    using System.Data;
    using System.Data.SqlTypes;
    using System.Windows.Forms;
    using ZallaFen.DBConnection;
    using static ZallaFen.ExHandler;
    using static ZallaFen.DataTypes;
    using System.Text;
    using System.Globalization;
    using ZallaFen;

    /// <summary>
    /// Subclass of TableHandlerDb; field values live in the base class field array and are reached
    /// through FieldValGet and FieldValSet.
    /// </summary>
    public class DocsRecipients : TableHandlerDb
    {
        /// <summary>
        /// Created on first use by the Countries and Adress properties and reused afterwards.
        /// </summary>
        private Countries mclsCountries;
        private Adress mclsAdress;
        /// <summary>
        /// Key of the owning document, held outside the field array; each stays 0 until its
        /// write-only property is set.
        /// </summary>
        private int miIdCompany;
        private int miIdDocType;
        private int miIdDoc;

        public DocsRecipients(IDbConnection conDb) : base(conDb)
        {
            this.Init();
        }

        public DocsRecipients(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            this.Init();
        }

        /// <summary>
        /// Flags IdCompany, IdDocType, IdDoc and Line as primary key fields. This must follow
        /// Init(string), which fills _arrFields.
        /// </summary>
        private void Init()
        {
            this.Init("tblDocs_Recipients");
            int index = this.FieldIndex("IdCompany");
            this._arrFields[index].PrimaryKey = true;
            index = this.FieldIndex("IdDocType");
            this._arrFields[index].PrimaryKey = true;
            index = this.FieldIndex("IdDoc");
            this._arrFields[index].PrimaryKey = true;
            index = this.FieldIndex("Line");
            this._arrFields[index].PrimaryKey = true;
        }

        #region Fields

        public object IdAdress
        {
            get
            {
                return FieldValGet("IdAdress");
            }
            set
            {
                FieldValSet("IdAdress",value);
            }
        }

        public object IdContact
        {
            get
            {
                return FieldValGet("IdContact");
            }
            set
            {
                FieldValSet("IdContact", value);
            }
        }

        public int IdCompany
        {
            set
            {
                this.miIdCompany = value;
            }
        }

        public object IdCountry
        {
            get
            {
                return FieldValGet("IdCountry");
            }
            set
            {
                FieldValSet("IdCountry", value);
            }
        }

        /// <summary>
        /// Built with the connection only, without the transaction, on first access.
        /// </summary>
        public Countries Countries
        {
            get
            {
                if (this.mclsCountries == null)
                {
                    this.mclsCountries= new Countries(this._conDb);
                }
                return mclsCountries;
            }
        }

        public Adress Adress
        {
            get
            {
                if (this.mclsAdress == null)
                {
                    this.mclsAdress = new Adress(this._conDb);
                }
                return mclsAdress;
            }
        }

        public int IdDocType
        {
            set
            {
                this.miIdDocType = value;
            }
        }

        public int IdDoc
        {
            set
            {
                this.miIdDoc= value;
            }
        }

        public object LastDateOfShipment
        {
            get
            {
                return FieldValGet("LastDateOfShipment");
            }
            set
            {
                FieldValSet("LastDateOfShipment", value);
            }
        }

        /// <summary>
        /// Key of the line within the document; Locate and UpdateShipmentDatas pass its text
        /// through SqlLine, which treats it as a decimal number.
        /// </summary>
        public object Line
        {
            get
            {
                return FieldValGet("Line");
            }
            set
            {
                FieldValSet("Line", value);
            }
        }

        
        public object CompanyName1
        {
            get
            {
                return FieldValGet("CompanyName1");
            }
            set
            {
                FieldValSet("CompanyName1", value);
            }
        }
 
        public object CompanyName2
        {
            get
            {
                return FieldValGet("CompanyName2");
            }
            set
            {
                FieldValSet("CompanyName2", value);
            }
        }

        public object Street
        {
            get
            {
                return FieldValGet("Street");
            }
            set
            {
                FieldValSet("Street", value);
            }
        }

        public object Zip
        {
            get
            {
                return FieldValGet("Zip");
            }
            set
            {
                FieldValSet("Zip", value);
            }
        }

        public object City
        {
            get
            {
                return FieldValGet("City");
            }
            set
            {
                FieldValSet("City", value);
            }
        }

        public object ContactPhone
        {
            get
            {
                return FieldValGet("ContactPhone");
            }
            set
            {
                FieldValSet("ContactPhone", value);
            }
        }

        public object Email
        {
            get
            {
                return FieldValGet("Email");
            }
            set
            {
                FieldValSet("Email", value);
            }
        }

        public object EmailBC
        {
            get
            {
                return FieldValGet("EmailBC");
            }
            set
            {
                FieldValSet("EmailBC", value);
            }
        }

        public object EmailCC
        {
            get
            {
                return FieldValGet("EmailCC");
            }
            set
            {
                FieldValSet("EmailCC", value);
            }
        }

        public object EmailFrom
        {
            get
            {
                return FieldValGet("EmailFrom");
            }
            set
            {
                FieldValSet("EmailFrom", value);
            }
        }

        /// <summary>
        /// Deletes every recipient line of the stored document.
        /// </summary>
        public string SqlDeleteAll
        {
            get
            {
                return "DELETE FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType="+ miIdDocType + " AND IdDoc="+ miIdDoc;
            }
        }

        /// <summary>
        /// Writes the stored ids into the record before the base class builds the statement, so the
        /// statement carries the document the caller selected.
        /// </summary>
        public override string SqlCommand
        {
            get
            {
                FieldValSet("IdCompany", miIdCompany);
                FieldValSet("IdDocType", miIdDocType);
                FieldValSet("IdDoc", miIdDoc);
                return base.SqlCommand;
            }
        }

        /// <summary>
        /// Applies the same stamping to the WHERE text, which UpdateShipmentDatas appends to its
        /// UPDATE.
        /// </summary>
        public override string SqlWhere
        {
            get
            {
                FieldValSet("IdCompany", miIdCompany);
                FieldValSet("IdDocType", miIdDocType);
                FieldValSet("IdDoc", miIdDoc);
                return base.SqlWhere;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The three ids are written after base.Add returns, so the new record belongs to the
        /// stored document; Line is left to the caller.
        /// </summary>
        public override void Add()
        {
            base.Add();
            base.FieldValSet("IdCompany", miIdCompany);
            base.FieldValSet("IdDocType", miIdDocType);
            base.FieldValSet("IdDoc", miIdDoc);
        }

        /// <summary>
        /// Joins name=value pairs for every field whose name does not start with FreeTextField,
        /// with a pipe only between pairs. Values pass through DataHandler.FormatValue with each
        /// field's TypeCode, so for fields Line, FreeTextField1 and City the text has the form
        /// Line=...|City=....
        /// </summary>
        public ParamString ParamStringNoFreeFields
        {
            get
            {
                ParamString prmstr;
                StringBuilder field = new StringBuilder("");
                for (int i = 0; i < this._arrFields.Length; i++)
                {
                    if (!this._arrFields[i].Fieldname.StartsWith("FreeTextField"))
                    {
                        if (field.Length > 0)
                        {
                            field.Append("|");
                        }
                        field.Append(this._arrFields[i].Fieldname + "=" + DataHandler.FormatValue(this._arrFields[i].Val, this._arrFields[i].TypeCode));
                    }
                }
                prmstr = new ParamString(field.ToString());
                return prmstr;
            }
        }
        private void CheckId(object IdCompany, object DocType, object IdDoc)
        {
            try
            {
                DataHandler.CheckValue(IdCompany, enuPeldaTix.TypeInt32, "1", "", enuExHandling.ShowErrorMessage);
                DataHandler.CheckValue(IdCompany, enuPeldaTix.TypeCurrency, "1", "", enuExHandling.ShowErrorMessage);
                DataHandler.CheckValue(IdCompany, enuPeldaTix.TypeString, "1", "", enuExHandling.ShowErrorMessage);
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// Returns the country text for an id, or an empty string when Read reports no match or
        /// anything throws, because the empty catch drops every exception.
        /// </summary>
        private string Country(int IdCountry)
        {
            string _Country = "";
            try
            {
                if (this.Countries.Read(IdCountry.ToString(), enuExHandling.ThrowException))
                {
                    _Country = this.Countries.Country.ToString();
                }
            }
            catch
            {
            }
            return _Country;
        }


        public void DeleteAll()
        {
            try
            {
                this.Command.CommandText = this.SqlDeleteAll;
                this.Command.ExecuteNonQuery();
                this._iEditMode = enuEditModes.EditModeNone;
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
            }
        }
                
        /// <summary>
        /// Serves Country as a computed field that is not read from the array. IdCountry is
        /// converted with Convert.ToInt32 before Country's try block, so a conversion failure
        /// reaches the caller, while lookup failures give an empty string. Other names go to the
        /// base class.
        /// </summary>
        public override object FieldValGet(string Fieldname)
        {
            if (Fieldname == "Country")
            {
                return this.Country(Convert.ToInt32(this.IdCountry));
            }
            return base.FieldValGet(Fieldname);
        }

        public override bool Locate(string Line, enuMoveDirections Direction, enuExHandling OnEx)
        {
            IDataReader Dr = null;
            string SSQL;
            try
            {
                SSQL = "";
                switch (this.mDatabaseType)
                {
                    case ZallaFen.DataHandler.SupportedDatabases.AccessOdbc:
                    case ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case ZallaFen.DataHandler.SupportedDatabases.SqlServerExpress:
                        SSQL = "SELECT TOP 1 * FROM " + this.Tablename +
                            " WHERE IdCompany=" + this.miIdCompany +
                            " AND IdDocType=" + this.miIdDocType +
                            " AND IdDoc=" + this.miIdDoc;
                        break;
                    case ZallaFen.DataHandler.SupportedDatabases.MySql:
                    case ZallaFen.DataHandler.SupportedDatabases.MariaDB:
                        SSQL = "SELECT * FROM " + this.Tablename +
                            " WHERE IdCompany=" + this.miIdCompany +
                            " AND IdDocType=" + this.miIdDocType +
                            " AND IdDoc=" + this.miIdDoc;
                        break;
                }

                // Line is compared as a number through SqlLine. Every listed direction adds an
                // ORDER BY. Any direction not listed, MoveTo among them, looks for the exact line.
                switch (Direction)
                {
                    case enuMoveDirections.FindFirst:
                        SSQL = SSQL + " AND Line <= " + SqlLine(Line) + " ORDER BY Line DESC";
                        break;
                    case enuMoveDirections.FindNext:
                        SSQL = SSQL + " AND Line >= " + SqlLine(Line) + " ORDER BY Line ASC";
                        break;
                    case enuMoveDirections.MoveFirst:
                        SSQL += " ORDER BY Line ASC";
                        break;
                    case enuMoveDirections.MovePrevious:
                        SSQL= SSQL + " AND Line < " + SqlLine(Line) + " ORDER BY Line DESC";
                        break;
                    case enuMoveDirections.MoveNext:
                        SSQL = SSQL + " AND Line > " + SqlLine(Line) + " ORDER BY Line ASC";
                        break;
                    case enuMoveDirections.MoveLast:
                        SSQL += " ORDER BY Line DESC";
                        break;
                    default:
                        SSQL = SSQL + " AND Line=" + SqlLine(Line);
                        break;
                }
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql|| mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    SSQL += " LIMIT 1";
                }

                Command.CommandText = SSQL;
                Dr = Command.ExecuteReader();

                // Only the first row is read; the ordering has already put the wanted line first.
                if (Dr.Read())
                {
                    FillFieldArray(Dr);
                    return true;
                }
                else
                {
                    // An exact-match miss reports RecordNotFound with the requested line; a miss
                    // while moving reports NoMoreRecords.
                    if (Direction == enuMoveDirections.MoveTo)
                    {
                        _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, Line);
                    }
                    else
                    {
                        _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.NoMoreRecords);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, OnEx);
                return false;
            }
            finally
            {
                // The reader is closed and disposed first, then the command is cleared, on success
                // and on failure alike.
                if (Dr != null)
                {
                    Dr.Close();
                    Dr.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Exact lookup by Line through Locate with MoveTo, so a miss reports RecordNotFound.
        /// </summary>
        public override bool Read(string Line, enuExHandling iOnEx)
        {
            return this.Locate(Line, enuMoveDirections.MoveTo, iOnEx);
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Increments NoOfShipments and sets LastDateOfShipment on one line of the stored document;
        /// the WHERE text comes from SqlWhere, which also stamps the stored ids into the record.
        /// There is no try block or CommandClear here, so database errors and an unparsable line
        /// text reach the caller, and CommandText stays set afterwards.
        /// </summary>
        public void UpdateShipmentDatas(string line,DateTime lastDateOfShipment)
        {
            Command.CommandText = "UPDATE " + Tablename + " SET NoOfShipments=NoOfShipments + 1,LastDateOfShipment=" + DataHandler.CSqlVal(lastDateOfShipment,DataTypes.enuPeldaTix.TypeDateTime,mDatabaseType) +
                SqlWhere + " AND Line=" + SqlLine(line);
            Command.ExecuteNonQuery();
        }

        /// <summary>
        /// Parses the line text as a decimal with the invariant culture, allowing a sign, a decimal
        /// point and surrounding spaces, and writes it back the same way, so " 3.50 " becomes 3.50.
        /// Thousands separators and exponents are not allowed, so 3,5 or 1e2 throws
        /// FormatException, which Locate passes to its exception handler.
        /// </summary>
        private static string SqlLine(string line)
        {
            NumberStyles styles = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite;
            return decimal.Parse(line, styles, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
