/*
 * Thin wrapper over a WinForms Timer whose handler runs on the UI thread; start builds a new Timer
 * on every call, and stop halts the most recent one.
 */
using System;
using System.Windows.Forms;


namespace threadManage
{
    public class MyTimer
    {
        private Timer mTimer;

        public void start(int time,EventHandler handler)
        {
            mTimer = new Timer();
            mTimer.Tick += handler;
            mTimer.Enabled = true;
            mTimer.Interval = time;
        }

        public void stop()
        {
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer.Enabled = false;
            }
        }


    }
}
