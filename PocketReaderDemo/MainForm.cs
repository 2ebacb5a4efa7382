/*
 * Lists the serial-port devices found through WMI, opens an RFID scanner on the chosen port and
 * gathers its tag reads into a DataTable bound to the grid, with one row per tag. Device-change
 * messages rebuild the port list on a pool thread, and the await then applies it on the UI thread.
 * Connecting must come before reading or export, which stay disabled until then. A watcher thread
 * notices when the scanner closes without the user and resets the UI. Tag callbacks are marshalled
 * to the UI thread before the table and counters change, and export writes the table as a
 * Shift_JIS CSV.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GARSAVIA.BUD01;
using System.Data;
using System.Management;
using System.Threading.Tasks;
using System.Drawing;

namespace PocketReaderDemo
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Created in MainForm_Load and shared by the button handlers, the watcher thread and the
        /// close handler.
        /// </summary>
        RFIDScanner scanner;        //リーダ情報インスタンス

        /// <summary>
        /// Holds one row per distinct PC+EPC key. 件数 is the read count, while RSSI and 読取日時 hold
        /// the latest read.
        /// </summary>
        DataTable mTagSummaryTable; //グリッド用データソース


        public MainForm()
        {
            InitializeComponent();

            // When the window closes, USB control is switched off and the port is closed.
            FormClosed += MainForm_Closed;

            // These stay disabled until btnConnect_Click opens a port, so reading and export need
            // a connection first.
            grpTagList.Enabled = false;
            pnlBottom.Enabled = false;

            //データテーブルの作成
            mTagSummaryTable = new DataTable();
            mTagSummaryTable.Columns.Add("EPC");
            // The column is typed Int32 so that AddTagData and export can read counts with
            // Field<Int32>.
            mTagSummaryTable.Columns.Add("件数", Type.GetType("System.Int32"));
            mTagSummaryTable.Columns.Add("RSSI", Type.GetType("System.Int32"));
            mTagSummaryTable.Columns.Add("読取日時");
            //グリッドにバインド
            gridTagList.DataSource = mTagSummaryTable;
            //オートリサイズの設定
            gridTagList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            //行背景色の設定
            gridTagList.AlternatingRowsDefaultCellStyle.BackColor = Color.AliceBlue;

        }

        //FormのLoadイベントハンドラ
        private void MainForm_Load(object sender, EventArgs e)
        {

            scanner = new RFIDScanner();
            // Each tag goes to TagDataReceived, which hands it to AddTagData; that method moves
            // onto the UI thread if needed.
            scanner.DataReceivedHandler = TagDataReceived;


            NotifyDeviceListChanged();

        }

        private void MainForm_Closed(object sender, EventArgs e)
        {
            // Each step has its own try, so a failed USB switch-off still lets Close run; errors
            // are dropped because the form is closing.
            if (scanner.IsOpened())
            {
                try
                {

                    scanner.ControlUsb(false);
                }
                catch
                {

                }

                try
                {
                    scanner.Close();
                }
                catch
                {

                }
            }
        }


        protected override void WndProc(ref Message m)
        {
            // Normal message handling runs first, and the port rescan is added on top of it.
            base.WndProc(ref m);

            const int WM_DEVICECHANGE = 0x0219;  // デバイスに変更にかかわるイベントが起きた時
            // Any device arrival or removal triggers a full WMI rescan.
            if (m.Msg == WM_DEVICECHANGE)
            {
                NotifyDeviceListChanged();
            }
        }

        // デバイスの変更を通知する時に呼ばれる
        // 各デバイスの情報の更新処理を行いたいが別スレッドから触ることができないので委譲する必要がある
        private delegate void notifyTagListChanged();


        //デバイス一覧の作成
        private async void NotifyDeviceListChanged()
        {
            // WMI enumeration blocks, so it runs on a pool thread; after the await the code
            // resumes on the UI thread, where the controls below may be touched.
            var list = await Task.Run(() =>
            {
                return CreateDeviceInfoList();
            });

            // Connect is enabled only when at least one port was found.
            btnConnect.Enabled = list.Count != 0;
            cmbSelectDevice.DataSource = list;
            cmbSelectDevice.DisplayMember = "Name";
            // Setting Port as ValueMember makes SelectedValue the COM name that is passed to
            // scanner.Open.
            cmbSelectDevice.ValueMember = "Port";
        }

        //デバイス一覧の作成
        private List<ComInfo> CreateDeviceInfoList()
        {
            var deviceInfos = new List<ComInfo>();
            // Win32_PnPEntity covers every Plug and Play device; only those whose Caption contains
            // COM are kept.
            var c = new ManagementClass("Win32_PnPEntity");
            foreach (ManagementObject obj in c.GetInstances())
            {
                var val = obj.GetPropertyValue("Caption");
                // Some entities have no Caption, so it is checked for null before ToString.
                if (val != null && val.ToString().Contains("COM"))
                {
                    deviceInfos.Add(new ComInfo(obj));
                }
            }
            return deviceInfos;
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // The button text is the connection state: 接続 means disconnected and 切断 means
            // connected.
            if(string.Equals(btnConnect.Text, "接続"))
            {
                try
                {
                    // The order is: open the port, enable USB control, then put the reader into
                    // working mode.
                    scanner.Open(cmbSelectDevice.SelectedValue.ToString());
                    scanner.ControlUsb(true);
                    scanner.OperateWorking();

                    grpTagList.Enabled = true;
                    pnlBottom.Enabled = true;
                    cmbSelectDevice.Enabled = false;
                    btnConnect.Text = "切断";

                    // Every 2 seconds this thread checks whether the scanner has closed and, if
                    // so, resets the UI through Invoke. It loops while the button reads 切断 and the
                    // form is visible, so a manual disconnect or hiding the form ends it.
                    Thread th = new Thread(delegate () {
                        do
                        {
                            try {
                                Thread.Sleep(2000);

                                // Checking Visible keeps Invoke from running once the form is
                                // hidden.
                                if (!scanner.IsOpened() && this.Visible) {
                                    try {
                                        Invoke((Action)delegate {
                                            grpTagList.Enabled = false;
                                            pnlBottom.Enabled = false;
                                            cmbSelectDevice.Enabled = true;
                                            btnConnect.Text = "接続";
                                            btnRead.Text = "読取開始";
                                        });

                                    }catch(Exception ex) {
                                        Console.WriteLine(ex.ToString());
                                    }
                                }
                            }catch {

                            }
                        } while (btnConnect.Text.Equals("切断") && this.Visible);
                    } );
                    th.Start();
                }
                catch (Exception ex)                                                //エラーメッセージ
                {
                    MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // If opening fails, the port is closed so a later attempt can open it again.
                    scanner.Close();
                }

            }
            else
            {
                try
                {
                    // This uses the same shutdown order as MainForm_Closed. btnRead is reset so
                    // that the next connection starts in the not-reading state.
                    scanner.ControlUsb(false);
                    scanner.Close();

                    grpTagList.Enabled = false;
                    pnlBottom.Enabled = false;
                    cmbSelectDevice.Enabled = true;
                    btnConnect.Text = "接続";
                    btnRead.Text = "読取開始";
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
        }

        //データテーブルとグリッドのクリア
        private void btnClear_Click(object sender, EventArgs e)
        {
            // Both counters live only in label text, so they must be reset here alongside the
            // rows.
            mTagSummaryTable.Rows.Clear();          //グリッドデータのクリア
            lblReadTotalCount.Text = "0";           //読取件数のクリア
            lblReadUniqueCount.Text = "0";          //読取件数(ユニーク)のクリア
            gridTagList.DataSource = mTagSummaryTable;
        }

        //読取ボタン
        private void btnRead_Click(object sender, EventArgs e)
        {
            var text = btnRead.Text;
            // The button text is the polling state. Errors from StartPolling or StopPolling are
            // ignored, and the text toggles either way.
            if (string.Equals("読取開始", text))
            {
                try
                {
                    scanner.StartPolling();

                }
                catch (Exception)
                {

                }

                btnRead.Text = "読取停止";
            }
            else
            {
                try
                {
                    scanner.StopPolling();
                }
                catch (Exception)
                {

                }

                btnRead.Text = "読取開始";
            }
        }

        private void btnChooseFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.Description = @"CSVファイルの出力先フォルダを選択してください";
            folder.ShowNewFolderButton = true;

            if (folder.ShowDialog() == DialogResult.OK)
            {
                // The path box is read-only, so this dialog is the only way to set the export
                // folder.
                textFolderpath.Text = folder.SelectedPath;
            }
        }
        

        //CSV出力
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                string folder = textFolderpath.Text;
                if (string.IsNullOrEmpty(folder))
                {

                    MessageBox.Show("出力先フォルダを指定してください", "CSV出力エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!Directory.Exists(folder))
                {
                    MessageBox.Show("出力先フォルダが見つかりません、確認してください", "CSV出力エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The name carries the time to the second in yyyyMMdd_HHmmss form. With append set
                // to false, an existing file of the same name is replaced.
                using (StreamWriter writer = new StreamWriter(folder + @"\TagList_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv", false, System.Text.Encoding.GetEncoding("Shift_JIS")))
                {
                    writer.WriteLine("\"EPC\",\"件数\",\"RSSI\",\"読取日時\"");
                    foreach (DataRow row in mTagSummaryTable.Rows)
                    {

                        // Every field is written inside double quotes, one line per grid row in
                        // table order.
                        writer.WriteLine("\"" + row.Field<string>("EPC") + "\",\"" + row.Field<Int32>("件数") + "\",\"" + row.Field<Int32>("RSSI") + "\",\"" + row.Field<string>("読取日時") + "\"");
                    }

                }
                MessageBox.Show("CSV出力が完了しました","",MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "CSV出力エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }



        //以下、タグ読取データの格納


        public void TagDataReceived(RFIDScanner sender, TagInformation tag)
        {

            AddTagData(tag);
        }

        private void AddTagData(TagInformation tag)
        {
            // Calls from the scanner's thread re-run this method through Invoke on the UI thread,
            // and Invoke waits for it to finish.
            if (InvokeRequired)             //Invokerequired　異なるスレッドで作られているか調べる
            {
                Invoke(new Action<TagInformation>(AddTagData), new Object[] { tag });
                return;                     //処理中止しインボークを返して処理を再会させる
            }
            // The key is the PC bits followed by the EPC, so the same EPC with different PC bits
            // counts as a separate tag.
            string epc = tag.Pcbit + tag.Epc;
            int rssi = tag.Rssi;
            string dt = tag.ReadDate.ToString("yyyy/MM/dd HH:mm:ss");

            // A linear scan over all rows on each read. There is at most one match, because a key
            // is added only when none is found.
            DataRow[] rows = mTagSummaryTable.AsEnumerable().Where(row => row.Field<string>("EPC") == epc).ToArray();
            if (rows.Length > 0)
            {
                // A repeat read raises the count, for example from 3 to 4, and overwrites RSSI and
                // time with the latest values.
                rows[0].SetField("件数", rows[0].Field<Int32>("件数") + 1);
                rows[0].SetField("RSSI", rssi);
                rows[0].SetField("読取日時", dt);
            }
            else
            {
                mTagSummaryTable.Rows.Add(epc, 1, rssi, dt);

                //ユニーク件数の処理
                var count = 0;
                // The count is read back from the label: "5" becomes 6, and text that does not
                // parse starts again from 1.
                Int32.TryParse(lblReadUniqueCount.Text, out count);
                lblReadUniqueCount.Text = (count += 1).ToString();
            }

            //総件数の集計
            var totalCount = 0;
            // The total counts every read, repeats included, while the unique count grows only for
            // new keys.
            Int32.TryParse(lblReadTotalCount.Text, out totalCount);
            lblReadTotalCount.Text = (totalCount += 1).ToString();



            gridTagList.DataSource = mTagSummaryTable;
        }
    }
}
