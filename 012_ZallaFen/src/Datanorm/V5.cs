/*
 * Reads and writes Datanorm-style records, each a line of semicolon-separated fields whose first
 * field is a one-letter record type. Each nested record class starts by passing a line, or its own
 * empty template, to SplitAndCheckRecord, which fills the shared marrFields. Its properties then
 * read that array by field index through RecordPart. Classes that can be built empty (A, P, S, R,
 * V) also have setters that write text straight back into marrFields. The other classes (B, C, D,
 * G, T, Z) are read-only views. Static converters turn coded fields into the enums at the end, and
 * unmatched codes fall back to an Unbekannt or Unkekannt member.
 */
using System;

namespace ZallaFen.Datanorm
{
    /// <summary>
    /// Holds only static converters, nested record classes and enums, so an instance of V5 itself
    /// carries no state.
    /// </summary>
    public class V5
    {
        /// <summary>
        /// Compares the text of the argument, not its numeric value: the int 2 and the string "2"
        /// both give RohstoffZuAbschlagssatz_2, while "02", " 2" or an empty string give Unbekannt.
        /// </summary>
        public static enuBearbeitungsmerker CBearbeitungsmerker(object bearbeitungsmerker)
        {
            // Starting from the fallback means that a missing case and a caught exception both
            // return Unbekannt without further code.
            enuBearbeitungsmerker werte = enuBearbeitungsmerker.Unbekannt;
            // A null argument makes ToString throw NullReferenceException, and the empty catch
            // turns that into the Unbekannt result, so this converter never throws;
            // CLeistungssatz, CZuschlagart, CPreiskennzeichen, CRabattkennzeichen and
            // CTextkennzeichen follow the same pattern.
            try
            {
                switch (bearbeitungsmerker.ToString())
                {
                    case "1": werte = enuBearbeitungsmerker.Staffelpreissatz; break;
                    case "2": werte = enuBearbeitungsmerker.RohstoffZuAbschlagssatz_2; break;
                    case "3": werte = enuBearbeitungsmerker.RohstoffZuAbschlagssatz_3; break;
                }
            }
            catch { }
            return werte;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "arba" or "ARBA " give Unbekannt. The enum
        /// numbers are assigned in case order and are not the codes: Sachmerkmal comes from "4000"
        /// but has the value 3, so casting the enum to int never gives back the field text.
        /// </summary>
        public static enuLeistungssatz CLeistungssatz(object leitungssatz)
        {
            enuLeistungssatz werte = enuLeistungssatz.Unbekannt;
            try
            {
                switch (leitungssatz.ToString())
                {
                    case "WST1": werte = enuLeistungssatz.WST1; break;
                    case "WST2": werte = enuLeistungssatz.WST2; break;
                    case "4000": werte = enuLeistungssatz.Sachmerkmal; break;
                    case "ARBA": werte = enuLeistungssatz.Arbeitszeit; break;
                    case "ARBS": werte = enuLeistungssatz.Leistungsarbeitszeit; break;
                    case "BAUF": werte = enuLeistungssatz.Fliesen; break;
                    case "BAUG": werte = enuLeistungssatz.GefahrengutGGVS; break;
                    case "BAUV": werte = enuLeistungssatz.GefahrengutVBF; break;
                    case "INST": werte = enuLeistungssatz.ZollWarennummer; break;
                }
            }
            catch { }
            return werte;
        }

        /// <summary>
        /// Uses the same digit codes as CBearbeitungsmerker but returns a different enum;
        /// RecordTypeZ applies it to fields 6 and 7.
        /// </summary>
        public static enuZuschlagart CZuschlagart(object bearbeitungsmerker)
        {
            enuZuschlagart werte = enuZuschlagart.Unbekannt;
            try
            {
                switch (bearbeitungsmerker.ToString())
                {
                    case "1": werte = enuZuschlagart.Staffelpreis; break;
                    case "2": werte = enuZuschlagart.ZuAbschlagsbetrag; break;
                    case "3": werte = enuZuschlagart.ZuAbschlagsProzent; break;
                }
            }
            catch { }
            return werte;
        }

        /// <summary>
        /// Unlike the other converters this one has no try/catch, so a null unit throws out of here
        /// and out of the Mengeneinheit setter. Every code it can produce either maps to itself
        /// ("LTR", "MTR", "STG") or falls to default unchanged, so converting a stored value a
        /// second time leaves it as it is.
        /// </summary>
        public static string ConvertToEdifact(string mengeneinheit)
        {
            // Upper-casing first means "kg", "Kg" and "KG" all reach the KGM case.
            switch (mengeneinheit.ToUpper())
            {
                case "QCM":
                case "CM2":
                // The superscript characters ² and ³ are unchanged by ToUpper, so "cm²" matches
                // here; the ASCII spelling "CM2" needs its own label above.
                case "CM²": return "CMK";
                case "CM3":
                case "CM³": return "CMQ";
                case "CM": return "CMT";
                case "DTZ": return "DZN";
                case "G":
                case "GR": return "GRM";
                case "HL": return "HLT";
                case "KG": return "KGM";
                case "KM": return "KMT";
                case "L":
                case "LTR": return "LTR";
                case "MM": return "MMT";
                case "QM":
                case "M²":
                case "M2": return "MTK";
                case "M3":
                case "M³": return "MTQ";
                case "M":
                case "MTR": return "MTR";
                case "ST":
                case "STK":
                case "STCK": return "PCE";
                case "PAAR": return "PR";
                case "SATZ": return "SET";
                case "T":
                case "TO": return "TNE";
                case "STG": return "STG";
                // Returns the argument as passed, not its upper-cased form: "Box" stays "Box", and
                // "pce" stays lower case even though "PCE" is the code the ST/STK/STCK case
                // produces.
                default: return mengeneinheit;
            }
        }

        /// <summary>
        /// Recognises codes 1 to 4 and 9; "5" to "8" give Unbekannt. For known codes the enum value
        /// equals the digit, so (int)ListenpreisOhneMwst is 1.
        /// </summary>
        public static enuPreiskennzeichen CPreiskennzeichen(object preiskennzeichen)
        {
            enuPreiskennzeichen werte = enuPreiskennzeichen.Unbekannt;
            try
            {
                switch (preiskennzeichen.ToString())
                {
                    case "1":
                        werte = enuPreiskennzeichen.ListenpreisOhneMwst;
                        break;
                    case "2":
                        werte = enuPreiskennzeichen.NettopreisOhneMwst;
                        break;
                    case "3":
                        werte = enuPreiskennzeichen.Streckenpreis;
                        break;
                    case "4":
                        werte = enuPreiskennzeichen.EmpfohlenerVerkaufspreis;
                        break;
                    case "9":
                        werte = enuPreiskennzeichen.PreisAufAnfrage;
                        break;
                }
            }
            catch { }
            return werte;
        }

        /// <summary>
        /// Shared by the three discount slots of RecordTypeP (fields 6, 8, 10) and by field 2 of
        /// RecordTypeR.
        /// </summary>
        public static enuRabattkennzeichen CRabattkennzeichen(object rabattkennzeichen)
        {
            enuRabattkennzeichen werte = enuRabattkennzeichen.Unkekannt;
            try
            {
                switch (rabattkennzeichen.ToString())
                {
                    case "1": werte = enuRabattkennzeichen.Rabatt; break;
                    case "2": werte = enuRabattkennzeichen.Multi; break;
                    case "3": werte = enuRabattkennzeichen.Teuerungszuschlag; break;
                }
            }
            catch { }
            return werte;
        }

        /// <summary>
        /// "0" is a valid code here and maps to the value 0, so a default-initialised
        /// enuTextkennzeichen reads as Kurztext1_Kurztext2 rather than as the unknown member.
        /// </summary>
        public static enuTextkennzeichen CTextkennzeichen(object textkennzeichen)
        {
            enuTextkennzeichen werte = enuTextkennzeichen.Unkekannt;
            try
            {
                switch (textkennzeichen.ToString())
                {
                    case "0": werte = enuTextkennzeichen.Kurztext1_Kurztext2; break;
                    case "1": werte = enuTextkennzeichen.Langtext_Kurztext2; break;
                    case "2": werte = enuTextkennzeichen.Kurztext1_Dimensionstext; break;
                    case "3": werte = enuTextkennzeichen.Langtext_Dimensionstext; break;
                    case "4": werte = enuTextkennzeichen.Kurztext1_Kurztext2_Langtext; break;
                    case "5": werte = enuTextkennzeichen.Kurztext1_Kurztext2_Dimensionstext; break;
                    case "6": werte = enuTextkennzeichen.Kurztext1_Kurztext2_Langtext_Dimensionstext; break;
                }
            }
            catch { }
            return werte;
        }


        #region "Datensätze"

        /// <summary>
        /// Artikelstamm
        /// Verwendung: Grunddaten und Kurztexte
        /// </summary>
        public class RecordTypeA : DatanormRecords
        {
            /// <summary>
            /// neues "leeres" A-Record anlegen
            /// </summary>
            public RecordTypeA()
            {
                // The template is the type letter followed only by semicolons, so every field
                // starts empty. The setters below write index 28, so the split template must give
                // marrFields at least 29 entries or those writes fail.
                string test = "A;;;;;;;;;;;;;;;;;;;;;;;;;;;;";
                // Substring(0, 1) yields "A", the same expected type letter that the string
                // constructor passes literally.
                SplitAndCheckRecord(test, test.Substring(0, 1));
            }

            /// <summary>
            /// neues A-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeA(string record)
            {
                // Every constructor has to run SplitAndCheckRecord first, because all properties
                // index into the marrFields it fills.
                SplitAndCheckRecord(record, "A");
            }

            // 1
            public object Verarbeitungsmerker
            {
                // Getters go through RecordPart with the field index named in the comment above
                // each property. Setters store value.ToString() directly, so assigning null throws
                // NullReferenceException in the setter.
                get { return RecordPart(marrFields, 1); }
                set { marrFields[1] = value.ToString(); }
            }

            // 2
            public object ArtikelNr
            {
                get { return RecordPart(marrFields, 2); }
                set { marrFields[2] = value.ToString(); }
            }

            // 3
            public object Kurztext1
            {
                get { return RecordPart(marrFields, 3); }
                set { marrFields[3] = value.ToString(); }
            }

            // 4
            public object Kurztext2
            {
                get { return RecordPart(marrFields, 4); }
                set { marrFields[4] = value.ToString(); }
            }

            // 5
            public object Mengeneinheit
            {
                get { return RecordPart(marrFields, 5); }
                // The stored text is the converted unit, so setting "stk" and reading back gives
                // "PCE", not the value that was assigned.
                set { marrFields[5] = V5.ConvertToEdifact(value.ToString()); }
            }

            // 6
            public enuPreiskennzeichen Preiskennzeichen
            {
                // Read-only enum view of field 6; changes go through PreiskennzeichenAsObject,
                // which writes the same slot.
                get { return CPreiskennzeichen(RecordPart(marrFields, 6)); }
            }

            // 6
            public object PreiskennzeichenAsObject
            {
                get { return RecordPart(marrFields, 6); }
                set { marrFields[6] = value.ToString(); }
            }

            // 7
            public object Preiseinheit
            {
                get { return RecordPart(marrFields, 7); }
                set { marrFields[7] = value.ToString(); }
            }

            // 8
            public object Preis
            {
                get { return RecordPart(marrFields, 8); }
                set { marrFields[8] = value.ToString(); }
            }

            // 9
            public object Rabattgruppe
            {
                get { return RecordPart(marrFields, 9); }
                set { marrFields[9] = value.ToString(); }
            }

            // 10
            public object Hauptwarengruppe
            {
                get { return RecordPart(marrFields, 10); }
                set { marrFields[10] = value.ToString(); }
            }

            // 11
            public object Warengruppe
            {
                get { return RecordPart(marrFields, 11); }
                set { marrFields[11] = value.ToString(); }
            }

            // 12
            public object Matchcode
            {
                get { return RecordPart(marrFields, 12); }
                set { marrFields[12] = value.ToString(); }
            }

            // 13
            public object AltArtikelNrErsteller
            {
                get { return RecordPart(marrFields, 13); }
                set { marrFields[13] = value.ToString(); }
            }

            // 14
            public object AltArtikelNr
            {
                get { return RecordPart(marrFields, 14); }
                set { marrFields[14] = value.ToString(); }
            }

            // 15
            public object HerstellerNrErsteller
            {
                get { return RecordPart(marrFields, 15); }
                set { marrFields[15] = value.ToString(); }
            }

            // 16
            public object HerstellerNr
            {
                get { return RecordPart(marrFields, 16); }
                set { marrFields[16] = value.ToString(); }
            }

            // 17
            public object HerstellerType
            {
                get { return RecordPart(marrFields, 17); }
                set { marrFields[17] = value.ToString(); }
            }

            // 18
            public object EAN
            {
                get { return RecordPart(marrFields, 18); }
                set { marrFields[18] = value.ToString(); }
            }

            // 19
            public object AnbindNr
            {
                get { return RecordPart(marrFields, 19); }
                set { marrFields[19] = value.ToString(); }
            }

            // 20
            public object Mindestverpackungsmenge
            {
                get { return RecordPart(marrFields, 20); }
                set { marrFields[20] = value.ToString(); }
            }

            // 21
            public object Katalogseite
            {
                get { return RecordPart(marrFields, 21); }
                set { marrFields[21] = value.ToString(); }
            }

            // 22
            public enuTextkennzeichen Textkennzeichen
            {
                // Same pairing as field 6: this converts field 22, and TextkennzeichenAsObject
                // reads and writes the raw text.
                get { return CTextkennzeichen(RecordPart(marrFields, 22)); }
            }

            // 22
            public object TextkennzeichenAsObject
            {
                get { return RecordPart(marrFields, 22); }
                set { marrFields[22] = value.ToString(); }
            }

            // 23
            public object LangtextNr
            {
                get { return RecordPart(marrFields, 23); }
                set { marrFields[23] = value.ToString(); }
            }

            // 24
            public object Kostenart
            {
                get { return RecordPart(marrFields, 24); }
                set { marrFields[24] = value.ToString(); }
            }

            // 25
            public object Lagermerker
            {
                get { return RecordPart(marrFields, 25); }
                set { marrFields[25] = value.ToString(); }
            }

            // 26
            public object ReferenzNrErsteller
            {
                get { return RecordPart(marrFields, 26); }
                set { marrFields[26] = value.ToString(); }
            }

            // 27
            public object ReferenzNr
            {
                get { return RecordPart(marrFields, 27); }
                set { marrFields[27] = value.ToString(); }
            }

            // 28
            public object MwstMerker
            {
                get { return RecordPart(marrFields, 28); }
                set { marrFields[28] = value.ToString(); }
            }
        }

        /// <summary>
        /// Mengeneinheitenänderung
        /// (nur für Leistungsverzeichnis)
        /// </summary>
        public class RecordTypeB : DatanormRecords
        {
            /// <summary>
            /// neues B-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeB(string record)
            {
                // There is no parameterless constructor and there are no setters, so a B record
                // exists only as a view of a parsed line.
                SplitAndCheckRecord(record, "B");
            }

            // 1
            public string Verarbeitungsmerker
            {
                get { return RecordPart(marrFields, 1); }
            }

            // 2
            public string ArtikelNr
            {
                get { return RecordPart(marrFields, 2); }
            }

            // 3
            public string ArtikelNrNeu
            {
                get { return RecordPart(marrFields, 3); }
            }

            // 4
            public DateTime Auslaufdatum
            {
                // Expects field 4 to start with eight digits laid out as a four-digit year, a
                // two-digit month and a two-digit day; any characters after the eighth are
                // ignored.
                get
                {
                    try
                    {
                        // Reads marrFields[4] directly instead of using RecordPart, so a line too
                        // short to have field 4 throws an index exception, and the catch below
                        // turns it into the fallback.
                        int jahr = Convert.ToInt32(marrFields[4].Substring(0, 4));
                        int monat = Convert.ToInt32(marrFields[4].Substring(4, 2));
                        int tag = Convert.ToInt32(marrFields[4].Substring(6, 2));

                        // The DateTime constructor throws ArgumentOutOfRangeException for a month
                        // of 13 or a day past the end of the month, and that is caught as well.
                        return new DateTime(jahr, monat, tag);
                    }
                    catch
                    {
                        // new DateTime() equals DateTime.MinValue, which is the only way a caller
                        // can tell that the date was missing or unparseable.
                        return new DateTime();
                    }
                }
            }
        }

        /// <summary>
        /// Warenwirtschaftsmerkmal
        /// (nur für den Warenwirtschaftsbetrieb)
        /// </summary>
        public class RecordTypeC : DatanormRecords
        {
            /// <summary>
            /// neues C-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeC(string record)
            {
                // Read-only view: only the string constructor and getters, with no field-index
                // comments, so the positions are the RecordPart arguments.
                SplitAndCheckRecord(record, "C");
            }

            public string Verarbeitungsmerker
            {
                get { return RecordPart(marrFields, 1); }
            }

            public enuLeistungssatz Verwendungszweck
            {
                // For example, field 2 holding "4000" gives Sachmerkmal, while the raw text stays
                // available through VerwendungszweckAsObject.
                get { return CLeistungssatz(RecordPart(marrFields, 2)); }
            }

            public string VerwendungszweckAsObject
            {
                get { return RecordPart(marrFields, 2); }
            }

            public string ArtikelNr
            {
                get { return RecordPart(marrFields, 3); }
            }

            public string Werkstoffnummer
            {
                get { return RecordPart(marrFields, 4); }
            }

            public string HandelsGewichtInKg
            {
                get { return RecordPart(marrFields, 5); }
            }

            public string DINGewichtInKg
            {
                get { return RecordPart(marrFields, 6); }
            }
        }

        /// <summary>
        /// Artikel-Dimensionstext
        /// Nur für den Warenwirtschaftsbetrieb
        /// </summary>
        public class RecordTypeD : DatanormRecords
        {
            /// <summary>
            /// neues D-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeD(string record)
            {
                // Read-only view of a parsed D line; fields 1 to 6 are exposed as raw objects with
                // no conversion.
                SplitAndCheckRecord(record, "D");
            }

            // 1
            public object Verarbeitungsmerker
            {
                get { return RecordPart(marrFields, 1); }
            }

            public object DimensionstextNr
            {
                get { return RecordPart(marrFields, 2); }
            }

            public object ZeilenNr
            {
                get { return RecordPart(marrFields, 3); }
            }

            public object Unterkennzeichen
            {
                get { return RecordPart(marrFields, 4); }
            }

            public object Textzeile
            {
                get { return RecordPart(marrFields, 5); }
            }

            public object EinfuegetextbausteinNr
            {
                get { return RecordPart(marrFields, 6); }
            }
        }

        /// <summary>
        /// Artikel-Grafik
        /// für Grafikanbindung
        /// </summary>
        public class RecordTypeG : DatanormRecords
        {
            /// <summary>
            /// neues G-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeG(string record)
            {
                // Read-only view of a parsed G line covering fields 1 to 7; nothing here checks or
                // interprets the file name fields.
                SplitAndCheckRecord(record, "G");
            }

            // 1
            public object Verarbeitungsmerker
            {
                get { return RecordPart(marrFields, 1); }
            }

            // 2
            public object GrafikanbindNr
            {
                get { return RecordPart(marrFields, 2); }
            }

            // 3
            public object ZeilenNr
            {
                get { return RecordPart(marrFields, 3); }
            }

            // 4
            public object Anbindeart
            {
                get { return RecordPart(marrFields, 4); }
            }

            // 5
            public object Dateiname
            {
                get { return RecordPart(marrFields, 5); }
            }

            // 6
            public object Dateinamenzusatz
            {
                get { return RecordPart(marrFields, 6); }
            }

            // 7
            public object Kurzbeschreibung
            {
                get { return RecordPart(marrFields, 7); }
            }
        }

        /// <summary>
        /// Artikelpreis
        /// </summary>
        public class RecordTypeP : DatanormRecords
        {
            /// <summary>
            /// neues "leeres" P-Record anlegen
            /// </summary>
            public RecordTypeP()
            {
                // Setters reach index 7 and getters reach index 12, so the template has to supply
                // empty slots up to field 12 for reads on a new record to find them.
                string test = "P;;;;;;;;;;;;";
                SplitAndCheckRecord(test, test.Substring(0, 1));
            }

            /// <summary>
            /// neues P-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeP(string record)
            {
                SplitAndCheckRecord(record, "P");
            }

            // 1
            public object ArtikelNr
            {
                get { return RecordPart(marrFields, 1); }
                set { marrFields[1] = value.ToString(); }
            }

            // 2
            public enuPreiskennzeichen Preiskennzeichen
            {
                get { return CPreiskennzeichen(RecordPart(marrFields, 2)); }
            }

            // 2
            public object PreiskennzeichenAsObject
            {
                get { return RecordPart(marrFields, 2); }
                set
                {
                    marrFields[2] = value.ToString();
                    // Any price code other than exactly "1" clears discount code 1, including "01"
                    // or " 1". Because field 2 is written first and field 6 is cleared afterwards,
                    // set this property before Rabattkennzeichen_1_AsObject; the other order
                    // erases the discount code just set.
                    if (value.ToString() != "1")
                        Rabattkennzeichen_1_AsObject = "";
                }
            }

            // 3
            public object Preiseinheit
            {
                get { return RecordPart(marrFields, 3); }
                set { marrFields[3] = value.ToString(); }
            }

            // 4
            public object Preis
            {
                get { return RecordPart(marrFields, 4); }
                set { marrFields[4] = value.ToString(); }
            }

            // 5
            public object Rabattgruppe
            {
                get { return RecordPart(marrFields, 5); }
                set { marrFields[5] = value.ToString(); }
            }

            // 6
            public enuRabattkennzeichen Rabattkennzeichen_1
            {
                get { return CRabattkennzeichen(RecordPart(marrFields, 6)); }
            }

            // 6
            public object Rabattkennzeichen_1_AsObject
            {
                get { return RecordPart(marrFields, 6); }
                // This setter is also invoked by PreiskennzeichenAsObject to blank field 6.
                set { marrFields[6] = value.ToString(); }
            }

            // 7
            public object RabattMulti_1
            {
                get { return RecordPart(marrFields, 7); }
                set { marrFields[7] = value.ToString(); }
            }

            // 8
            public enuRabattkennzeichen Rabattkennzeichen_2
            {
                // Fields 8 to 12 have getters only, so on a record built with the parameterless
                // constructor they stay empty and the discount converters return Unkekannt.
                get { return CRabattkennzeichen(RecordPart(marrFields, 8)); }
            }

            // 9
            public object RabattMulti_2
            {
                get { return RecordPart(marrFields, 9); }
            }

            // 10
            public enuRabattkennzeichen Rabattkennzeichen_3
            {
                get { return CRabattkennzeichen(RecordPart(marrFields, 10)); }
            }

            // 11
            public object RabattMulti_3
            {
                get { return RecordPart(marrFields, 11); }
            }

            // 12
            public object DatumFuerPreisaenderung
            {
                get { return RecordPart(marrFields, 12); }
            }
        }

        /// <summary>
        /// Warengruppen
        /// </summary>
        public class RecordTypeS : DatanormRecords
        {
            /// <summary>
            /// neues "leeres" S-Record anlegen
            /// </summary>
            public RecordTypeS()
            {
                // The type letter plus three semicolons gives slots 0 to 3, matching the three
                // setters below.
                string test = "S;;;";
                SplitAndCheckRecord(test, test.Substring(0, 1));
            }

            /// <summary>
            /// neues S-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeS(string record)
            {
                SplitAndCheckRecord(record, "S");
            }

            // 1
            public object Hauptwarengruppe
            {
                get { return RecordPart(marrFields, 1); }
                set { marrFields[1] = value.ToString(); }
            }

            // 2
            public object Warengruppe
            {
                get { return RecordPart(marrFields, 2); }
                set { marrFields[2] = value.ToString(); }
            }

            // 3
            public object Bezeichnung
            {
                get { return RecordPart(marrFields, 3); }
                set { marrFields[3] = value.ToString(); }
            }
        }

        /// <summary>
        /// Rabatt- und Multigruppen
        /// </summary>
        public class RecordTypeR : DatanormRecords
        {
            /// <summary>
            /// neues "leeres" R-Record anlegen
            /// </summary>
            public RecordTypeR()
            {
                // The type letter plus four semicolons gives slots 0 to 4;
                // Rabattgruppenbezeichnung writes the last of them.
                string test = "R;;;;";
                SplitAndCheckRecord(test, test.Substring(0, 1));
            }

            /// <summary>
            /// neues R-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeR(string record)
            {
                SplitAndCheckRecord(record, "R");
            }

            // 1
            public object Rabattgruppe
            {
                get { return RecordPart(marrFields, 1); }
                set { marrFields[1] = value.ToString(); }
            }

            // 2
            public enuRabattkennzeichen Rabattkennzeichen
            {
                get { return CRabattkennzeichen(RecordPart(marrFields, 2)); }
            }

            // 2
            public object RabattkennzeichenAsObject
            {
                // Writes the raw text of field 2; the Rabattkennzeichen property above re-reads it
                // through CRabattkennzeichen, so "2" reads back as Multi.
                get { return RecordPart(marrFields, 2); }
                set { marrFields[2] = value.ToString(); }
            }

            // 3
            public object RabattMultiZuschlag
            {
                get { return RecordPart(marrFields, 3); }
                set { marrFields[3] = value.ToString(); }
            }

            /// <summary>
            /// Field 4, the last slot of the R template.
            /// </summary>
            public object Rabattgruppenbezeichnung
            {
                get { return RecordPart(marrFields, 4); }
                set { marrFields[4] = value.ToString(); }
            }
        }

        /// <summary>
        /// Kurztext
        /// Verwendung für Zeilen 21 - 40 der Artikelkurzbeschreibung
        /// </summary>
        public class RecordTypeT : DatanormRecords
        {
            /// <summary>
            /// neues T-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeT(string record)
            {
                // Read-only view of a parsed T line; fields 1 to 5 are exposed as raw objects.
                SplitAndCheckRecord(record, "T");
            }

            // 1
            public object Verarbeitungsmerker
            {
                get { return RecordPart(marrFields, 1); }
            }

            // 2
            public object TextNr
            {
                get { return RecordPart(marrFields, 2); }
            }

            public object ZeilenNr
            {
                get { return RecordPart(marrFields, 3); }
            }

            public object Unterkennzeichen
            {
                get { return RecordPart(marrFields, 4); }
            }

            public object Textzeile
            {
                get { return RecordPart(marrFields, 5); }
            }
        }

        /// <summary>
        /// Zusätzliche Preisangaben
        /// sowie Rohstoffangaben
        /// </summary>
        public class RecordTypeZ : DatanormRecords
        {
            /// <summary>
            /// neues Z-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeZ(string record)
            {
                // Fields 5 to 15 of a Z line have several alternative meanings, exposed as
                // properties that share indices and differ only by the suffix _B1, _B2 or _B3.
                // Nothing in the class picks one group, so reading a group that does not fit the
                // line returns another group's data without any error.
                SplitAndCheckRecord(record, "Z");
            }

            public object Verarbeitungskennzeichen
            {
                get { return RecordPart(marrFields, 1); }
            }

            public object ArtikelNr
            {
                get { return RecordPart(marrFields, 2); }
            }

            // Lfd. Nr.
            public object SatzNr
            {
                get { return RecordPart(marrFields, 3); }
            }

            public enuBearbeitungsmerker Bearbeitungsmerker
            {
                // Field 4 holds the code that a caller can check before deciding which suffixed
                // group to read.
                get { return CBearbeitungsmerker(RecordPart(marrFields, 4)); }
            }

            public object BearbeitungsmerkerAsObject
            {
                get { return RecordPart(marrFields, 4); }
            }

            /// <summary>
            /// Field 5 is exposed twice, here and as Rohstoffmerker_B2_B3.
            /// </summary>
            public object Artikelererweiterung_B1
            {
                get { return RecordPart(marrFields, 5); }
            }

            public object Rohstoffmerker_B2_B3
            {
                get { return RecordPart(marrFields, 5); }
            }

            public object Artikelanzeigetext_B1
            {
                get { return RecordPart(marrFields, 6); }
            }

            /// <summary>
            /// Field 6 is read three ways: as Artikelanzeigetext_B1, as Zuschlagart_B2 through
            /// CZuschlagart and as Preiskennzeichen_B3 through CPreiskennzeichen. The same text "1"
            /// therefore reads as Staffelpreis in one and as ListenpreisOhneMwst in the other.
            /// </summary>
            public object Zuschlagart_B2_AsObject
            {
                get { return RecordPart(marrFields, 6); }
            }
            public enuZuschlagart Zuschlagart_B2
            {
                get { return CZuschlagart(RecordPart(marrFields, 6)); }
            }

            /// <summary>
            /// Field 7 also backs ZuAbschlagskennzeichen_B2 and Preiseinheit_B3.
            /// </summary>
            public object Zuschlagart_B1_AsObject
            {
                get { return RecordPart(marrFields, 7); }
            }
            public enuZuschlagart Zuschlagart_B1
            {
                get { return CZuschlagart(RecordPart(marrFields, 7)); }
            }

            /// <summary>
            /// Field 8 also backs Preiskennzeichen_B2 and Bezugspreisbasis_B3.
            /// </summary>
            public object ZuAbschlagskennzeichen_B1
            {
                get { return RecordPart(marrFields, 8); }
            }

            public object ZuAbschlagskennzeichen_B2
            {
                get { return RecordPart(marrFields, 7); }
            }

            /// <summary>
            /// Field 9 also backs Preiseinheit_B2 and Umrechnungsfaktor_B3.
            /// </summary>
            public object Preiskennzeichen_B1_AsObject
            {
                get { return RecordPart(marrFields, 9); }
            }
            public enuPreiskennzeichen Preiskennzeichen_B1
            {
                get { return CPreiskennzeichen(RecordPart(marrFields, 9)); }
            }


            public object Preiskennzeichen_B2_AsObject
            {
                get { return RecordPart(marrFields, 8); }
            }
            public enuPreiskennzeichen Preiskennzeichen_B2
            {
                get { return CPreiskennzeichen(RecordPart(marrFields, 8)); }
            }


            public object Preiskennzeichen_B3_AsObject
            {
                get { return RecordPart(marrFields, 6); }
            }
            public enuPreiskennzeichen Preiskennzeichen_B3
            {
                get { return CPreiskennzeichen(RecordPart(marrFields, 6)); }
            }

            /// <summary>
            /// Field 10 also backs PreisOderProzent_B2 and Gewichtsanteil_B3.
            /// </summary>
            public object Preiseinheit_B1
            {
                get { return RecordPart(marrFields, 10); }
            }

            public object Preiseinheit_B2
            {
                get { return RecordPart(marrFields, 9); }
            }

            public object Preiseinheit_B3
            {
                get { return RecordPart(marrFields, 7); }
            }

            public object Bezugspreisbasis_B3
            {
                get { return RecordPart(marrFields, 8); }
            }

            /// <summary>
            /// Field 11 also backs VonPreis_B2 and Umrechnungsfaktor2_B3.
            /// </summary>
            public object PreisOderProzent_B1
            {
                get { return RecordPart(marrFields, 11); }
            }

            public object PreisOderProzent_B2
            {
                get { return RecordPart(marrFields, 10); }
            }

            public object VonPreis_B2
            {
                get { return RecordPart(marrFields, 11); }
            }

            /// <summary>
            /// Field 12 also backs Abschlussmerker_B1.
            /// </summary>
            public object BisPreis_B2
            {
                get { return RecordPart(marrFields, 12); }
            }

            public object Abschlussmerker_B1
            {
                get { return RecordPart(marrFields, 12); }
            }

            /// <summary>
            /// Field 13 also backs Basismerker_B1.
            /// </summary>
            public object Umrechnungsfaktor_B2
            {
                get { return RecordPart(marrFields, 13); }
            }

            public object Umrechnungsfaktor_B3
            {
                get { return RecordPart(marrFields, 9); }
            }

            /// <summary>
            /// Field 14 also backs VonBasis_B1; field 15 is shared in the same way by
            /// Umrechnungsfaktor2_B2 and BisBasis_B1.
            /// </summary>
            public object Gewichtsanteil_B2
            {
                get { return RecordPart(marrFields, 14); }
            }

            public object Gewichtsanteil_B3
            {
                get { return RecordPart(marrFields, 10); }
            }

            public object Umrechnungsfaktor2_B2
            {
                get { return RecordPart(marrFields, 15); }
            }

            public object Umrechnungsfaktor2_B3
            {
                get { return RecordPart(marrFields, 11); }
            }

            public object Basismerker_B1
            {
                get { return RecordPart(marrFields, 13); }
            }

            public object VonBasis_B1
            {
                get { return RecordPart(marrFields, 14); }
            }

            public object BisBasis_B1
            {
                get { return RecordPart(marrFields, 15); }
            }
        }

        /// <summary>
        /// Datenvereinbarung
        /// Verwendung: Kennzeichnung des jeweiligen Datenbestandes in Bezug
        /// auf den Index-Stand
        /// </summary>
        public class RecordTypeV : DatanormRecords
        {
            /// <summary>
            /// neues "leeres" V-Record anlegen
            /// </summary>
            public RecordTypeV()
            {
                // Field 1 is fixed to "050" here, and Versionskennung has no setter, so this
                // template is the only place a new V record gets that value.
                string test = "V;050;;;;;;;;;;;;;";
                // Unlike the other templates, the expected type letter is passed as a literal
                // rather than taken from the template string.
                SplitAndCheckRecord(test, "V");
            }
            /// <summary>
            /// neues V-Record anlegen und mit daten füllen
            /// </summary>
            public RecordTypeV(string record)
            {
                SplitAndCheckRecord(record, "V");
            }

            // V1
            public object Versionskennung
            {
                get
                {
                    return RecordPart(marrFields, 1);
                }
            }

            // V2
            public object Datenkennzeichen
            {
                get
                {
                    return RecordPart(marrFields, 2);
                }
                // Setters from field 2 to field 14 overwrite the slot with the text of the value;
                // field 1 can only come from the parsed line or the template.
                set { marrFields[2] = value.ToString(); }
            }

            // V3
            public DateTime DatumErstellung
            {
                // Parsed the same way as RecordTypeB.Auslaufdatum: eight leading digits, and
                // DateTime.MinValue on any failure.
                get
                {
                    try
                    {
                        int jahr = Convert.ToInt32(marrFields[3].Substring(0, 4));
                        int monat = Convert.ToInt32(marrFields[3].Substring(4, 2));
                        int tag = Convert.ToInt32(marrFields[3].Substring(6, 2));

                        return new DateTime(jahr, monat, tag);
                    }
                    catch
                    {
                        return new DateTime();
                    }
                }
                set
                {
                    // Zero-pads each part, so a year of 5 becomes "0005" and the field always gets
                    // eight digits. The time of day is dropped, so reading back gives the same
                    // date at midnight, and DateTime.MinValue round-trips as itself.
                    marrFields[3] = value.Year.ToString("0000") + value.Month.ToString("00") + value.Day.ToString("00");
                }
            }

            // V4
            public object Waehrungskennzeichen
            {
                // Fields 4 to 14 are plain text slots written with value.ToString(), so assigning
                // null throws in the setter.
                get { return RecordPart(marrFields, 4); }
                set { marrFields[4] = value.ToString(); }
            }

            // V5
            public object Dateninhaltsbeschreibung
            {
                get { return RecordPart(marrFields, 5); }
                set { marrFields[5] = value.ToString(); }
            }

            // V6
            public object CopyrightMitteilung
            {
                get { return RecordPart(marrFields, 6); }
                set { marrFields[6] = value.ToString(); }
            }

            // V7
            public object KuerzelDatenersteller
            {
                get { return RecordPart(marrFields, 7); }
                set { marrFields[7] = value.ToString(); }
            }

            // V8
            public object AnschriftZeile1
            {
                get { return RecordPart(marrFields, 8); }
                set { marrFields[8] = value.ToString(); }
            }

            // V9
            public object AnschriftZeile2
            {
                get { return RecordPart(marrFields, 9); }
                set { marrFields[9] = value.ToString(); }
            }

            // V10
            public object AnschriftZeile3
            {
                get { return RecordPart(marrFields, 10); }
                set { marrFields[10] = value.ToString(); }
            }

            // 11
            public object AnschriftStrasse
            {
                get { return RecordPart(marrFields, 11); }
                set { marrFields[11] = value.ToString(); }
            }

            // V12
            public object AnschriftKurzzeichenLand
            {
                get { return RecordPart(marrFields, 12); }
                set { marrFields[12] = value.ToString(); }
            }
            // V13
            public object AnschriftPLZ
            {
                get { return RecordPart(marrFields, 13); }
                set { marrFields[13] = value.ToString(); }
            }
            // V14
            public object AnschriftOrt
            {
                get { return RecordPart(marrFields, 14); }
                set { marrFields[14] = value.ToString(); }
            }
        }
        #endregion

        #region "Enumeration"

        /// <summary>
        /// Each enum uses -1 for its fallback member, which differs from every code the converters
        /// can map.
        /// </summary>
        public enum enuBearbeitungsmerker
        {
            Unbekannt = -1,
            Staffelpreissatz = 1,
            RohstoffZuAbschlagssatz_2 = 2,
            RohstoffZuAbschlagssatz_3 = 3
        }

        public enum enuZuschlagart
        {
            Unbekannt = -1,
            Staffelpreis = 1,
            ZuAbschlagsbetrag = 2,
            ZuAbschlagsProzent = 3
        }

        public enum enuLeistungssatz
        {
            Unbekannt = -1,
            WST1 = 1,
            WST2 = 2,
            Sachmerkmal = 3,
            Arbeitszeit = 4,
            Leistungsarbeitszeit = 5,
            Fliesen = 6,
            GefahrengutGGVS = 7,
            GefahrengutVBF = 8,
            ZollWarennummer = 9
        }

        /// <summary>
        /// The numbering jumps from 4 to 9, matching the codes CPreiskennzeichen accepts.
        /// </summary>
        public enum enuPreiskennzeichen
        {
            Unbekannt = -1,
            ListenpreisOhneMwst = 1,
            NettopreisOhneMwst = 2,
            Streckenpreis = 3,
            EmpfohlenerVerkaufspreis = 4,
            PreisAufAnfrage = 9
        }

        /// <summary>
        /// The fallback member is named Unkekannt here and in enuTextkennzeichen, not Unbekannt,
        /// which matters to code that compares by name.
        /// </summary>
        public enum enuRabattkennzeichen
        {
            Unkekannt = -1,
            Rabatt = 1,
            Multi = 2,
            Teuerungszuschlag = 3,
        }

        /// <summary>
        /// This is the only enum that uses 0 for a real code, so a default value is
        /// Kurztext1_Kurztext2 and not the fallback.
        /// </summary>
        public enum enuTextkennzeichen
        {
            Unkekannt = -1,
            Kurztext1_Kurztext2 = 0,
            Langtext_Kurztext2 = 1,
            Kurztext1_Dimensionstext = 2,
            Langtext_Dimensionstext = 3,
            Kurztext1_Kurztext2_Langtext = 4,
            Kurztext1_Kurztext2_Dimensionstext = 5,
            Kurztext1_Kurztext2_Langtext_Dimensionstext = 6
        }

        #endregion

    }
}
