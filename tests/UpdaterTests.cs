/*
 * Checks the updater by driving it and comparing the strings its events produce. xUnit builds a
 * new instance for each test: the constructor writes a key=value manifest to a temp file and
 * subscribes five handlers that append to mEvents, and Dispose removes them, calls Exit and
 * deletes the file. Most tests run Check against the manifest, clear the log, then call Download,
 * Install, Abort or Exit and assert the exact event sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvteTo.Horizon.Client.SDK;
using Xunit;

namespace EvteTo.Horizon.Client.SDK.Tests
{
    public class UpdaterTests : IDisposable
    {
        private readonly HorizonClientUpdater mUpdater = HorizonClientUpdater.Current();
        /// <summary>
        /// GetTempFileName creates an empty file and returns its path; the constructor then fills
        /// it with the manifest.
        /// </summary>
        private readonly string mManifest = Path.GetTempFileName();
        private readonly List<string> mEvents = new List<string>();
        /// <summary>
        /// Each handler is kept in a field because Remove in Dispose needs the same delegate
        /// instance that Add was given.
        /// </summary>
        private readonly Action<HorizonClientNewVersion> mDetected;
        private readonly Action<bool> mNotFound, mDownloaded, mAborted;
        private readonly Action<HorizonClientUpdateTask> mProgress;

        public UpdaterTests()
        {
            File.WriteAllText(mManifest, "ProductName=EvteTo Client\nMarketVersion=2612\nBuildVersion=8.18.0\nBuildNumber=24680\nWhatIsNew=Faster sign-in\nLearnMoreLink=https://updates.test/notes\n");
            mDetected = value => mEvents.Add("NewVersionDetected");
            mNotFound = value => mEvents.Add("NewVersionNotFound:" + value);
            // A progress step logs as "Action:Progress", for example "Downloading:25".
            mProgress = value => mEvents.Add(value.Action + ":" + value.Progress);
            mDownloaded = value => mEvents.Add("DownloadResult:" + value);
            mAborted = value => mEvents.Add("ActionAborted:" + value);
            mUpdater.NewVersionDetected.Add(mDetected);
            mUpdater.NewVersionNotFound.Add(mNotFound);
            mUpdater.UpdateProgress.Add(mProgress);
            mUpdater.DownloadResult.Add(mDownloaded);
            mUpdater.ActionAborted.Add(mAborted);
        }

        public void Dispose()
        {
            mUpdater.NewVersionDetected.Remove(mDetected);
            mUpdater.NewVersionNotFound.Remove(mNotFound);
            mUpdater.UpdateProgress.Remove(mProgress);
            mUpdater.DownloadResult.Remove(mDownloaded);
            mUpdater.ActionAborted.Remove(mAborted);
            mUpdater.Exit();
            File.Delete(mManifest);
        }

        /// <summary>
        /// UpdateUrl must be set before CheckForUpdate, since the check reads the manifest the URL
        /// names.
        /// </summary>
        private void Check(string updateUrl)
        {
            mUpdater.UpdateUrl = updateUrl;
            mUpdater.CheckForUpdate();
        }

        [Fact]
        public void ACheckReadsTheManifestTheUpdateUrlNames()
        {
            HorizonClientNewVersion version = null;
            Action<HorizonClientNewVersion> detected = value => version = value;
            mUpdater.NewVersionDetected.Add(detected);
            // A file URL is used here, and the test expects all six manifest values back exactly
            // as written.
            Check("file://" + mManifest);
            mUpdater.NewVersionDetected.Remove(detected);

            Assert.Equal(new[] { "EvteTo Client", "2612", "8.18.0", "24680", "Faster sign-in", "https://updates.test/notes" },
                new[] { version.ProductName, version.MarketVersion, version.BuildVersion, version.BuildNumber, version.WhatIsNew, version.LearnMoreLink });
        }

        [Fact]
        public void ACheckWithoutAManifestFindsNoNewVersion()
        {
            // The ".missing" suffix names no file, so the only expected event is
            // NewVersionNotFound with true.
            Check(mManifest + ".missing");

            Assert.Equal(new[] { "NewVersionNotFound:True" }, mEvents);
        }

        [Fact]
        public void DownloadsWithProgress()
        {
            Check(mManifest);
            // Clearing drops the events from the check, so only the download's events are
            // compared.
            mEvents.Clear();

            mUpdater.Download();

            Assert.Equal(new[] { "Downloading:25", "Downloading:50", "Downloading:75", "Downloading:100", "DownloadResult:True" }, mEvents);
        }

        [Fact]
        public void InstallsInPhases()
        {
            Check(mManifest);
            mEvents.Clear();

            mUpdater.Install();

            string[] steps = { "25", "50", "75", "100" };
            // SelectMany builds twelve entries, Verifying:25 through Installing:100, phase by
            // phase; unlike Download, no result event is expected.
            Assert.Equal(new[] { "Verifying", "Extracting", "Installing" }.SelectMany(phase => steps.Select(step => phase + ":" + step)), mEvents);
        }

        [Fact]
        public void ADownloadAbortedOnTheWayEndsUnsuccessfully()
        {
            Check(mManifest);
            mEvents.Clear();
            // The expected list shows mProgress logging "Downloading:50" before this handler
            // aborts inside the callback. After that come ActionAborted:True and
            // DownloadResult:False, with no 75 or 100 step.
            Action<HorizonClientUpdateTask> abort = value => { if (value.Progress == 50) mUpdater.Abort(); };
            mUpdater.UpdateProgress.Add(abort);

            mUpdater.Download();
            mUpdater.UpdateProgress.Remove(abort);

            Assert.Equal(new[] { "Downloading:25", "Downloading:50", "ActionAborted:True", "DownloadResult:False" }, mEvents);
        }

        [Fact]
        public void NothingHappensAfterExit()
        {
            Check(mManifest);
            mEvents.Clear();

            // After Exit, the later Download, Install and Abort must raise no events at all.
            mUpdater.Exit();
            mUpdater.Download();
            mUpdater.Install();
            mUpdater.Abort();

            Assert.Empty(mEvents);
        }

        [Fact]
        public void DisposingTwiceSkipsTheClearedCallback()
        {
            Check(mManifest);
            mUpdater.Dispose();

            // This Record is xUnit's, not Servers.Record; it returns null when the second Dispose
            // throws nothing.
            Assert.Null(Record.Exception(() => mUpdater.Dispose()));
        }
    }
}
