namespace SolriRel.Tools
{
    /// <summary>
    /// The command MainActivity runs at the next start, kept in the CrashCommand table (seed 0).
    /// </summary>
    public enum enumCrashCommand
    {
        cmnone = 0,
        cmVisit = 1
    }

    public enum enumWallType
    {
        wtStartVisit = 1,
        wtAddMobileForm = 2
    }

    /// <summary>
    /// Sync types handed to TransferActivity as INT_VTYP (0 = the main screen's sync, 1 = the
    /// visit end, 8 = the visit screen's sync button).
    /// </summary>
    public enum enumVisitType
    {
        visit_aftervisit_general = 1,
        visit_aftervisit_form = 2
    }
}
