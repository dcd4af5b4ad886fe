using System;
using System.Collections.Generic;
using System.Linq;
using Tesseract;
using System.Drawing;
using System.IO;
using ZallaFen;


namespace MelroLix
{
	/// <summary>
	/// Helper class for character recognition with Tesseract
	/// </summary>
	public class TesseractHelper
	{
		#region private variables
		private TesseractEngine _engine;
		private EngineMode _engineMode;
		private PageSegMode _pageSegMode = PageSegMode.Auto;
		private string _language = "deu";
		private bool _isInitialised = false;
		private string _initError = "";
		/// <summary>
		/// Copied from the static field when the instance is created, so later changes to
		/// DefaultDataPath affect only new instances.
		/// </summary>
		private string _defaultDataPath = DefaultDataPath;
		#endregion

		public static string DefaultDataPath = "./tessdata";

		#region constructors
		/// <summary>
		/// Standard Konstruktor
		/// </summary>
		public TesseractHelper()
		{
			this.InitHelper();
		}

		/// <summary>
		/// Standard Konstruktor
		/// </summary>
		public TesseractHelper(bool useEngine)
		{
			// With false no engine is created; _engine stays null and the processing methods
			// return empty results or false.
			if (useEngine)
			{
				this.InitHelper();
			}
		}

		/// <summary>
		/// Konstruktor mit gewünschter Sprache
		/// </summary>
		/// <param name="language">Sprache</param>
		public TesseractHelper(string language)
		{
			_language = language;
			this.InitHelper();
		}

		/// <summary>
		/// Konstruktor mit gewünschter Sprache
		/// </summary>
		/// <param name="language">Sprache</param>
		public TesseractHelper(string language, string dataPath)
		{
			_language = language;
			_defaultDataPath = dataPath;
			this.InitHelper();
		}

		/// <summary>
		/// Konstruktor mit gewünschter Sprache
		/// </summary>
		/// <param name="language">Sprache</param>
		public TesseractHelper(string language, string dataPath, EngineMode eMode)
		{
			_language = language;
			_defaultDataPath = dataPath;
			_engineMode = eMode;
			this.InitHelper();
		}

		/// <summary>
		/// Konstruktor mit gewünschter Sprache
		/// </summary>
		/// <param name="language">Sprache</param>
		public TesseractHelper(string language, string dataPath, EngineMode eMode, PageSegMode pMode)
		{
			_language = language;
			_defaultDataPath = dataPath;
			_engineMode = eMode;
			_pageSegMode = pMode;
			this.InitHelper();
		}

		#endregion

		#region properties
		public TesseractEngine Engine
		{
			get { return _engine; }
			set { _engine = value; }
		}

		public EngineMode EngineMode {
			get { return _engineMode; }
			set { _engineMode = value; }
		}

		public PageSegMode PageSegMode {
			get { return _pageSegMode; }
			set { _pageSegMode = value; }
		}

		/// <summary>
		/// Gibt die für    die Texterkennung eingestellte Sprache zurück bzw.
		/// setzt die neue gewünschte Sprache
		/// </summary>
		public string Language
		{
			get { return _language; }
			set
			{
				// The new language is stored only if a new engine can be built for it; on failure
				// the old value is kept, but _engine may already have been replaced or left as
				// before.
				if ((value != _language) && (this.InitEngine(DataPath, value)))
				{
					_language = value;
				}
			}
		}

		public string DataPath
		{
			get { return _defaultDataPath; }
			// Setting this does not rebuild the engine; it takes effect at the next language
			// change or in the PDF renderer.
			set { _defaultDataPath = value; }
		}

		/// <summary>
		/// Gibt zurück, ob beim Initialisieren von TesseractEngine ein
		/// Fehler aufgetreten ist.
		/// </summary>
		public bool IsInitialised
		{
			get { return _isInitialised; }
		}

		/// <summary>
		/// Liefert die Fehlermeldung, wenn
		/// IsInitialised nicht TRUE ist.
		/// </summary>
		public string InitialisationError
		{
			get { return _initError; }
		}

		/// <summary>
		/// Shared caption for wait forms and error dialogs, for example "OCR Texterkennung 1.2.3".
		/// </summary>
		private string GetMessageCaption {
			get {
				return String.Format("OCR Texterkennung {0}", AssemblyInfoHelper.AssemblyVersion);
			}
		}
		#endregion

		#region Init
		/// <summary>
		/// Initialisiert die TesseractEngine und speichert das Engine-Objekt
		/// in der Klassenvariablen _engine
		/// </summary>
		private void InitHelper()
		{
			_isInitialised = this.InitEngine(_defaultDataPath, _language);
		}

		/// <summary>
		/// Standard Funktion zum Initialisieren der TesseractEngine
		/// </summary>
		private bool InitEngine(string sDataPath, string sLanguage)
		{
			// Reset on every attempt so InitialisationError always describes the latest call.
			_initError = "";
			bool bResult = false;
			if (Directory.Exists(sDataPath))
			{
				try
				{
					// The previous engine is overwritten here without being disposed.
					_engine = new TesseractEngine(sDataPath, sLanguage, _engineMode);
					bResult = true;
				}
				catch (Exception ex)
				{
					_initError = ex.Message;
					// Handling mode Throw rethrows, so construction or a language change ends in
					// an exception here and bResult stays false.
					AssemblyInfoHelper.HandleException(ex, ExHandler.enuExHandling.ThrowException, GetMessageCaption, true);
				}
			}
			else {
				// A missing folder is reported only through InitialisationError, without an
				// exception.
				_initError = "DefaultPath (" + sDataPath + ") not found.";
			}
			return bResult;
		}
		#endregion

		#region public methods
		/// <summary>
		/// Tesseract Engine freigeben
		/// </summary>
		public void Dispose()
		{
			if (_engine != null)
			{
				_engine.Dispose();
			}
		}

		/// <summary>
		/// Nimmt ein Bitmap in Empfang und erstellt daraus ein
		/// TesseractBitmap, das dann den Erkennungseinstellungen
		/// entsprechend verarbeitet wird.
		/// </summary>
		/// <param name="image">Bitmap</param>
		/// <returns>String mit der gefundenen Zeichenkette.</returns>
		public string ProcessImage(Bitmap image, ExHandler.enuExHandling onEx)
		{
			return ProcessImage(image, false, onEx);
		}

		/// <summary>
		/// Nimmt ein Bitmap in Empfang und erstellt daraus ein
		/// TesseractBitmap, das dann den Erkennungseinstellungen
		/// entsprechend verarbeitet wird.
		/// </summary>
		/// <param name="image">Bitmap</param>
		/// <param name="showWaitForm">anzeigen WaitWindow ja/nein</param>
		/// <returns>String mit der gefundenen Zeichenkette.</returns>
		public string ProcessImage(Bitmap image, bool showWaitForm, ExHandler.enuExHandling onEx)
		{
			if (showWaitForm)
			{
				WaitForm.ShowWaitForm(GetMessageCaption, "Texterkennung läuft ...");
			}
			string sResult = "";

			try
			{
				if (_engine != null)
				{
					// Recognition runs on a copy, so the caller's bitmap is neither changed nor
					// disposed.
					using (Bitmap tessBitmap = new Bitmap(image))
					{
						using (var page = _engine.Process(tessBitmap, _pageSegMode))
						{
							sResult = page.GetText();
						}
					}

				}
			}
			catch (Exception ex)
			{
				// The form is closed before the handler runs, because the Throw mode would
				// otherwise leave it open.
				if (showWaitForm) {
					WaitForm.CloseForm();
				}
				AssemblyInfoHelper.HandleException(ex, onEx, GetMessageCaption, true);
			}
			// Runs on the success path as well as after a suppressed error, so the form is closed
			// a second time after a handled exception.
			if (showWaitForm)
			{
				WaitForm.CloseForm();
			}
			return sResult;
		}

		/// <summary>
		/// Nimmt mehrere Bitmaps in Empfang und erstellt daraus
		/// TesseractBitmaps, die dann den Erkennungseinstellungen
		/// entsprechend verarbeitet werden. Liefert eine Liste
		/// mit allen gefundenen Text-Elementen.
		/// </summary>
		/// <param name="images">Liste mit Bitmaps</param>
		/// <returns>Liste mit gefundenen Zeichenketten.</returns>
		public List<string> ProcessImages(List<Bitmap> images, ExHandler.enuExHandling onEx)
		{
			// Batch processing shows a progress form by default, unlike the single image overload.
			return ProcessImages(images, true, onEx);
		}

		/// <summary>
		/// Nimmt mehrere Bitmaps in Empfang und erstellt daraus
		/// TesseractBitmaps, die dann den Erkennungseinstellungen
		/// entsprechend verarbeitet werden. Liefert eine Liste
		/// mit allen gefundenen Text-Elementen.
		/// </summary>
		/// <param name="images">Liste mit Bitmaps</param>
		/// <param name="showWaitForm">true = Fortschrittsanzeige, false = keine Fortschrittsanzeige</param>
		/// <returns>Liste mit gefundenen Zeichenketten.</returns>
		public List<string> ProcessImages(List<Bitmap> images, bool showWaitForm, ExHandler.enuExHandling onEx)
		{
			List<string> result = new List<string>();
			int count = images.Count;
			ProgressForm proc = null;
			if (showWaitForm)
			{
				proc = new ProgressForm(GetMessageCaption, "Texterkennung läuft ...", count);
				proc.Show();
			}
			// Each image is processed without its own wait form, so only the progress form is
			// visible; one entry is added per image, an empty string on failure.
			for (int i = 0; i < images.Count; i++)
			{
				if (showWaitForm) {
					proc.StepAndStatus("Bild " + (i + 1).ToString() + " von " + count.ToString());
				}
				result.Add(ProcessImage(images[i], onEx));
			}
			if (showWaitForm)
			{
				proc.CloseAndDispose();
			}
			return result;
		}

		public bool GenerateReadablePDF(string sFilePath, string sTitle, List<System.Drawing.Image> images, ExHandler.enuExHandling onEx, bool bTextOnly = false)
		{
			bool bResult = false;
			// Nothing is written without a target path; otherwise false is returned with no
			// message.
			if (!String.IsNullOrWhiteSpace(sFilePath))
			{
				WaitForm.ShowWaitForm(GetMessageCaption, "Schreibe Text in PDF Datei ...");
				try
				{
					if (_engine != null)
					{
						// The renderer appends the extension itself, so "scan.pdf" is passed on as
						// "scan".
						if (sFilePath.ToLower().EndsWith(".pdf"))
						{
							sFilePath = sFilePath.Substring(0, sFilePath.Length - 4);
						}
						using (IResultRenderer pdfRenderer = ResultRenderer.CreatePdfRenderer(sFilePath, this.DataPath, bTextOnly))
						{
							pdfRenderer.BeginDocument(sTitle);
							for (int i =0; i < images.Count; i++)
							{
								// After the first page, processing continues only while every
								// earlier image loaded and its AddPage succeeded; a failed or
								// unloadable image stops the pages that follow.
								if ((bResult) || (i == 0 ))
								{
									// A load failure is ignored here and counts as a failed page.
									Pix pix = LoadFromStream(images[i], ExHandler.enuExHandling.IgnoreException);
									if (pix != null)
									{
										using (Page imagePage = _engine.Process(pix, i.ToString()))
										{
											bResult = pdfRenderer.AddPage(imagePage);
										}
									}
									else
									{
										bResult = false;
									}
								}
							}
						}
					}
					// Success is reported only when the engine exists and every page was added.
					bResult = bResult && (_engine != null);
				}
				catch (Exception ex)
				{
					WaitForm.CloseForm();
					AssemblyInfoHelper.HandleException(ex, onEx, GetMessageCaption, true);
				}
				WaitForm.CloseForm();
			}
			return bResult;
		}
		#endregion

		#region private methods
		private Pix LoadFromStream(System.Drawing.Image img, ExHandler.enuExHandling onEx)
		{
			Pix result = null;
			try
			{
				// The image is converted to TIFF in memory because Pix is loaded from TIFF bytes;
				// the cast assumes the helper returns a MemoryStream.
				result = Pix.LoadTiffFromMemory(((MemoryStream)GraphicsHelper.ImageToStream(img, System.Drawing.Imaging.ImageFormat.Tiff)).ToArray());
			}
			catch(Exception ex)
			{
				AssemblyInfoHelper.HandleException(ex, onEx, GetMessageCaption, true);
			}
			return result;
		}
		#endregion
	}
}
