namespace SyriRen.PerformAdminAction
{
    /// <summary>
    /// The actions PerformAdminAction.exe carries out with administrator rights. Each is passed
    /// by name on its command line, followed by its values separated by '$'.
    /// </summary>
    public enum AdminActions
    {
        AC_ADMIN_GRANTFOLDERPERMISSION,
        AC_ADMIN_WINDOWSFIREWALLALLOW,
        SetFolderPermissions,
        SetLanguage,
        IsStartAtLogin,
        AddStartAtLogin,
        RemoveStartAtLogin
    }
}
