/*
 * Runs a Windows service that repeatedly calls SyncJob.DoSync from a thread-pool timer. OnStart
 * reads two local-machine registry settings to pick the timer period, then creates the job and the
 * timer. OnStop, OnPause and OnContinue all act on that timer, so they depend on OnStart having
 * run.
 */
using System;
using System.ServiceProcess;
using System.Threading;

namespace MbxMigService
{
    public class Service1 : ServiceBase
    {
        private SyncJob syncJob;
        System.Threading.Timer syncTimer;
        System.Threading.TimerCallback tmrCB;
        private System.ComponentModel.IContainer components = null;

        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                int syncPriority = 0, syncTime = 0;
                using(Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine)
                {
                    using (Microsoft.Win32.RegistryKey syncKey = regKey.OpenSubKey(@"SOFTWARE\Efflux"))
                    {
                        // If the key is absent, OpenSubKey returns null and GetValue throws, so
                        // the catch falls back to zeros; a missing value also converts to 0.
                        try
                        {
                            syncPriority = Convert.ToInt32(syncKey.GetValue("SyncPriority"));
                            syncTime = Convert.ToInt32(syncKey.GetValue("SyncTime"));
                        }
                        catch
                        {
                            syncPriority = 0;
                            syncTime = 0;
                        }
                        syncKey?.Close();
                    }
                    regKey.Close();
                }

                syncJob = new SyncJob();
                tmrCB = new TimerCallback(syncJob.DoSync);
                // The first tick comes after 1 s. The period is 30 s only when both settings are
                // 0; for example, SyncPriority=0 with SyncTime=5 gives 30 min.
                syncTimer = new System.Threading.Timer(tmrCB, null, 1000, (syncPriority == 0) ? ((syncTime == 0) ? 30000 : 1800000) : 1800000);
            }
            catch { throw; }
        }

        protected override void OnStop()
        {
            syncTimer.Dispose();
        }
        protected override void OnPause()
        {
            // The timer fires once more after 1 s, then stops repeating.
            syncTimer.Change(1000, Timeout.Infinite);
        }
        protected override void OnContinue()
        {
            // Sync resumes with a 10 s period, not the registry-derived one.
            syncTimer.Change(1000, 10000);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "MbxMigrationService";
            this.CanPauseAndContinue = true;
        }
    }
}
