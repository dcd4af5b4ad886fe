-- MariaDB schema of the ZenlaVik tables, in its plainest working form.
-- Load it with:  mysql -u <user> -p <database> < 006_ZenlaVikTables/sql/mariadb.sql
-- One table for each table class of 006 (ZenlaVik.Tables) and for the tables their SQL joins.
-- The primary key of each table is the key its class reads and writes by (TableHandler.SqlWhere).
-- A numbering column outside the key (IdAuto, ID) carries a plain index, which MariaDB asks of AUTO_INCREMENT.

-- addresses, contacts, history, cities, countries, companies, relations

CREATE TABLE IF NOT EXISTS tblAdress (
  ID VARCHAR(50) NOT NULL,
  Matchcode VARCHAR(100) NULL,
  Title VARCHAR(50) NULL,
  Salutation VARCHAR(100) NULL,
  Appelation VARCHAR(100) NULL,
  CompanyName1 VARCHAR(100) NULL,
  CompanyName2 VARCHAR(100) NULL,
  Street VARCHAR(100) NULL,
  Zip VARCHAR(20) NULL,
  City VARCHAR(100) NULL,
  IdCountry INT NULL,
  Phone VARCHAR(50) NULL,
  Phone2 VARCHAR(50) NULL,
  CellPhone VARCHAR(50) NULL,
  Fax VARCHAR(50) NULL,
  Email VARCHAR(255) NULL,
  Homepage VARCHAR(255) NULL,
  IsClient TINYINT(1) NULL,
  IsSupplier TINYINT(1) NULL,
  IsObstructed TINYINT(1) NULL,
  IsEncrypted TINYINT(1) NULL,
  ExportedToAccounting TINYINT(1) NULL,
  UseAlternateSalesPrice INT NULL,
  DisplayMessage TEXT NULL,
  Notice TEXT NULL,
  NoticeInternal TEXT NULL,
  Distance DOUBLE NULL,
  Latitude DOUBLE NULL,
  Longitude DOUBLE NULL,
  AdressRebat DOUBLE NULL,
  PaymentDays INT NULL,
  PaymentDiscountDays INT NULL,
  PaymentDiscount DOUBLE NULL,
  IdTermsOfDelivery INT NULL,
  IdTermsOfPayment INT NULL,
  IdTermsOfPaymentInvoice INT NULL,
  IdPriceList VARCHAR(50) NULL,
  IdVAT INT NULL,
  IdAccount INT NULL,
  IdAccounting INT NULL,
  IdRepresentative INT NULL,
  IdLanguage INT NULL,
  IdOutlook VARCHAR(255) NULL,
  EDIContactID VARCHAR(50) NULL,
  YourIdForUs VARCHAR(50) NULL,
  DatanormPraefix VARCHAR(20) NULL,
  AssignedDirectory VARCHAR(255) NULL,
  TaxID VARCHAR(50) NULL,
  IBAN VARCHAR(50) NULL,
  SWIFT VARCHAR(50) NULL,
  BIC VARCHAR(50) NULL,
  AccountingNumber VARCHAR(50) NULL,
  BankNumber VARCHAR(50) NULL,
  BankName VARCHAR(100) NULL,
  FreeTextField1 VARCHAR(255) NULL,
  FreeTextField2 VARCHAR(255) NULL,
  FreeTextField3 VARCHAR(255) NULL,
  FreeTextField4 VARCHAR(255) NULL,
  FreeTextField5 VARCHAR(255) NULL,
  UserCreated VARCHAR(15) NULL,
  DateCreated DATETIME NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblAdress_Contacts (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdAdress VARCHAR(50) NULL,
  IdEmployee VARCHAR(15) NULL,
  IdSalutation INT NULL,
  IdAttentionTo INT NULL,
  Title VARCHAR(50) NULL,
  Forename VARCHAR(50) NULL,
  Surname VARCHAR(50) NULL,
  Role VARCHAR(100) NULL,
  Birthday DATETIME NULL,
  CompanyName1 VARCHAR(100) NULL,
  CompanyName2 VARCHAR(100) NULL,
  UseCompanyAdress TINYINT(1) NULL,
  Street VARCHAR(100) NULL,
  Zip VARCHAR(20) NULL,
  City VARCHAR(100) NULL,
  IdCountry INT NULL,
  StreetPrivat VARCHAR(100) NULL,
  ZipPrivat VARCHAR(20) NULL,
  CityPrivat VARCHAR(100) NULL,
  IdCountryPrivat INT NULL,
  PhoneBusiness VARCHAR(50) NULL,
  PhonePrivat VARCHAR(50) NULL,
  CellPhoneBusiness VARCHAR(50) NULL,
  CellPhonePrivat VARCHAR(50) NULL,
  FaxBusiness VARCHAR(50) NULL,
  eMailBusiness VARCHAR(255) NULL,
  eMailPrivat VARCHAR(255) NULL,
  IdContact INT NULL,
  IdOutlook VARCHAR(255) NULL,
  Export TINYINT(1) NULL,
  IsEncrypted TINYINT(1) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblAdress_History (
  ID INT NOT NULL,
  IdAdress VARCHAR(50) NULL,
  IdAdressContact INT NULL,
  IdEmployee1 VARCHAR(15) NULL,
  IdEmployee2 VARCHAR(15) NULL,
  IdEmployee3 VARCHAR(15) NULL,
  DateOfReport DATETIME NULL,
  DateOfReportEnd DATETIME NULL,
  IdHistoryType INT NULL,
  Subject VARCHAR(255) NULL,
  Report LONGTEXT NULL,
  ReportPlain LONGTEXT NULL,
  IdAppointment VARCHAR(50) NULL,
  ReferToIdCompany INT NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  IsCompletelyProcessed TINYINT(1) NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblCities (
  ID INT NOT NULL AUTO_INCREMENT,
  Country VARCHAR(10) NULL,
  Zip VARCHAR(20) NULL,
  City VARCHAR(100) NULL,
  State VARCHAR(100) NULL,
  Latitude DOUBLE NULL,
  Longitude DOUBLE NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblCountries (
  Nr INT NOT NULL,
  Country VARCHAR(100) NULL,
  Shortcut VARCHAR(10) NULL,
  IsMemberOfEU TINYINT(1) NULL,
  VAT1 DOUBLE NULL,
  VAT2 DOUBLE NULL,
  VAT3 DOUBLE NULL,
  VAT4 DOUBLE NULL,
  VAT5 DOUBLE NULL,
  PRIMARY KEY (Nr)
);

CREATE TABLE IF NOT EXISTS tblCompanies (
  Nr INT NOT NULL,
  Lettering VARCHAR(100) NULL,
  IdCountry INT NULL,
  IdAdress VARCHAR(50) NULL,
  PRIMARY KEY (Nr)
);

CREATE TABLE IF NOT EXISTS tblRelations (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  SourceTable VARCHAR(50) NULL,
  SourceField VARCHAR(50) NULL,
  SourceId VARCHAR(100) NULL,
  TargetTable VARCHAR(50) NULL,
  TargetField VARCHAR(50) NULL,
  TargetId VARCHAR(100) NULL,
  PRIMARY KEY (IdAuto)
);

-- articles, assemblies, bulk prices, groups, measures, movements, serial numbers, stock, suppliers, types, metal pricing

CREATE TABLE IF NOT EXISTS tblArticles (
  ID VARCHAR(50) NOT NULL,
  Matchcode VARCHAR(100) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  DescriptionDetails TEXT NULL,
  EAN VARCHAR(50) NULL,
  EAN2 VARCHAR(50) NULL,
  ArticleType INT NULL,
  IdCategory INT NULL,
  `Grouping` VARCHAR(50) NULL,
  GroupingSub VARCHAR(50) NULL,
  MerchandiseArticle TINYINT(1) NOT NULL DEFAULT 0,
  IsObstructed TINYINT(1) NULL,
  IsSerialnumberable TINYINT(1) NULL,
  IsAlreadyUsed TINYINT(1) NULL,
  MustHaveStock TINYINT(1) NULL,
  NotForIntrastat TINYINT(1) NULL,
  MinimumStock DOUBLE NULL,
  IdStockRoom INT NULL,
  IdSupplier1 VARCHAR(50) NULL,
  IdVAT INT NULL,
  IdPurchaseAccount INT NULL,
  IdSalesAccount INT NULL,
  IdPurchaseSurcharge INT NULL,
  IdSalesSurcharge INT NULL,
  IdMaterial INT NULL,
  IdCountryOfOrigin INT NULL,
  CustomsTariffNumber VARCHAR(50) NULL,
  KN8 VARCHAR(20) NULL,
  MaterialWeightKg DOUBLE NULL,
  NetWeightKg DOUBLE NULL,
  GrossWeightKg DOUBLE NULL,
  Volume DOUBLE NULL,
  SurfaceQm DOUBLE NULL,
  LengthMM DOUBLE NULL,
  WidthMM DOUBLE NULL,
  HeightMM DOUBLE NULL,
  MinutesForInstallation DOUBLE NULL,
  ListPrice DOUBLE NULL,
  PurchasePrice DOUBLE NULL,
  PurchaseRebat DOUBLE NULL,
  PurchaseRebat2 DOUBLE NULL,
  PurchaseRebat3 DOUBLE NULL,
  PurchaseFreight DOUBLE NULL,
  PurchaseMeasure VARCHAR(20) NULL,
  PurchasePackingUnit DOUBLE NULL,
  PurchasePriceUnit DOUBLE NULL,
  PurchaseRebatGroup VARCHAR(50) NULL,
  SalesRebatGroup VARCHAR(50) NULL,
  SalesMeasure VARCHAR(20) NULL,
  SalesPriceUnit DOUBLE NULL,
  SalesPriceFixed DOUBLE NULL,
  SalesPriceAlternate1 DOUBLE NULL,
  SalesPriceAlternate2 DOUBLE NULL,
  SalesPriceAlternate3 DOUBLE NULL,
  SalesPriceAlternate4 DOUBLE NULL,
  SalesPriceMulti1 DOUBLE NULL,
  SalesPriceMulti2 DOUBLE NULL,
  AdditionalPurchaseCosts DOUBLE NULL,
  AdditionalSalesCosts DOUBLE NULL,
  AdditionalRebat DOUBLE NULL,
  AdditionalMaterial DOUBLE NULL,
  AdditionalMaterialPc DOUBLE NULL,
  MerchandiseArticlesPc DOUBLE NULL,
  OverheadExpensePc DOUBLE NULL,
  ManufacturingExpensePc DOUBLE NULL,
  Department1Text VARCHAR(100) NULL,
  Department1CostingPerHour DOUBLE NULL,
  Department1Hours DOUBLE NULL,
  Department2Text VARCHAR(100) NULL,
  Department2CostingPerHour DOUBLE NULL,
  Department2Hours DOUBLE NULL,
  Department3Text VARCHAR(100) NULL,
  Department3CostingPerHour DOUBLE NULL,
  Department3Hours DOUBLE NULL,
  Department4Text VARCHAR(100) NULL,
  Department4CostingPerHour DOUBLE NULL,
  Department4Hours DOUBLE NULL,
  ExtraExpense1Text VARCHAR(100) NULL,
  ExtraExpense1CostingPerHour DOUBLE NULL,
  ExtraExpense1Hours DOUBLE NULL,
  ExtraExpense2Text VARCHAR(100) NULL,
  ExtraExpense2CostingPerHour DOUBLE NULL,
  ExtraExpense2Hours DOUBLE NULL,
  ExtraExpense3Text VARCHAR(100) NULL,
  ExtraExpense3CostingPerHour DOUBLE NULL,
  ExtraExpense3Hours DOUBLE NULL,
  ExtraExpense4Text VARCHAR(100) NULL,
  ExtraExpense4 DOUBLE NULL,
  AdministrationPc DOUBLE NULL,
  DistributionPc DOUBLE NULL,
  ProfitPc DOUBLE NULL,
  AdditionalExpense1Text VARCHAR(100) NULL,
  AdditionalExpense1 DOUBLE NULL,
  AdditionalExpense2Text VARCHAR(100) NULL,
  AdditionalExpense2 DOUBLE NULL,
  AdditionalExpense3Text VARCHAR(100) NULL,
  AdditionalExpense3 DOUBLE NULL,
  AdditionalExpense4Text VARCHAR(100) NULL,
  AdditionalExpense4Pc DOUBLE NULL,
  CommissionPc DOUBLE NULL,
  DiscountPc DOUBLE NULL,
  FreeTextField1 VARCHAR(255) NULL,
  FreeTextField2 VARCHAR(255) NULL,
  FreeTextField3 VARCHAR(255) NULL,
  FreeTextField4 VARCHAR(255) NULL,
  FreeTextField5 VARCHAR(255) NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblArticles_Assemblies (
  IdArticle VARCHAR(50) NOT NULL,
  Line INT NOT NULL,
  Indent INT NULL,
  PosType VARCHAR(1) NULL,
  ArticleId VARCHAR(50) NULL,
  Pieces DOUBLE NULL,
  Quantity DOUBLE NULL,
  PRIMARY KEY (IdArticle, Line)
);

CREATE TABLE IF NOT EXISTS tblArticles_BulkPrices (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdArticle VARCHAR(50) NULL,
  IdAdress VARCHAR(50) NULL,
  QuantityFrom DOUBLE NULL,
  QuantityTo DOUBLE NULL,
  Price DOUBLE NULL,
  Description VARCHAR(255) NULL,
  FromDate DATETIME NULL,
  ToDate DATETIME NULL,
  UseForPurchase TINYINT(1) NULL,
  UseForSale TINYINT(1) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblArticles_Groups (
  ID VARCHAR(50) NOT NULL,
  `Grouping` VARCHAR(50) NOT NULL DEFAULT '',
  Lettering VARCHAR(100) NULL,
  IdPurchaseAccount INT NULL,
  IdSalesAccount INT NULL,
  IsForCashBox TINYINT(1) NULL,
  PRIMARY KEY (ID, `Grouping`)
);

CREATE TABLE IF NOT EXISTS tblArticles_Measures (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  ID VARCHAR(50) NULL,
  Measure VARCHAR(20) NULL,
  Factor DOUBLE NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblArticles_Movements (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  DateOfMovement DATETIME NULL,
  IdCompany INT NULL,
  IdDocType INT NULL,
  IdDoc INT NULL,
  Line INT NULL,
  IdAdress VARCHAR(50) NULL,
  IdClerk VARCHAR(15) NULL,
  IdRepresentative INT NULL,
  IdArticle VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  Quantity DOUBLE NULL,
  Measure VARCHAR(20) NULL,
  PiecePrice DOUBLE NULL,
  PlusMinusPercent DOUBLE NULL,
  PlusMinusPercent2 DOUBLE NULL,
  PriceUnit DOUBLE NULL,
  Surcharge DOUBLE NULL,
  AdditionalRebat DOUBLE NULL,
  IdAccount INT NULL,
  IdStockRoom INT NULL,
  IsPurchase TINYINT(1) NULL,
  Remark VARCHAR(255) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblArticles_Serialnumbers (
  IdArticle VARCHAR(50) NOT NULL,
  Serialnumber VARCHAR(100) NOT NULL,
  IdCompanyPurchase INT NOT NULL DEFAULT 0,
  IdDocTypePurchase INT NOT NULL DEFAULT 0,
  IdDocPurchase INT NOT NULL DEFAULT 0,
  LinePurchase INT NOT NULL DEFAULT 0,
  PosNrPurchase VARCHAR(20) NULL,
  DescriptionPurchase VARCHAR(255) NULL,
  IdCompanySale INT NOT NULL DEFAULT 0,
  IdDocTypeSale INT NOT NULL DEFAULT 0,
  IdDocSale INT NOT NULL DEFAULT 0,
  LineSale INT NOT NULL DEFAULT 0,
  PosNrSale VARCHAR(20) NULL,
  DescriptionSale VARCHAR(255) NULL,
  PRIMARY KEY (IdArticle, Serialnumber)
);

CREATE TABLE IF NOT EXISTS tblArticles_Stock (
  IdCompany INT NOT NULL,
  IdArticle VARCHAR(50) NOT NULL,
  IdStockRoom INT NOT NULL DEFAULT 0,
  Stock DOUBLE NULL,
  MinimumStock DOUBLE NULL,
  LastSale DATETIME NULL,
  LastPurchase DATETIME NULL,
  InventoryStock DOUBLE NULL,
  InventoryStockLastYear DOUBLE NULL,
  InventoryRating DOUBLE NULL,
  InventoryRatingLastYear DOUBLE NULL,
  PRIMARY KEY (IdCompany, IdArticle, IdStockRoom)
);

CREATE TABLE IF NOT EXISTS tblArticles_Supplier (
  IdArticle VARCHAR(50) NOT NULL,
  IdAdress VARCHAR(50) NOT NULL,
  IdCompany INT NULL,
  SupplierArticleNr VARCHAR(50) NULL,
  PurchaseMeasure VARCHAR(20) NULL,
  PurchasePriceUnit DOUBLE NULL,
  PurchaseRebatGroup VARCHAR(50) NULL,
  PurchaseRebat DOUBLE NULL,
  PurchasePrice DOUBLE NULL,
  PRIMARY KEY (IdArticle, IdAdress)
);

CREATE TABLE IF NOT EXISTS tblArticles_Types (
  ID INT NOT NULL,
  Description VARCHAR(100) NULL,
  ArticleType INT NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblMetalPricing (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  MetalDate DATETIME NULL,
  Materialnumber INT NULL,
  PricePer1000 DOUBLE NULL,
  PricePer100 DOUBLE NULL,
  PricePer1 DOUBLE NULL,
  PRIMARY KEY (IdAuto)
);

-- price lists, rebate groups, web-shop links

CREATE TABLE IF NOT EXISTS tblPriceLists (
  ID VARCHAR(50) NOT NULL,
  Description VARCHAR(255) NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblPriceLists_Details (
  IdPriceList VARCHAR(50) NOT NULL,
  Line INT NOT NULL,
  IdSalesRebatGroup VARCHAR(50) NULL,
  IdArticle VARCHAR(50) NULL,
  KindOfRebat INT NULL,
  Amount DOUBLE NULL,
  PRIMARY KEY (IdPriceList, Line)
);

CREATE TABLE IF NOT EXISTS tblRebatGroups (
  ID VARCHAR(60) NOT NULL,
  Type VARCHAR(1) NULL,
  Groupname VARCHAR(50) NULL,
  Description VARCHAR(255) NULL,
  Amount DOUBLE NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblIDS_Shops (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdShop VARCHAR(50) NULL,
  Description VARCHAR(255) NULL,
  IdAdress VARCHAR(50) NULL,
  WebShopUrl VARCHAR(255) NULL,
  IDSShopUrl VARCHAR(255) NULL,
  PathUpload VARCHAR(255) NULL,
  PathDownload VARCHAR(255) NULL,
  Version VARCHAR(20) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblIDS_Users (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdAutoShop INT NULL,
  UserName VARCHAR(100) NULL,
  Password VARCHAR(255) NULL,
  CustomerId VARCHAR(50) NULL,
  Description VARCHAR(255) NULL,
  PRIMARY KEY (IdAuto)
);

-- documents: header, details, assemblies, specifications, recipients, recurrences, ids, types, service, calculation, VAT, part invoices

CREATE TABLE IF NOT EXISTS tblDocs (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  IdDocSpecification INT NOT NULL DEFAULT 0,
  IdFreeDocSpecification INT NULL,
  DocDate DATETIME NULL,
  DateOfOrder DATETIME NULL,
  IdClient VARCHAR(50) NULL,
  IdClerk VARCHAR(15) NULL,
  IdRepresentative INT NULL,
  IdAccount INT NULL,
  IdCashBox INT NULL,
  IdPriceList VARCHAR(50) NULL,
  IdSpecificationBook VARCHAR(50) NULL,
  IdOutlook VARCHAR(255) NULL,
  Salutation VARCHAR(100) NULL,
  AttentionTo VARCHAR(255) NULL,
  Subject VARCHAR(255) NULL,
  Ordertext VARCHAR(255) NULL,
  StartText LONGTEXT NULL,
  EndText LONGTEXT NULL,
  IdDeliveryAdress VARCHAR(50) NULL,
  IdDeliveryCountry INT NULL,
  DeliveryAdress1 VARCHAR(100) NULL,
  DeliveryAdress2 VARCHAR(100) NULL,
  DeliveryStreet VARCHAR(100) NULL,
  DeliveryZip VARCHAR(20) NULL,
  DeliveryCity VARCHAR(100) NULL,
  DeliveryDate DATETIME NULL,
  DeliveryYear INT NULL,
  DeliveryWeek INT NULL,
  DeliveryTimeInDays INT NULL,
  TermsOfDelivery VARCHAR(255) NULL,
  TermsOfPayment VARCHAR(255) NULL,
  PaymentDays INT NULL,
  PaymentDiscountDays INT NULL,
  PaymentDiscount DOUBLE NULL,
  PaymentBonus DOUBLE NULL,
  Toll DOUBLE NULL,
  StreetTaxes DOUBLE NULL,
  VAT1 INT NULL,
  CurrencyRate DOUBLE NULL,
  AdditionalRebat DOUBLE NULL,
  CalcSurchargePercent DOUBLE NULL,
  CalcNetPlusSurcharge TINYINT(1) NOT NULL DEFAULT 0,
  PriceFormula VARCHAR(255) NULL,
  Probability DOUBLE NULL,
  QuantityProduction DOUBLE NULL,
  IdArticleProduction VARCHAR(50) NULL,
  GrossAmountForFinalInvoice DOUBLE NULL,
  PartInvoiceSumFromPayments TINYINT(1) NULL,
  SourceIdCompany INT NOT NULL DEFAULT 0,
  SourceIdDocType INT NOT NULL DEFAULT 0,
  SourceIdDoc INT NOT NULL DEFAULT 0,
  IndividualLineNumbers TINYINT(1) NULL,
  PositionAllowPageBreak TINYINT(1) NULL,
  DocsUseArticleDetails TINYINT(1) NULL,
  DocsUseGroups TINYINT(1) NULL,
  DocsShowRebatInPiecePrice TINYINT(1) NULL,
  CompletelyProcessed TINYINT(1) NOT NULL DEFAULT 0,
  PrintoutOk TINYINT(1) NOT NULL DEFAULT 0,
  StockUpdated TINYINT(1) NULL,
  MovementsUpdated TINYINT(1) NULL,
  VoucherGenerated TINYINT(1) NULL,
  XMLExported TINYINT(1) NULL,
  SentAsMail TINYINT(1) NULL,
  HasInvoice TINYINT(1) NULL,
  FreeStatus1 TINYINT(1) NULL,
  FreeStatus2 TINYINT(1) NULL,
  FreeStatus3 TINYINT(1) NULL,
  CurrentTemplateName VARCHAR(255) NULL,
  JWSResult TEXT NULL,
  LastRecurrenceDate DATETIME NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc)
);

CREATE TABLE IF NOT EXISTS tblDocs_Details (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  Line INT NOT NULL,
  IdAuto INT NOT NULL AUTO_INCREMENT,
  PosType VARCHAR(1) NULL,
  PosNr VARCHAR(20) NULL,
  Indent INT NULL,
  IdArticle VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  DescriptionDetails LONGTEXT NULL,
  Quantity DOUBLE NULL,
  QuantityDelivered DOUBLE NOT NULL DEFAULT 0,
  TotalQuantity DOUBLE NULL,
  Pieces DOUBLE NULL,
  Measure VARCHAR(20) NULL,
  PiecePrice DOUBLE NULL,
  PlusMinusPercent DOUBLE NULL,
  PlusMinusPercent2 DOUBLE NULL,
  PriceUnit DOUBLE NULL,
  IdVAT INT NULL,
  IdAccount INT NULL,
  IdStockRoom INT NOT NULL DEFAULT 0,
  DrawingIndex VARCHAR(50) NULL,
  SalesPriceArticle DOUBLE NULL,
  SalaryPerHour DOUBLE NULL,
  Minutes DOUBLE NULL,
  SalesPriceSalary DOUBLE NULL,
  PurchasePriceMisc DOUBLE NULL,
  PurchaseRebatMisc DOUBLE NULL,
  SalesPriceMisc DOUBLE NULL,
  AdditionalCosts DOUBLE NULL,
  IdMaterial INT NULL,
  MaterialWeightKg DOUBLE NULL,
  SurfaceQm DOUBLE NULL,
  LengthMM DOUBLE NULL,
  WidthMM DOUBLE NULL,
  HeightMM DOUBLE NULL,
  IdSurcharge INT NULL,
  Surcharge DOUBLE NULL,
  SurchargePercent DOUBLE NULL,
  CalcNetPlusSurcharge TINYINT(1) NULL,
  IdEmployee VARCHAR(15) NULL,
  IdWageType INT NULL,
  Workday DATETIME NULL,
  DeviantDeliveryDate DATETIME NULL,
  IdKindOfBusiness INT NULL,
  IdStatisticImport INT NULL,
  IdStatisticExport INT NULL,
  IdKindOfTransport INT NULL,
  NotForIntrastat TINYINT(1) NULL,
  AssemblyVersion INT NOT NULL DEFAULT 0,
  IdSpecificationBook VARCHAR(50) NULL,
  SpecificationGuid VARCHAR(50) NULL,
  SourceIdCompany INT NOT NULL DEFAULT 0,
  SourceIdDocType INT NOT NULL DEFAULT 0,
  SourceIdDoc INT NOT NULL DEFAULT 0,
  FreeTextField1 VARCHAR(255) NULL,
  FreeTextField2 VARCHAR(255) NULL,
  FreeTextField3 VARCHAR(255) NULL,
  FreeTextField4 VARCHAR(255) NULL,
  FreeTextField5 VARCHAR(255) NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc, Line),
  KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblDocs_Details_Assemblies (
  AssemblyVersion INT NOT NULL,
  IdArticle VARCHAR(50) NOT NULL,
  Line INT NOT NULL,
  Indent INT NULL,
  PosType VARCHAR(1) NULL,
  ArticleId VARCHAR(50) NULL,
  Pieces DOUBLE NULL,
  Quantity DOUBLE NULL,
  PRIMARY KEY (AssemblyVersion, IdArticle, Line)
);

CREATE TABLE IF NOT EXISTS tblDocs_Details_AssembliesHeader (
  AssemblyVersion INT NOT NULL,
  IdArticle VARCHAR(50) NULL,
  AdditionalMaterial DOUBLE NULL,
  AdditionalMaterialPc DOUBLE NULL,
  MerchandiseArticlesPc DOUBLE NULL,
  OverheadExpensePc DOUBLE NULL,
  ManufacturingExpensePc DOUBLE NULL,
  Department1Text VARCHAR(100) NULL,
  Department1CostingPerHour DOUBLE NULL,
  Department1Hours DOUBLE NULL,
  Department2Text VARCHAR(100) NULL,
  Department2CostingPerHour DOUBLE NULL,
  Department2Hours DOUBLE NULL,
  Department3Text VARCHAR(100) NULL,
  Department3CostingPerHour DOUBLE NULL,
  Department3Hours DOUBLE NULL,
  Department4Text VARCHAR(100) NULL,
  Department4CostingPerHour DOUBLE NULL,
  Department4Hours DOUBLE NULL,
  ExtraExpense1Text VARCHAR(100) NULL,
  ExtraExpense1CostingPerHour DOUBLE NULL,
  ExtraExpense1Hours DOUBLE NULL,
  ExtraExpense2Text VARCHAR(100) NULL,
  ExtraExpense2CostingPerHour DOUBLE NULL,
  ExtraExpense2Hours DOUBLE NULL,
  ExtraExpense3Text VARCHAR(100) NULL,
  ExtraExpense3CostingPerHour DOUBLE NULL,
  ExtraExpense3Hours DOUBLE NULL,
  ExtraExpense4Text VARCHAR(100) NULL,
  ExtraExpense4 DOUBLE NULL,
  AdministrationPc DOUBLE NULL,
  DistributionPc DOUBLE NULL,
  ProfitPc DOUBLE NULL,
  AdditionalExpense1Text VARCHAR(100) NULL,
  AdditionalExpense1 DOUBLE NULL,
  AdditionalExpense2Text VARCHAR(100) NULL,
  AdditionalExpense2 DOUBLE NULL,
  AdditionalExpense3Text VARCHAR(100) NULL,
  AdditionalExpense3 DOUBLE NULL,
  AdditionalExpense4Text VARCHAR(100) NULL,
  AdditionalExpense4Pc DOUBLE NULL,
  CommissionPc DOUBLE NULL,
  DiscountPc DOUBLE NULL,
  AdditionalRebat DOUBLE NULL,
  PRIMARY KEY (AssemblyVersion)
);

CREATE TABLE IF NOT EXISTS tblDocs_Details_Specifications (
  SpecificationGuid VARCHAR(50) NOT NULL,
  Line INT NOT NULL,
  IdArticle VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  Measure VARCHAR(20) NULL,
  Quantity DOUBLE NULL,
  Minutes DOUBLE NULL,
  PiecePrice DOUBLE NULL,
  PriceUnit DOUBLE NULL,
  PosPrice DOUBLE NULL,
  SalaryPrice DOUBLE NULL,
  MaterialPrice DOUBLE NULL,
  SurchargeSalary DOUBLE NULL,
  SurchargeMaterial DOUBLE NULL,
  PRIMARY KEY (SpecificationGuid, Line)
);

CREATE TABLE IF NOT EXISTS tblDocs_Recipients (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  Line INT NOT NULL,
  IdAdress VARCHAR(50) NULL,
  IdContact INT NULL,
  CompanyName1 VARCHAR(100) NULL,
  CompanyName2 VARCHAR(100) NULL,
  Street VARCHAR(100) NULL,
  Zip VARCHAR(20) NULL,
  City VARCHAR(100) NULL,
  IdCountry INT NULL,
  ContactPhone VARCHAR(50) NULL,
  Email VARCHAR(255) NULL,
  EmailCC VARCHAR(255) NULL,
  EmailBC VARCHAR(255) NULL,
  EmailFrom VARCHAR(255) NULL,
  NoOfShipments INT NOT NULL DEFAULT 0,
  LastDateOfShipment DATETIME NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc, Line)
);

CREATE TABLE IF NOT EXISTS tblDocs_Recurrences (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  IdDocType INT NULL,
  IdDoc INT NULL,
  PlanedDate DATETIME NULL,
  GeneratedOn DATETIME NULL,
  GeneratedIdClerk VARCHAR(15) NULL,
  RecurrenceIdCompany INT NULL,
  RecurrenceIdDocType INT NULL,
  RecurrenceIdDoc INT NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblDocs_AdditionalAdress (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  IdDocType INT NULL,
  IdDoc INT NULL,
  IdAdress VARCHAR(50) NULL,
  Description VARCHAR(255) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblDocs_Ids (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  NextDocId INT NULL,
  Increment INT NULL,
  UseNextDocIdFrom INT NULL,
  DocPath VARCHAR(255) NULL,
  Template VARCHAR(255) NULL,
  TemplateForMail VARCHAR(255) NULL,
  AdditionalFiles TEXT NULL,
  AllowWYSIWYGMode TINYINT(1) NULL,
  PRIMARY KEY (IdCompany, IdDocType)
);

CREATE TABLE IF NOT EXISTS tblDocs_Types (
  ID INT NOT NULL,
  DocText VARCHAR(100) NULL,
  DocTextAccountancy VARCHAR(100) NULL,
  TemplateType VARCHAR(50) NULL,
  ShowInDocsIds TINYINT(1) NULL,
  PRIMARY KEY (ID)
);

-- joined by the document queries on IdDocSpecification, no class of its own
CREATE TABLE IF NOT EXISTS tblDocs_Specifications (
  ID INT NOT NULL,
  Description VARCHAR(255) NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblDocs_Service (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  IdObject INT NULL,
  IdLine INT NULL,
  IdEmployee VARCHAR(15) NULL,
  IdAccounting INT NULL,
  IdKindOfService INT NULL,
  Description TEXT NULL,
  TermDate DATETIME NULL,
  TermTime DATETIME NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc)
);

CREATE TABLE IF NOT EXISTS tblDocs_Calculation (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  Line INT NULL,
  HoursText VARCHAR(100) NULL,
  HoursQuantity DOUBLE NULL,
  HoursPrice DOUBLE NULL,
  HoursSurcharge DOUBLE NULL,
  CostingPerHour DOUBLE NULL,
  ExternalText VARCHAR(100) NULL,
  ExternalPurchaseCosts DOUBLE NULL,
  ExternalSurcharge DOUBLE NULL,
  SurchargeText VARCHAR(100) NULL,
  SurchargePrice DOUBLE NULL,
  SurchargePercent DOUBLE NULL,
  SurchargeOverall1 DOUBLE NULL,
  SurchargeOverall2 DOUBLE NULL,
  SurchargeOverall3 DOUBLE NULL,
  MaterialOverall1 DOUBLE NULL,
  MaterialOverall2 DOUBLE NULL,
  MaterialOverall3 DOUBLE NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc)
);

CREATE TABLE IF NOT EXISTS tblVAT_Settings (
  ID INT NOT NULL,
  ShortText VARCHAR(50) NULL,
  Description VARCHAR(255) NULL,
  VATSetting1 INT NULL,
  VATSetting2 INT NULL,
  VATSetting3 INT NULL,
  VATSetting4 INT NULL,
  VATSetting5 INT NULL,
  PRIMARY KEY (ID)
);

-- calculations

CREATE TABLE IF NOT EXISTS tblCalculations (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  IdDocSpecification INT NULL,
  DocDate DATETIME NULL,
  DateOfOrder DATETIME NULL,
  IdClerk VARCHAR(15) NULL,
  IdAdress VARCHAR(50) NULL,
  Subject VARCHAR(255) NULL,
  Ordertext VARCHAR(255) NULL,
  Remark TEXT NULL,
  IdDeliveryAdress VARCHAR(50) NULL,
  IdDeliveryCountry INT NULL,
  DeliveryAdress1 VARCHAR(100) NULL,
  DeliveryAdress2 VARCHAR(100) NULL,
  DeliveryStreet VARCHAR(100) NULL,
  DeliveryZip VARCHAR(20) NULL,
  DeliveryCity VARCHAR(100) NULL,
  DeliveryDate DATETIME NULL,
  DeliveryYear INT NULL,
  DeliveryWeek INT NULL,
  DeliveryTimeInDays INT NULL,
  IndividualLineNumbers TINYINT(1) NULL,
  PriceFormula VARCHAR(255) NULL,
  CompletelyProcessed TINYINT(1) NULL,
  PrintoutOk TINYINT(1) NULL,
  StockUpdated TINYINT(1) NULL,
  ReferToIdCompany INT NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  AdditionalRebat DOUBLE NULL,
  AdditionalMaterial DOUBLE NULL,
  AdditionalMaterialPc DOUBLE NULL,
  MerchandiseArticlesPc DOUBLE NULL,
  OverheadExpensePc DOUBLE NULL,
  ManufacturingExpensePc DOUBLE NULL,
  Department1Text VARCHAR(100) NULL,
  Department1CostingPerHour DOUBLE NULL,
  Department1Hours DOUBLE NULL,
  Department2Text VARCHAR(100) NULL,
  Department2CostingPerHour DOUBLE NULL,
  Department2Hours DOUBLE NULL,
  Department3Text VARCHAR(100) NULL,
  Department3CostingPerHour DOUBLE NULL,
  Department3Hours DOUBLE NULL,
  Department4Text VARCHAR(100) NULL,
  Department4CostingPerHour DOUBLE NULL,
  Department4Hours DOUBLE NULL,
  ExtraExpense1Text VARCHAR(100) NULL,
  ExtraExpense1CostingPerHour DOUBLE NULL,
  ExtraExpense1Hours DOUBLE NULL,
  ExtraExpense2Text VARCHAR(100) NULL,
  ExtraExpense2CostingPerHour DOUBLE NULL,
  ExtraExpense2Hours DOUBLE NULL,
  ExtraExpense3Text VARCHAR(100) NULL,
  ExtraExpense3CostingPerHour DOUBLE NULL,
  ExtraExpense3Hours DOUBLE NULL,
  ExtraExpense4Text VARCHAR(100) NULL,
  ExtraExpense4 DOUBLE NULL,
  AdministrationPc DOUBLE NULL,
  DistributionPc DOUBLE NULL,
  ProfitPc DOUBLE NULL,
  AdditionalExpense1Text VARCHAR(100) NULL,
  AdditionalExpense1 DOUBLE NULL,
  AdditionalExpense2Text VARCHAR(100) NULL,
  AdditionalExpense2 DOUBLE NULL,
  AdditionalExpense3Text VARCHAR(100) NULL,
  AdditionalExpense3 DOUBLE NULL,
  AdditionalExpense4Text VARCHAR(100) NULL,
  AdditionalExpense4Pc DOUBLE NULL,
  CommissionPc DOUBLE NULL,
  DiscountPc DOUBLE NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc)
);

CREATE TABLE IF NOT EXISTS tblCalculations_Details (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  Line INT NOT NULL,
  PosType VARCHAR(1) NULL,
  PosNr VARCHAR(20) NULL,
  Indent INT NULL,
  IdArticle VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  DescriptionDetails LONGTEXT NULL,
  Pieces DOUBLE NULL,
  Quantity DOUBLE NULL,
  QuantityDelivered DOUBLE NOT NULL DEFAULT 0,
  TotalQuantity DOUBLE NULL,
  Measure VARCHAR(20) NULL,
  PiecePrice DOUBLE NULL,
  PlusMinusPercent DOUBLE NULL,
  PriceUnit DOUBLE NULL,
  Minutes DOUBLE NULL,
  SalaryPerHour DOUBLE NULL,
  PurchasePriceMisc DOUBLE NULL,
  Surcharge DOUBLE NULL,
  MerchandiseArticle TINYINT(1) NULL,
  IdMaterial INT NULL,
  MaterialWeightKg DOUBLE NULL,
  SourceIdDocType INT NULL,
  SourceIdDoc INT NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc, Line)
);

-- vouchers, accounts, cash book, cash-box protocol, cash box

CREATE TABLE IF NOT EXISTS tblVouchers (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  IdDocType INT NULL,
  IdDoc VARCHAR(50) NULL,
  IdAdress VARCHAR(50) NULL,
  IdClerk VARCHAR(15) NULL,
  DateOfVoucher DATETIME NULL,
  DateForPayment DATETIME NULL,
  DateOfPayment DATETIME NULL,
  PaymentDays INT NULL,
  PaymentDiscountDays INT NULL,
  PaymentDiscount DOUBLE NULL,
  NetAmount DOUBLE NULL,
  GrossAmount DOUBLE NULL,
  VAT1 DOUBLE NULL,
  AmountOfPayment DOUBLE NULL,
  DeductionRetention DOUBLE NULL,
  DeductionGeneral DOUBLE NULL,
  DeductionDiscount DOUBLE NULL,
  IdAccountVAT1 INT NULL,
  IdAccountVAT2 INT NULL,
  IdCashBook INT NULL,
  TypeOfBooking INT NULL,
  LedgerSheet INT NULL,
  LedgerPrinted TINYINT(1) NULL,
  NoOfOverdueNotices INT NULL,
  DateOfOverdueNotice1 DATETIME NULL,
  DateOfOverdueNotice2 DATETIME NULL,
  DateOfOverdueNotice3 DATETIME NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  Remark VARCHAR(255) NULL,
  PaymentRemark VARCHAR(255) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblAccounts (
  ID VARCHAR(20) NOT NULL,
  Lettering VARCHAR(100) NULL,
  VAT DOUBLE NULL,
  VATCode VARCHAR(20) NULL,
  IsCashAccount TINYINT(1) NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblVouchersCashBook (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  DateOfCashBook DATETIME NULL,
  ValueSystem DOUBLE NULL,
  ValueManual DOUBLE NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblVouchersCB_Protocoll (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  IdDocType INT NULL,
  IdDoc INT NULL,
  IDCashBox INT NULL,
  DocDate DATETIME NULL,
  DateOfBooking DATETIME NULL,
  TypeOfBooking VARCHAR(20) NULL,
  IdClerk VARCHAR(15) NULL,
  CurrentCounter DOUBLE NULL,
  GrossAmount DOUBLE NULL,
  NetAmount DOUBLE NULL,
  Description VARCHAR(255) NULL,
  JWSResult TEXT NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblCashBox (
  IDCashBox INT NOT NULL,
  IdCompany INT NULL,
  Description VARCHAR(255) NULL,
  IPAdress VARCHAR(50) NULL,
  IsActive TINYINT(1) NULL,
  CardReader VARCHAR(100) NULL,
  CardSerial VARCHAR(100) NULL,
  CardPin VARCHAR(50) NULL,
  CardCertificate TEXT NULL,
  CardCertificateChain TEXT NULL,
  AESKey VARCHAR(255) NULL,
  PasswordKey VARCHAR(255) NULL,
  PRIMARY KEY (IDCashBox)
);

-- appointments

CREATE TABLE IF NOT EXISTS tblAppointments (
  ID VARCHAR(50) NOT NULL,
  IdEmployee VARCHAR(15) NULL,
  Subject VARCHAR(255) NULL,
  Location VARCHAR(255) NULL,
  Remark TEXT NULL,
  Begins DATETIME NULL,
  Ends DATETIME NULL,
  Remind DATETIME NULL,
  `Repeat` VARCHAR(255) NULL,
  AppointmentType INT NULL,
  Export TINYINT(1) NULL,
  IsApproved TINYINT(1) NULL,
  IsProcessed TINYINT(1) NULL,
  IdOutlook VARCHAR(255) NULL,
  ReferToIdCompany INT NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblAppointments_Contacts (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdAppointment VARCHAR(50) NULL,
  IdAdress VARCHAR(50) NULL,
  IdContact INT NULL,
  IdEmployee VARCHAR(15) NULL,
  Forename VARCHAR(50) NULL,
  Surname VARCHAR(50) NULL,
  CompanyName1 VARCHAR(100) NULL,
  CompanyName2 VARCHAR(100) NULL,
  Phone VARCHAR(50) NULL,
  eMail VARCHAR(255) NULL,
  PRIMARY KEY (IdAuto)
);

-- rooms and instruments with their bookings, cars and the driver's log

CREATE TABLE IF NOT EXISTS tblRooms (
  ID VARCHAR(50) NOT NULL,
  IdCompany INT NULL,
  IdRoomType INT NULL,
  IdAdress VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  DescriptionDetails TEXT NULL,
  SquareMeters DOUBLE NULL,
  WallSquareMeters DOUBLE NULL,
  SetupTimeInMinutes INT NULL,
  FreeTextField1 VARCHAR(255) NULL,
  FreeTextField2 VARCHAR(255) NULL,
  FreeTextField3 VARCHAR(255) NULL,
  FreeTextField4 VARCHAR(255) NULL,
  FreeTextField5 VARCHAR(255) NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblRooms_Booking (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdRoom VARCHAR(50) NULL,
  IdAdress VARCHAR(50) NULL,
  DateOfBookingStart DATETIME NULL,
  DateOfBookingEnd DATETIME NULL,
  IdStatus INT NULL,
  IsPlanned TINYINT(1) NULL,
  IsCompletelyProcessed TINYINT(1) NULL,
  Remark TEXT NULL,
  ReferToIdCompany INT NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblInstruments (
  ID VARCHAR(50) NOT NULL,
  IdCompany INT NULL,
  IdInstrumentType INT NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  DescriptionDetails TEXT NULL,
  Producer VARCHAR(100) NULL,
  Supplier VARCHAR(100) NULL,
  IdSupplier VARCHAR(50) NULL,
  Type VARCHAR(100) NULL,
  SerialNumber VARCHAR(100) NULL,
  DateOfBuying DATETIME NULL,
  GuaranteeUntil DATETIME NULL,
  FreeTextField1 VARCHAR(255) NULL,
  FreeTextField2 VARCHAR(255) NULL,
  FreeTextField3 VARCHAR(255) NULL,
  FreeTextField4 VARCHAR(255) NULL,
  FreeTextField5 VARCHAR(255) NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblInstruments_Movements (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdInstrument VARCHAR(50) NULL,
  IdCompany INT NULL,
  IdDocType INT NULL,
  IdDoc INT NULL,
  IsObject TINYINT(1) NULL,
  IdAdress VARCHAR(50) NULL,
  DateOfBookingStart DATETIME NULL,
  DateOfBookingEnd DATETIME NULL,
  IdStatus INT NULL,
  IsPlanned TINYINT(1) NULL,
  IsCompletelyProcessed TINYINT(1) NULL,
  Remark TEXT NULL,
  ReferToIdCompany INT NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblCars (
  ID VARCHAR(50) NOT NULL,
  CarName1 VARCHAR(100) NULL,
  CarName2 VARCHAR(100) NULL,
  CarType VARCHAR(100) NULL,
  Model VARCHAR(100) NULL,
  YearOfManufactury INT NULL,
  DateOfPurchase DATETIME NULL,
  PurchasePrice DOUBLE NULL,
  ReinstatementValue DOUBLE NULL,
  InsuranceCosts DOUBLE NULL,
  PreTaxDeduction DOUBLE NULL,
  Weight DOUBLE NULL,
  PayLoad DOUBLE NULL,
  GrossVehicleWeight DOUBLE NULL,
  PersonsAllowed INT NULL,
  HP DOUBLE NULL,
  Remark TEXT NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblLogBook_Driver (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  IdCar VARCHAR(50) NULL,
  IdEmployee VARCHAR(15) NULL,
  IdType INT NULL,
  DateOfBooking DATETIME NULL,
  StartValue DOUBLE NULL,
  EndValue DOUBLE NULL,
  Distance DOUBLE NULL,
  SumBusiness DOUBLE NULL,
  PartPrivate DOUBLE NULL,
  Remark TEXT NULL,
  ReferToIdCompany INT NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  PRIMARY KEY (IdAuto)
);

-- service objects

CREATE TABLE IF NOT EXISTS tblObjects (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  IdAdress VARCHAR(50) NULL,
  IdObjectType INT NULL,
  ObjectNumber VARCHAR(50) NULL,
  ObjectName VARCHAR(255) NULL,
  LocationIdAdress VARCHAR(50) NULL,
  LocationAdress1 VARCHAR(100) NULL,
  LocationAdress2 VARCHAR(100) NULL,
  LocationStreet VARCHAR(100) NULL,
  LocationZip VARCHAR(20) NULL,
  LocationIdCountry INT NULL,
  ContactName VARCHAR(100) NULL,
  ContactPhone VARCHAR(50) NULL,
  ContactCellPhone VARCHAR(50) NULL,
  Remark TEXT NULL,
  FreeTextField1 VARCHAR(255) NULL,
  FreeTextField2 VARCHAR(255) NULL,
  FreeTextField3 VARCHAR(255) NULL,
  FreeTextField4 VARCHAR(255) NULL,
  FreeTextField5 VARCHAR(255) NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc)
);

CREATE TABLE IF NOT EXISTS tblObjects_Details (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  Line INT NOT NULL,
  Description VARCHAR(255) NULL,
  IdObjectType INT NULL,
  IdObjectMainGroup VARCHAR(50) NULL,
  IdObjectSubGroup VARCHAR(50) NULL,
  Producer VARCHAR(100) NULL,
  Supplier VARCHAR(100) NULL,
  IdSupplier VARCHAR(50) NULL,
  Type VARCHAR(100) NULL,
  SerialNumber VARCHAR(100) NULL,
  CostCenter VARCHAR(50) NULL,
  DateOfPuttingIntoOperation DATETIME NULL,
  GuaranteeUntil DATETIME NULL,
  MonthsOfMaintenance INT NULL,
  MaintenanceSum DOUBLE NULL,
  LastMaintenance DATETIME NULL,
  NextMaintenance DATETIME NULL,
  MaintenanceRemark TEXT NULL,
  Remark TEXT NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc, Line)
);

CREATE TABLE IF NOT EXISTS tblObjects_Details_History (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  Line INT NOT NULL,
  DateOfReport DATETIME NOT NULL,
  IdEmployee1 VARCHAR(15) NULL,
  IdDocService INT NULL,
  Begins DATETIME NULL,
  Ends DATETIME NULL,
  ErrorCode1 VARCHAR(50) NULL,
  ErrorCode2 VARCHAR(50) NULL,
  IsObjectOk TINYINT(1) NULL,
  Security1 TINYINT(1) NULL,
  Security2 TINYINT(1) NULL,
  Security3 TINYINT(1) NULL,
  Security4 TINYINT(1) NULL,
  Security5 TINYINT(1) NULL,
  KMStart DOUBLE NULL,
  KMEnd DOUBLE NULL,
  KMAmount DOUBLE NULL,
  DrivingTime DOUBLE NULL,
  DrivingTimeIncluded TINYINT(1) NULL,
  QualityRemark TEXT NULL,
  Report LONGTEXT NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc, Line, DateOfReport)
);

CREATE TABLE IF NOT EXISTS tblObjects_Groups (
  ID VARCHAR(50) NOT NULL,
  `Grouping` VARCHAR(50) NOT NULL DEFAULT '',
  Lettering VARCHAR(100) NULL,
  IdObjectType INT NULL,
  PRIMARY KEY (ID, `Grouping`)
);

-- privacy register, data types, documentation, recipients, permissions, requests

CREATE TABLE IF NOT EXISTS tblPrivacy_Relations (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  ID INT NULL,
  IdParent INT NULL,
  IdCompany INT NULL,
  Version INT NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  IdEmployee VARCHAR(15) NULL,
  IdEmployee2 VARCHAR(15) NULL,
  IdAdress VARCHAR(50) NULL,
  IdContact INT NULL,
  IdContact2 INT NULL,
  InvolvedPersonsDescription TEXT NULL,
  ReasonText TEXT NULL,
  TypeOfContract INT NULL,
  StartDate DATETIME NULL,
  EndDate DATETIME NULL,
  TimeForDeleting VARCHAR(255) NULL,
  DeleteNotice TEXT NULL,
  Notice TEXT NULL,
  HasSensibleDatas TINYINT(1) NULL,
  IsTransmittedOutsideEU TINYINT(1) NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblPrivacy_DataTypes (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdAutoPrivacy INT NULL,
  IdPrivacyPerson INT NULL,
  Fieldname VARCHAR(100) NULL,
  Description VARCHAR(255) NULL,
  LegalBase VARCHAR(255) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblPrivacy_Documentation (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdAutoPrivacy INT NULL,
  IdEmployee VARCHAR(15) NULL,
  IdTypeOfBooking INT NULL,
  WorkingDate DATETIME NULL,
  WorkingDescription TEXT NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblPrivacy_Recipients (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdAutoPrivacy INT NULL,
  IdAdress VARCHAR(50) NULL,
  Description VARCHAR(255) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblPrivacy_Permissions (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  TypeOfContact INT NULL,
  IdAdress VARCHAR(50) NULL,
  IdContact INT NULL,
  IdEmployee VARCHAR(15) NULL,
  PrivacyId INT NULL,
  Description VARCHAR(255) NULL,
  IsChecked TINYINT(1) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblPrivacy_Request (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  IdEmployee VARCHAR(15) NULL,
  IdAdress VARCHAR(50) NULL,
  IdContact INT NULL,
  ContactDescription VARCHAR(255) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  RequestDate DATETIME NULL,
  EndDate DATETIME NULL,
  RequestAnsweredDate DATETIME NULL,
  IsValidRequest TINYINT(1) NULL,
  IsCompletelyProcessed TINYINT(1) NULL,
  Notice TEXT NULL,
  NoticeInternal TEXT NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdAuto)
);

-- employees, permissions, setup, working times, logins

CREATE TABLE IF NOT EXISTS tblEmployees (
  ID VARCHAR(15) NOT NULL,
  Shortcut VARCHAR(10) NULL,
  Surname VARCHAR(50) NULL,
  Forename VARCHAR(50) NULL,
  InActive TINYINT(1) NULL,
  Street VARCHAR(100) NULL,
  Zip VARCHAR(20) NULL,
  City VARCHAR(100) NULL,
  Location VARCHAR(100) NULL,
  Birthday DATETIME NULL,
  DateOfEntrance DATETIME NULL,
  DateOfDischarge DATETIME NULL,
  PhoneBusiness VARCHAR(50) NULL,
  CellPhoneBusiness VARCHAR(50) NULL,
  CellPhonePrivat VARCHAR(50) NULL,
  eMailBusiness VARCHAR(255) NULL,
  eMailPrivat VARCHAR(255) NULL,
  Sender VARCHAR(255) NULL,
  POP3ServerLogin VARCHAR(100) NULL,
  POP3Password VARCHAR(255) NULL,
  Password VARCHAR(255) NULL,
  CostingPerHour DOUBLE NULL,
  AccountingNumber VARCHAR(50) NULL,
  BankNumber VARCHAR(50) NULL,
  BankName VARCHAR(100) NULL,
  SocialInsuranceNumber VARCHAR(50) NULL,
  IdOutlook VARCHAR(255) NULL,
  ArticleSearchString VARCHAR(255) NULL,
  ShowToday TINYINT(1) NULL,
  ShowPrivacyRequest TINYINT(1) NULL,
  AutoScaleMode INT NULL,
  SkinStyle VARCHAR(100) NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblEmployees_Permissions (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdEmployee VARCHAR(15) NULL,
  Category VARCHAR(50) NULL,
  ID VARCHAR(100) NULL,
  `Check` INT NULL DEFAULT 0,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblEmployees_Setup (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdEmployee VARCHAR(15) NULL,
  Parameter VARCHAR(100) NULL,
  Content TEXT NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblEmployees_WorkingTimes (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  IdEmployee VARCHAR(15) NULL,
  IdAdress VARCHAR(50) NULL,
  IdKindOfWork INT NULL,
  IdWageType INT NULL,
  IdCostCentre INT NULL,
  Workday DATETIME NULL,
  BeginningTime DATETIME NULL,
  EndingTime DATETIME NULL,
  DurationInHours DOUBLE NULL,
  CostingPerHour DOUBLE NULL,
  WorkingDescription TEXT NULL,
  IsPlanned TINYINT(1) NULL,
  IsCompletelyProcessed TINYINT(1) NULL,
  ReferToIdCompany INT NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblLogins (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdEmployee VARCHAR(15) NULL,
  ComputerName VARCHAR(100) NULL,
  IpAdress VARCHAR(50) NULL,
  LoginTime DATETIME NULL,
  LogoutTime DATETIME NULL,
  PRIMARY KEY (IdAuto)
);

-- specifications: books, groups, subgroups, positions, position details

CREATE TABLE IF NOT EXISTS tblSpecification_Books (
  ID VARCHAR(50) NOT NULL,
  SpecificationID VARCHAR(50) NULL,
  Identifier VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  Description TEXT NULL,
  Comment TEXT NULL,
  Version VARCHAR(20) NULL,
  VersionDate DATETIME NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblSpecification_Groups (
  IdBook VARCHAR(50) NOT NULL,
  GroupNumber VARCHAR(20) NOT NULL,
  MainGroupNumber VARCHAR(20) NULL,
  UpperGroupNumber VARCHAR(20) NULL,
  PosNr VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  Description TEXT NULL,
  Comment TEXT NULL,
  Version VARCHAR(20) NULL,
  PRIMARY KEY (IdBook, GroupNumber)
);

CREATE TABLE IF NOT EXISTS tblSpecification_SubGroups (
  IdBook VARCHAR(50) NOT NULL,
  GroupNumber VARCHAR(20) NOT NULL,
  SubGroupNumber VARCHAR(20) NOT NULL,
  MainGroupNumber VARCHAR(20) NULL,
  UpperGroupNumber VARCHAR(20) NULL,
  PosNr VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  Description TEXT NULL,
  Comment TEXT NULL,
  Version VARCHAR(20) NULL,
  PRIMARY KEY (IdBook, GroupNumber, SubGroupNumber)
);

CREATE TABLE IF NOT EXISTS tblSpecification_Positions (
  IdBook VARCHAR(50) NOT NULL,
  GroupNumber VARCHAR(20) NOT NULL,
  SubGroupNumber VARCHAR(20) NOT NULL,
  PositionNumber VARCHAR(20) NOT NULL,
  ID INT NOT NULL AUTO_INCREMENT,
  MainGroupNumber VARCHAR(20) NULL,
  UpperGroupNumber VARCHAR(20) NULL,
  PosNr VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  Description TEXT NULL,
  Comment TEXT NULL,
  Version VARCHAR(20) NULL,
  Measure VARCHAR(20) NULL,
  Quantity DOUBLE NULL,
  PiecePricePurchase DOUBLE NULL,
  PiecePriceSales DOUBLE NULL,
  SalaryPrice DOUBLE NULL,
  MaterialPrice DOUBLE NULL,
  SalaryPricePurchase DOUBLE NULL,
  MaterialPricePurchase DOUBLE NULL,
  SurchargeSalary DOUBLE NULL,
  SurchargeMaterial DOUBLE NULL,
  PRIMARY KEY (IdBook, GroupNumber, SubGroupNumber, PositionNumber),
  KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblSpecification_PositionsDetails (
  IdBook VARCHAR(50) NOT NULL,
  GroupNumber VARCHAR(20) NOT NULL,
  SubGroupNumber VARCHAR(20) NOT NULL,
  PositionNumber VARCHAR(20) NOT NULL,
  Line INT NOT NULL,
  ID INT NOT NULL AUTO_INCREMENT,
  IdArticle VARCHAR(50) NULL,
  DescriptionLine1 VARCHAR(255) NULL,
  DescriptionLine2 VARCHAR(255) NULL,
  Measure VARCHAR(20) NULL,
  Quantity DOUBLE NULL,
  Minutes DOUBLE NULL,
  PiecePrice DOUBLE NULL,
  PriceUnit DOUBLE NULL,
  PosPrice DOUBLE NULL,
  SalaryPrice DOUBLE NULL,
  MaterialPrice DOUBLE NULL,
  SurchargeSalary DOUBLE NULL,
  SurchargeMaterial DOUBLE NULL,
  PRIMARY KEY (IdBook, GroupNumber, SubGroupNumber, PositionNumber, Line),
  KEY (ID)
);

-- constants, error catalogues, application values

CREATE TABLE IF NOT EXISTS tblConstants (
  ID VARCHAR(50) NOT NULL,
  `Grouping` VARCHAR(30) NOT NULL,
  Nr INT NOT NULL,
  Lettering VARCHAR(255) NULL,
  Details TEXT NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblError_Codes (
  ID VARCHAR(50) NOT NULL,
  `Grouping` VARCHAR(50) NOT NULL,
  ErrorType VARCHAR(50) NOT NULL,
  Description VARCHAR(255) NULL,
  Details TEXT NULL,
  PRIMARY KEY (ID, `Grouping`, ErrorType)
);

CREATE TABLE IF NOT EXISTS tblError_Groups (
  ID VARCHAR(50) NOT NULL,
  IdObjectMainGroup VARCHAR(50) NULL,
  IdObjectSubGroup VARCHAR(50) NULL,
  Description VARCHAR(255) NULL,
  Details TEXT NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblApplication (
  ID VARCHAR(50) NOT NULL,
  Val TEXT NULL,
  PRIMARY KEY (ID)
);

-- complaints

CREATE TABLE IF NOT EXISTS tblComplaint (
  IdComplaint INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL,
  ComplaintNumber VARCHAR(50) NULL,
  IdAdress VARCHAR(50) NULL,
  IdArticle VARCHAR(50) NULL,
  ReferToIdCompany INT NULL,
  ReferToIdDocType INT NULL,
  ReferToIdDoc INT NULL,
  StartDate DATETIME NULL,
  EndDate DATETIME NULL,
  IdComplaintState INT NULL,
  IdComplaintType INT NULL,
  IdComplaintResult INT NULL,
  InspectionNumber VARCHAR(50) NULL,
  InspectionDate DATETIME NULL,
  CauseOfFailure TEXT NULL,
  ErrorDescription TEXT NULL,
  TeamSuccess TEXT NULL,
  CostsInternal DOUBLE NULL,
  CostsExternal DOUBLE NULL,
  PRIMARY KEY (IdComplaint)
);

CREATE TABLE IF NOT EXISTS tblComplaint_Action (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdComplaint INT NULL,
  IdActionType INT NULL,
  PosNr INT NULL,
  IdEmployee VARCHAR(15) NULL,
  StartDate DATETIME NULL,
  EndDate DATETIME NULL,
  ImplementedDate DATETIME NULL,
  CompletelyProcessed TINYINT(1) NULL,
  Description TEXT NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblComplaint_Team (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdComplaint INT NULL,
  IdEmployee VARCHAR(15) NULL,
  Role VARCHAR(100) NULL,
  PRIMARY KEY (IdAuto)
);

-- file attachments

CREATE TABLE IF NOT EXISTS tblFileAttachments (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  SourceTable VARCHAR(50) NULL,
  SourceField VARCHAR(50) NULL,
  SourceId VARCHAR(100) NULL,
  FilePath VARCHAR(255) NULL,
  FileName VARCHAR(255) NULL,
  Details LONGTEXT NULL,
  FreeField1 VARCHAR(255) NULL,
  FreeField2 VARCHAR(255) NULL,
  FreeField3 VARCHAR(255) NULL,
  FreeField4 VARCHAR(255) NULL,
  FreeField5 VARCHAR(255) NULL,
  UserCreated VARCHAR(15) NULL,
  DateCreated DATETIME NULL,
  Version INT NULL DEFAULT 0,
  IdState INT NULL DEFAULT 0,
  LockedUser VARCHAR(15) NULL,
  LockID VARCHAR(50) NULL,
  PRIMARY KEY (IdAuto)
);
