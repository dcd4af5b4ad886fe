using System;
using System.Data;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Net;
using System.Globalization;

namespace ZallaFen
{
	/// <summary>
	/// Klasse zum Abfruen der aktuellen Metallpreise ber das Internet. Die Daten werden vom
	/// London Metal Exchange geliefert. Der Preis ist immer in $ und gilt eine Tonne des Metalles.
	/// </summary>
	public class MetalOnline:IDisposable
	{
		#region Klasse Metals
		/// <summary>
		/// Klasse <see cref="MetalOnline.Metals" />
		/// </summary>
		public class Metals
		{
			private string _Metallname;
			private double _Preis;

			/// <summary>
			/// public Konstruktor
			/// </summary>
			/// <param name="Metallname"></param>
			/// <param name="Preis"></param>
			public Metals(string Metallname, double Preis)
			{
				_Metallname = Metallname;
				_Preis = Preis;
			}

			/// <summary>
			/// Property Metallname.
			/// </summary>
			/// <value>gibt den Namen des String zurck</value>
			public string Metallname
			{
				get
				{
					return _Metallname;
				}
			}
			/// <summary>
			/// Property Preis.
			/// </summary>
			/// <value>gibt den Preis einer Tonne des Metalles zurck</value>
			public double Preis
			{
				get
				{
					return _Preis;
				}
			}

			/// <summary>
			/// Property PreisProKG.
			/// </summary>
			/// <value>gibt den Preis eines KG des Metalles in $ zurck</value>
			public double PreisProKG
			{
				// Divides by 1000, so 2500 per tonne gives 2.5.
				get
				{
					return (_Preis / 1000);
				}
			}
		}
		#endregion

		#region members
		private XmlDocument _doc = null;
		private List<Metals> _lstMetals = null;
		private Encoding _enc = System.Text.Encoding.UTF8;
		private DateTime _Date = DateTime.MinValue;
		#endregion

		#region public functions

		/// <summary>
		/// public Konstruktor
		/// </summary>
		/// <param name="date">Das Datum, fuer das die Metallwerte geholt werden sollen</param>
		public MetalOnline(DateTime date)
		{
			// geben wir am WE einen Samstag oder einen Sonntag ein, dann holen wir uns eben den letzten Freitag!
			_Date = DateTimeUtilities.PreviousWorkDay(date);
			this.Init();
			this.FillList();
		}

		/// <summary>
		/// Metode <see cref="ZallaFen.MetalOnline.Init" />
		/// </summary>
		private void Init()
		{
			string url = this.GetURL();
			RoutinesWin32.PrepareWebClientForSSL();
			WebClient client = new WebClient();
			string sResult = "";
			try
			{
				byte[] ba = client.DownloadData(url);
				sResult = _enc.GetString(ba);
				if (!sResult.Contains("Aluminium"))
				{
					for (int i = 0; i < 5; i++)
					{
						_Date = _Date.AddDays(-1);
						url = this.GetURL();
						ba = client.DownloadData(url);
						sResult = _enc.GetString(ba);
						if (sResult.Contains("Aluminium"))
						{
							break;
						}
					}
				}
				_doc = new XmlDocument();
				// No resolver, so DTDs or external entities in the downloaded file are not
				// fetched.
				_doc.XmlResolver = null;
				_doc.LoadXml(sResult);
				client.Dispose();
			}
			catch (System.Net.WebException)
			{
				// raises exceptions if you ain't connected to the internet
			}
			catch (Exception )
			{
				// raises exceptions if you ain't connected to the internet
			}
		}

		/// <summary>
		/// Property Datum
		/// </summary>
		/// <value>gibt das verwendete Datum zurck</value>
		public DateTime UsedDate
		{
			get
			{
				return _Date;
			}
		}

		public List<Metals> Metallliste
		{
			get
			{
				return _lstMetals;
			}
		}

		/// <summary>
		/// Metode <see cref="MetalOnline.GetMetallliste" />
		/// </summary>
		public DataTable GetMetallliste()
		{
			// Datatable erzeugen (Wird ein Datasource einer CombiBox sein)
			DataTable dt = new DataTable("Metallliste");
			DataRow dr;
			// Schritt 1: DataColumns erzeugen
			DataColumn dc = new DataColumn("Name", Type.GetType("System.String"));
			dt.Columns.Add(dc);
			dc = new DataColumn("Preis", Type.GetType("System.Double"));
			dt.Columns.Add(dc);
			dc = new DataColumn("PreisProKG", Type.GetType("System.Double"));
			dt.Columns.Add(dc);
			foreach (Metals m in _lstMetals)
			{
				dr = dt.NewRow();
				dr["Name"] = m.Metallname;
				dr["Preis"] = m.Preis;
				// Uses the same divide-by-1000 as Metals.PreisProKG; keep the two in step.
				dr["PreisProKG"] = m.Preis / 1000;
				dt.Rows.Add(dr);
			}
			return dt;
		}
		#endregion
		#region private Functions

		/// <summary>
		/// Metode <see cref="MetalOnline.FillList" />
		/// </summary>
		private void FillList()
		{
			_lstMetals = new List<Metals>();
			_lstMetals.Clear();
			Metals metall = null;
			string name = "";
			double preis = 0;
			XmlNodeList nl = this.NodeList("metallpreise");
			if (ListCount(nl) > 0)
			{
				XmlNode node = nl.Item(nl.Count - 1);
				XmlNodeList lstMetalle = node.ChildNodes;
				foreach (XmlNode n1 in lstMetalle)
				{
					if (n1.Name == "metall")
					{
						if (n1.Attributes.Count > 0)
						{
							// name and preis keep values from the previous metal when an element
							// lacks them, so a metal without a price inherits the prior one.
							name = n1.Attributes.GetNamedItem("name").Value;
						}
						if (n1.ChildNodes.Count > 0)
						{
							for (int i = 0; i < n1.ChildNodes.Count; i++)
							{
								if (n1.ChildNodes[i].Name == "preis")
								{
									// The value uses a dot as decimal separator and is parsed
									// with the invariant culture, independent of the current culture.
									preis = Convert.ToDouble(n1.ChildNodes[i].InnerText, CultureInfo.InvariantCulture);
								}
							}
						}
						metall = new Metals(name, preis);
						_lstMetals.Add(metall);
					}
				}
			}
		}

		/// <summary>
		/// Metode <see cref="MetalOnline.GetURL" />
		/// </summary>
		private string GetURL()
		{
			// Month and day are not zero-padded, e.g. 2/3 of a year gives
			// ".../2/3/metallpreise.xml".
			return "http://lme.gefi.at/daily/" + _Date.Year.ToString() + "/" + _Date.Month.ToString() + "/" + _Date.Day + "/metallpreise.xml";
		}

		/// <summary>
		/// Metode <see cref="MetalOnline.NodeList" />
		/// </summary>
		private XmlNodeList NodeList(string sSearchName)
		{
			try
			{
				XmlNodeList ret = null;
				if (_doc != null)
				{
					if (sSearchName == "")
					{
						ret = _doc.GetElementsByTagName("*");
					}
					else
					{
						ret = _doc.GetElementsByTagName(sSearchName);
					}
				}
				return ret;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Metode <see cref="MetalOnline.ListCount" />
		/// </summary>
		private int ListCount(XmlNodeList list)
		{
			if (list != null)
			{
				return list.Count;
			}
			return 0;
		}
		#endregion

		#region IDispose
		/// <summary>
		/// Metode <see cref="MetalOnline.Dispose" />
		/// </summary>
		public void Dispose()
		{
			if (_doc != null)
			{
				_doc = null;
			}
		}
		#endregion
	}
}
