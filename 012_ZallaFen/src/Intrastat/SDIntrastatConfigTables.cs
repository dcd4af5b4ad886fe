/*
 * Numeric codes for Intrastat language, version and table kind, each starting at 1 rather than 0.
 */
namespace ZallaFen.Intrastat
{
    public enum IntrastatLanguage { English = 1, German = 2 };
    public enum IntrastatVersion { Version1 = 1, Version2 = 2 };
    public enum KindOfTable { KindOfBusiness = 1, StatisticProcedureImport = 2, StatisticProcedureExport = 3, 
                              KindOfTransport = 4};

}
