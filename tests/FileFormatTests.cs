/*
 * Writes sample files in Datanorm 4 and 5, EDIFACT ORDERS, UGL and a deposit-return barcode and
 * .ler format, then runs the library's readers and writers on them. The tests check the parsed
 * fields, the bytes and text written back, and the exception messages for missing, foreign or
 * cut-off input. Every file comes from TempFile, which records its path so that Dispose can delete
 * it after each test. The round-trip tests read a file, write it with the matching Writer to a
 * second temp path, and then compare the text or read it again with the same assertions. The
 * helpers V4Header, Kop and Poa build fixed-width records by padding each field to its width.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZallaFen;
using ZallaFen.Datanorm;
using Edi = ZallaFen.EdiFileHandler;
using Ugl = ZallaFen.UGLFileHandler;

namespace ZallaFen.Tests
{
    /// <summary>The file-format tests run as a caller would: files written here, read and written by the library.</summary>
    public class FileFormatTests : IDisposable
    {
        /// <summary>
        /// Holds every path handed out by TempFile, including paths never written, so that Dispose
        /// can remove them; xUnit makes a new instance for each test, so the list covers one test.
        /// </summary>
        private readonly List<string> mFiles = new List<string>();
        /// <summary>
        /// Windows code page 1252, used for the Datanorm files so that umlauts are stored as single
        /// bytes, which the reader is expected to decode.
        /// </summary>
        private static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        /// <summary>
        /// With null content nothing is written, so the path does not exist yet; tests use that for
        /// missing-file errors or as a fresh target for a Writer. The encoding is only used when
        /// content is given, so TempFile(null, null) is valid.
        /// </summary>
        private string TempFile(string content, Encoding encoding)
        {
            // The "N" format gives 32 hex digits without hyphens, making each name unique within
            // the temp folder.
            string path = Path.Combine(Path.GetTempPath(), "zf_" + Guid.NewGuid().ToString("N") + ".tmp");
            mFiles.Add(path);
            if (content != null) File.WriteAllText(path, content, encoding);
            return path;
        }

        /// <summary>
        /// Runs after each test; the File.Exists check is needed because paths from TempFile(null,
        /// null) may never have been created.
        /// </summary>
        public void Dispose()
        {
            foreach (string f in mFiles) if (File.Exists(f)) File.Delete(f);
        }

        // ---------------------------------------------------------------- Datanorm

        /// <summary>A Datanorm 4 header: date TTMMJJ at 2, three info texts, version at 123, currency at 125.</summary>
        private static string V4Header(string date, string version)
        {
            // Worked offsets: "V " fills 0-1 and the date fills 2-7; the 40-, 40- and 35-character
            // texts end at 122, so the version lands at 123-124 and "EUR" at 125-127.
            return "V " + date + "Testdaten Elektro".PadRight(40) + "Stand Maerz".PadRight(40) + "".PadRight(35) + version + "EUR";
        }

        [Fact]
        public void Datanorm4FileIsRead()
        {
            // Records are joined and ended with CR LF and written in windows-1252, so "Größe"
            // reaches the reader as ANSI bytes.
            string path = TempFile(string.Join("\r\n",
                V4Header("150315", "04"),
                "A;N;4711;00;Kabel NYM-J;Größe 3x1,5;1;2;M;12550;RG1;HWG;LT1",
                "B;N;4711;NYMJ315;;12;;;;4012345678901;;WG7;;100",
                "P;A;4711;1;12550;1;1000;;;;;4712;2;9900") + "\r\n", Ansi);

            var a = new List<V4.RecordTypeA>(); var b = new List<V4.RecordTypeB>(); var p = new List<V4.RecordTypeP>();
            // The constructor already reads the header: Version and Vorlaufsatz are available
            // before the first ReadLine, and ReadLine then returns the later records until null.
            using (var reader = new Reader(path))
            {
                Assert.Equal(4, reader.Version);
                var v = new V4.RecordTypeV(reader.Vorlaufsatz);
                // The TTMMJJ date "150315" gives day 15, month 03, year 2015.
                Assert.Equal(new DateTime(2015, 3, 15), v.Datum);
                // The info text keeps its padding to 40 characters, so it is trimmed before
                // comparing.
                Assert.Equal("Testdaten Elektro", v.Informationstext1.ToString().TrimEnd());
                Assert.Equal("04", v.Versionsnummer);
                Assert.Equal("EUR", v.Waehrungskennzeichen);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Dispatches on the record type letter; records of any other type would simply
                    // be skipped.
                    switch (line[0])
                    {
                        case 'A': a.Add(new V4.RecordTypeA(line)); break;
                        case 'B': b.Add(new V4.RecordTypeB(line)); break;
                        case 'P': p.Add(new V4.RecordTypeP(line)); break;
                    }
                }
            }
            Assert.Equal("4711", a[0].ArtikelNr);
            Assert.Equal(V4.enuTextkennzeichen1.Kurztext1_Kurztext2, a[0].Textkennzeichen1);
            Assert.Equal(V4.enuTextkennzeichen2.Kurztext2_Vorhanden, a[0].Textkennzeichen2);
            Assert.Equal("Größe 3x1,5", a[0].Kurztext2);          // read in windows-1252
            Assert.Equal(V4.enuPreiskennzeichen.Bruttopreis, a[0].Preiskennzeichen);
            // The price unit code 2 from the A record is expanded to the quantity 100.
            Assert.Equal(100, a[0].Preiseinheit);                 // code 2 = per 100
            // The price stays the raw digit string; no decimal point is inserted.
            Assert.Equal("12550", a[0].Preis);
            Assert.Equal("HWG", a[0].Hauptwarengruppe);
            Assert.Equal("NYMJ315", b[0].Matchcode);
            Assert.Equal("4012345678901", b[0].EAN);
            Assert.Equal("WG7", b[0].Warengruppe);
            Assert.Equal("100", b[0].Verpackungsmenge);
            Assert.Equal(V4.enuRabattkennzeichen.Rabattsatz, p[0].Rabattkennzeichen_1_1);
            Assert.Equal("1000", p[0].RabattMulti_1_1);
            Assert.Equal("4712", p[0].ArtikelNr_2);
            Assert.Equal(V4.enuPreiskennzeichen.Nettopreis, p[0].Preiskennzeichen_2);
            Assert.Equal("9900", p[0].Preis_2);
        }

        [Fact]
        public void Datanorm5RecordsAreBuiltWrittenAndReadBack()
        {
            // The records are built through their setters, and ToString yields each line. The
            // creation time of 9:30 is set, but only the date is expected back at the check below.
            var head = new V5.RecordTypeV { Datenkennzeichen = "A", DatumErstellung = new DateTime(2024, 3, 15, 9, 30, 0), Waehrungskennzeichen = "EUR", AnschriftOrt = "Bonn" };
            var art = new V5.RecordTypeA { Verarbeitungsmerker = "N", ArtikelNr = "4711", Kurztext1 = "Muffe Größe 2", Mengeneinheit = "Stk", PreiskennzeichenAsObject = "1", Preiseinheit = "0", Preis = "12,55" };
            var price = new V5.RecordTypeP { ArtikelNr = "4711", PreiskennzeichenAsObject = "1", Preis = "12,55", Rabattkennzeichen_1_AsObject = "1", RabattMulti_1 = "10" };
            // The path does not exist yet; the Writer creates the file.
            string path = TempFile(null, null);
            using (var writer = new Writer(path))
            {
                writer.WriteLine(head.ToString());
                writer.WriteLine(art.ToString());
                writer.WriteLine(price.ToString());
                // Ends the file with the end record; the using block closes the Writer before the
                // file is read back.
                writer.WriteEofRecord();
            }

            using (var reader = new Reader(path))
            {
                Assert.Equal(5, reader.Version);
                var v = new V5.RecordTypeV(reader.Vorlaufsatz);
                // The version code "050" was never set above, so the record or Writer supplies it.
                Assert.Equal("050", v.Versionskennung);
                Assert.Equal(new DateTime(2024, 3, 15), v.DatumErstellung);
                Assert.Equal("Bonn", v.AnschriftOrt);
                var a = new V5.RecordTypeA(reader.ReadLine());
                Assert.Equal("Muffe Größe 2", a.Kurztext1);         // written and read in windows-1252
                // The unit "Stk" is stored as the EDIFACT code "PCE".
                Assert.Equal("PCE", a.Mengeneinheit);               // "Stk" as its EDIFACT unit
                Assert.Equal(V5.enuPreiskennzeichen.ListenpreisOhneMwst, a.Preiskennzeichen);
                var p = new V5.RecordTypeP(reader.ReadLine());
                Assert.Equal("12,55", p.Preis);
                Assert.Equal(V5.enuRabattkennzeichen.Rabatt, p.Rabattkennzeichen_1);
                Assert.Equal("10", p.RabattMulti_1);
                // The end record counts four records: V, A and P plus itself.
                Assert.Equal("E;4;", reader.ReadLine());            // the end record counts itself
                Assert.Null(reader.ReadLine());
            }
            // The first byte above 0x7F must be 0xF6: 'ö' as one windows-1252 byte, not the
            // two-byte UTF-8 form 0xC3 0xB6.
            Assert.Equal(0xF6, File.ReadAllBytes(path).First(x => x > 0x7F)); // 'ö' as one ANSI byte
        }

        [Fact]
        public void DatanormHeaderIsCheckedAndItsVersionToldApart()
        {
            // A Datanorm 4 header dated the 5th has "05" at positions 2-3 like a Datanorm 5 one.
            using (var r = new Reader(TempFile(V4Header("050305", "04") + "\r\n", Ansi))) Assert.Equal(4, r.Version);
            // A Datanorm 5 header is separated by semicolons and carries "050" after "V;", which
            // sets Version to 5.
            using (var r = new Reader(TempFile("V;050;A;20240315;EUR;Preise;;ABC;\r\n", Ansi))) Assert.Equal(5, r.Version);

            // The first record is not a V header, so the constructor refuses the file; the message
            // is the path, "\n", then the text.
            string foreign = TempFile("A;N;4711;00;Kabel\r\n", Ansi);
            var ex = Assert.Throws<Exception>(() => new Reader(foreign));
            Assert.Equal(foreign + "\nFile is not conform with the DATANORM specification !", ex.Message);
            // The header has the Datanorm 4 layout but version "03", which the reader refuses with
            // its own message.
            string v3 = TempFile(V4Header("150315", "03") + "\r\n", Ansi);
            ex = Assert.Throws<Exception>(() => new Reader(v3));
            Assert.Equal(v3 + "\nOnly files conforming to DATANORM Version 4 or 5 are supported !", ex.Message);

            // A record handed to the class of another record type is refused.
            ex = Assert.Throws<Exception>(() => new V4.RecordTypeA("B;N;4711;NYMJ315"));
            // Each record class checks the type letter of the line it is given.
            Assert.Equal("Wrong format for this record-type !", ex.Message);
        }

        [Fact]
        public void Datanorm5CodesDecodeAsTheRecordsUseThem()
        {
            // Every text flag code of the enum decodes to its member.
            for (int code = 0; code <= 6; code++)
                Assert.Equal((V5.enuTextkennzeichen)code, V5.CTextkennzeichen(code.ToString()));
            // "7" lies outside the enum's codes 0 to 6 and decodes to the member Unkekannt.
            Assert.Equal(V5.enuTextkennzeichen.Unkekannt, V5.CTextkennzeichen("7"));

            Assert.Equal("MTK", V5.ConvertToEdifact("m²"));
            // Units without a mapping pass through unchanged, while "m²" maps to "MTK".
            Assert.Equal("Rolle", V5.ConvertToEdifact("Rolle"));   // no mapping: kept as given

            // A price flag other than list price clears the discount flag already set.
            var p = new V5.RecordTypeP { Rabattkennzeichen_1_AsObject = "1", PreiskennzeichenAsObject = "2" };
            // The order of the setters matters: the price flag "2", set after the discount flag
            // "1", resets the discount flag to Unkekannt.
            Assert.Equal(V5.enuRabattkennzeichen.Unkekannt, p.Rabattkennzeichen_1);
        }

        // ---------------------------------------------------------------- EDIFACT ORDERS

        private const string Orders =
            "UNA:+.? '\n" +
            "UNB+UNOC:3+4012345000009:14+4098765000002:14+240315:1405+REF1++ORDERS'\n" +
            "UNH+MSG1+ORDERS:D:96A:UN'\n" +
            "BGM+220+PO-4711+9'\n" +
            "DTM+137:202403151405:203'\n" +
            "FTX+ADU+++Bitte vormittags liefern'\n" +
            "RFF+ON:B-2024-17'\n" +
            "NAD+BY+4012345000009::9++Käufer GmbH+Hauptstr. 1+Berlin++10115+DE'\n" +
            "RFF+VA:DE123456789'\n" +
            "CTA+PD+EK:Anna Muster'\n" +
            "COM+anna@example.com:EM'\n" +
            "NAD+SU+4098765000002::9++Lieferant AG+Ring 5+Bonn++53111+DE'\n" +
            "NAD+CN+4012345000016::9++Lager Süd+Hafenweg 2+Berlin++12099+DE'\n" +
            "DTM+727:202403180800:203'\n" +
            "TAX+7+VAT+++:::19'\n" +
            "PAT+1+AGREE:::30 Tage netto:'\n" +
            "LIN+1+1+4711:IN++1'\n" +
            "PIA+5+K-4711:SA'\n" +
            "IMD+A++BP:::Kabel NYM-J 3x1,5:Ring 100 m'\n" +
            "QTY+21:10:MTR'\n" +
            "DTM+2:20240320:102'\n" +
            "MOA+203:125.50'\n" +
            "PRI+AAA:12.55'\n" +
            "LIN+2+1+4712:IN++1'\n" +
            "IMD+A++BP:::Abzweigdose:'\n" +
            "QTY+21:8:PCE'\n" +
            "MOA+203:40.00'\n" +
            "PRI+AAA:5.00'\n" +
            "UNS+S'\n" +
            "MOA+124:31.45'\n" +
            "MOA+125:165.50'\n" +
            "MOA+128:196.95'\n" +
            "UNT+31+MSG1'\n" +
            "UNZ+1+REF1'\n";

        /// <summary>
        /// Shared by the first read and the read after writing, so every field checked here must
        /// survive a round trip.
        /// </summary>
        private static void AssertOrder(Edi.EdiDocument d)
        {
            Assert.Equal("220", d.DocumentType);
            Assert.Equal("ORDERS", d.MessageType);
            Assert.Equal("PO-4711", d.DocNumber);
            Assert.Equal("9", d.MessageFunctionCode);
            Assert.Equal("4012345000009", d.SenderNumber);
            Assert.Equal("REF1", d.ReferenceNumber);
            // DTM qualifier 137 in format 203 (CCYYMMDDHHMM) gives 15 March 2024 at 14:05.
            Assert.Equal(new DateTime(2024, 3, 15, 14, 5, 0), d.OrderDate);
            Assert.Equal("Bitte vormittags liefern", d.Note);
            Assert.Equal("B-2024-17", d.OrderNumber);
            Assert.Equal("Käufer GmbH", d.Buyer.Name);
            Assert.Equal("10115", d.Buyer.ZIP);
            Assert.Equal("DE123456789", d.Buyer.VATNumber);
            Assert.Equal("Anna Muster", d.Buyer.PurchaseContact.Name);
            Assert.Equal("anna@example.com", d.Buyer.PurchaseContact.Email);
            Assert.Equal("Bonn", d.Supplier.City);
            Assert.Equal("Lager Süd", d.Consignee.Name);
            Assert.Equal(new DateTime(2024, 3, 18, 8, 0, 0), d.PlacementDate);
            // Taken from the rate in the TAX segment, "19".
            Assert.Equal(19.0, d.Tax);
            Assert.Equal("30 Tage netto", d.TermsOfPayment);
            Assert.Equal(2, d.Positions.Count);
            Edi.EdiLineItem i = d.Positions[0];
            Assert.Equal("4711", i.ArticleNumber);
            Assert.Equal("IN", i.ItemType);
            Assert.Equal("K-4711", i.SupplierArticleNumber);
            Assert.Equal("Kabel NYM-J 3x1,5", i.DescriptionLine1);
            // The second description of the IMD segment becomes LongText, and the first becomes
            // DescriptionLine1.
            Assert.Equal("Ring 100 m", i.LongText);
            Assert.Equal(10.0, i.QuantityOrdered);
            Assert.Equal("MTR", i.Measure);
            Assert.Equal(new DateTime(2024, 3, 20), i.DeliveryTime);
            Assert.Equal(125.5, i.PositionNetValue);
            Assert.Equal(12.55, i.PiecePriceNet);
            Assert.Equal("Abzweigdose", d.Positions[1].DescriptionLine1);
            // The totals come from the MOA segments after UNS: 125 is net, 124 is VAT and 128 is
            // the total.
            Assert.Equal(165.5, d.TotalNetAmount);
            Assert.Equal(31.45, d.TotalVatAmount);
            Assert.Equal(196.95, d.TotalAmount);
        }

        [Fact]
        public void EdifactOrdersAreReadAndWrittenBack()
        {
            // The first line carries its VAT value (MOA+124), which read and written back stays.
            var reader = new Edi.Reader(TempFile(Orders.Replace("MOA+203:125.50'", "MOA+203:125.50'\nMOA+124:23.85'"), Encoding.Default));
            // Parsing happens here, not in the constructor; Document is only filled once
            // IsInitialized is true.
            reader.InitializeProperties();
            Assert.True(reader.IsInitialized);
            AssertOrder(reader.Document);
            // The VAT value comes from the MOA+124 segment inserted after the first line's
            // MOA+203.
            Assert.Equal(23.85, reader.Document.Positions[0].PositionVatValue);

            string copy = TempFile(null, null);
            Assert.True(new Edi.Writer(copy, reader.Document).WriteFile());
            // The amount is written as "125.5", without its trailing zero, and the line's MOA+124
            // follows MOA+203 with no line break between the segments.
            Assert.Contains("MOA+203:125.5'MOA+124:23.85'", File.ReadAllText(copy));
            var again = new Edi.Reader(copy);
            again.InitializeProperties();
            AssertOrder(again.Document);
            Assert.Equal(23.85, again.Document.Positions[0].PositionVatValue);

            // UNT counts the message's segments from UNH to UNT itself.
            List<string> segments = File.ReadAllText(copy).Split('\'').ToList();
            // Worked check: with UNH at index unh and UNT at index unt, the count is unt - unh +
            // 1, so both segments are included.
            int unh = segments.FindIndex(s => s.StartsWith("UNH+"));
            int unt = segments.FindIndex(s => s.StartsWith("UNT+"));
            Assert.Equal((unt - unh + 1).ToString(), segments[unt].Split('+')[1]);
        }

        [Fact]
        public void EdiReaderRefusesMissingAndBrokenFiles()
        {
            // A missing file fails in the constructor; unlike the UGL reader, the message does not
            // include the path.
            var ex = Assert.Throws<Exception>(() => new Edi.Reader(TempFile(null, null)));
            Assert.Equal("Datei existiert nicht !", ex.Message);

            // A LIN whose item number lacks its type code stops the import, naming the segment.
            var reader = new Edi.Reader(TempFile("UNH+1+ORDERS:D:96A:UN'BGM+220+X+9'LIN+1+1+4711++1'", Encoding.Default));
            // The item number "4711" has no ":IN" part, so reading it fails inside the parser; the
            // error is wrapped with a segment number, keeps the original as InnerException, and
            // leaves the reader uninitialized.
            ex = Assert.Throws<Exception>(() => reader.InitializeProperties());
            Assert.StartsWith("Fehler beim EDI Import in Zeile 2" + Environment.NewLine, ex.Message);
            Assert.IsType<IndexOutOfRangeException>(ex.InnerException);
            Assert.False(reader.IsInitialized);
        }

        // ---------------------------------------------------------------- UGL

        private static string Kop()
        {
            // A fixed-width KOP record padded to 200 characters. The kind code "BE" is expanded to
            // the description checked below, and "20240320" is the delivery date.
            return ("KOP" + "K1001".PadRight(10) + "L2002".PadRight(10) + "BE" + "A-2024-0815".PadRight(15)
                + "Baustelle Hauptstr. 1".PadRight(50) + "V-77".PadRight(15) + "20240320" + "EUR" + "04.00"
                + "Herr Meier".PadRight(40) + "20240315").PadRight(200);
        }

        /// <summary>A position: 10 m at 12.55 per 1, 10 % discount, list price, text and net value as given.</summary>
        private static string Poa(string gh, string text, string net)
        {
            // Worked fields: "00000010000" is read as 10.0 and "00000001255" as 12.55. The single
            // "0" after the price sits at offset 140 (3+10+10+15+11+40+40+11). The net value fills
            // 141-151, so PadLeft keeps it at 11 characters, and "01000" gives a 10 % discount.
            return ("POA" + "1".PadRight(10) + gh.PadRight(10) + "4711".PadRight(15) + "00000010000"
                + text.PadRight(40) + "Ring 100 m".PadRight(40) + "00000001255" + "0" + net.PadLeft(11, '0')
                + "01000" + "00000" + "01.02.0010".PadRight(18) + " " + "H" + "J" + "MTR" + "1" + "L").PadRight(200);
        }

        [Fact]
        public void UglFileIsReadAndWrittenBack()
        {
            // The lines are joined with Environment.NewLine because the Writer's output is
            // compared with this text character for character.
            string content = string.Join(Environment.NewLine,
                Kop(),
                ("ADR" + "Müller Haustechnik".PadRight(30) + "".PadRight(60) + "Ring 5".PadRight(30) + "DE " + "53111 " + "Bonn".PadRight(30)).PadRight(200),
                Poa("10", "Kabel NYM-J 3x1,5", "12550"),
                ("POZ" + "1".PadRight(10) + "10".PadRight(10) + "CU" + "Kupferzuschlag".PadRight(80) + "00000078500" + "00000000350").PadRight(200),
                ("POT" + "1".PadRight(10) + "10".PadRight(10) + "Lieferung in KW 12".PadRight(120) + "01.02.0010".PadRight(18)).PadRight(200),
                ("END" + "Ende").PadRight(200));
            // Unlike the EDIFACT reader, this reader parses in its constructor, and Document is
            // usable at once.
            var reader = new Ugl.Reader(TempFile(content, Encoding.Default));
            Ugl.UGLDocument d = reader.Document;
            Assert.Equal("A-2024-0815", d.Kopfdaten.Anfragenummer);
            Assert.Equal("Lieferauftrag des HW beim GH", d.Kopfdaten.AnfrageartBezeichnung);
            Assert.Equal(new DateTime(2024, 3, 20), d.Kopfdaten.Lieferdatum);
            Assert.Equal("Herr Meier", d.Kopfdaten.Sachbearbeiter);
            Assert.Equal("Müller Haustechnik", d.Adressdaten.Name1);
            Assert.Equal("53111", d.Adressdaten.Postleitzahl);
            // POZ and POT do not become positions of their own, so exactly one position is
            // expected.
            Ugl.UGLPosition p = Assert.Single(d.Positionen.Cast<Ugl.UGLPosition>());
            Assert.Equal(10.0, p.Menge);
            Assert.Equal(12.55, p.EinzelpreisBrutto);
            Assert.Equal(1, p.Preiseinheit);
            Assert.Equal(125.5, p.PositionswertNetto);
            Assert.Equal(10.0, p.Rabatt1);
            Assert.Equal(Ugl.UGLPreisKennzeichen.ListenpreisAbzRabatte, p.PreisKennzeichen);
            // The POZ day price "00000078500" reads as 785.0.
            Assert.Equal(785.0, p.Zuschlag.Tagespreis);             // POZ and POT hang on their POA
            Assert.Equal("Lieferung in KW 12", p.Texte.Infotext1);
            Assert.Equal("Ende", d.Endsatz.Endtext);

            string copy = TempFile(null, null);
            Assert.True(new Ugl.Writer(copy, d).WriteFile());
            // Exact equality requires the Writer to restore every padded field and line in its
            // place.
            Assert.Equal(content, File.ReadAllText(copy));

            // A negative value (a discount line) keeps its sign before the zeros, read and written back.
            string discount = content.Replace(Poa("10", "Kabel NYM-J 3x1,5", "12550"), Poa("10", "Rabatt", "-0000001000"));
            d = new Ugl.Reader(TempFile(discount, Encoding.Default)).Document;
            Assert.Equal(-10.0, d.Positionen[0].PositionswertNetto);
            Assert.True(new Ugl.Writer(copy, d).WriteFile());
            Assert.Equal(discount, File.ReadAllText(copy));

            // A position made without a price unit keeps its fields in place: a blank for the unit.
            Assert.Equal(" 00000000000", new Ugl.UGLPosition().GetString().Substring(140, 12));
        }

        [Fact]
        public void UglInvoiceWithADiscountLineTakesItAsNegative()
        {
            // Invoice net 90.00 against positions 100.00 + "Rabatt" 10.00: the discount line is negated.
            string rgd = ("RGD" + "R-1".PadRight(10) + "RE" + "20240331" + "EUR" + "00000010710" + "00000001710" + "01900" + "00000009000").PadRight(200);
            // The invoice record comes before the header here; its net "00000009000" reads as
            // 90.00.
            string path = TempFile(string.Join(Environment.NewLine, rgd, Kop(), Poa("10", "Kabel", "10000"), Poa("20", "Rabatt 10 %", "1000"), "END".PadRight(200)), Encoding.Default);
            Ugl.UGLDocument d = new Ugl.Reader(path).Document;
            Assert.Equal(90.0, d.Rechnungsdaten.RechnungsbetragNetto);
            Assert.Equal(100.0, d.Positionen[0].PositionswertNetto);
            // The positions 100 + 10 would give 110, but 100 - 10 gives the invoice's 90, so the
            // "Rabatt" line is taken as negative.
            Assert.Equal(-10.0, d.Positionen[1].PositionswertNetto);
        }

        [Fact]
        public void UglReaderRefusesForeignAndBrokenFiles()
        {
            string missing = TempFile(null, null);
            var ex = Assert.Throws<Exception>(() => new Ugl.Reader(missing));
            // Unlike the Datanorm reader, UGL messages join the path and the text with
            // Environment.NewLine.
            Assert.Equal(missing + Environment.NewLine + "Datei existiert nicht !", ex.Message);

            string foreign = TempFile("UNA:+.? 'UNB+UNOC:3", Encoding.Default);
            ex = Assert.Throws<Exception>(() => new Ugl.Reader(foreign));
            // An EDIFACT start is not accepted as UGL.
            Assert.Equal(foreign + Environment.NewLine + "Diese Datei entspricht nicht den UGL Spezifikationen !", ex.Message);

            // A cut-off position record names its line.
            string cut = TempFile(Kop() + Environment.NewLine + "POA1         10        4711", Encoding.Default);
            ex = Assert.Throws<Exception>(() => new Ugl.Reader(cut));
            Assert.StartsWith("Fehler beim UGL Import in Zeile 2" + Environment.NewLine + "Fehler beim Lesen der Positionsdaten", ex.Message);
        }

        // ---------------------------------------------------------------- Tomra

        [Fact]
        public void TomraBarcodeFindsItsLerFile()
        {
            // prefix 4, store 7, setup 1, reference 6, deposit in cents 6
            var code = new TomraBarcode("9912" + "1234567" + "3" + "000042" + "000250");
            // The fields have 4 + 7 + 1 + 6 + 6 = 24 characters; "000250" is the deposit in cents,
            // giving 2.5.
            Assert.True(code.IsValidBarcode);
            Assert.Equal("9912", code.Prefix);
            Assert.Equal("1234567", code.StoreId);
            Assert.Equal(2.5, code.DepositValue);

            // The machine writes its .ler file with CR LF.
            var file = new TomraFile(TempFile("01#3#000042#250#240315143000#2\r\n"
                + "4012345678901#25#150#6#E#1\r\n"
                + "4098765432109#25#100#4#M#2\r\n", Encoding.UTF8));
            // The header fields, separated by '#', are code, setup "3", reference "000042",
            // deposit 250 cents, creation time and position count 2.
            Assert.Empty(file.ErrorList);
            Assert.Equal(code.SetupId, file.Header.SetupId);
            Assert.Equal(code.ReferenceId, file.Header.ReferenceId);
            Assert.Equal(code.DepositValue, file.Header.DepositValue);
            // The creation time "240315143000" is read as year, month, day, hour, minute and
            // second.
            Assert.Equal(new DateTime(2024, 3, 15, 14, 30, 0), file.Header.TimeOfCreation);
            Assert.Equal(file.Header.PositionCount, file.Lines.Count);
            TomraLine l = file.Lines[0];
            Assert.Equal("4012345678901", l.ArticleNumber);
            // A deposit of "25" cents gives 0.25 per article.
            Assert.Equal(0.25, l.DepositValue);
            Assert.Equal(6, l.ArticleCount);
            // The type letter "E" becomes "Einweg" and "M" becomes "Mehrweg"; the last field is
            // the type group.
            Assert.Equal("Einweg", l.ArticleType);
            Assert.Equal("1", l.TypeGroup);
            Assert.Equal("Mehrweg", file.Lines[1].ArticleType);
            Assert.Equal("2", file.Lines[1].TypeGroup);
            // Worked sum: the line totals of 150 and 100 cents make 2.5, which equals the header's
            // deposit.
            Assert.Equal(file.Header.DepositValue, file.Lines.Sum(x => x.DepositValueTotal));
        }

        [Fact]
        public void TomraTakesNothingFromMalformedInput()
        {
            // This code is one character short of the 24 needed, so it is invalid and its fields
            // stay empty or zero.
            var code = new TomraBarcode("99121234567300004200025");   // 23 characters
            Assert.False(code.IsValidBarcode);
            Assert.Equal("", code.ReferenceId);
            Assert.Equal(0.0, code.DepositValue);

            // The header has four of its six fields and the line has three; both keep default
            // values, and LF-only line ends are read too.
            var file = new TomraFile(TempFile("01#3#000042#250\n4012345678901#25#150\n", Encoding.UTF8));
            Assert.Equal("", file.Header.ReferenceId);                // header without its six fields
            Assert.Equal(DateTime.MinValue, file.Header.TimeOfCreation);
            Assert.Equal("", Assert.Single(file.Lines).ArticleNumber); // line without its six fields
            Assert.Equal(0, file.Lines[0].ArticleCount);
        }
    }
}
