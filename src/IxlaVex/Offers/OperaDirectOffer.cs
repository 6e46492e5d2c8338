/*
 * Shows a partner browser offer and, if the user accepts it, downloads and silently runs the
 * browser's installer on a background thread. PrepareOffer reads the registry to decide whether
 * the offer applies. InitAddsWindow then places the consent control in the host grid and marks the
 * precheck as passed. StartInstallOffer starts the worker only when the offer is accepted, the
 * precheck has passed and the consent box is ticked. FinishAndFree joins that worker, turns the
 * shared flags into an OfferExitCode and reports the outcome to analytics.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Collections.Generic;
using DotNetCommon.Utils;
using IxlaVex.Classes;
using JalraLia.NET.Common.Localization;
using IxlaVex.Utils;
using Microsoft.Win32;

namespace IxlaVex.Offers
{
    public class OperaDirectOffer : IBaseOffer
    {
        /// <summary>
        /// Static default for OfferName, and the label sent with every analytics event below.
        /// </summary>
        public static String OFFER_NAME = "operaDirect";

        /// <summary>
        /// Vendor keys read by OperaWasInstalled: the current user's hive, plus the machine hive in
        /// both its 64-bit and 32-bit (Wow6432Node) views.
        /// </summary>
        private RegItem[] operaRegKeys = new[]
        {
            new RegItem { regKey = Registry.CurrentUser, regPath = @"Software\Opera Software" },
            new RegItem { regKey = Registry.LocalMachine, regPath = @"SOFTWARE\Opera Software" },
            new RegItem { regKey = Registry.LocalMachine, regPath = @"SOFTWARE\Wow6432Node\Opera Software" },
        };

        /// <summary>
        /// Uninstall roots in both hives and both registry views; OperaInstalled scans their subkey
        /// names.
        /// </summary>
        private RegItem[] operaUninstallRegKeys = new[]
        {
            new RegItem { regKey = Registry.CurrentUser, regPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall" },
            new RegItem { regKey = Registry.CurrentUser, regPath = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" },
            new RegItem { regKey = Registry.LocalMachine, regPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall" },
            new RegItem { regKey = Registry.LocalMachine, regPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" },
        };

        /// <summary>
        /// Searched in this order by OperaLaunchMoreThen30Days; the first key holding a non-empty
        /// last-run value wins.
        /// </summary>
        RegItem[] operaLastRunTimeRegKeys = new[]
        {
            new RegItem { regKey = Registry.CurrentUser, regPath = @"Software\Opera Software" },
            new RegItem { regKey = Registry.CurrentUser, regPath = @"Software\Wow6432Node\Opera Software" },
            new RegItem { regKey = Registry.LocalMachine, regPath = @"SOFTWARE\Opera Software" },
            new RegItem { regKey = Registry.LocalMachine, regPath = @"SOFTWARE\Wow6432Node\Opera Software" },
        };

        public OfferInfo OfferInfo { get; set; }
        public string OfferName { get; set; } = OFFER_NAME;
        public string PartnerName { get; set; }
        public string ResourcesDirectory { get; set; }
        public bool HideDTHeader { get { return false; } }
        public bool CouldBeShownWithOtherPartner { get { return false; } }

        /// <summary>
        /// Created only in InitAddsWindow; StartInstallOffer and FinishAndFree read its
        /// IsAgreeToInstall checkbox state.
        /// </summary>
        private OperaDirectOfferControlDefault _offerControl;

        // state vars
        private bool isPrecheckPassed = false;
        /// <summary>
        /// Stays null until StartInstallOffer gets past its guard.
        /// </summary>
        private Thread installThread;
        /// <summary>
        /// Written only by the worker thread; FinishAndFree reads it after joining that thread.
        /// </summary>
        private bool installFailed = false;

        /// <summary>
        /// Blocks until the install worker ends. The null-conditional call skips the wait when no
        /// worker was started, and any exception from Join is swallowed.
        /// </summary>
        public void WaitInstallFinished()
        {
            try
            {
                installThread?.Join();
            }
            catch (Exception _) { }
        }

        /// <summary>
        /// Returns true only when a last-run timestamp is found, parses as a 64-bit integer and
        /// lies more than 30 whole days in the past; a missing or unparsable value gives false.
        /// </summary>
        private bool OperaLaunchMoreThen30Days()
        {
            String lastLaunchTime = "";
            foreach (var regKeyInfo in operaLastRunTimeRegKeys)
            {
                try
                {
                    using var regKey = regKeyInfo.regKey.OpenSubKey(regKeyInfo.regPath);
                    if (regKey == null)
                    {
                        continue;
                    }
                    // The cast throws if the value is not a string; the catch below then moves on
                    // to the next key.
                    lastLaunchTime = (String)regKey.GetValue("Stable Last Running Time 2", "");
                    if (!String.IsNullOrEmpty(lastLaunchTime))
                    {
                        break;
                    }
                }
                catch (Exception _) { }
            }

            if (String.IsNullOrEmpty(lastLaunchTime))
            {
                return false;
            }
            try
            {
                Int64 lastLaunchTimeL;
                if (Int64.TryParse(lastLaunchTime, out lastLaunchTimeL))
                {
                    DateTime nowTime = DateTime.UtcNow;
                    // FromFileTimeUtc counts 100-nanosecond ticks, so multiplying by 10 reads the
                    // stored number as microseconds since the file-time epoch.
                    DateTime operaLastTime = DateTime.FromFileTimeUtc(lastLaunchTimeL * 10);
                    TimeSpan diff = nowTime.Subtract(operaLastTime);
                    // Days truncates toward zero, so 30 days and 23 hours gives 30 and returns
                    // false, while 31 days returns true.
                    return diff.Days > 30;
                }
            }
            catch (Exception _) { }

            return false;
        }

        /// <summary>
        /// True when any uninstall subkey name in any of the four roots contains the browser name.
        /// An exception on one root is swallowed, so the remaining roots are still checked.
        /// </summary>
        private bool OperaInstalled()
        {
            foreach (var regKeyInfo in operaUninstallRegKeys)
            {
                try
                {
                    using var regKey = regKeyInfo.regKey.OpenSubKey(regKeyInfo.regPath);
                    if (regKey != null)
                    {
                        if (regKey.GetSubKeyNames().Any(subKey =>
                        {
                            // Lowercasing makes the match case-insensitive, and a match anywhere
                            // in the name counts.
                            return subKey.ToLower().Contains("opera");
                        }))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception _) { }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any vendor key opens, even if the browser is no longer listed for
        /// uninstall.
        /// </summary>
        private bool OperaWasInstalled()
        {
            foreach (var regKeyInfo in operaRegKeys)
            {
                try
                {
                    using var regKey = regKeyInfo.regKey.OpenSubKey(regKeyInfo.regPath);
                    if (regKey != null)
                    {
                        return true;
                    }
                }
                catch (Exception _) { }
            }

            return false;
        }

        public string NextButtonText => DTLocalization.GetString(8459);
        public string CancelButtonText => DTLocalization.GetString(5005);
        public string OfferSubheader { get; } = "";
        public bool IsAccepted { get; set; } = false;
        public bool InstallAfterProduct { get { return false; } }
        public bool IsCancelButtonSameColor { get { return false; } }

        /// <summary>
        /// Guard order matters: isPrecheckPassed is true only after InitAddsWindow, which also
        /// creates _offerControl.
        /// </summary>
        public void StartInstallOffer()
        {
            if (!IsAccepted || !isPrecheckPassed || !_offerControl.IsAgreeToInstall)
            {
                return;
            }

            SenderGoogleAnalytics.ForceSendMessageEvent("partnerOffers", OfferName, "offerInstallStarted");

            // The same silent, per-user switches are passed on every install attempt.
            String arguments = @"--silent --allusers=0";

            // Fallback path inside the resources folder, used when the temp directory below cannot
            // be created.
            String exePath = ResourcesDirectory + @"\OperaSetup.exe";
            try
            {
                // A uniquely named temp directory keeps the download apart from earlier runs; if
                // creating it fails, only an analytics event is sent.
                String tempOperaDirPath = Helper.CreateDirectoryWithUniqueName(Path.GetTempPath(), "OperaResources");
                exePath = tempOperaDirPath + @"\OperaSetup.exe";
            }
            catch (Exception exp)
            {
                SenderGoogleAnalytics.ForceSendMessageEvent("partnerOffers", OfferName, "innedDirectoryCreationFailed " + exp.GetType().ToString() + " " + exp.Message);
            }

            // The worker runs download and launch in sequence and, on either failure, sets
            // installFailed and reports the exception text.
            installThread = new Thread(() =>
            {
                // download
                try
                {
                    using (DSWebClient client = new DSWebClient())
                    {
                        // Any exception here ends the worker before any install attempt is made.
                        client.DownloadFile("https://net.geo.opera.com/opera/stable/windows?utm_source=dmnt&utm_medium=apb&utm_campaign=ds", exePath);
                    }
                }
                catch (Exception exp)
                {
                    installFailed = true;
                    SenderGoogleAnalytics.ForceSendMessageEvent("partnerOffers", OfferName, "innerDownloadFailed " + exp.GetType().ToString() + " " + exp.Message);
                    return;
                }

                // Up to three launch attempts, with one second between attempts that throw.
                int maxTryInstallingCount = 3;
                bool installStarted = false;
                String runFirstReason = "";

                for (var i = 0; i < maxTryInstallingCount; ++i)
                {
                    // try install
                    try
                    {
                        using System.Diagnostics.Process proc = new System.Diagnostics.Process
                        {
                            StartInfo =
                            {
                                FileName = exePath,
                                Arguments = arguments,
                                Verb = "runas"
                            }
                        };

                        // The runas verb requests elevation; if Start throws, the catch below
                        // records the reason and the loop retries.
                        proc.Start();
                        // Polls StartTime, which throws until the process is readable: 100 tries
                        // at 100 ms each, so about 10 seconds.
                        int maxWaitCount = 100;
                        while (maxWaitCount > 0)
                        {
                            try
                            {
                                var procStartTime = proc.StartTime;
                                break;
                            }
                            catch (Exception _) { }

                            Thread.Sleep(100);
                            maxWaitCount--;
                        }

                        // Finding StartTime on, say, the fifth poll leaves 96 in the counter, so
                        // the launch counts as started; if all 100 polls fail the counter reaches
                        // 0 and it does not.
                        installStarted = maxWaitCount > 0;
                    }
                    catch (Exception exp)
                    {
                        // Each failed attempt overwrites this, so it holds the latest exception
                        // text.
                        runFirstReason = exp.GetType().ToString() + " " + exp.Message;
                        Thread.Sleep(1000);
                        continue;
                    }

                    // Reached once Start has succeeded, so there is no retry even when the
                    // StartTime polling timed out.
                    break;
                }

                // After a polling timeout the reported reason is empty, since no exception was
                // recorded.
                if (!installStarted)
                {
                    installFailed = true;
                    SenderGoogleAnalytics.ForceSendMessageEvent("partnerOffers", OfferName, "innerRunFailed " + runFirstReason);
                    return;
                }
            });

            installThread.Start();
        }

        /// <summary>
        /// Offered when no vendor key exists at all, or when a vendor key exists but no uninstall
        /// entry does and the last run is over 30 days old. For example, a leftover key with a
        /// 45-day-old timestamp and no uninstall entry gives true.
        /// </summary>
        public bool PrepareOffer()
        {
            return !OperaWasInstalled() || (OperaWasInstalled() && !OperaInstalled() && OperaLaunchMoreThen30Days());
        }

        /// <summary>
        /// Must run before StartInstallOffer can act, because it sets the precheck flag and creates
        /// the control whose checkbox the other methods read.
        /// </summary>
        public bool InitAddsWindow(Grid contentGrid)
        {
            isPrecheckPassed = true;
            _offerControl = new OperaDirectOfferControlDefault();

            contentGrid.Children.Add(_offerControl);

            SenderGoogleAnalytics.ForceSendMessageEvent("partnerOffers", OfferName, "offerShown");

            return true;
        }

        public void DestroyAddsWindow(Grid contentGrid)
        {
            // Takes the control out of the grid; the instance stays in the field, so FinishAndFree
            // can still read its checkbox.
            contentGrid.Children.Remove(_offerControl);
        }

        public bool GoToNextOffer()
        {
            return false;
        }

        /// <summary>
        /// Clearing acceptance makes StartInstallOffer do nothing and makes FinishAndFree report
        /// Declined.
        /// </summary>
        public bool OnDeclineOffer()
        {
            IsAccepted = false;

            return false;
        }

        /// <summary>
        /// Waits for the worker first, so installFailed is final before it is read. The checks run
        /// in priority order: declined, then precheck not passed, then failed, then success.
        /// </summary>
        public OfferExitCode FinishAndFree(bool isSuccessfullyFinished)
        {
            WaitInstallFinished();

            // Stays InstallRejected when the offer was accepted, passed the precheck and did not
            // fail, but the caller reports that it did not finish successfully.
            OfferExitCode exitCode = OfferExitCode.InstallRejected;

            if (!IsAccepted || !_offerControl.IsAgreeToInstall)
            {
                exitCode = OfferExitCode.Declined;
            }
            else if (!isPrecheckPassed)
            {
                exitCode = OfferExitCode.NoOffers;
            }
            else if (installFailed)
            {
                exitCode = OfferExitCode.Failed;
            }
            else if (isSuccessfullyFinished)
            {
                exitCode = OfferExitCode.Success;
            }

            // The "g" format yields the enum member's name, so a decline is sent as
            // "FinishedDeclined".
            SenderGoogleAnalytics.ForceSendMessageEvent("partnerOffers", OfferName, "Finished" + exitCode.ToString("g"));
            OffersHelper.SendOfferAnalytics((int)exitCode, OfferInfo);

            return exitCode;
        }

        /// <summary>
        /// Cancelling in the GUI moves on to the next offer.
        /// </summary>
        public CancelReturnAction OnGuiCancel()
        {
            return CancelReturnAction.craMoveNext;
        }
    }
}
