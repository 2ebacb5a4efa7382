/*
 * Runs MainForm only when this process can take a named mutex called after the assembly; otherwise
 * it shows an error that a second launch is not allowed. The mutex is released and closed when the
 * form exits.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

namespace PocketReaderDemo
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {

            //二重起動防止
            string appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            Mutex mutex = new Mutex(false, appName);
            bool hasHandle = false;
            try
            {
                try
                {
                    // A timeout of 0 means the call never waits: it returns true only if the mutex
                    // was free.
                    hasHandle = mutex.WaitOne(0, false);
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex means the previous holder exited without releasing it.
                    // This call gains ownership, so startup goes ahead.
                    hasHandle = true;
                }

                if (hasHandle)
                {
                    
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm());
                }else
                {
                    MessageBox.Show("小型RFIDリーダー用読取アプリ は二重起動できません。", "小型RFIDリーダー用読取アプリ", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                }
            }
            finally
            {
                // The mutex is released only if it is owned, while Close runs in every case.
                if (hasHandle)
                {
                    mutex.ReleaseMutex();
                }
                mutex.Close();
            }

        }
    }
}
