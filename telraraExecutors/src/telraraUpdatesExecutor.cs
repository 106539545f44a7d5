/*
 * Checks a server for a newer program version and, if the user agrees, downloads and starts an
 * installer. execute reads a text list from "url" and compares this program's line with the
 * version held in ParameterBus. Unless the user chose to skip that version, it shows UpdatesDialog
 * on the UI thread. Accepting starts a background download into the temp folder between
 * SET_LONG_OPERATION_START and SET_LONG_OPERATION_END queries, and the continuation runs the
 * downloaded file and closes the main window. Any error during the check is caught and nothing is
 * shown.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Controls;
using telrara.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;

namespace telrara.Executors
{
    public class telraraUpdatesExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            addOperationCode((int)QueryCode.CHECK_UPDATES);
        }

        public override bool isCreatable() { return true; }

        public override void execute(IQuery query)
        {
            if (query == null) return;

            string url = query.getParameter<string>("url", "");
            if (string.IsNullOrWhiteSpace(url))
                return;

            string downloadurl = query.getParameter<string>("UpdatesUrl", "");

            string shortname = ParameterBus.getParameter<string>("ProgramShortName");
            int vers = ParameterBus.getParameter<int>("ProgramVersion");
            int subvers = ParameterBus.getParameter<int>("ProgramSubversion");
            int build = ParameterBus.getParameter<int>("ProgramBuild");

            try
            {
                WebRequest req = WebRequest.Create(url);
                StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream());
                string readText = "";
                int lineIndex = 0;
                int versNumber = 0, subversNumber = 0, buildNumber = 0;
                // Reads until the end of the stream or the first line starting with the short
                // name, expected as name;version;subversion;build. A matching line with fewer than
                // four fields leaves all three numbers at zero, and a field that fails to parse
                // becomes zero.
                while (readText != null)
                {
                    lineIndex++;
                    readText = sr.ReadLine();
                    if (!string.IsNullOrWhiteSpace(readText))
                    {
                        if (readText.StartsWith(shortname))
                        {
                            string[] arr = readText.Split(';');
                            if (arr.Length < 4) break;
                            int.TryParse(arr[1], out versNumber);
                            int.TryParse(arr[2], out subversNumber);
                            int.TryParse(arr[3], out buildNumber);
                            break;
                        }
                        else
                            continue;
                    }
                }
                // Compared by version, then subversion, then build. With local 3.5 build 10,
                // server 3;5;12 is newer and 3;4;99 is not.
                if (versNumber > vers || (versNumber == vers && subversNumber > subvers) || (versNumber == vers && subversNumber == subvers && buildNumber > build))
                {
                    // The subversion is padded to two digits, as in "<name> 3.05". The build is
                    // not included, so a skipped version stays skipped for later builds of it.
                    string serverProgramVersion = $"{shortname} {versNumber}.{subversNumber:D2}";
                    string skipUpdateVersion = ConfigBus.getParameter<string>("SkipUpdatesVersion", "");
                    if (skipUpdateVersion == serverProgramVersion) return;
                    showNeedUpdateMessage(serverProgramVersion, downloadurl);
                }
            }
            catch (Exception)
            {

            }
        }

        private void showNeedUpdateMessage(string serverProgramName, string updatesUrl)
        {
            Window win = ParameterBus.getParameter<Window>("MainWindow");
            if (win == null) return;

            if (!win.Dispatcher.CheckAccess())
            {
                win.Dispatcher.Invoke(new Action<string, string>(showNeedUpdateMessage), serverProgramName, updatesUrl);
                return;
            }

            UpdatesDialog uDialog = new UpdatesDialog();
            uDialog.setVersion(serverProgramName);
            uDialog.ShowDialog();
            UpdatesDialog.UpdatesDialogResult result = uDialog.getDialogResult();
            
            // Any other result is taken as consent to download.
            if (result == UpdatesDialog.UpdatesDialogResult.REPEAT_LATER)
                return;
            
            if (result == UpdatesDialog.UpdatesDialogResult.SKIP_VERSION)
            {
                ConfigBus.setParameter("SkipUpdatesVersion", serverProgramName);
                return;
            }

            Action<string> act = downloadUpdates;
            // The URL is passed as the task's state because onDownloadFinished reads it back from
            // AsyncState. The continuation runs whether or not the download succeeded.
            System.Threading.Tasks.Task.Factory.StartNew(url => act((string)url), updatesUrl).ContinueWith(task => onDownloadFinished(task));
            // The SHOW_PROGRESS messages that downloadUpdates sends restart the long-operation
            // unlock timer while the download makes progress.
            MessageBus.sendQuery((int)QueryCode.SET_LONG_OPERATION_START);
        }

        private void onDownloadFinished(IAsyncResult result)
        {
            MessageBus.sendQuery((int)QueryCode.SET_LONG_OPERATION_END);

            string saveurl = result.AsyncState as string;
            if (string.IsNullOrWhiteSpace(saveurl)) return;

            // Built the same way as in downloadUpdates, so both point at the same temp file. A
            // failed download deletes that file, and installUpdates then reports it as not found.
            string updaterfilename = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(saveurl);

            installUpdates(updaterfilename);
        }

        private void downloadUpdates(string url)
        {
            string updaterfilename = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(url);
            try
            {
                WebRequest wreq = WebRequest.Create(url);
                WebResponse wresp = wreq.GetResponse();
                Stream stream = wresp.GetResponseStream();
                // ContentLength is -1 when the server sends none, and the percentage then stays 0.
                long respLength = wresp.ContentLength;
                using (FileStream output = new FileStream(updaterfilename, FileMode.Create))
                {
                    int readLength = 0;
                    long bytesRead = 0;
                    byte[] buffer = new byte[1024];
                    while ((readLength = stream.Read(buffer, 0, 1024)) > 0)
                    {
                        output.Write(buffer, 0, readLength);
                        bytesRead += readLength;
                        int procent = 0;
                        if (respLength > 0)
                        {
                            // Example: 512 of 2048 bytes read gives 25.
                            procent = (int)((float)bytesRead / respLength * 100);
                        }
                        updateProgress("DownloadingUpdates", procent);
                    }
                }
            }
            catch (Exception)
            {
                // A partial file is removed, so the existence check in installUpdates fails
                // instead of running it.
                try { File.Delete(updaterfilename); } catch (Exception) { }
            }
        }

        private void installUpdates(string fileName)
        {
            Window win = ParameterBus.getParameter<Window>("MainWindow");
            if (win == null) return;

            if (!win.Dispatcher.CheckAccess())
            {
                win.Dispatcher.Invoke(new Action<string>(installUpdates), fileName);
                return;
            }

            if (!File.Exists(fileName))
            {
                MessageBox.Show(string.Format(LocalizerBus.getL("FileNotFoundError"), fileName));
                return;
            }

            // The file is started through the shell, and then the main window is closed.
            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
            win.Close();
        }

        private void updateProgress(string title, int procent)
        {
            IProgressInfo progress = new CProgressInfo();
            progress.Title = LocalizerBus.getL(title);
            progress.Message = LocalizerBus.getL(title);
            progress.Procent = procent;
            // Timeout is 5 while downloading and 0 once the percentage reaches 100.
            progress.Timeout = 5;
            if (procent >= 100)
                progress.Timeout = 0;

            MessageBus.sendMessage((int)MessageCode.SHOW_PROGRESS, progress);
        }
    }
}
