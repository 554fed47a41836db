/*
 * Reads apps from a Windows known folder identified by a fixed GUID and turns them into
 * ShellAppObj items with thumbnail images. GetInstallApps yields the apps whose thumbnail arrives
 * in time. GetSpecifiedApp returns the first such app matching a parsing name. ExistsSpecifiedApp
 * only tests for a name. Each thumbnail is read on its own background thread with a bounded wait,
 * so a slow thumbnail delays the scan by at most that wait.
 */
using System.Collections.Generic;
using System.Threading;
using DalneLia.Shell;
using ExpertWidget.Models.ShellFolder.Interfaces;
using NLog;

namespace ExpertWidget.Models.ShellFolder
{
    public class ShellAppObjMgr : IShellAppObjMgr
    {
        /// <summary>
        /// This is an iterator: the folder is enumerated and thumbnails are fetched only as the
        /// caller iterates, one app at a time.
        /// </summary>
        public IEnumerable<ShellAppObj> GetInstallApps()
        {
            var appsFolder = (ShellObject)KnownFolderHelper.FromKnownFolderId(new System.Guid("{1e87508d-89c2-42f0-8a7e-645a0f50ca58}"));

            int appCount = 0;
            foreach (ShellObject app in (IKnownFolder)appsFolder)
            {
                // Items without a name or parsing name are skipped before any thread starts.
                if (!string.IsNullOrEmpty(app.Name) && !string.IsNullOrEmpty(app.ParsingName))
                {
                    System.IO.MemoryStream memoryStream = null;
                    var thread = new Thread(() =>
                    {
                        try
                        {
                            memoryStream = app.Thumbnail.BmpImgMemStream;
                        }
                        catch (System.Exception ex)
                        {
                            _logger.Warn(ex, $"Get bitmap stream failed: {app.Name}");
                        }
                    })
                    {
                        // A background thread doesn't keep the process alive if it is still
                        // running at exit.
                        IsBackground = true
                    };
                    thread.Start();

                    // appCount counts items already yielded. The first six yielded items (counts 0
                    // to 5) get 400 + 5000 = 5400 ms, and later ones get 400 ms.
                    var timeout = appCount <= 5 ? _timeoutMillisecond + 5000 : _timeoutMillisecond;
                    if (!thread.Join(timeout))
                    {
                        // Interrupt takes effect only if the thread blocks in a wait, sleep or
                        // join. The item is skipped if memoryStream is still null at the check
                        // below.
                        thread.Interrupt();
                    }


                    // Apps whose thumbnail failed or came too late are left out and don't advance
                    // appCount.
                    if (memoryStream != null)
                    {
                        // For items from here, AppPath is the fixed string "appsfolder" and the
                        // parsing name is kept as Id.
                        yield return
                            new ShellAppObj(app.Name, app.ParsingName, "appsfolder", memoryStream);
                        appCount++;
                    }
                }
            }
        }

        public ShellAppObj GetSpecifiedApp(string parsingName)
        {
            var appsFolder = (ShellObject)KnownFolderHelper.FromKnownFolderId(new System.Guid("{1e87508d-89c2-42f0-8a7e-645a0f50ca58}"));

            int appCount = 0;
            foreach (ShellObject app in (IKnownFolder)appsFolder)
            {
                if (!string.IsNullOrEmpty(app.Name)
                    && !string.IsNullOrEmpty(app.ParsingName)
                    && app.ParsingName == parsingName)
                {
                    System.IO.MemoryStream memoryStream = null;

                    var thread = new Thread(() =>
                    {
                        try
                        {
                            memoryStream = app.Thumbnail.BmpImgMemStream;
                        }
                        catch (System.Exception ex)
                        {
                            _logger.Warn(ex, $"Get bitmap stream failed: {app.Name}");
                        }
                    })
                    {
                        IsBackground = true
                    };
                    thread.Start();

                    // appCount is 0 on every pass, because it changes only just before the return,
                    // so the wait here is always 5400 ms.
                    var timeout = appCount <= 5 ? _timeoutMillisecond + 5000 : _timeoutMillisecond;
                    if (!thread.Join(timeout))
                    {
                        thread.Interrupt();
                    }

                    // If the thumbnail isn't ready, the search goes on, and null is returned when
                    // no matching item yields one.
                    if (memoryStream != null)
                    {
                        var item = new ShellAppObj(app.Name, app.ParsingName, "appsfolder", memoryStream);
                        appCount++;
                        return item;
                    }
                }
            }

            return null;
        }

        public bool ExistsSpecifiedApp(string parsingName)
        {

            var appsFolder = (ShellObject)KnownFolderHelper.FromKnownFolderId(new System.Guid("{1e87508d-89c2-42f0-8a7e-645a0f50ca58}"));

            foreach (ShellObject app in (IKnownFolder)appsFolder)
            {
                // The argument is compared with the item's Name, not its ParsingName, and no
                // thumbnail is read.
                if (!string.IsNullOrEmpty(app.Name)
                    && !string.IsNullOrEmpty(app.ParsingName)
                    && app.Name == parsingName)
                {
                    return true;
                }
            }

            return false;
        }

        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly int _timeoutMillisecond = 400;
    }
}
