using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace ZallaFen
{
    /// <summary>General routines: paths and file names, program arguments, mail bodies, rounding and price arithmetic.</summary>
    public static class Routines
    {
        /// <summary>The path with a trailing separator: the platform's (a backslash on Windows) or, with backslash false, a slash (FTP or web path).</summary>
        public static string AddSlashToPath(string path, bool backslash)
        {
            string p = path ?? "";
            string sep = backslash ? Path.DirectorySeparatorChar.ToString() : "/";
            if (p.Length > 0 && (p.EndsWith("\\") || p.EndsWith("/"))) return p;
            return p + sep;
        }

        private static int LastSeparator(string path)
        {
            return Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
        }

        /// <summary>The file name of a path, with or without its extension.</summary>
        public static string FileName(string path, bool withExtension)
        {
            string name = (path ?? "").Substring(LastSeparator(path ?? "") + 1);
            if (!withExtension)
            {
                int dot = name.LastIndexOf('.');
                if (dot > 0) name = name.Substring(0, dot);
            }
            return name;
        }

        /// <summary>The extension of a path without its dot ("" where it has none).</summary>
        public static string FileExtension(string path)
        {
            string name = FileName(path, true);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot + 1);
        }

        /// <summary>The folder of a path, with its trailing separator.</summary>
        public static string FilePath(string path)
        {
            string p = path ?? "";
            return p.Substring(0, LastSeparator(p) + 1);
        }

        /// <summary>The value of a "Key=Value" program argument ("" where it is not given); the key is matched without case.</summary>
        public static string ValueFromArgs(string[] args, string key)
        {
            if (args == null) return "";
            foreach (string arg in args)
            {
                if (arg == null) continue;
                int pos = arg.IndexOf('=');
                if (pos > 0 && string.Equals(arg.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return arg.Substring(pos + 1).Trim().Trim('"');
            }
            return "";
        }

        public static bool IsHtmlMail(string body)
        {
            return Regex.IsMatch(body ?? "", @"<\s*(html|body|!doctype)", RegexOptions.IgnoreCase);
        }

        public static bool IsRTFMail(string body)
        {
            return (body ?? "").TrimStart().StartsWith(@"{\rtf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The HTML without its head element.</summary>
        public static string RemoveHeadTagFromHtml(string html)
        {
            return Regex.Replace(html ?? "", @"<head[\s>].*?</head\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>Rounded half away from zero (kaufmännisch).</summary>
        public static double RoundCommercial(double value, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>The discount or supplement amount: percent of the amount.</summary>
        public static double CalcDiscountSupplement(double amount, double percent)
        {
            return amount * percent / 100;
        }

        /// <summary>The price less a rebate in percent.</summary>
        public static double CalcPrice(double price, float rebatePercent)
        {
            return price - CalcDiscountSupplement(price, rebatePercent);
        }

        /// <summary>
        /// An article's sales price by its price formula: 1 the purchase price (the list price
        /// where there is none), 2 the list price, each raised by the surcharge multi1 percent and
        /// then by multi2 percent (as Articles.CalcSalesPrice raises by SalesPriceMulti1); a
        /// surcharge of 0 takes the default one. Any other formula (0) is the fixed sales price.
        /// </summary>
        public static double ArticleCalcSalesPrice(double listPrice, double purchasePrice, double salesPriceFixed, int priceFormula,
            float multi1, float multi2, float defaultMulti1, float defaultMulti2)
        {
            double basePrice;
            switch (priceFormula)
            {
                case 1: basePrice = purchasePrice != 0 ? purchasePrice : listPrice; break;
                case 2: basePrice = listPrice; break;
                default: return salesPriceFixed;
            }
            double price = basePrice + CalcDiscountSupplement(basePrice, multi1 != 0 ? multi1 : defaultMulti1);
            return price + CalcDiscountSupplement(price, multi2 != 0 ? multi2 : defaultMulti2);
        }

        /// <summary>
        /// A value of a work position's data, which a document line keeps in DescriptionLine2 as a
        /// parameter string ("IdEmployee=…|IdWageType=…|Workday=…"); "" where the key is missing.
        /// </summary>
        public static string GetWorkPosData(string workPosData, string key)
        {
            return DataHandler.CString(new ParamString(workPosData).GetValue(key)).Trim();
        }

        /// <summary>The VAT rate in percent that a VAT amount is of a net amount (0 for no net).</summary>
        public static double CalcVatPercent(double net, double vat)
        {
            return net == 0 ? 0 : RoundCommercial(vat / net * 100, 2);
        }

        /// <summary>The cross sum of a text: each digit by its value, every other character by its code.</summary>
        public static int Crossfoot(string text)
        {
            int sum = 0;
            foreach (char c in text ?? "") sum += char.IsDigit(c) ? c - '0' : c;
            return sum;
        }

        /// <summary>Writes the table as CSV: a header line of the column names, fields separated by semicolons, text in quotes.</summary>
        public static void ExportToCSV(string path, DataTable table)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < table.Columns.Count; i++)
                sb.Append(i > 0 ? ";" : "").Append(CsvField(table.Columns[i].ColumnName));
            sb.AppendLine();
            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < table.Columns.Count; i++)
                    sb.Append(i > 0 ? ";" : "").Append(row[i] is string ? CsvField((string)row[i]) : DataHandler.CString(row[i]));
                sb.AppendLine();
            }
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        private static string CsvField(string s)
        {
            return "\"" + (s ?? "").Replace("\"", "\"\"") + "\"";
        }
    }
}
