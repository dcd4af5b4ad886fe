/*
 * Reads records of the Datanorm price-list exchange format into typed values. V4 holds flag enums,
 * static converters from raw field text to those enums, and one nested reader class per record
 * letter: V, A, B, D, P, T, R, S and Z. Every reader except V passes its raw line and letter to
 * the inherited SplitAndCheckRecord in its constructor. Its properties then return numbered fields
 * via RecordPart(marrFields, n), so they rely on that constructor call having run. RecordTypeV
 * keeps the raw line and cuts values at fixed character offsets instead. Coded fields go through
 * the C... converters, and the other fields are handed back as raw strings for callers to parse.
 */
using System;

namespace ZallaFen.Datanorm
{
    /// <summary>
    /// Pure container with no instance state: the converters are static and the readers are nested
    /// types, so callers write V4.RecordTypeA or V4.CPreiskennzeichen.
    /// </summary>
    public class V4
    {
        /// <summary>
        /// Member values 1 to 6 equal the digit in field 4 of a Z record as decoded by
        /// CBearbeitungsmerker, so a member can be cast back to its digit.
        /// </summary>
        public enum enuBearbeitungsmerker
        {
            /// <summary>
            /// Negative so it cannot collide with any digit read from a record; each converter uses
            /// its enum's -1 member as the result for unmatched input.
            /// </summary>
            Unbekannt = -1,

            /// <summary>
            /// Begleitsatz, je Staffelpreissatz 1
            /// </summary>
            Staffelpreissatz_1 = 1,

            /// <summary>
            /// Begleitsatz, je Staffelpreissatz 2
            /// </summary>
            StaffelpreisZuAbschlagssatz_2 = 2,

            /// <summary>
            /// Begleitsatz, je Staffelpreissatz 3  für alle Satzarten ausser 4
            /// </summary>
            RohstoffZuAbschlagssatz_3 = 3,

            /// <summary>
            /// Begleitsatz, je Staffelpreissatz 3 für Satzart 4
            /// </summary>
            RohstoffZuAbschlagssatz_4 = 4,

            /// <summary>
            /// Begleitsatz, je Staffelpreissatz 4
            /// </summary>
            SonderkostenZuschlagssatz_5 = 5,

            /// <summary>
            /// Begleitsatz, je Staffelpreissatz 6
            /// </summary>
            RohstoffZuAbschlagssatz_6 = 6,
        }

        /// <summary>
        /// Maps a raw field to a member by exact string comparison of its ToString() result. "4"
        /// gives RohstoffZuAbschlagssatz_4, while "04", " 4", "" or "7" all leave Unbekannt. The
        /// returned value never throws and never falls outside the enum.
        /// </summary>
        public static V4.enuBearbeitungsmerker CBearbeitungsmerker(object bearbeitungsmerker)
        {
            // Set before the switch, so any text that hits no case falls through and returns
            // Unbekannt unchanged.
            enuBearbeitungsmerker varResult = enuBearbeitungsmerker.Unbekannt;
            // A null argument throws NullReferenceException on ToString() inside this block; the
            // empty catch swallows it, so null also yields Unbekannt rather than an exception.
            try
            {
                switch (bearbeitungsmerker.ToString())
                {
                    case "1":
                        varResult = enuBearbeitungsmerker.Staffelpreissatz_1;
                        break;
                    case "2":
                        varResult = enuBearbeitungsmerker.StaffelpreisZuAbschlagssatz_2;
                        break;
                    case "3":
                        varResult = enuBearbeitungsmerker.RohstoffZuAbschlagssatz_3;
                        break;
                    case "4":
                        varResult = enuBearbeitungsmerker.RohstoffZuAbschlagssatz_4;
                        break;
                    case "5":
                        varResult = enuBearbeitungsmerker.SonderkostenZuschlagssatz_5;
                        break;
                    case "6":
                        varResult = enuBearbeitungsmerker.RohstoffZuAbschlagssatz_6;
                        break;
                }
            }
            catch
            { }
            // Single exit point: callers only need to test for Unbekannt, never catch anything.
            return varResult;
        }

        /// <summary>
        /// Decoded from field 6 of A records, fields 3, 12 and 21 of P records and field 7 of Z
        /// records, all through CPreiskennzeichen.
        /// </summary>
        public enum enuPreiskennzeichen
        {
            Unbekannt = -1,

            /// <summary>
            /// "1"   bruttopreisbehaftet
            /// </summary>
            Bruttopreis = 1,

            /// <summary>
            /// "2"   nettopreisbehaftet
            /// </summary>
            Nettopreis = 2
        }

        /// <summary>
        /// Same pattern as CBearbeitungsmerker: only exact "1" and "2" are recognized, and null,
        /// empty, padded or other text returns Unbekannt.
        /// </summary>
        public static V4.enuPreiskennzeichen CPreiskennzeichen(object preiskennzeichen)
        {
            enuPreiskennzeichen varResult = enuPreiskennzeichen.Unbekannt;
            try
            {
                switch (preiskennzeichen.ToString())
                {
                    case "1":
                        varResult = enuPreiskennzeichen.Bruttopreis;
                        break;
                    case "2":
                        varResult = enuPreiskennzeichen.Nettopreis;
                        break;
                }
            }
            catch
            { }
            return varResult;
        }

        /// <summary>
        /// Member values equal both the flag digit and the power of ten of the unit. For example,
        /// Per100 = 2 because 10^2 = 100, and Per1000 = 3. RecordTypeA.Preiseinheit turns a member
        /// back into the multiplier.
        /// </summary>
        public enum enuPreiseinheiten
        {
            Unbekannt = -1,
            /// <summary>
            /// Preiseinheit   Kz.     = 0
            /// </summary>
            Per1 = 0,
            /// <summary>
            /// Preiseinheit   Kz.     = 1
            /// </summary>
            Per10 = 1,
            /// <summary>
            /// Preiseinheit   Kz.     = 2
            /// </summary>
            Per100 = 2,
            /// <summary>
            /// Preiseinheit   Kz.     = 3
            /// </summary>
            Per1000 = 3,
        }

        /// <summary>
        /// Recognizes "0" to "3" exactly; anything else, including null, returns Unbekannt, which
        /// RecordTypeA.Preiseinheit then treats as a unit of 1.
        /// </summary>
        public static V4.enuPreiseinheiten CPreiseinheit(object preiseinheit)
        {
            enuPreiseinheiten varResult = enuPreiseinheiten.Unbekannt;
            try
            {
                switch (preiseinheit.ToString())
                {
                    case "0":
                        varResult = enuPreiseinheiten.Per1;   // Preiseinheit   Kz.     = 0
                        break;
                    case "1":
                        varResult = enuPreiseinheiten.Per10; // Preiseinheit   Kz.     = 1
                        break;
                    case "2":
                        varResult = enuPreiseinheiten.Per100;  // Preiseinheit   Kz.     = 2
                        break;
                    case "3":
                        varResult = enuPreiseinheiten.Per1000;  // Preiseinheit   Kz.     = 3
                        break;
                }
            }
            catch
            { }
            return varResult;
        }

        /// <summary>
        /// Pos. Länge Inhalt Bedeutung
        /// 10  1 "0"/"R" Rabattgruppenschlüssel auf Artikel anwenden (s. Satzart R)
        /// 1 "1"/"S" ein oder mehrere Rabatt auf Artikel anwenden
        /// 1 "2"/"M" Multiplikator auf Artikel anwenden (s. Satzart R)
        /// 1 "3"/"T" Teuerungszuschlag auf Artikel anwenden
        /// Zahlenwert;
        /// 11-20 10 *) je nach kennzeichen (10) 1 - 3 Rabattgruppenschlüssel, ggf. auch mit 
        /// Brutto-/Nettokennzeichen der Rabattsätze, ggf. Multiplikator, wenn Position 10 nicht "1" ist.
        /// mit/ohne Dezimalstellen möglich
        /// </summary>
        public enum enuRabattkennzeichen
        {
            /// <summary>
            /// This enum's -1 member is named Unkekannt, not Unbekannt, so code testing for the
            /// unknown discount flag must use this name.
            /// </summary>
            Unkekannt = -1,
            /// <summary>
            ///  "0"/"R" Rabattgruppenschlüssel auf Artikel anwenden (s. Satzart R)
            /// </summary>
            Rabattgruppe = 0,

            /// <summary>
            /// 1 "1"/"S" ein oder mehrere Rabatt auf Artikel anwenden
            /// </summary>
            Rabattsatz = 1,

            /// <summary>
            /// 1 "2"/"M" Multiplikator auf Artikel anwenden (s. Satzart R)
            /// </summary>
            Multi = 2,

            /// <summary>
            /// 1 "3"/"T" Teuerungszuschlag auf Artikel anwenden
            /// (Zuschlag, mit/ohne Dezimalstellen, nur für Ausgabesatzarten 
            /// P und S der Version 4.0)
            /// </summary>
            Teuerungszuschlag = 3,
        }

        /// <summary>
        /// Matches only the digit strings "0" to "3". The letters R, S, M and T from the enum
        /// summary are not switch cases here, so they return Unkekannt, as do null, padded text and
        /// other digits.
        /// </summary>
        public static V4.enuRabattkennzeichen CRabattkennzeichen(object rabattkennzeichen)
        {
            // Default for every path that matches no case, including the swallowed exception on
            // null input.
            enuRabattkennzeichen varResult = enuRabattkennzeichen.Unkekannt;
            try
            {
                switch (rabattkennzeichen.ToString())
                {
                    case "0":
                        varResult = enuRabattkennzeichen.Rabattgruppe;
                        break;
                    case "1":
                        varResult = enuRabattkennzeichen.Rabattsatz;
                        break;
                    case "2":
                        varResult = enuRabattkennzeichen.Multi;
                        break;
                    case "3":
                        varResult = enuRabattkennzeichen.Teuerungszuschlag;
                        break;
                }
            }
            catch
            { }
            return varResult;
        }

        /// <summary>
        /// Seven text-block combinations, digits 0 to 6, decoded from the first character of field
        /// 3 of an A record.
        /// </summary>
        public enum enuTextkennzeichen1
        {
            Unbekannt = -1,
            /// <summary>
            /// "0"   Kurztext1, Kurztext2
            /// </summary>
            Kurztext1_Kurztext2 = 0,

            /// <summary>
            /// "1"   Kurztext1, Kurztext2, Langtext
            /// </summary>
            Kurztext1_Kurztext2_Langtext = 1,

            /// <summary>
            /// "2"   Kurztext1, Kurztext2, Dimensionstext
            /// </summary>
            Kurztext1_Kurztext2_Dimensionstext = 2,

            /// <summary>
            /// "3"   Kurztext1, Kurztext2, Langtext, Dimensionstext
            /// </summary>
            Kurztext1_Kurztext2_Langtext_Dimensionstext = 3,

            /// <summary>
            /// "4"   Kurztext1, Kurztext2, Langtext, Additive
            /// </summary>
            Kurztext1_Kurztext2_Langtext_Additive = 4,

            /// <summary>
            /// "5"   Kurztext1, Kurztext2, Dimensionstext, Additive
            /// </summary>
            Kurztext1_Kurztext2_Dimensionstext_Additive = 5,

            /// <summary>
            /// "6"   Kurztext1, Kurztext2, Langtext, Dimensionstext, Additive
            /// </summary>
            Kurztext1_Kurztext2_Langtext_Dimensionstext_Additive = 6,
        }

        /// <summary>
        /// Exact match on "0" to "6". RecordTypeA passes a one-character slice, so padding cannot
        /// reach here from that caller, but a letter or space still gives Unbekannt.
        /// </summary>
        public static V4.enuTextkennzeichen1 CTextkennzeichen1(object textkennzeichen)
        {
            enuTextkennzeichen1 varResult = enuTextkennzeichen1.Unbekannt;
            try
            {
                switch (textkennzeichen.ToString())
                {
                    case "0":
                        varResult = enuTextkennzeichen1.Kurztext1_Kurztext2;
                        break;
                    case "1":
                        varResult = enuTextkennzeichen1.Kurztext1_Kurztext2_Langtext;
                        break;
                    case "2":
                        varResult = enuTextkennzeichen1.Kurztext1_Kurztext2_Dimensionstext;
                        break;
                    case "3":
                        varResult = enuTextkennzeichen1.Kurztext1_Kurztext2_Langtext_Dimensionstext;
                        break;
                    case "4":
                        varResult = enuTextkennzeichen1.Kurztext1_Kurztext2_Langtext_Additive;
                        break;
                    case "5":
                        varResult = enuTextkennzeichen1.Kurztext1_Kurztext2_Dimensionstext_Additive;
                        break;
                    case "6":
                        varResult = enuTextkennzeichen1.Kurztext1_Kurztext2_Langtext_Dimensionstext_Additive;
                        break;
                }
            }
            catch
            { }
            return varResult;
        }

        /// <summary>
        /// Decoded from the second character of field 3 of an A record; only "0" and "1" map to
        /// members.
        /// </summary>
        public enum enuTextkennzeichen2
        {
            Unbekannt = -1,
            /// <summary>
            /// "0" Kurztext2 Vorhanden
            /// </summary>
            Kurztext2_Vorhanden = 0,
            /// <summary>
            /// "1" Kurztext2 Nicht Vorhanden
            /// </summary>
            Kurztext2_Nicht_Vorhanden = 1,
        }

        /// <summary>
        /// Same exact-match pattern; anything but "0" or "1", or null, returns Unbekannt.
        /// </summary>
        public static V4.enuTextkennzeichen2 CTextkennzeichen2(object textkennzeichen)
        {
            enuTextkennzeichen2 varResult = enuTextkennzeichen2.Unbekannt;
            try
            {
                switch (textkennzeichen.ToString())
                {
                    case "0":
                        varResult = enuTextkennzeichen2.Kurztext2_Vorhanden;
                        break;
                    case "1":
                        varResult = enuTextkennzeichen2.Kurztext2_Nicht_Vorhanden;
                        break;
                }
            }
            catch
            { }
            return varResult;
        }

        /// <summary>
        /// Reads the version header by fixed character offsets rather than split fields, slicing
        /// the stored line again on each property access; nothing is cached.
        /// </summary>
        public class RecordTypeV : DatanormRecords
        {
            /// <summary>
            /// The only state; assigned once in the constructor and only read afterwards.
            /// </summary>
            string mRecord;

            /// <summary>
            /// Stores the line without checking its length or letter, so a short or wrong line
            /// shows up only when a property is read.
            /// </summary>
            public RecordTypeV(string record)
            {
                mRecord = record;
            }

            /// <summary>
            /// Leerzeichen bzw. Versionsdatum (JJMMTT)
            /// </summary>
            public DateTime Datum
            {
                // Reads the day from characters 2–3, the month from 4–5 and a two-digit year from
                // 6–7, in that order. So the six characters at offset 2 are taken as day, month,
                // year, and the year is 2000 plus the two digits, covering 2000 to 2099 only.
                get
                {
                    Int32 intTag;
                    Int32 intMonat;
                    Int32 intJahr;

                    // Every failure is caught here: a line shorter than 8 characters, blanks or
                    // non-digits in a slice (Convert.ToInt32 throws FormatException), or an
                    // impossible value such as month 13 or day 31 in a 30-day month.
                    try
                    {
                        intTag = Convert.ToInt32(mRecord.Substring(2, 2));
                        intMonat = Convert.ToInt32(mRecord.Substring(4, 2));
                        intJahr = 2000 + Convert.ToInt32(mRecord.Substring(6, 2));

                        return new DateTime(intJahr, intMonat, intTag);
                    }
                    catch
                    {
                        // Returns default(DateTime), i.e. DateTime.MinValue, so callers detect a
                        // missing or unreadable date by comparing against that value.
                        return new DateTime();
                    }
                }
            }

            /// <summary>
            /// Informationstext 1 (A-Z, a-z, 0-9, Sonderzeichen)
            /// </summary>
            public object Informationstext1
            {
                get
                {
                    // Characters 8 to 47 inclusive, returned with any padding. There is no catch
                    // here, so a line shorter than 48 characters throws
                    // ArgumentOutOfRangeException from this getter.
                    return mRecord.Substring(8, 40);
                }
            }

            /// <summary>
            /// Informationstext 2 (A-Z, a-z, 0-9, Sonderzeichen)
            /// </summary>
            public object Informationstext2
            {
                get
                {
                    // Characters 48 to 87, directly after Informationstext1; this requires a line
                    // of at least 88 characters.
                    return mRecord.Substring(48, 40);
                }
            }

            /// <summary>
            /// Informationstext 3 (A-Z, a-z, 0-9, Sonderzeichen)
            /// </summary>
            public object Informationstext3
            {
                get
                {
                    // Characters 88 to 122: 35 wide, five shorter than the two text blocks before
                    // it.
                    return mRecord.Substring(88, 35);
                }
            }

            /// <summary>
            /// Versionsnummer der Datanorm V, (A-Z, a-z, 0-9), hier "03"
            /// </summary>
            public object Versionsnummer
            {
                get
                {
                    // Characters 123 and 124, returned as text without validation.
                    return mRecord.Substring(123, 2);
                }
            }

            /// <summary>
            /// Währungskennzeichen (EUR,USD,...) nach ISO 4217. 
            /// Für unsere Zwecke muss hier EUR stehen, da die Systemarchitektur keine Umrechnung im Datenbestand vorsieht.
            /// </summary>
            public object Waehrungskennzeichen
            {
                get
                {
                    // Characters 125 to 127, so the line must be at least 128 characters for this
                    // getter. The three letters come back as read, with no check against any
                    // currency.
                    return mRecord.Substring(125, 3);
                }
            }
        }

        /// <summary>
        /// Article record. Field 1 is the processing flag, field 2 the article number, field 3
        /// packs two text flags, and fields 4 to 12 are read by fixed index; the coded ones pass
        /// through the V4 converters.
        /// </summary>
        public class RecordTypeA : DatanormRecords
        {

            public RecordTypeA(string record)
            {
                // Passes the line and the expected letter "A" to the inherited
                // SplitAndCheckRecord; every getter below reads marrFields, which must be filled
                // by this call.
                SplitAndCheckRecord(record, "A");
            }

            /// <summary>
            /// Verarbeitungskennzeichen (N = Neuaufnahme, 
            /// A = Änderung Bezeichnung, B = Änderung Preis, F = Änderung Rohstoff,
            /// G = Änderung Matchcode, L = Änderung Langtext, H = Änderung Hersteller-Merkmal, 
            /// E = Änderung EAN, O = Ersatzartikelnummer setzen, D = Löschen)
            /// </summary>
            public object Verarbeitungskennzeichen
            {
                get
                {
                    return RecordPart(marrFields, 1);
                }
            }

            public object ArtikelNr
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
            }
            /// <summary>
            ///(Pos. 3.1) auszugebende Artikeltexte 
            /// </summary>
            public enuTextkennzeichen1 Textkennzeichen1
            {
                get
                {
                    // Field 3 carries two flags in one string, and only its first character is
                    // decoded here. Example: field "10" gives Kurztext1_Kurztext2_Langtext here
                    // and Kurztext2_Vorhanden in Textkennzeichen2. The Substring runs before the
                    // converter's try, so an empty field throws ArgumentOutOfRangeException from
                    // this getter.
                    return CTextkennzeichen1(RecordPart(marrFields, 3).Substring(0, 1));
                }
            }

            /// <summary>
            /// Textkennzeichen (Pos. 3.2) für Kurztext2 (s.u.)
            /// </summary>
            public enuTextkennzeichen2 Textkennzeichen2
            {
                get
                {
                    // Needs at least two characters in field 3. A one-character field throws
                    // ArgumentOutOfRangeException here instead of returning Unbekannt, because the
                    // slice is taken outside the converter.
                    return CTextkennzeichen2(RecordPart(marrFields, 3).Substring(1, 1));
                }
            }

            public object Kurztext1
            {
                get
                {
                    return RecordPart(marrFields, 4);
                }
            }

            public object Kurztext2
            {
                get
                {
                    return RecordPart(marrFields, 5);
                }
            }

            public enuPreiskennzeichen Preiskennzeichen
            {
                get
                {
                    // Field 6 decoded; any text other than exact "1" or "2" yields Unbekannt.
                    return CPreiskennzeichen(RecordPart(marrFields, 6));
                }
            }

            public enuPreiseinheiten PreiseinheitKz
            {
                get
                {
                    // Field 7 decoded to the unit flag; Preiseinheit below turns that flag into a
                    // number.
                    return CPreiseinheit(RecordPart(marrFields, 7));
                }
            }
            /// <summary>
            /// Numeric multiplier derived from PreiseinheitKz: field 7 "2" gives Per100 and thus
            /// 100, and "3" gives 1000. Per1 and Unbekannt both reach the default branch and return
            /// 1, so an unreadable flag looks the same as a unit of one.
            /// </summary>
            public int Preiseinheit
            {
                get
                {
                    switch (PreiseinheitKz)
                    {
                        case enuPreiseinheiten.Per10:
                            return 10;
                        case enuPreiseinheiten.Per100:
                            return 100;
                        case enuPreiseinheiten.Per1000:
                            return 1000;
                        default:
                            return 1;
                    }
                }
            }

            public object Mengeneinheit
            {
                get
                {
                    return RecordPart(marrFields, 8);
                }
            }

            public object Preis
            {
                get
                {
                    // Raw text of field 9. Nothing here parses it or divides it by Preiseinheit;
                    // combining price and unit is left to the caller.
                    return RecordPart(marrFields, 9);
                }
            }

            public object Rabattgruppe
            {
                get
                {
                    return RecordPart(marrFields, 10);
                }
            }

            public object Hauptwarengruppe
            {
                get
                {
                    return RecordPart(marrFields, 11);
                }
            }

            public object Langtextschluessel
            {
                get
                {
                    return RecordPart(marrFields, 12);
                }
            }
        }

        /// <summary>
        /// Supplementary article record. Its getters are typed string and return RecordPart results
        /// directly; fields 1 to 15 are each read by exactly one property.
        /// </summary>
        public class RecordTypeB : DatanormRecords
        {
            public RecordTypeB(string record)
            {
                // Same split-and-check contract as RecordTypeA, with the letter "B"; getters
                // depend on marrFields filled here.
                SplitAndCheckRecord(record, "B");
            }

            public string Verarbeitungskennzeichen
            {
                get
                {
                    return RecordPart(marrFields, 1);
                }
            }

            public string ArtikelNr
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
            }

            public string Matchcode
            {
                get
                {
                    return RecordPart(marrFields, 3);
                }
            }

            public string AlternativArtikelNr
            {
                get
                {
                    return RecordPart(marrFields, 4);
                }
            }

            public string Katalogseite
            {
                get
                {
                    return RecordPart(marrFields, 5);
                }
            }

            /// <summary>
            /// Gewichtsmerker
            /// </summary>
            public string KupferGewichtsmerker
            {
                get
                {
                    // Fields 6, 7 and 8 form a weight group and are returned as three separate raw
                    // strings; no numeric conversion or unit handling is applied.
                    return RecordPart(marrFields, 6);
                }
            }
            /// <summary>
            /// Kupferkennzahl
            /// </summary>
            public string KupferKennzahl
            {
                get
                {
                    return RecordPart(marrFields, 7);
                }
            }
            /// <summary>
            /// Kupfergewicht
            /// </summary>
            public string KupferGewicht
            {
                get
                {
                    return RecordPart(marrFields, 8);
                }
            }

            public string EAN
            {
                get
                {
                    return RecordPart(marrFields, 9);
                }
            }

            public string Anbindungsnummer
            {
                get
                {
                    return RecordPart(marrFields, 10);
                }
            }

            public string Warengruppe
            {
                get
                {
                    return RecordPart(marrFields, 11);
                }
            }

            /// <summary>
            /// Kosten (Pos. 12.1)und Erlösarten (Pos. 12.2)
            /// </summary>
            public string Kostenart
            {
                get
                {
                    // Field 12 holds two sub-positions, but the whole field is returned undivided;
                    // separating 12.1 from 12.2 is up to the caller.
                    return RecordPart(marrFields, 12);
                }
            }

            /// <summary>
            /// Verpackungsmenge, je Mengeneinheit
            /// </summary>
            public string Verpackungsmenge
            {
                get
                {
                    // Raw text of field 13; the quantity is not parsed or related to the A
                    // record's Mengeneinheit here.
                    return RecordPart(marrFields, 13);
                }
            }

            public string ReferenzNrErstellerKuerzel
            {
                get
                {
                    return RecordPart(marrFields, 14);
                }
            }

            public string ReferenzNr
            {
                get
                {
                    return RecordPart(marrFields, 15);
                }
            }
        }

        /// <summary>
        /// Text-line record with two line groups of four fields each. Fields 3 to 6 form the first
        /// group and 7 to 10 the second, and each group holds a line number, a sub-flag, an insert
        /// block number and the line text.
        /// </summary>
        public class RecordTypeD : DatanormRecords
        {
            public RecordTypeD(string record)
            {
                // Split and letter check with "D"; the getters read indices 1 to 10 of marrFields.
                SplitAndCheckRecord(record, "D");
            }

            public object Verarbeitungskennzeichen
            {
                get
                {
                    return RecordPart(marrFields, 1);
                }
            }

            public object ArtikelNr
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
            }

            public object ZeilenNr_1
            {
                get
                {
                    return RecordPart(marrFields, 3);
                }
            }

            public object Unterkennzeichen_1
            {
                get
                {
                    return RecordPart(marrFields, 4);
                }
            }

            public object EinfuegetextblockNr_1
            {
                get
                {
                    return RecordPart(marrFields, 5);
                }
            }

            public object Zeilentext_1
            {
                get
                {
                    return RecordPart(marrFields, 6);
                }
            }

            public object ZeilenNr_2
            {
                get
                {
                    // The second group starts at field 7, four after ZeilenNr_1, so group n begins
                    // at field 3 + 4*(n-1).
                    return RecordPart(marrFields, 7);
                }
            }

            public object Unterkennzeichen_2
            {
                get
                {
                    return RecordPart(marrFields, 8);
                }
            }

            public object EinfuegetextblockNr_2
            {
                get
                {
                    return RecordPart(marrFields, 9);
                }
            }

            public object Zeilentext_2
            {
                get
                {
                    return RecordPart(marrFields, 10);
                }
            }
        }

        /// <summary>
        /// Price record with three price tiers of nine fields each, starting at fields 2, 11 and
        /// 20. Each tier holds an article number, a price flag, a price, then three pairs of
        /// discount flag and value. Tier k starts at field 2 + 9*(k-1); for k = 3 that is 2 + 18 =
        /// 20.
        /// </summary>
        public class RecordTypeP : DatanormRecords
        {
            public RecordTypeP(string record)
            {
                // Split and letter check with "P"; every tier getter reads marrFields by the fixed
                // index scheme described on the class.
                SplitAndCheckRecord(record, "P");
            }

            public object Verarbeitungskennzeichen
            {
                get
                {
                    return RecordPart(marrFields, 1);
                }
            }

            public object ArtikelNr_1
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
            }

            public enuPreiskennzeichen Preiskennzeichen_1
            {
                get
                {
                    // The price flags of the three tiers sit at fields 3, 12 and 21 and use the
                    // same converter as A and Z records.
                    return CPreiskennzeichen(RecordPart(marrFields, 3));
                }
            }

            public object Preis_1
            {
                get
                {
                    return RecordPart(marrFields, 4);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_1_1
            {
                get
                {
                    // Discount flag of pair 1 in tier 1. Its value is the next field, 6; the pairs
                    // continue at 7/8 and 9/10, and the same layout repeats in every tier.
                    return CRabattkennzeichen(RecordPart(marrFields, 5));
                }
            }

            public object RabattMulti_1_1
            {
                get
                {
                    // Raw value for pair 1. Whether it is a group key, rate, multiplier or
                    // surcharge is given only by Rabattkennzeichen_1_1, which the caller must read
                    // alongside it.
                    return RecordPart(marrFields, 6);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_1_2
            {
                get
                {
                    return CRabattkennzeichen(RecordPart(marrFields, 7));
                }
            }

            public object RabattMulti_1_2
            {
                get
                {
                    return RecordPart(marrFields, 8);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_1_3
            {
                get
                {
                    return CRabattkennzeichen(RecordPart(marrFields, 9));
                }
            }

            public object RabattMulti_1_3
            {
                get
                {
                    return RecordPart(marrFields, 10);
                }
            }

            //// 2. Staffelpreis

            public object ArtikelNr_2
            {
                get
                {
                    // Tier 2 begins at field 11, nine after ArtikelNr_1; its flag/value pairs sit
                    // at 14/15, 16/17 and 18/19.
                    return RecordPart(marrFields, 11);
                }
            }

            public enuPreiskennzeichen Preiskennzeichen_2
            {
                get
                {
                    return CPreiskennzeichen(RecordPart(marrFields, 12));
                }
            }

            public object Preis_2
            {
                get
                {
                    return RecordPart(marrFields, 13);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_2_1
            {
                get
                {
                    return CRabattkennzeichen(RecordPart(marrFields, 14));
                }
            }

            public object RabattMulti_2_1
            {
                get
                {
                    return RecordPart(marrFields, 15);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_2_2
            {
                get
                {
                    return CRabattkennzeichen(RecordPart(marrFields, 16));
                }
            }

            public object RabattMulti_2_2
            {
                get
                {
                    return RecordPart(marrFields, 17);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_2_3
            {
                get
                {
                    return CRabattkennzeichen(RecordPart(marrFields, 18));
                }
            }

            public object RabattMulti_2_3
            {
                get
                {
                    return RecordPart(marrFields, 19);
                }
            }

            //// 3. Staffelpreis

            public object ArtikelNr_3
            {
                get
                {
                    // Tier 3 begins at field 20; its pairs sit at 23/24, 25/26 and 27/28, and 28
                    // is the highest index this class reads.
                    return RecordPart(marrFields, 20);
                }
            }

            public enuPreiskennzeichen Preiskennzeichen_3
            {
                get
                {
                    return CPreiskennzeichen(RecordPart(marrFields, 21));
                }
            }

            public object Preis_3
            {
                get
                {
                    return RecordPart(marrFields, 22);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_3_1
            {
                get
                {
                    return CRabattkennzeichen(RecordPart(marrFields, 23));
                }
            }

            public object RabattMulti_3_1
            {
                get
                {
                    return RecordPart(marrFields, 24);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_3_2
            {
                get
                {
                    return CRabattkennzeichen(RecordPart(marrFields, 25));
                }
            }

            public object RabattMulti_3_2
            {
                get
                {
                    return RecordPart(marrFields, 26);
                }
            }

            public enuRabattkennzeichen Rabattkennzeichen_3_3
            {
                get
                {
                    return CRabattkennzeichen(RecordPart(marrFields, 27));
                }
            }

            public object RabattMulti_3_3
            {
                get
                {
                    return RecordPart(marrFields, 28);
                }
            }
        }

        /// <summary>
        /// Zusatztext
        /// </summary>
        public class RecordTypeT : DatanormRecords
        {

            /// <summary>
            /// Additional-text record. Split and letter check with "T"; its getters read fields 1,
            /// 2, 4, 6 and 9.
            /// </summary>
            public RecordTypeT(string record)
            {
                SplitAndCheckRecord(record, "T");
            }

            /// <summary>
            /// Verarbeitungskennzeichen immer "N" (Neuaufnahme) <para/>
            /// [Achtung Validierung: Wir überschreiben den Text immer komplett!]
            /// </summary>
            public object Verarbeitungskennzeichen
            {
                get
                {
                    // Field 1, returned raw; nothing in this class checks it or acts on it.
                    return RecordPart(marrFields, 1);
                }
            }

            public object ArtikelNr_1
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
            }

            /// <summary>
            /// Zeile 70 = langtext von oben(6) noch Platz (9) 
            /// </summary>
            public object Zeile
            {
                get
                {
                    // Line number from field 4, returned raw; ordering or merging lines by it is
                    // left to the caller.
                    return RecordPart(marrFields, 4);
                }
            }

            public object Text
            {
                get
                {
                    // Field 9, the second of the two text parts that TextFull joins.
                    return RecordPart(marrFields, 9);
                }
            }

            public object Text2
            {
                get
                {
                    // Field 6, placed first by TextFull even though its index is lower than
                    // Text's.
                    return RecordPart(marrFields, 6);
                }
            }

            public string TextFull
            {
                get
                {
                    // Joins field 6 and field 9, field 6 first. Example: field 6 "Kabel" and field
                    // 9 "rot" give "Kabel rot". If DataHandler.CString returns null or empty for
                    // field 6, the result is field 9 alone without a leading space. If only field
                    // 9 is empty, the result ends with a trailing space.
                    string strTemp = DataHandler.CString(Text2);
                    if (string.IsNullOrEmpty(strTemp))
                        strTemp = DataHandler.CString(Text);
                    else
                        strTemp += " " + DataHandler.CString(Text);
                    return strTemp;
                }
            }
        }

        /// <summary>
        /// Rabattgruppe
        /// </summary>
        public class RecordTypeR : DatanormRecords
        {
            /// <summary>
            /// Discount-group record. Split and letter check with "R"; getters read fields 2 to 5.
            /// </summary>
            public RecordTypeR(string record)
            {
                SplitAndCheckRecord(record, "R");
            }

            /// <summary>
            /// 2. Rabattgruppenschlüssel (Pos. 2), alphanumerisch 
            /// </summary>
            public string Rabattgruppe
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
            }

            /// <summary>
            /// 0   = Rabattgruppenschlüssel, mit/ohne Dezimalstellen
            /// 1   = Rabattsatz, mit/ohne Dezimalstellen
            /// 2   = Multiplikator, mit/ohne Dezimalstellen
            /// 3   = Teuerungszuschlagssatz, mit/ohne Dezimalstellen
            ///       (Zuschlag, nur für Ausgabesatzarten P und S der Version 4.0)
            /// </summary>
            public enuRabattkennzeichen Rabattkennzeichen
            {
                get
                {
                    // Field 3 decoded. RabattkennzeichenAsObject returns the same field undecoded,
                    // so a caller can still see the original text when this returns Unkekannt.
                    return CRabattkennzeichen(RecordPart(marrFields, 3));
                }
            }

            /// <summary>
            /// RabattkennzeichenAsObject
            /// </summary>
            public object RabattkennzeichenAsObject
            {
                get
                {
                    return RecordPart(marrFields, 3);
                }
            }

            /// <summary>
            /// Rabatt Multi
            /// </summary>
            public object RabattMulti
            {
                get
                {
                    // Raw text of field 4; no number conversion is applied, and its meaning
                    // depends on the flag in field 3.
                    return RecordPart(marrFields, 4);
                }
            }

            /// <summary>
            /// Rabattgruppenbezeichnung
            /// </summary>
            public object Rabattgruppenbezeichnung
            {
                get
                {
                    return RecordPart(marrFields, 5);
                }
            }
        }
        /// <summary>
        /// Goods-group record. Fields 2 and 3 give the main group key and name, and fields 4 and 5
        /// the group key and name, all returned raw.
        /// </summary>
        public class RecordTypeS : DatanormRecords
        {
            public RecordTypeS(string record)
            {
                // Split and letter check with "S"; field 1 is not read by any property of this
                // class.
                SplitAndCheckRecord(record, "S");
            }

            /// <summary>
            /// Hauptwarengruppe 
            /// </summary>
            public object Hauptwarengruppe
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
            }

            /// <summary>
            /// Hauptwarengruppenbezeichnung
            /// </summary>
            public object HauptWgrBezeichnung
            {
                get
                {
                    return RecordPart(marrFields, 3);
                }
            }

            /// <summary>
            /// Warengruppe
            /// </summary>
            public object Warengruppe
            {
                get
                {
                    return RecordPart(marrFields, 4);
                }
            }

            /// <summary>
            /// Warengruppenbezeichnung
            /// </summary>
            public object WgrBezeichnung
            {
                get
                {
                    return RecordPart(marrFields, 5);
                }
            }
        }
        /// <summary>
        /// Record whose fields from index 5 on are read under different names for different record
        /// variants. Several properties return the same index: index 7, for example, is exposed by
        /// five properties. They differ only in name, and for Preiskennzeichen_B1_B6 in decoding,
        /// so the caller picks the property that fits the value of Bearbeitungsmerker.
        /// </summary>
        public class RecordTypeZ : DatanormRecords
        {
            public RecordTypeZ(string record)
            {
                // Split and letter check with "Z"; all getters below index marrFields directly.
                SplitAndCheckRecord(record, "Z");
            }

            /// <summary>
            /// Verarbeitungskennzeichen (Pos. 1) „N" (Neuaufnahme), „A“ (Änderung) oder „D“ (Löschen) 
            /// </summary>
            public object Verarbeitungskennzeichen
            {
                get
                {
                    return RecordPart(marrFields, 1);
                }
            }

            public object ArtikelNr
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
            }

            /// <summary>
            /// Satznummer (Pos. 3) 01 ... 99. 
            /// Bei Löschsatz immer 13 (Pos. 3 = "13").
            /// </summary>
            public object SatzNr
            {
                get
                {
                    // Field 3, returned as raw text, so a value such as "13" must be compared as a
                    // string or parsed by the caller.
                    return RecordPart(marrFields, 3);
                }
            }

            /// <summary>
            /// Bearbeitungsmerkmal
            /// </summary>
            public enuBearbeitungsmerker Bearbeitungsmerker
            {
                get
                {
                    // Field 4 decoded via CBearbeitungsmerker. Digits outside 1 to 6 give
                    // Unbekannt, and BearbeitungsmerkerAsObject below returns the same field
                    // undecoded.
                    return CBearbeitungsmerker(RecordPart(marrFields, 4));
                }
            }

            /// <summary>
            /// BearbeitungsmerkmalAsObject
            /// </summary>
            public object BearbeitungsmerkerAsObject
            {
                get
                {
                    return RecordPart(marrFields, 4);
                }
            }

            /// <summary>
            /// Basismerkmal (Pos. 5.3)
            /// Rohstoffmerkmal (Pos. 5.4)
            /// </summary>
            public object BasismerkerAsObject_B1_B2
            {
                get
                {
                    // Field 5 is returned unchanged by three properties:
                    // BasismerkerAsObject_B1_B2, Rohstoffmerker_B3_B4_B6 and Bezeichnung_B5.
                    return RecordPart(marrFields, 5);
                }
            }

            /// <summary>
            /// Rohstoffmerkmal (Pos. 5.4)
            /// </summary>
            public object Rohstoffmerker_B3_B4_B6
            {
                get
                {
                    return RecordPart(marrFields, 5);
                }
            }

            /// <summary>
            /// Bezeichnung SatzartZ B5
            /// </summary>
            public object Bezeichnung_B5
            {
                get
                {
                    return RecordPart(marrFields, 5);
                }
            }

            /// <summary>
            /// Basiseschreibung (Pos. 6)
            /// </summary>
            public object Basisbeschreibung_B1_B2
            {
                get
                {
                    // Field 6 is shared by Basisbeschreibung_B1_B2,
                    // ZuschlagskennzeichenAsObject_B3_B5_B6 and BezugspreisBasis_B4, which all
                    // return the same raw text.
                    return RecordPart(marrFields, 6);
                }
            }


            /// <summary>
            /// ZuschlagskennzeichenAsObject
            /// </summary>
            public object ZuschlagskennzeichenAsObject_B3_B5_B6
            {
                get
                {
                    return RecordPart(marrFields, 6);
                }
            }

            /// <summary>
            /// BezugspreisBasis (Pos. 6) SatzartZ B4
            /// </summary>
            public object BezugspreisBasis_B4
            {
                get
                {
                    return RecordPart(marrFields, 6);
                }
            }

            /// <summary>
            /// Preiskennzeichen  (Pos. 7)
            /// enuPreiskennzeichen
            /// </summary>
            public enuPreiskennzeichen Preiskennzeichen_B1_B6
            {
                get
                {
                    // The only reader of field 7 that decodes. The other four readers of field 7
                    // return its raw text, so exact "1" or "2" is needed for a known value here.
                    return CPreiskennzeichen(RecordPart(marrFields, 7));
                }
            }

            /// <summary>
            /// Preiskennzeichen  (Pos. 7)
            /// PreiskennzeichenAsObject
            /// </summary>
            public object PreiskennzeichenAsObject_B1_B6
            {
                get
                {
                    return RecordPart(marrFields, 7);
                }
            }

            public object ZuschlagskennzeichenAsObject_B2
            {
                get
                {
                    return RecordPart(marrFields, 7);
                }
            }

            /// <summary>
            /// PreisZuAbschlag (Pos. 7)
            /// </summary>
            public object PreisZuAbschlag_B3_B5
            {
                get
                {
                    return RecordPart(marrFields, 7);
                }
            }

            /// <summary>
            /// UmrechnungsfaktorPreis (Pos. 7) StaffelpreisSatz B4
            /// </summary>
            public object UmrechnungsfaktorPreis_B4
            {
                get
                {
                    return RecordPart(marrFields, 7);
                }
            }

            /// <summary>
            /// PreiszuAbschlag (Pos. 8)
            /// </summary>
            public object PreisZuAbschlag_B1_B2_B6
            {
                get
                {
                    // Field 8 is returned by PreisZuAbschlag_B1_B2_B6, Gewicht_B4 and VonBasis_B3.
                    return RecordPart(marrFields, 8);
                }
            }

            /// <summary>
            /// Gewicht (Pos. 8), StaffelpreisSatz B4
            /// </summary>
            public object Gewicht_B4
            {
                get
                {
                    return RecordPart(marrFields, 8);
                }
            }

            public object VonBasis_B3
            {
                get
                {
                    // The B3 variants read the from/to bounds one field earlier than the B1_B2_B6
                    // variants: from at 8 and to at 9, against 9 and 10.
                    return RecordPart(marrFields, 8);
                }
            }

            public object VonBasis_B1_B2_B6
            {
                get
                {
                    // Field 9 is shared by VonBasis_B1_B2_B6, BisBasis_B3 and
                    // UmrechnungsfaktorGewicht_B4.
                    return RecordPart(marrFields, 9);
                }
            }

            public object BisBasis_B3
            {
                get
                {
                    return RecordPart(marrFields, 9);
                }
            }

            /// <summary>
            /// Umrechnungsfaktor Gewicht (Pos. 9), StaffelpreisSatz B4
            /// </summary>
            public object UmrechnungsfaktorGewicht_B4
            {
                get
                {
                    return RecordPart(marrFields, 9);
                }
            }

            public object BisBasis_B1_B2_B6
            {
                get
                {
                    // Field 10 is shared by BisBasis_B1_B2_B6 and Umrechnungsfaktor_B3.
                    return RecordPart(marrFields, 10);
                }
            }

            public object Umrechnungsfaktor_B3
            {
                get
                {
                    return RecordPart(marrFields, 10);
                }
            }

            /// <summary>
            /// Umrechnungsfaktor Preis (Pos. 11), StaffelpreisSatz B6
            /// </summary>
            public object UmrechnungsfaktorPreis_B6
            {
                get
                {
                    // Fields 11 to 13 are each read by a single property, and 13 is the highest
                    // index this class reads.
                    return RecordPart(marrFields, 11);
                }
            }

            /// <summary>
            ///  Gewicht (Pos. 12), StaffelpreisSatz B6
            /// </summary>
            public object Gewicht_B6
            {
                get
                {
                    return RecordPart(marrFields, 12);
                }
            }

            /// <summary>
            /// Umrechnungsfaktor Gewicht (Pos. 13), StaffelpreisSatz B6
            /// </summary>
            public object UmrechnungsfaktorGewicht_B6
            {
                get
                {
                    return RecordPart(marrFields, 13);
                }
            }
        }
    }
}
