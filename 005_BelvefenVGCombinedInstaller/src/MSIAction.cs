namespace Belvefen.VGCombinedInstaller
{
    /// <summary>
    /// Install is the first member and so the default MSIAction.
    /// </summary>
    enum MSIAction
    {
        Install,
        Repair,
        Uninstall
    }
}
