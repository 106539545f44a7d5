/*
 * Builds a Word report. After the licence checks, three bus queries rebuild the report database
 * tables and the user is asked for a writable .docx target. The risk calculation is then rerun
 * behind a progress dialog, and a ReportCreate query is sent with the target, a template path
 * beside the executable and the main window's chart control. A failed table step or a cancelled
 * file choice stops the command before the calculation. HasFileWritePermission judges writability
 * by combining an exclusive-open test with a scan of the file's access rules.
 */
using System;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Claims;
using System.Security.Principal;
using System.Reflection;

using telrara.Buses;
using telrara.Controls;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;

using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Threading;
using telrara.Helpers;

namespace rsk.Instruments
{
    public class rskReportCreateInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuCreateReport");
            addComponentName("btnReportCreate");

            setToolTip("CreateReport");
            setHotKeyToolTip("Ctrl+R");
        }
        public override bool isCreatable()
        {
            return true;
        }
        public override void select()
        {
            base.select();

            // ограничение для версии Trial
            if ((Enigma_IDE64.EP_TrialDaysLeft() <= 0) && (Enigma_IDE64.EP_RegKeyDaysLeft() <= 0) || !Enigma_IDE64.EP_CheckupIsEnigmaOk())
            {
                {
                    // This is the same licence rule as the risk calculation: && binds before ||,
                    // so the window closes when both day counters are at or below zero or when the
                    // integrity check fails.
                    var window = ParameterBus.getParameter<Window>("MainWindow", null);
                    if (window == null) return;
                    window.Close();
                    return;
                }
            }

            // Delete, create and init run in this order on the main thread. Each handler reports
            // success in its "Result" parameter, and the first false ends the command before
            // anything is calculated or written.
            CQuery sqlDelete = new CQuery((int)CommandType.DeleteDataTablesDB);
            MessageBus.sendQueryInMainThread(sqlDelete);
            if (!sqlDelete.getParameter<bool>("Result"))
                return;

            CQuery sqlCreate = new CQuery((int)CommandType.CreateDataTablesDB);
            MessageBus.sendQueryInMainThread(sqlCreate);
            if (!sqlCreate.getParameter<bool>("Result"))
                return;

            CQuery sqlInit = new CQuery((int)CommandType.InitDataTablesDB);
            MessageBus.sendQueryInMainThread(sqlInit);
            if (!sqlInit.getParameter<bool>("Result"))
                return;

            string InitialDirectory = "";
            string FileName = "";

            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.InitialDirectory = InitialDirectory;
            saveFileDialog.FileName = FileName;
            saveFileDialog.DefaultExt = ".docx";
            saveFileDialog.Filter = "Word 2007-2013 documents|*.docx";

            if (saveFileDialog.ShowDialog() == true)
            {
                // Loops until the chosen path passes the write check. Answering No, or cancelling
                // the reopened dialog, ends the command without calculating.
                while (!HasFileWritePermission(saveFileDialog.FileName))
                {
                    if (MessageBox.Show("Файл '" + saveFileDialog.FileName + "' занят другим приложением или не имеет прав доступа, создание отчёта невозможно!\n\nВыбрать другой файл?", "Предупреждение", MessageBoxButton.YesNo) == MessageBoxResult.No)
                        return;

                    if (!(saveFileDialog.ShowDialog() == true))
                        return;
                }

                // The template is looked up in a templates folder next to the entry executable:
                // for an executable in folder D, the path becomes D\templates\report_template.doc.
                string filePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                var progressDialog = new ProgressDialog();
                try
                {
                    var owner = ParameterBus.getParameter<Window>("MainWindow");
                    progressDialog.Owner = owner;

                    using (var progressBarHelper
                        = new ProgressBarHelper(1, 0, 100, progressDialog))
                    {
                        progressDialog.setMessage("Выполняется расчёт");
                        progressDialog.SetAction(()=>
                        {
                            progressDialog.setProgress(0);

                            progressDialog.Show();

                            // DoEvents lets the just-shown dialog paint before the calculation
                            // query blocks this thread. Here the query runs synchronously rather
                            // than on a background task.
                            ThreadHelper.DoEvents();

                                CQuery cmd = new CQuery((int)CommandType.ExecCalcRisk, "ProgressBarHelper", progressBarHelper);
                                cmd.setParameter("IsOpenCvSharpExternDLLOneShow", true);
                                MessageBus.sendQuery(cmd);

                                progressDialog.Close();
                        });
                    }
                }

                catch (Exception e)
                {
                    throw e;
                }

                finally
                {
                    // Closing the dialog and refreshing views in finally means both happen whether
                    // or not the calculation threw. A rethrown exception still skips the report
                    // query below.
                    progressDialog.Close();
                    MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS);
                }

                CQuery cQuery = new CQuery((int)rsk.CommandType.ReportCreate);
                cQuery.setParameter("FileName", saveFileDialog.FileName);
                cQuery.setParameter("TemplateFileName", filePath + "\\templates\\report_template.doc");
                var window = ParameterBus.getParameter<Window>("MainWindow");
                // The chart control is looked up by name in the main window and passed as it is;
                // if no element has that name, FindName returns null and that null is sent.
                cQuery.setParameter("NChartControl", window.FindName("nChartControl"));
                MessageBus.sendQuery(cQuery);
            }
        }

        /// <summary>
        /// Tries an exclusive read open with FileShare.None. Any IOException, including a missing
        /// file or one opened by another process, counts as locked; other exceptions propagate to
        /// the caller.
        /// </summary>
        protected bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// A path with no existing file is accepted outright, and a locked file is refused.
        /// Otherwise the file's explicit and inherited access rules are searched for an Allow rule
        /// that grants WriteData to a value among the current user's claims, ignoring the built-in
        /// Administrators SID S-1-5-32-544.
        /// </summary>
        public bool HasFileWritePermission(string destFile)
        {
            bool hasAuthority = false;
            try
            {
                FileInfo fileInfo = new FileInfo(destFile);
                if (!fileInfo.Exists) return true;

                if (IsFileLocked(fileInfo)) { return false; }
                AuthorizationRuleCollection rules = fileInfo.GetAccessControl(AccessControlSections.Access).GetAccessRules(true, true, typeof(SecurityIdentifier));
                var identifiers = WindowsIdentity.GetCurrent().UserClaims;

                foreach (Claim identifier in identifiers)
                {
                    foreach (FileSystemAccessRule rule in rules)
                    {
                        // Example: a rule for the user's own SID with Modify rights and type Allow
                        // passes, since Modify includes the WriteData bit. The same rule typed
                        // Deny, or a rule for S-1-5-32-544, is skipped.
                        if (identifier.Value == rule.IdentityReference.Value &&
                            rule.IdentityReference.Value != "S-1-5-32-544" &&
                            (rule.FileSystemRights & FileSystemRights.WriteData) > 0 &&
                            rule.AccessControlType != AccessControlType.Deny)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                // Штатную процедуру перехвата исключений оставляем бездействующей
            }
            // hasAuthority is never set to true, so reaching this line, whether because no rule
            // matched or because an exception was caught, returns false.
            return hasAuthority;
        }
    }
}
