// Stand-in for Outlook Redemption (a COM library, not served here): the RDO interfaces that
// 012's RedemptionLib.cs declares members with. Nothing implements them here: without Outlook
// and Redemption no session can be had.
namespace Redemption
{
    public interface RDOStores { }
    public interface RDOFolder { }
    public interface RDOMail { }
    public interface RDOAccounts { }

    public enum rdoDefaultFolders { }
}
