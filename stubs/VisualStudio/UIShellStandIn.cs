// Stands in for Visual Studio's UI shell (SVsUIShell, IVsUIShell, and SOleComponentUIManager,
// IOleComponentUIManager, which the same shell object answers) as far as context menus go:
// OleMenuCommandService.ShowContextMenu hands the menu's group guid, id, screen point and command
// target to ShowContextMenu (the 17.x SDK asks SOleComponentUIManager; IVsUIShell.ShowContextMenu
// takes the same arguments), which in Visual Studio shows the menu and returns when it closes. Here
// the request is recorded and the menu closes at once with nothing chosen. Every other member is
// recorded and answers E_NOTIMPL.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using OleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace VisualStudio.StandIn
{
    public sealed class UIShellStandIn : IVsUIShell, IOleComponentUIManager
    {
        const int S_OK = 0, E_NOTIMPL = unchecked((int)0x80004001);

        public sealed class ContextMenuRequest
        {
            public Guid MenuGroup;
            public int MenuId;
            public short X, Y;
            public IOleCommandTarget CommandTarget;
            public override string ToString() => "ShowContextMenu " + MenuGroup.ToString("B") + " 0x" + MenuId.ToString("X") + " at " + X + "," + Y;
        }

        /// <summary>Each call, in order, by member name (ShowContextMenu with its arguments).</summary>
        public List<string> Calls { get; } = new List<string>();

        public List<ContextMenuRequest> ContextMenus { get; } = new List<ContextMenuRequest>();

        /// <summary>Runs while the "menu" is open, before ShowContextMenu returns (a menu is modal).</summary>
        public Action<ContextMenuRequest> WhileMenuOpen { get; set; }

        /// <summary>The service id Visual Studio answers IOleComponentUIManager under.</summary>
        public static readonly Guid SOleComponentUIManager = new Guid("5EFC7974-14BC-11CF-9B2B-00AA00573819");

        int IVsUIShell.ShowContextMenu(uint dwCompRole, ref Guid rclsidActive, int nMenuId, POINTS[] pos, IOleCommandTarget pCmdTrgtActive)
            => ShowContextMenu(rclsidActive, nMenuId, pos, pCmdTrgtActive);

        int IOleComponentUIManager.ShowContextMenu(uint dwCompRole, ref Guid rclsidActive, int nMenuId, POINTS[] pos, IOleCommandTarget pCmdTrgtActive)
            => ShowContextMenu(rclsidActive, nMenuId, pos, pCmdTrgtActive);

        /// <summary>
        /// dwCompRole is dropped and the command target is only stored, never called; in Visual
        /// Studio the chosen menu command is sent to that target.
        /// </summary>
        int ShowContextMenu(Guid rclsidActive, int nMenuId, POINTS[] pos, IOleCommandTarget pCmdTrgtActive)
        {
            var request = new ContextMenuRequest { MenuGroup = rclsidActive, MenuId = nMenuId, CommandTarget = pCmdTrgtActive };
            if (pos != null && pos.Length > 0) { request.X = pos[0].x; request.Y = pos[0].y; }
            ContextMenus.Add(request);
            Calls.Add(request.ToString());
            WhileMenuOpen?.Invoke(request);
            return S_OK;
        }

        int NotImplemented(string member) { Calls.Add(member); return E_NOTIMPL; }

        int IVsUIShell.GetToolWindowEnum(out IEnumWindowFrames ppenum) { ppenum = default; return NotImplemented("GetToolWindowEnum"); }
        int IVsUIShell.GetDocumentWindowEnum(out IEnumWindowFrames ppenum) { ppenum = default; return NotImplemented("GetDocumentWindowEnum"); }
        int IVsUIShell.FindToolWindow(uint grfFTW, ref Guid rguidPersistenceSlot, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return NotImplemented("FindToolWindow"); }
        int IVsUIShell.CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool, ref Guid rguidPersistenceSlot, ref Guid rguidAutoActivate, OleServiceProvider psp, string pszCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return NotImplemented("CreateToolWindow"); }
        int IVsUIShell.CreateDocumentWindow(uint grfCDW, string pszMkDocument, IVsUIHierarchy pUIH, uint itemid, IntPtr punkDocView, IntPtr punkDocData, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidCmdUI, OleServiceProvider psp, string pszOwnerCaption, string pszEditorCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return NotImplemented("CreateDocumentWindow"); }
        int IVsUIShell.SetErrorInfo(int hr, string pszDescription, uint dwReserved, string pszHelpKeyword, string pszSource) { return NotImplemented("SetErrorInfo"); }
        int IVsUIShell.ReportErrorInfo(int hr) { return NotImplemented("ReportErrorInfo"); }
        int IVsUIShell.GetDialogOwnerHwnd(out IntPtr phwnd) { phwnd = default; return NotImplemented("GetDialogOwnerHwnd"); }
        int IVsUIShell.EnableModeless(int fEnable) { return NotImplemented("EnableModeless"); }
        int IVsUIShell.SaveDocDataToFile(VSSAVEFLAGS grfSave, object pPersistFile, string pszUntitledPath, out string pbstrDocumentNew, out int pfCanceled) { pbstrDocumentNew = default; pfCanceled = default; return NotImplemented("SaveDocDataToFile"); }
        int IVsUIShell.SetupToolbar(IntPtr hwnd, IVsToolWindowToolbar ptwt, out IVsToolWindowToolbarHost pptwth) { pptwth = default; return NotImplemented("SetupToolbar"); }
        int IVsUIShell.SetForegroundWindow() { return NotImplemented("SetForegroundWindow"); }
        int IVsUIShell.TranslateAcceleratorAsACmd(MSG[] pMsg) { return NotImplemented("TranslateAcceleratorAsACmd"); }
        int IVsUIShell.UpdateCommandUI(int fImmediateUpdate) { return NotImplemented("UpdateCommandUI"); }
        int IVsUIShell.UpdateDocDataIsDirtyFeedback(uint docCookie, int fDirty) { return NotImplemented("UpdateDocDataIsDirtyFeedback"); }
        int IVsUIShell.RefreshPropertyBrowser(int dispid) { return NotImplemented("RefreshPropertyBrowser"); }
        int IVsUIShell.SetWaitCursor() { return NotImplemented("SetWaitCursor"); }
        int IVsUIShell.PostExecCommand(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, ref object pvaIn) { return NotImplemented("PostExecCommand"); }
        int IVsUIShell.ShowMessageBox(uint dwCompRole, ref Guid rclsidComp, string pszTitle, string pszText, string pszHelpFile, uint dwHelpContextID, OLEMSGBUTTON msgbtn, OLEMSGDEFBUTTON msgdefbtn, OLEMSGICON msgicon, int fSysAlert, out int pnResult) { pnResult = default; return NotImplemented("ShowMessageBox"); }
        int IVsUIShell.SetMRUComboText(ref Guid pguidCmdGroup, uint dwCmdID, string lpszText, int fAddToList) { return NotImplemented("SetMRUComboText"); }
        int IVsUIShell.SetToolbarVisibleInFullScreen(Guid[] pguidCmdGroup, uint dwToolbarId, int fVisibleInFullScreen) { return NotImplemented("SetToolbarVisibleInFullScreen"); }
        int IVsUIShell.FindToolWindowEx(uint grfFTW, ref Guid rguidPersistenceSlot, uint dwToolWinId, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return NotImplemented("FindToolWindowEx"); }
        int IVsUIShell.GetAppName(out string pbstrAppName) { pbstrAppName = default; return NotImplemented("GetAppName"); }
        int IVsUIShell.GetVSSysColor(VSSYSCOLOR dwSysColIndex, out uint pdwRGBval) { pdwRGBval = default; return NotImplemented("GetVSSysColor"); }
        int IVsUIShell.SetMRUComboTextW(Guid[] pguidCmdGroup, uint dwCmdID, string pwszText, int fAddToList) { return NotImplemented("SetMRUComboTextW"); }
        int IVsUIShell.PostSetFocusMenuCommand(ref Guid pguidCmdGroup, uint nCmdID) { return NotImplemented("PostSetFocusMenuCommand"); }
        int IVsUIShell.GetCurrentBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return NotImplemented("GetCurrentBFNavigationItem"); }
        int IVsUIShell.AddNewBFNavigationItem(IVsWindowFrame pWindowFrame, string bstrData, object punk, int fReplaceCurrent) { return NotImplemented("AddNewBFNavigationItem"); }
        int IVsUIShell.OnModeChange(DBGMODE dbgmodeNew) { return NotImplemented("OnModeChange"); }
        int IVsUIShell.GetErrorInfo(out string pbstrErrText) { pbstrErrText = default; return NotImplemented("GetErrorInfo"); }
        int IVsUIShell.GetOpenFileNameViaDlg(VSOPENFILENAMEW[] pOpenFileName) { return NotImplemented("GetOpenFileNameViaDlg"); }
        int IVsUIShell.GetSaveFileNameViaDlg(VSSAVEFILENAMEW[] pSaveFileName) { return NotImplemented("GetSaveFileNameViaDlg"); }
        int IVsUIShell.GetDirectoryViaBrowseDlg(VSBROWSEINFOW[] pBrowse) { return NotImplemented("GetDirectoryViaBrowseDlg"); }
        int IVsUIShell.CenterDialogOnWindow(IntPtr hwndDialog, IntPtr hwndParent) { return NotImplemented("CenterDialogOnWindow"); }
        int IVsUIShell.GetPreviousBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return NotImplemented("GetPreviousBFNavigationItem"); }
        int IVsUIShell.GetNextBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return NotImplemented("GetNextBFNavigationItem"); }
        int IVsUIShell.GetURLViaDlg(string pszDlgTitle, string pszStaticLabel, string pszHelpTopic, out string pbstrURL) { pbstrURL = default; return NotImplemented("GetURLViaDlg"); }
        int IVsUIShell.RemoveAdjacentBFNavigationItem(RemoveBFDirection rdDir) { return NotImplemented("RemoveAdjacentBFNavigationItem"); }
        int IVsUIShell.RemoveCurrentNavigationDupes(RemoveBFDirection rdDir) { return NotImplemented("RemoveCurrentNavigationDupes"); }
    
        int IOleComponentUIManager.Deleted1() => NotImplemented("Deleted1");
        int IOleComponentUIManager.Deleted2() => NotImplemented("Deleted2");
        void IOleComponentUIManager.OnUIEvent(uint dwCompRole, ref Guid rclsidComp, ref Guid pguidUIEventGroup, uint nUIEventId, uint dwUIEventStatus, uint dwEventFreq, RECT[] prcEventRegion, ref object pvarEventArg) => NotImplemented("OnUIEvent");
        int IOleComponentUIManager.OnUIEventProgress(ref uint pdwCookie, int fInProgress, string pwszLabel, uint nComplete, uint nTotal) => NotImplemented("OnUIEventProgress");
        int IOleComponentUIManager.SetStatus(string pwszStatusText, uint dwReserved) => NotImplemented("SetStatus");
        int IOleComponentUIManager.ShowHelp(uint dwCompRole, ref Guid rclsidComp, POINT posMouse, uint dwHelpCmd, string pszHelpFile, uint dwData) => NotImplemented("ShowHelp");
        int IOleComponentUIManager.ShowMessage(uint dwCompRole, ref Guid rclsidComp, string pszTitle, string pszText, string pszHelpFile, uint dwHelpContextID, OLEMSGBUTTON msgbtn, OLEMSGDEFBUTTON msgdefbtn, OLEMSGICON msgicon, int fSysAlert, out int pnResult) { pnResult = default; return NotImplemented("ShowMessage"); }
    }
}
