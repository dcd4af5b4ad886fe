// Stand-in for Outlook Redemption (a COM library, not served here): the RDO interfaces that
// 012's RedemptionLib.cs declares members with. Nothing implements them here: without Outlook
// and Redemption no session can be had.
namespace Redemption
{
    public interface RDOStores { }
    public interface RDOFolder { }
    public interface RDOMail { }
    public interface RDOAccounts { }

    public enum rdoDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderJournal = 11,
        olFolderNotes = 12,
        olFolderTasks = 13,
        olFolderDrafts = 16,
    }
}
