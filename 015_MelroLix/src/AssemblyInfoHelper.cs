/*
 * Reports the executing assembly's version as a three-part string, and acts on a caught exception
 * by the chosen handling mode: rethrow it, show it at simple or advanced detail, or ignore it.
 */
using System;
using ZallaFen;

namespace MelroLix
{
	#region AssemblyInformation class
	public static class AssemblyInfoHelper
	{
		public static string AssemblyVersion
		{
			get
			{
				try
				{
					Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
					return v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString();
				}
				catch
				{
					return "?.?.?";
				}
			}
		}

		/// <summary>
		/// es wird das ex-Objekt gelöscht (nach Exception Handling)
		/// </summary>
		/// <param name="ex">Exceptionobjekt</param>
		public static void HandleException(System.Exception ex, ExHandler.enuExHandling handling, string title, bool mbAdvancedMessages)
		{
			if (ex != null)
			{
				switch (handling)
				{
					case ExHandler.enuExHandling.ThrowException:
						// Only the message is carried over, so the original exception type and
						// stack trace are lost.
						throw new System.Exception(ex.Message);
					case ExHandler.enuExHandling.ShowErrorMessage:
					// ShowWhenOK is shown exactly like ShowErrorMessage.
					case ExHandler.enuExHandling.ShowWhenOK:
						if (mbAdvancedMessages)
						{
							ExHandlerFunctions.ShowException(ex, title, ExHandler.enuMessageLevel.Advanced);
						}
						else
						{
							ExHandlerFunctions.ShowException(ex, title, ExHandler.enuMessageLevel.Simple);
						}
						break;
					case ExHandler.enuExHandling.IgnoreException:
						break;
				}
				ex = null;
			}
		}

	}
	#endregion
}
