/*
 * Log severity levels, CRITICAL 0 through VERBOSE 4, and log destinations.
 */
namespace ZallaFen
{
	public enum LEVEL { CRITICAL, ERROR, WARNING, INFO, VERBOSE };
	public enum LOGTO { FILE, CONSOLE, DISABLE };
}
