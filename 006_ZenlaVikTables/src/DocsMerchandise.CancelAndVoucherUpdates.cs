/*
 * Reverses a merchandise document's stock bookings and edits the vouchers generated for it.
 * UndoStockBookings reads the document's movement rows, books each quantity back onto a stock
 * record (for the article itself or for its resolved assembly components) and then deletes that
 * movement. ProcessCancel can correct stock the same way, then deletes all movements, optionally
 * deletes the vouchers, and clears the document's status flags. The voucher methods rewrite
 * account, payment amount, remark and clerk on every voucher row matching IdCompany, IdDocType and
 * IdDoc. All methods share the Command and Transaction fields: a method opens a transaction only
 * when Transaction is null, commits or rolls back only that one, and resets Transaction to null,
 * so a caller's own transaction is joined and left open.
 */
using System;
using ZallaFen;
using ZallaFen.DBConnection;
using System.Data;
using static ZallaFen.DataTypes;

namespace ZenlaVik.Tables
{
	public partial class DocsMerchandise: TableHandlerDb
	{
		/// <summary>
		/// A null value is sent as DBNull.Value, so the provider receives SQL NULL instead of
		/// failing on a null parameter value.
		/// </summary>
		private void AddCommandParameter(string name, object value)
		{
			IDbDataParameter p = Command.CreateParameter();
			p.ParameterName = name;
			p.Value = value ?? DBNull.Value;
			Command.Parameters.Add(p);
		}

		/// <summary>
		/// Document-level values (company, doc type, doc id, line, surcharge, percents, price unit,
		/// stockroom) come from drDoc, article values (id, descriptions, measure, piece price) from
		/// drArticle, and date, address, rebate, account and representative from this instance's
		/// current fields; iIsPurchase defaults to 0.
		/// </summary>
		private void FillMovementFromDataRow(ref Articles_Movements clsMovements, DataRow drDoc, DataRow drArticle, float fQuantity, int iIsPurchase = 0)
		{
			clsMovements.IdCompany = drDoc["IdCompany"];
			clsMovements.IdAdress = IdAdress;
			clsMovements.IdDocType = drDoc["IdDocType"];
			clsMovements.IdDoc = drDoc["IdDoc"];
			clsMovements.DateOfMovement = DocDate;
			clsMovements.IdArticle = drArticle["IdArticle"];
			clsMovements.DescriptionLine1 = drArticle["DescriptionLine1"];
			clsMovements.DescriptionLine2 = drArticle["DescriptionLine2"]; ;
			clsMovements.Line = drDoc["Line"];
			clsMovements.Quantity = fQuantity;
			clsMovements.Measure = drArticle["Measure"];
			clsMovements.PiecePrice = drArticle["PiecePrice"];
			clsMovements.Surcharge = drDoc["Surcharge"];
			clsMovements.PlusMinusPercent = drDoc["PlusMinusPercent"];
			clsMovements.PlusMinusPercent2 = drDoc["PlusMinusPercent2"];
			clsMovements.PriceUnit = drDoc["PriceUnit"];
			clsMovements.AdditionalRebat = this.AdditionalRebat;
			clsMovements.IdAccount = this.IdAccount;
			clsMovements.IsPurchase = iIsPurchase;
			clsMovements.IdStockRoom = drDoc["IdStockRoom"];
			clsMovements.IdRepresentative = this.IdRepresentative;
		}

		public void UndoStockBookings(bool bStockbookMainArticle)
		{
			bool _bTrans = false;
			
			try {
				CommandClear();
				DataTable _tblArticleQuery;
				string _sql;
				bool _bSentFromGoods = false;
				Articles_Movements _clsMovements = new Articles_Movements(_conDb, Transaction);
				Articles_Stock _clsStock = new Articles_Stock(_conDb, Transaction);
				int iDocType = (int)IdDocType;

				// The join adds the article's default stockroom as A_IdStockRoom, which the
				// fallback below uses when the movement's own stockroom has no stock record.
				_sql = "SELECT M.*, A.IdStockRoom AS A_IdStockRoom FROM " + _clsMovements.Tablename + " AS M INNER JOIN tblArticles AS A ON M.IdArticle = A.ID " +
					"WHERE M.IdCompany=" + IdCompany + " AND M.IdDocType=" + IdDocType + " AND M.IdDoc=" + IdDoc ;
				_sql += " ORDER BY Line ASC";

				
				// For delivery notes and cash sales the movement quantity is added back to stock;
				// for every other document type it is subtracted.
				if (iDocType == cDocTypeDeliveryNote || iDocType == cDocTypeCashSale)
					_bSentFromGoods = true;

				DataSet _dsMovements = new DataSet();
				var adapter = SDDBConnection.GetAdapter(_conDb,Transaction, _sql);
				adapter.Fill(_dsMovements);
				// The table is copied out so the DataSet can be disposed at once while the rows
				// are still iterated.
				DataTable _tblMovements = _dsMovements.Tables[0].Copy();
				_dsMovements.Dispose();

				if (_tblMovements.Rows.Count > 0)
				{
					// A transaction is opened only when there are movements to undo and no caller
					// transaction exists; _bTrans records that this method owns it.
					if(Transaction==null)
					{
						Transaction = _conDb.BeginTransaction();
						_bTrans=true;
					}

					// _clsStock was built before the transaction may have been opened, so it must
					// be handed the current one before any Update.
					_clsStock.Transaction = Transaction;

					foreach (DataRow _drMovements in _tblMovements.Rows)
					{
						if (Articles.Read(_drMovements["IdArticle"].ToString(),ExHandler.enuExHandling.ThrowException))
						{

							// The article itself is booked when it has no assembly or when the
							// caller asks for the main article; otherwise its components are
							// booked instead.
							if (!Articles.HasAssembly || bStockbookMainArticle)
							{

								// First choice is the stock record of the stockroom stored on the
								// movement.
								if (_clsStock.Read(Convert.ToInt32(IdCompany), _drMovements["IdArticle"].ToString(), _drMovements["IdStockRoom"],
								ExHandler.enuExHandling.IgnoreException))
								{
									_clsStock.Edit();

									if (_bSentFromGoods)
										_clsStock.Stock = DataHandler.CDouble(_clsStock.Stock) + DataHandler.CDouble(_drMovements["Quantity"]);
									else
										_clsStock.Stock = DataHandler.CDouble(_clsStock.Stock) - DataHandler.CDouble(_drMovements["Quantity"]);

									_clsStock.Update();
								}
								else
								{
									//nƒchsten Lagerplatz suchen!
									_tblArticleQuery = _clsStock.Query(_drMovements["IdArticle"].ToString(), "",true,
											ExHandler.enuExHandling.ThrowException);

									// Fallback order: the article's default stockroom if it has a
									// stock row, else the first stock row the query returns, else
									// a new record in the default stockroom.
									if (_tblArticleQuery.Rows.Count > 0)
									{
										// try to find the article on the default stockroom, else take the first one
										if (_tblArticleQuery.Select("IdStockroom="+DataHandler.CInt(_drMovements["A_IdStockRoom"]), "").Length > 0)
										{
											// If this Read fails, the movement's quantity is not
											// booked anywhere, yet the movement is still deleted
											// below.
											if (_clsStock.Read(Convert.ToInt32(IdCompany), _drMovements["IdArticle"].ToString(), _drMovements["A_IdStockRoom"],
												ExHandler.enuExHandling.IgnoreException))
											{
												_clsStock.Edit();

												if(_bSentFromGoods)
													_clsStock.Stock = DataHandler.CDouble(_clsStock.Stock)+DataHandler.CDouble(_drMovements["Quantity"]);
												else
													_clsStock.Stock = DataHandler.CDouble(_clsStock.Stock) - DataHandler.CDouble(_drMovements["Quantity"]);

												_clsStock.Update();

											}
										}
										else
										{
											if (_clsStock.Read(Convert.ToInt32(IdCompany), _drMovements["IdArticle"].ToString(), _tblArticleQuery.Rows[0]["IdStockRoom"],
												ExHandler.enuExHandling.IgnoreException))
											{
												_clsStock.Edit();

												if(_bSentFromGoods)
													_clsStock.Stock = DataHandler.CDouble(_clsStock.Stock)+DataHandler.CDouble(_drMovements["Quantity"]);
												else
													_clsStock.Stock = DataHandler.CDouble(_clsStock.Stock) - DataHandler.CDouble(_drMovements["Quantity"]);

												_clsStock.Update();

											}
										}
									}
									else
									{
										// With no stock row at all, the new record starts from the
										// quantity itself: 5 units on a delivery note give Stock
										// 5, on any other type Stock -5.
										_clsStock.Add();

										if(_bSentFromGoods)
											_clsStock.Stock = DataHandler.CDouble(_drMovements["Quantity"]);
										else
											_clsStock.Stock = 0d-DataHandler.CDouble(_drMovements["Quantity"]);

										_clsStock.IdCompany = IdCompany;
										_clsStock.IdArticle = _drMovements["IdArticle"];
										_clsStock.IdStockRoom = _drMovements["A_IdStockRoom"];

										_clsStock.Update();

									}
								}

							}
							else	//subarticle stock movements (for non-prios only!)
							{
								DataTable resolvedArticles = null;
								int AssemblyVersion = 0;

								// AssemblyVersion on the document's detail line tells whether the
								// assembly was stored with the document or should be taken from
								// the current article definition.
								_sql = "Select AssemblyVersion From " + Details.Tablename + SqlWhere + " AND IdArticle='" +
									 _drMovements["IdArticle"] + "' AND Line=" + _drMovements["Line"].ToString();

								
								Command.CommandText = _sql;
								Command.Transaction = Transaction;

								AssemblyVersion = DataHandler.CInt(Command.ExecuteScalar());

								// A positive version resolves components from the stored assembly
								// header; 0 resolves them from the article's current assembly.
								if (AssemblyVersion > 0)
								{
									DocsMerchandise_Details_AssembliesHeader clsDetailsAssemblyHeader = new DocsMerchandise_Details_AssembliesHeader(_conDb, Transaction);
									if (clsDetailsAssemblyHeader.Read(AssemblyVersion.ToString(), ExHandler.enuExHandling.IgnoreException))
									{
										resolvedArticles = clsDetailsAssemblyHeader.ResolveAssembly(true);
									}
								}
								else
								    resolvedArticles = Articles.ResolveAssembly(true);
								
								foreach (DataRow resolvedArticle in resolvedArticles.Rows)
								{
									// Component quantity is movement quantity times the
									// component's TotalQuantity, e.g. 3 assemblies × 2 per
									// assembly = 6.
									var q = DataHandler.CFloat(_drMovements["Quantity"]) * DataHandler.CFloat(resolvedArticle["TotalQuantity"]);
									// Only components flagged MustHaveStock are booked; others are
									// skipped.
									if (DataHandler.CBoolean(resolvedArticle["MustHaveStock"]))
									{
										if (_clsStock.Read(Convert.ToInt32(IdCompany), resolvedArticle["IdArticle"].ToString(), _drMovements["IdStockRoom"],
											ExHandler.enuExHandling.IgnoreException))
										{
											_clsStock.Edit();

											if (_bSentFromGoods)
												_clsStock.Stock = DataHandler.CFloat(_clsStock.Stock) + q;
											else
												_clsStock.Stock = DataHandler.CFloat(_clsStock.Stock) - q;

											_clsStock.Update();
										}
										else
										{
											// Unlike the main-article branch, the fallback here
											// does not prefer the default stockroom: it takes the
											// first stock row, or creates one in the movement's
											// stockroom.
											_tblArticleQuery = _clsStock.Query(resolvedArticle["IdArticle"].ToString(), "", true,
												ExHandler.enuExHandling.ThrowException);

											if (_tblArticleQuery.Rows.Count > 0)
											{
												if (_clsStock.Read(Convert.ToInt32(IdCompany), resolvedArticle["IdArticle"].ToString(), _tblArticleQuery.Rows[0]["IdStockRoom"],
													ExHandler.enuExHandling.IgnoreException))
												{
													_clsStock.Edit();

													if (_bSentFromGoods)
														_clsStock.Stock = DataHandler.CFloat(_clsStock.Stock) + q;
													else
														_clsStock.Stock = DataHandler.CFloat(_clsStock.Stock) - q;

													_clsStock.Update();

												}
											}
											else
											{
												_clsStock.Add();

												if (_bSentFromGoods)
													_clsStock.Stock = q;
												else
													_clsStock.Stock = 0f - q;

												_clsStock.IdCompany = IdCompany;
												_clsStock.IdArticle = resolvedArticle["IdArticle"];
												_clsStock.IdStockRoom = _drMovements["IdStockRoom"];

												_clsStock.Update();

											}
										}
									}
								}
							}

							//Lschen Sie nun den Lagerbucheintrag
							_sql = "Delete From " + _clsMovements.Tablename + " Where IdAuto=" + _drMovements["IdAuto"].ToString();
							// The movement row is deleted by IdAuto inside the same transaction,
							// after its stock change, so both take effect or neither does.
							Command.CommandText = _sql;
							Command.Transaction = Transaction;
							Command.ExecuteNonQuery();
						}
						
					}

					if(_bTrans)
					{
						Transaction.Commit();
					}
				}

			}
			catch (Exception ex)
			{
				// Only a transaction opened here is rolled back; the exception is then passed to
				// the handler in ThrowException mode.
				if(_bTrans)
				{
					Transaction.Rollback();
				}

				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);

			}
			finally
			{
				if(_bTrans)
				{
					// Transaction is reset only when this method owned it, leaving a caller's
					// transaction in place.
					Transaction = null;
				}
				
				CommandClear();
			}

		}

		/// <summary>
		/// Stock is corrected only when the document was stock-updated and correctStock is set;
		/// movement deletion and status reset always run, and vouchers are deleted only when
		/// deleteVouchers is set.
		/// </summary>
		public void ProcessCancel(bool correctStock, bool bStockbookMainArticle, bool deleteVouchers)
		{
			bool _bTrans = false;
			DataSet _dsMovements = new DataSet();
			
			try
			{
				if(StockUpdated)
				{
					//Lagerbestãnde korrigieren
					if (correctStock)
					{
						string sql;
						sql = "SELECT IdArticle,Quantity,IdStockRoom FROM tblArticles_Movements WHERE IdCompany=" + IdCompany + 
							" AND IdDocType=" + IdDocType + 
							" AND IdDoc=" + IdDoc;
						var adapter = SDDBConnection.GetAdapter(_conDb, Transaction, sql);

						adapter.Fill(_dsMovements);
						Articles_Stock _clsStock = new Articles_Stock(_conDb, Transaction);
						foreach (DataRow _drMovements in _dsMovements.Tables[0].Rows)
						{
							if (Articles.Read(_drMovements["IdArticle"].ToString(),ExHandler.enuExHandling.ThrowException))
							{
								// The quantity is added to stock: an invoice movement of 4 on
								// stock 10 gives 14; for credit advices and supplier delivery
								// notes it is negated, giving 6.
								var Quantity = Convert.ToSingle(_drMovements["Quantity"]);
								if (!Articles.HasAssembly || bStockbookMainArticle)
								{
									// A missing stock record is created with Stock 0 so the
									// addition below starts from zero.
									if (!_clsStock.Read(Convert.ToInt32(IdCompany), _drMovements["IdArticle"].ToString(), _drMovements["IdStockRoom"],
										ExHandler.enuExHandling.IgnoreException))
									{
										_clsStock.Add();
										_clsStock.IdCompany = IdCompany;
										_clsStock.IdArticle = _drMovements["IdArticle"];
										_clsStock.IdStockRoom = _drMovements["IdStockRoom"];
										_clsStock.Stock = 0;
									}
									else
									{
										_clsStock.Edit();
									}

									if ((int)IdDocType == cDocTypeCreditAdvice || (int)IdDocType == cDocTypeSupplierDeliveryNote)
										Quantity *= -1;

									_clsStock.Stock = Convert.ToSingle(_clsStock.Stock) + Quantity;

									// The transaction is opened lazily just before the first
									// Update, so earlier Reads run under whatever Transaction was
									// set on entry.
									if (Transaction == null)
									{
										Transaction = _conDb.BeginTransaction();
										_bTrans = true;
									}
									
									_clsStock.Transaction = Transaction;
									_clsStock.Update();
								}
								else //subarticle stock movements (for non-prios only!)
								{
									// Components come from the article's current assembly
									// definition, not from a version stored with the document, and
									// are keyed by the ArticleId column.
									DataTable assemblyArticles = Articles.Assembly.Query("",ExHandler.enuExHandling.ThrowException);
									foreach (DataRow assemblyArticle in assemblyArticles.Rows)
									{
										float q = 0;
										if (DataHandler.CBoolean(assemblyArticle["MustHaveStock"]))
										{
											// Component quantity is movement quantity times the
											// assembly row's Quantity, e.g. 4 × 3 = 12.
											q = Quantity * DataHandler.CFloat(assemblyArticle["Quantity"]);
											if (!_clsStock.Read(Convert.ToInt32(IdCompany), assemblyArticle["ArticleId"].ToString(), _drMovements["IdStockRoom"],
												ExHandler.enuExHandling.IgnoreException))
											{
												_clsStock.Add();
												_clsStock.IdCompany = IdCompany;
												_clsStock.IdArticle = assemblyArticle["ArticleId"];
												_clsStock.IdStockRoom = _drMovements["IdStockRoom"];
												_clsStock.Stock = 0;
											}
											else
											{
												_clsStock.Edit();
											}

											if ((int)IdDocType == cDocTypeCreditAdvice || (int)IdDocType == cDocTypeSupplierDeliveryNote)
												q *= -1;

											_clsStock.Stock = Convert.ToSingle(_clsStock.Stock) + q;

											if (Transaction == null)
											{
												Transaction = _conDb.BeginTransaction();
												_bTrans = true;
											}
											
											_clsStock.Transaction = Transaction;
											_clsStock.Update();
										}
									}
								}
							}
						}
					}
				}

				// A transaction is guaranteed here so the deletes and status updates commit or
				// roll back together with any stock changes made above.
				if (Transaction == null)
				{
					Transaction = _conDb.BeginTransaction();
					_bTrans = true;
				}

				#region DELETE FROM tblArticles_Movements
				// Every movement of the document is removed in one statement, whether or not stock
				// was corrected.
				Command.CommandText = "DELETE FROM tblArticles_Movements " +
									"WHERE IdCompany=" + IdCompany +
									" AND IdDocType=" + IdDocType +
									" AND IdDoc=" + IdDoc;
				Command.ExecuteNonQuery();
				#endregion

				#region DELETE FROM tblVouchers
				//delete generated vouchers
				if (deleteVouchers)
				{
					// Here IdDoc is compared as a quoted string, while the movement delete
					// compares it unquoted.
					Command.CommandText = "DELETE FROM tblVouchers " +
										"WHERE IdCompany=" + IdCompany +
										" AND IdDocType=" + IdDocType +
										" AND IdDoc='" + IdDoc + "'";
					Command.ExecuteNonQuery();
					this.UpdateStatus("VoucherGenerated", false);
				}
				#endregion

				#region UPDATE DocsMerchandise
				Command.ExecuteNonQuery();
				// Both flags are cleared, so VoucherGenerated ends false even when deleteVouchers
				// is false.
				this.UpdateStatus("StockUpdated", false);
				this.UpdateStatus("VoucherGenerated", false);
				#endregion

				if (_bTrans)
				{
					Transaction.Commit();
				}

			}
			catch (Exception ex)
			{
				if(_bTrans)
				{
					Transaction.Rollback();
				}

				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();

				if (_bTrans)
				{
					Transaction = null;
				}

			}

		}


		/// <summary>
		/// bVat1 selects which column, IdAccountVAT1 or IdAccountVAT2, receives the account for
		/// every voucher of this document.
		/// </summary>
		public void UpdateVouchersAccounts(int iIdAccount, bool bVat1)
		{
			bool _bTrans = false;

			try
			{
				if(Transaction==null)
				{
					Transaction = _conDb.BeginTransaction();
					_bTrans=true;
				}

				if(bVat1)
				{
					Command.CommandText = "UPDATE tblVouchers Set IdAccountVAT1=" + iIdAccount.ToString() +
						" WHERE IdCompany=" + IdCompany + " AND IdDocType=" + IdDocType +  " AND IdDoc='" + IdDoc+"'";
				}
				else
				{
					Command.CommandText = "UPDATE tblVouchers Set IdAccountVAT2=" + iIdAccount.ToString() +
							" WHERE IdCompany=" + IdCompany + " AND IdDocType=" + IdDocType +  " AND IdDoc='" + IdDoc+"'";
				}

				Command.ExecuteNonQuery();

				if(_bTrans)
				{
					Transaction.Commit();
				}
			}		
			catch(Exception ex)
			{
				if(_bTrans)
				{
					Transaction.Rollback();
				}

				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();

				if(_bTrans)
				{
					Transaction = null;
				}
			}
		}

		/// <summary>
		/// Sets the VAT2 account column.
		/// </summary>
		public void UpdateVouchersAccounts2(int iIdAccount)
		{
			UpdateVouchersAccounts(iIdAccount, false);
		}

		/// <summary>
		/// Sets the VAT1 account column.
		/// </summary>
		public void UpdateVouchersAccounts(int iIdAccount)
		{
			UpdateVouchersAccounts(iIdAccount, true);
		}

		public void UpdateVouchersAmountOfPayment(double dblAmount)
		{
			bool _bTrans = false;
			
			try
			{
				if(Transaction==null)
				{
					Transaction = _conDb.BeginTransaction();
					_bTrans=true;
				}

				// CSqlVal formats the double for the SQL text; the amount is written to every
				// voucher of the document.
				Command.CommandText = "UPDATE tblVouchers Set AmountOfPayment=" + DataHandler.CSqlVal(dblAmount, enuPeldaTix.TypeDouble) +
					" WHERE IdCompany=" + IdCompany + " AND IdDocType=" + IdDocType +  " AND IdDoc='" + IdDoc+"'";
				Command.ExecuteNonQuery();

				if(_bTrans)
				{
					Transaction.Commit();
				}
			}		
			catch(Exception ex)
			{
				if(_bTrans)
				{
					Transaction.Rollback();
				}

				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();

				if(_bTrans)
				{
					Transaction = null;
				}
			}
		}

		/// <summary>
		/// The payment sum is limited by the document sum, and AmountOfPayment is written only when
		/// the document has exactly one voucher; remark, booking type and clerk are always set.
		/// </summary>
		public void UpdateVouchersRemark(int iPaymentType, string sRemark, double dblSumPayment, double dblDocSum)
		{
			bool _bTrans = false;
			
			try
			{
				if(Transaction==null)
				{
					Transaction = _conDb.BeginTransaction();
					_bTrans=true;
				}

				// For a positive document sum the payment is capped: doc 100, payment 120 → 100.
				// Otherwise it is raised to the document sum: doc -50, payment -80 → -50.
				if(dblDocSum>0)
				{
					if(dblDocSum<dblSumPayment)
						dblSumPayment = dblDocSum;
				}
				else
				{
					if(dblDocSum>dblSumPayment)
						dblSumPayment = dblDocSum;
				}
				
				string sql = "";
				string sqlAdd = "";
				
				// The count runs on the shared Command and clears it before the update text is
				// built; if counting fails it yields 0 and no amount is written.
				int voucherCount = this.VouchersCount();

				if (voucherCount == 1)
				{
					sqlAdd = ",AmountOfPayment=" + DataHandler.CSqlVal(dblSumPayment, enuPeldaTix.TypeDouble);
				}
				
				// Single quotes in the remark are doubled so the value stays one SQL string
				// literal; a null remark is written as empty.
				sql = "UPDATE tblVouchers SET Remark='" + (sRemark ?? "").Replace("'", "''") + "', TypeOfBooking="+iPaymentType.ToString() +",IdClerk='"+ msUserId + "' ";


				sql +=	sqlAdd + 
						" WHERE IdCompany=" + IdCompany + 
						" AND IdDocType=" + IdDocType +
						" AND IdDoc='" + IdDoc + "'";
				
				Command.CommandText = sql;
				
				Command.ExecuteNonQuery();

				if(_bTrans)
				{
					Transaction.Commit();
				}
			}		
			catch(Exception ex)
			{
				if(_bTrans)
				{
					Transaction.Rollback();
				}

				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();

				if(_bTrans)
				{
					Transaction = null;
				}
			}
		}

		/// <summary>
		/// Sets only remark and clerk, leaving payment type and amount untouched.
		/// </summary>
		public void UpdateVouchersRemark(string sRemark)
		{
			bool _bTrans = false;
			
			try
			{
				if(Transaction==null)
				{
					Transaction = _conDb.BeginTransaction();
					_bTrans=true;
				}

				string sql = "";
				
				sql = "UPDATE tblVouchers SET Remark='" + (sRemark ?? "").Replace("'", "''") + "', IdClerk='"+ msUserId + "' " +
									" WHERE IdCompany=" + IdCompany + 
									" AND IdDocType=" + IdDocType +
									" AND IdDoc='" + IdDoc + "'";
				
				Command.CommandText = sql;
				
				Command.ExecuteNonQuery();

				if(_bTrans)
				{
					Transaction.Commit();
				}
			}		
			catch(Exception ex)
			{
				if(_bTrans)
				{
					Transaction.Rollback();
				}

				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();

				if(_bTrans)
				{
					Transaction = null;
				}
			}
		}

		public int VouchersCount()
		{
			return this.VouchersCount(false);
		}

		/// <summary>
		/// With bAllreadyProcessed only vouchers that have a DateOfPayment are counted; errors go
		/// to the handler in IgnoreException mode and 0 is returned.
		/// </summary>
		public int VouchersCount(bool bAllreadyProcessed)
		{
			int _iRetVal = 0;
			
			try
			{
				string _sql = "SELECT COUNT(*) FROM tblVouchers "+
								" WHERE IdCompany="+IdCompany+" AND IdDocType="+IdDocType+" AND IdDoc='"+IdDoc+"'";
				
				if(bAllreadyProcessed)
					_sql += " AND DateOfPayment IS NOT NULL";
			
				Command.CommandText = _sql;
				_iRetVal = Convert.ToInt32(Command.ExecuteScalar());
			}		
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
			}
			finally
			{
				CommandClear();
			}
			return _iRetVal;
		}

		/// <summary>
		/// Counts delivery-note documents whose source is the given document and company; the IdDoc
		/// and IdCompany parameters hide this instance's fields, but the error text still uses this
		/// instance's IdDocType.
		/// </summary>
		public bool HasDeliveryNotes(string IdDoc, string IdCompany, ExHandler.enuExHandling OnEx = ExHandler.enuExHandling.IgnoreException)
		{
			try
			{
				string sql = "SELECT COUNT(*) FROM " + Tablename + " WHERE SourceIdDoc = @SourceIdDoc AND IdDocType = " + cDocTypeDeliveryNote + " AND SourceIdCompany = @SourceIdCompany AND IdCompany = @IdCompany";
				Command.CommandText = sql;
				AddCommandParameter("@SourceIdDoc", IdDoc);
				AddCommandParameter("@SourceIdCompany", IdCompany);
				AddCommandParameter("@IdCompany", IdCompany);
				int iDocCount = Convert.ToInt32(Command.ExecuteScalar());
				// A count of zero is raised as RecordNotFound, caught below and handed to OnEx, so
				// the method returns false in that case.
				if (iDocCount == 0)
					this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, IdCompany + "|" + IdDoc + "|" + IdDocType, this.Tablename);
				return true;
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return false;
			}
			finally
			{
				CommandClear();
			}
		}

		/// <summary>
		/// Same check as HasDeliveryNotes for manufacturing orders, except that OnEx has no default
		/// value.
		/// </summary>
		public bool HasManufacturingOrders(string IdDoc, string IdCompany, ExHandler.enuExHandling OnEx)
		{
			try
			{
				string sql = "SELECT COUNT(*) FROM " + Tablename + " WHERE SourceIdDoc = @SourceIdDoc AND IdDocType = " + cDocTypeOrderManufacturing + " AND SourceIdCompany = @SourceIdCompany AND IdCompany = @IdCompany";
				Command.CommandText = sql;
				AddCommandParameter("@SourceIdDoc", IdDoc);
				AddCommandParameter("@SourceIdCompany", IdCompany);
				AddCommandParameter("@IdCompany", IdCompany);
				int iDocCount = Convert.ToInt32(Command.ExecuteScalar());
				if (iDocCount == 0)
					this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, IdCompany + "|" + IdDoc + "|" + IdDocType, this.Tablename);
				return true;
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return false;
			}
			finally
			{
				CommandClear();
			}
		}
	}
}
