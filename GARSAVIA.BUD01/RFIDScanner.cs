/*
 * Drives an RFID reader over a serial port by exchanging checksummed frames. Most public
 * operations first pass CheckOpenState, then build a frame with USBCommandBuilder, send it through
 * SendDirectCommand and call ResponseData.ThrowException when the returned status is not 0x00.
 * Open starts a listener thread that turns incoming bytes into frames, checks their XOR checksum
 * and stores the reply in mResponse, which SendDirectCommand polls until it times out. While the
 * last command sent was StartPolling, the listener hands frames that carry data to
 * DataReceivedHandler instead. A second thread watches for the port disappearing and calls Close.
 * ControlUsb(true) has to succeed before the guarded commands work, because CheckOpenState needs
 * both an open port and mOpenState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Management;

namespace GARSAVIA.BUD01
{
  public class RFIDScanner {

    /// <summary>
    /// SendDirectCommand に渡す、再起動コマンドのコマンドNo.。
    /// </summary>
    private const byte CMD_RESTART = 0x01;

    /// <summary>
    /// SendDirectCommand に渡す、稼働状態、メカニカルフィルタ、充電状態の設定を行うコマンドのコマンドNo.。
    /// </summary>
    private const byte CMD_OPERATE = 0x08;

    /// <summary>
    /// SendDirectCommand に渡す、RTCに設定する時刻を指定するコマンドのコマンドNo.。
    /// </summary>
    private const byte CMD_SET_TIME = 0x0B;

    /// <summary>
    /// SendDirectCommand に渡す、装着時情報を読み取るコマンドのコマンドNo.。
    /// </summary>
    private const byte CMD_GET_INFORMATION = 0x02;

    /// <summary>
    /// SendDirectCommand に渡す、MAINファームウェア情報取得のコマンドNo.。
    /// </summary>
    private const byte CMD_GET_MAIN_FIRM_INFO = 0x00;

    /// <summary>
    /// SendDirectCommand に渡す、BLEファームウェア情報取得コマンドのNo.。
    /// </summary>
    private const byte CMD_GET_BLE_FIRM_INFO = 0x30;

    /// <summary>
    /// SendDirectCommand に渡す、USB機能オープン／クローズ設定のコマンドのNo.。
    /// </summary>
    private const byte CMD_CONTROL_USB = 0x03;

    /// <summary>
    /// SendDirectCommand に渡す、タグ連続ポーリングを開始するコマンドのNo.。
    /// </summary>
    private const byte CMD_START_POLLING = 0x23;

    /// <summary>
    /// SendDirectCommand に渡す、タグ連続ポーリングを停止のコマンドのNo.。
    /// </summary>
    private const byte CMD_STOP_POLLING = 0x24;

    /// <summary>
    /// SendDirectCommand に渡す、タグ読取り動作種別を設定するコマンドのNo.。
    /// </summary>
    private const byte CMD_SET_POLLING_POLICY = 0x05;

    /// <summary>
    /// SendDirectCommand に渡す、EPCの長さで操作対象となるタグを限定するコマンドのNo.。
    /// </summary>
    private const byte CMD_SET_POLLING_TARGET = 0x06;

    /// <summary>
    /// SendDirectCommand に渡す、無線規約に基づくホッピング、チャネル回数を設定するコマンドのNo.。
    /// </summary>
    private const byte CMD_SET_POLLING_SETTING = 0x19;

    /// <summary>
    /// SendDirectCommand に渡す、無線規約に基づくホッピングのコマンドのNo.。
    /// </summary>
    private const byte CMD_GET_POLLING_SETTING = 0x11;

    /// <summary>
    /// SendDirectCommand に渡す、ＲＳＳＩモニタリンのコマンドのNo.。
    /// </summary>
    private const byte CMD_CONTROL_RSSI = 0x07;

    /// <summary>
    /// SendDirectCommand に渡す、RFIDタグに対しデータの読み出しを行うコマンドのNo.。
    /// </summary>
    private const byte CMD_READ_TAG = 0x25;

    /// <summary>
    /// SendDirectCommand に渡す、設定に応じて保存されタグ情報を削除するコマンドのNo.。
    /// </summary>
    private const byte CMD_DELETE_RECORDS = 0x69;

    /// <summary>
    /// SendDirectCommand に渡す、設定に応じて保存されたタグ情報数を取得するコマンドのNo.。
    /// </summary>
    private const byte CMD_GET_RECORD_COUNT = 0x68;

    /// <summary>
    /// SendDirectCommand に渡す、設定に応じて保存されたタグ情報を古い順に取得するコマンドのNo.。
    /// </summary>
    private const byte CMD_GET_OUT_RECORD = 0x6A;

    /// <summary>
    /// SendDirectCommand に渡す、機能種別の設定を行うコマンドのNo.。
    /// </summary>
    private const byte CMD_SET_FUNCTIONS = 0x04;

    /// <summary>
    /// SendDirectCommand に渡す、ブザー音パターンの設定を行うコマンドのNo.。
    /// </summary>
    private const byte CMD_SET_BUZZER_SETTING = 0x0A;

    /// <summary>
    /// SendDirectCommand に渡す、追加した読み取り設定情報をバックアップ保存領域から読み出すコマンドのNo.。
    /// </summary>
    private const byte CMD_FRAM_READ = 0x51;

    /// <summary>
    /// SendDirectCommand に渡す、追加した読み取り設定情報配下を通常の動作状態に戻すコマンドのNo.。
    /// </summary>
    private const byte CMD_FRAM_WRITE = 0x52;

    /// <summary>
    /// SendDirectCommand に渡す、デバッグ接続開始を行うコマンドのNo.。
    /// </summary>
    private const byte CMD_DEBUG_MODE = 0x99;

    /// <summary>
    /// BtDevice.ResultData の実データ長の最小データ数。
    /// StatusCode CommandNo データ数(0)+BCC の 4 つを含む。
    /// </summary>
    private const int RESULT_LEN_MIN = 0x04;

    // Common
    private SerialPort mComPort;
    /// <summary>
    /// Last frame written by SendDirectCommand. The listener waits until this is non-null before
    /// parsing, and reads its byte at index 2 (the command number) to decide whether a data frame
    /// is a polled tag or the reply to a command.
    /// </summary>
    private byte[] mRequest;
    /// <summary>
    /// Bytes received but not yet parsed into frames. Only the listener thread enqueues, dequeues
    /// or clears it; a partial frame stays here until the rest of its bytes arrive.
    /// </summary>
    private Queue<byte> mReceiveData;
    /// <summary>
    /// Hand-off slot between the two threads. SendDirectCommand sets it to null before writing and
    /// then polls it. The listener fills it with a parsed reply or a 0xF7 status, or
    /// SendDirectCommand fills it with 0xEF when time runs out.
    /// </summary>
    private ResponseData mResponse;
    private Thread mComPortListener;
    private Thread mComPortConnectionMonitor;

    /// <summary>
    /// For each ConnectMode, the set of ReadPolicy values that SetPollingPolicy accepts; it is
    /// filled once in the constructor.
    /// </summary>
    private Dictionary<ConnectMode, HashSet<ReadPolicy>> mEffectivePolicies;

    // USB-Open-State
    private bool mOpenState;

    private List<TagInformation> mTagList;

    /// <summary>
    /// Invoked on a newly started thread for each data frame parsed while polling is active, so
    /// several calls can overlap.
    /// </summary>
    public delegate void DataReceived(RFIDScanner sender, TagInformation tag);
    /// <summary>
    /// When this is null, tag frames received during polling are dropped; they are never stored in
    /// mResponse.
    /// </summary>
    public DataReceived DataReceivedHandler { get; set; }

    /**
		 * 
		 * <コンストラクタ>
		 * 
		 */

    public RFIDScanner() {
      mReceiveData = new Queue<byte>();
      // ReadPolicy.Unknown is in none of the three sets below, so SetPollingPolicy always rejects
      // it.
      mEffectivePolicies = new Dictionary<ConnectMode, HashSet<ReadPolicy>>();
      mEffectivePolicies.Add(ConnectMode.Handy, new HashSet<ReadPolicy>(
        new ReadPolicy[3] { ReadPolicy.Continuous, ReadPolicy.Once, ReadPolicy.Depulication }));
      // Tabletop allows only Toggle; for example, SetPollingPolicy(Tabletop, Once) throws before
      // anything is sent.
      mEffectivePolicies.Add(ConnectMode.Tabletop, new HashSet<ReadPolicy>(
        new ReadPolicy[1] { ReadPolicy.Toggle }));
      mEffectivePolicies.Add(ConnectMode.USB, new HashSet<ReadPolicy>(
        new ReadPolicy[4] { ReadPolicy.Continuous, ReadPolicy.Once, ReadPolicy.Depulication, ReadPolicy.Toggle }));
      // Until ControlUsb(true) succeeds, every method that calls CheckOpenState throws, even
      // though the port may already be open.
      mOpenState = false;
      mTagList = new List<TagInformation>();
    }

    /**
		 * 
		 * <デコンストラクタ>
		 * 
		 */

    ~RFIDScanner() {
      // The finalizer only closes the port; it does not reset mOpenState and does not touch the
      // threads directly.
      if ( IsOpened() ) {
        mComPort.Close();
      }
    }

    /// <summary>
    /// Configures the port for 115200 baud, 8 data bits, no parity, one stop bit and no handshake,
    /// then starts the listener and the monitor thread. If the port is already open, the method
    /// returns at once, so no second pair of threads is started.
    /// </summary>
    public void Open( String port ) {

      if ( IsOpened() ) {
        return;
      }
      mComPort = new SerialPort();
      mComPort.BaudRate = 115200;
      mComPort.DataBits = 8;
      mComPort.Parity = Parity.None;
      mComPort.StopBits = StopBits.One;
      mComPort.Handshake = Handshake.None;
      //デバイス名を指定する
      mComPort.PortName = port;
      //通信ポートを開く
      mComPort.Open();

      this.mComPortListener = new Thread(() => {

        // Each read collects at most ReadBufferSize bytes; frames may arrive split across reads or
        // several to one read, and the parse loop below handles both cases.
        byte[] buffer = new byte[mComPort.ReadBufferSize];
        while (true) {

          try {

            // Read blocks until at least one byte arrives, or until ReadTimeout if one is set; it
            // throws once the port has been closed.
            int numRead = mComPort.Read(buffer, 0, buffer.Length);
            for ( int i = 0; i < numRead; i++ ) {
              // Frame sync. While the queue is empty, any byte other than the 0x50 header is
              // discarded and mResponse becomes status 0xF7, so a waiting SendDirectCommand
              // returns that status instead of timing out. For example, bytes 00 50 … drop the 00
              // and start the frame at 50.
              if ( mReceiveData.Count == 0 && buffer[i] != 0x50 ) {
                this.mResponse = new ResponseData(0xF7, null);
                continue;
              }
              mReceiveData.Enqueue(buffer[i]);
            }

            // Parsing is held back until a command has been sent and at least a minimal four-byte
            // frame is queued; bytes received before that stay in the queue.
            if ( mRequest == null || mReceiveData.Count < RESULT_LEN_MIN ) {
              continue;
            }

          } catch ( System.TimeoutException ) {
          } catch ( Exception ) {
            // A read failure ends the thread only when the port is no longer open, for example
            // after Close or after the monitor detects removal; pending bytes are discarded then.
            // Otherwise the loop goes on to parse what is queued.
            if ( !IsOpened() ) {
              mReceiveData.Clear();
              break;
            }
          }

          // Parses as many complete frames as are queued in one pass; the inner breaks leave
          // incomplete or rejected data for the next read.
          while ( RESULT_LEN_MIN <= mReceiveData.Count ) {

            // The byte after the header is the data length. The frame is header, length, command
            // number, data, then the checksum.
            ushort dataLength = mReceiveData.ElementAt( 1 );
            // The total length is the data length plus four; for example, length 0 gives 4 bytes
            // and length 3 gives 7. The queue still holds a full frame when the Dequeue calls
            // below run.
            int frameLength = dataLength == 0 ? RESULT_LEN_MIN : ( dataLength + RESULT_LEN_MIN );
            if ( mReceiveData.Count < frameLength ) {
              break;
            }

            // The checksum is the XOR of every byte before it, the same rule
            // USBCommandBuilder.Build uses; for example, 50 00 02 must be followed by 0x52.
            byte calcBcc = 0;
            // Header
            byte header = mReceiveData.Dequeue();
            calcBcc ^= header;
            // Length
            byte length = mReceiveData.Dequeue();
            calcBcc ^= length;
            // CommandNo.
            byte commandNo = mReceiveData.Dequeue();
            calcBcc ^= commandNo;

            // データ部を格納
            List<byte> buf = new List<byte>();
            byte dat;
            for ( int i = 0; i < dataLength; i++ ) {
              dat = mReceiveData.Dequeue();
              buf.Add( dat );
              calcBcc ^= dat;
            }

            // BCCチェック
            byte bcc = mReceiveData.Dequeue();
            // On a mismatch the frame has already been consumed. mResponse becomes 0xF7 and this
            // pass stops, even if more frames are queued.
            if ( calcBcc != bcc ) {
              this.mResponse = new ResponseData(0xF7, null);
              break;
            }

            // RFIDタグの単一タグ情報取得
            if ( buf.Count == 0 ) {
              this.mResponse = new ResponseData(commandNo, buf.ToArray());
              break;
            }

            // 連続ポーリングによるデータ取得は処理方法が異なるため、専用の分岐処理で対応します。
            if ( this.mRequest[2] == CMD_START_POLLING )
            {
              if (DataReceivedHandler != null)
              {
                TagInformation tag = TagInformation.ValueOf( buf.ToArray());
                                // Attention: To avoid the Deadlock.
                Thread th = new Thread(() => {
                  DataReceivedHandler(this, tag );
                });
                th.Start();
              }
                        }else{
                            // Outside polling, a data frame becomes the reply for the pending
                            // command and the loop continues with any further queued frames.
                            this.mResponse = new ResponseData(commandNo, buf.ToArray() );
                        }
                    }
                } //while

            }); // new Thread
            mComPortListener.Start();
      // Every three seconds, the first time included, this searches the Caption of each
      // Win32_PnPEntity for the port name in upper case and parentheses; for example, "com3" is
      // matched as "(COM3)". If nothing matches, it calls Close. Exceptions are printed and the
      // loop runs while the port is open.
      this.mComPortConnectionMonitor = new Thread(() => {

        do {
          try {
            Thread.Sleep(3000);

            bool existsFlag = false;
            ManagementClass mc = new ManagementClass("Win32_PnPEntity");
            foreach ( ManagementObject mo in mc.GetInstances() ) {
              object obj = mo.GetPropertyValue("Caption");
              if ( obj != null ) {
                if ( obj.ToString().Contains( "(" + mComPort.PortName.ToUpper() + ")" ) ) {
                  existsFlag = true;
                  break;
                }
              }
            }

            if ( !existsFlag ) {
              Close();
            }

          } catch ( Exception e ) {
            System.Console.WriteLine( e.ToString() );
          }
        } while ( IsOpened() );

      });
      mComPortConnectionMonitor.Start();
    }

    /// <summary>
    /// Clears mOpenState before closing, so CheckOpenState fails even when the port was already
    /// gone. Nulling mComPort makes IsOpened false, which ends the monitor loop and lets the
    /// listener exit on its next read failure.
    /// </summary>
    public void Close() {
      mOpenState = false;
      // 稼働状態を 0に設定し通信処理を終了
      if ( IsOpened() ) {
        // ポートを閉じる
        mComPort.Close();
        mComPort = null;
      }
    }

    /// <summary>
    /// Returns null before Open or after Close.
    /// </summary>
    public SerialPort GetInternalComPort() {
      return mComPort;
    }

    /// <summary>
    /// False before Open, after Close (mComPort is null) and when the port has been closed
    /// underneath.
    /// </summary>
    public bool IsOpened() {
      return mComPort != null && mComPort.IsOpen;
    }

    /// <summary>
    /// USB通信機能のオープンに先駆けて、再起動を行います。
    /// </summary>
    public void Restart() {

      CheckOpenState();

      //　コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_RESTART);
      builder.AddParameter(0x03);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);
      // A non-zero status is handed to ResponseData.ThrowException. The same check follows each
      // command below, with ControlUsb as the only variant.
      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// 一時停止します。
    /// </summary>
    public void OperateSuspend() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_OPERATE);
      // The first byte is the operating state; 0x00 equals OperationState.Suspended, and
      // OperateWorking sends 0x40, which equals OperationState.Working.
      builder.AddParameters(new byte[] { 0x00, 0x00, 0x00 });

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);
      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// 稼働中にします。
    /// </summary>
    public void OperateWorking() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_OPERATE);
      builder.AddParameters(new byte[] { 0x40, 0x00, 0x00 });

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);
      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// 稼働中にし、指定された秒を経過すると稼働停止中にします。
    /// </summary>
    /// <param name="second">稼働滞留時間</param>
    public void OperateWorking( int second ) {

      // The 1–255 bound keeps the (byte) cast below exact; 256, for example, would otherwise be
      // sent as 0.
      if ( second < 1 || 0xFF < second ) {
        throw new ArgumentOutOfRangeException( "second", second, "稼働滞留時間は 1 ～ 255 の範囲で指定してください。" );
      }

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_OPERATE);
      // 0xC0 is the Working value 0x40 combined with 0x80, followed by the duration in seconds.
      builder.AddParameters( new byte[] { 0xC0, (byte) second, 0x00 } );

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);
      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// RTCに設定する時刻を指定し、時刻を設定します（RFIDリーダデバイスのバックアップ状態になります）。
    /// </summary>
    /// <param name="datetime"></param>
    public void SetTime( DateTimeOffset datetime ) {

      CheckOpenState();

      // 1970/01/01 00:00:16(UTC)以降の時間を指定可能な様にチェックを追加
      long unixTime = datetime.ToUnixTimeSeconds();
      if(unixTime < 16) {
        throw new ArgumentException( "1970/01/01 00:00:16(UTC)より過去は指定できません" );
      }

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_SET_TIME);
      // The seconds are sent as four bytes in machine byte order (little-endian on usual
      // hardware); for example, 0x5F000000 is sent as 00 00 00 5F.
      byte[] bytes = BitConverter.GetBytes((int)unixTime);
      builder.AddParameters(bytes);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// デバイスが装着されたときの情報を取得します。
    /// </summary>
    /// <returns></returns>
    public DeviceInformation GetInformation() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_GET_INFORMATION);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      // The device-information layout is left to DeviceInformation.ValueOf.
      return DeviceInformation.ValueOf( response.OtherInfo );
    }

    /// <summary>
    /// MAINファームウェア情報を取得します。
    /// </summary>
    /// <returns></returns>
    public FirmwareInformation GetMainFirmwareInformation() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_GET_MAIN_FIRM_INFO);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      // The first eight data bytes are the version and the next eight the revision, each decoded
      // as ASCII. A reply shorter than 16 bytes throws IndexOutOfRangeException.
      byte[] verBytes = new byte[]{
				response.OtherInfo[ 0],
				response.OtherInfo[ 1],
				response.OtherInfo[ 2],
				response.OtherInfo[ 3],
				response.OtherInfo[ 4],
				response.OtherInfo[ 5],
				response.OtherInfo[ 6],
				response.OtherInfo[ 7]
			};
      byte[] revBytes = new byte[]{
				response.OtherInfo[ 8],
				response.OtherInfo[ 9],
				response.OtherInfo[10],
				response.OtherInfo[11],
				response.OtherInfo[12],
				response.OtherInfo[13],
				response.OtherInfo[14],
				response.OtherInfo[15]
			};

      return new FirmwareInformation(
        System.Text.Encoding.ASCII.GetString( verBytes ),
        System.Text.Encoding.ASCII.GetString( revBytes ) );
    }

    /// <summary>
    /// BLEファームウェア情報を取得します。
    /// </summary>
    /// <returns></returns>
    public FirmwareInformation GetBleFirmwareInformation() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_GET_BLE_FIRM_INFO);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      // The BLE reply uses the same 8 + 8 byte ASCII layout as the main firmware reply.
      byte[] verBytes = new byte[]{
				response.OtherInfo[ 0],
				response.OtherInfo[ 1],
				response.OtherInfo[ 2],
				response.OtherInfo[ 3],
				response.OtherInfo[ 4],
				response.OtherInfo[ 5],
				response.OtherInfo[ 6],
				response.OtherInfo[ 7]
			};
      byte[] revBytes = new byte[]{
				response.OtherInfo[ 8],
				response.OtherInfo[ 9],
				response.OtherInfo[10],
				response.OtherInfo[11],
				response.OtherInfo[12],
				response.OtherInfo[13],
				response.OtherInfo[14],
				response.OtherInfo[15]
			};

      return new FirmwareInformation(
        System.Text.Encoding.ASCII.GetString( verBytes ),
        System.Text.Encoding.ASCII.GetString( revBytes ) );
    }

    /// <summary>
    /// USBによるキットアップ機能の開始／終了を指定し、起動・終了します。
    /// </summary>
    /// <param name="enabled"></param>
    public void ControlUsb( Boolean enabled ) {

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_CONTROL_USB);
      // CheckOpenState is not called here, because this command is what sets mOpenState;
      // SendDirectCommand still throws InvalidOperationException when the port is closed.
      builder.AddParameter( enabled ? (byte) 0x01 : (byte) 0x00 );

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      byte status = response.Status;
      // Status 0x00 or 0xFB both store the requested state in mOpenState; any other status throws
      // and leaves mOpenState unchanged.
      if ( status == 0x00 || status == 0xFB ) {
        // わざわざ失敗した値で設定する必要がないため、
        // 終了コマンドの失敗時の挙動はレスポンスを破棄します。
        mOpenState = enabled;
      } else {
        response.ThrowException();
      }
    }

    /// <summary>
    /// タグの連続読み取りを開始します。
    /// ユーザーが任意のタイミングで開始できます。
    /// 
    /// 前提条件：
    /// - アプリケーションがUSBシリアルにて接続している。
    /// 　⇒「5.1 USB機能のオープン」の実施(03h）。
    ///   ⇒「5.2.2.3 RFIDタグ単一タグ情報取得」の実施（26h + 00h)。
    /// 
    /// </summary>
    public void StartPolling() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_START_POLLING);
      builder.AddParameters(new byte[] { 0xFE, 0x00, 0x00 });

      byte[] command = builder.Build();
      // From this point mRequest holds this frame, so the listener sends incoming data frames to
      // DataReceivedHandler until another command is sent.
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// タグの連続読み取りを停止します。
    /// ユーザーが任意のタイミングで停止できます。
    /// </summary>
    public void StopPolling() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_STOP_POLLING);

      byte[] command = builder.Build();
      // Writing this frame replaces mRequest, so later data frames go back to mResponse instead of
      // the handler.
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }


    /// <summary>
    /// タグ読取り動作種別を指定し、タグ読み取り動作を設定します。
    /// USB機能ＯＦＦ or デバイスパワーＯＦＦまで読み取り動作ポリシーが有効になります。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="policy"></param>
    public void SetPollingPolicy( ConnectMode mode, ReadPolicy policy ) {

      CheckOpenState();

      HashSet<ReadPolicy> policies = null;
      // A mode outside the dictionary, for example an arbitrary integer cast to ConnectMode, is
      // rejected; so is a policy not listed for that mode.
      if ( !mEffectivePolicies.TryGetValue( mode, out policies ) ) {
        throw new ArgumentException( "指定されたモードが不正です。mode:" + mode );
      }
      if ( !policies.Contains( policy ) ) {
        throw new ArgumentException( "指定されたポリシーは、該当モードに適用できません。mode:" + mode + ", policy:" + policy );
      }

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_SET_POLLING_POLICY);
      // The enum values are sent as-is; for example, USB with Toggle gives 0x02, 0x03.
      builder.AddParameters(new byte[] { (byte) mode, (byte) policy });

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }


    /// <summary>
    /// 指定された EPC長で RFIDタグ単一タグ情報取得 or 連続ポーリングを行います。
    /// USB機能ＯＦＦ or デバイスパワーＯＦＦまで設定した値が有効になります。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    /// </summary>
    /// <param name="epcLength"></param>
    public void SetPollingTarget( EPCLength epcLength ) {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_SET_POLLING_TARGET);
      // The EPCLength value itself is the parameter; for example, bit128 is sent as 0x08.
      builder.AddParameter((byte) epcLength);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// 無線規約に基づくホッピング、チャネル回数を指定し、チャネル設定と LBT設定を行います。
    /// USB機能ＯＦＦ or デバイスパワーＯＦＦまで設定した値が有効になります。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    /// </summary>
    /// <param name="name"></param>
    /// <param name="channels"></param>
    /// <param name="lbt"></param>
    public void SetPollingSetting( Region.Code name, int[] channels, bool lbt ) {

      CheckOpenState();

      // Region (not defined here) filters the given channels; only an empty result is rejected,
      // and that happens before any frame is sent.
      Region region = new Region( name );
      region.SetChannels( channels );
      region.UseLBT = lbt;
      if ( region.GetChannels().Length < 1 ) {
        throw new ArgumentException( "有効にするチャネル番号は１つ以上指定してください。" );
      }

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_SET_POLLING_SETTING);
      // The first frame carries 0x00 after the region code and the second carries 0x01 with the
      // same channels. The second is sent only when LBT is requested, and only if the first one
      // succeeded.
      builder.AddParameter((byte) region.RegionCode);
      builder.AddParameter(0x00);
      builder.AddParameters(region.GetChannelsByte());

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      if ( region.UseLBT ) {
        builder = new USBCommandBuilder(CMD_SET_POLLING_SETTING);
        builder.AddParameter((byte) region.RegionCode);
        builder.AddParameter(0x01);
        builder.AddParameters(region.GetChannelsByte());

        command = builder.Build();
        response = SendDirectCommand(command);

        if ( response.Status != 0x00 ) {
          response.ThrowException();
        }
      }
    }

    /// <summary>
    /// 無線規約に基づくホッピング、チャネル設定を取得します。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    /// </summary>
    /// <returns></returns>
    public Region GetPollingSetting() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_GET_POLLING_SETTING);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      // The reply's data part is decoded by Region.ValueOf.
      return Region.ValueOf( response.OtherInfo );
    }

    /// <summary>
    /// ＲＳＳＩモニタリングの動作要求を設定します。
    /// ＯＦＦからＯＮにした場合は、次回からのアンテナ入力電力からＲＳＳＩ値をモニタリング取得します。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    /// </summary>
    /// <param name="enabled"></param>
    public void ControlRssiMonitor( Boolean enabled ) {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_CONTROL_RSSI);
      builder.AddParameter( enabled ? (byte) 0x01 : (byte) 0x00 );

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// RFIDタグ読取りを行います。
    /// なお、選択ＥＰＣ表に記憶されている値にマスク条件を付加する事ができます
    /// </summary>
    /// <param name="bank">
    /// メモリバンク
    /// 01H（EPCメモリ選択時）
    /// 02H（TIDメモリ選択時）
    /// 03H（USERメモリ選択時）</param>
    /// <param name="offset">読出し開始位置（128を指定すると129ビット目から読み出し動作を行う。）</param>
    /// <param name="dataCount">読み出すデータのワード長（00H～08Hで設定。00Hはステータス情報のみ、01H～08Hは1～8ワード）</param>
    /// <returns>読み取ったデータ</returns>
    public String ReadTag( int bank, int offset, int dataCount ) {
      // Reads without a mask (maskLength 0), while still sending maskPoint 0x20 and one mask byte
      // 00. The parameter part is therefore 8 bytes: bank, two offset bytes, count, mask length,
      // two mask-point bytes and one mask byte.
      return ReadTag( bank, offset, dataCount, 0, 0x20, "00" );
    }

    /// <summary>
    /// RFIDタグ読取りを行います。
    /// なお、選択ＥＰＣ表に記憶されている値にマスク条件を付加する事ができます。
    /// </summary>
    /// <param name="bank">
    /// メモリバンク
    /// 01H（EPCメモリ選択時）
    /// 02H（TIDメモリ選択時）
    /// 03H（USERメモリ選択時）</param>
    /// <param name="offset">読出し開始位置（128を指定すると129ビット目から読み出し動作を行う。）</param>
    /// <param name="dataCount">読み出すデータのワード長（00H～08Hで設定。00Hはステータス情報のみ、01H～08Hは1～8ワード）</param>
    /// <param name="maskLength">
    /// 有効マスクのビット長
    /// 00H ：マスク条件なし（他の機能コードは無効値となります。）
    /// 01H ～04H ：10進数の4bit値（「00000001」から「11111111」のビット値が有効）
    /// 05H ～08H ：10進数の8bit値（「00000001」から「11111111」のビット値が有効）
    /// 09H ～0CH ：10進数の12bit値（「00000001」から「11111111」のビット値が有効）
    /// 0DH ～10H ：10進数の16bit値（「00000001」から「11111111」のビット値が有効）
    /// 11H ～14H ：10進数の20bit値（「00000001」から「11111111」のビット値が有効）
    /// 15H ～18H ：10進数の24bit値（「00000001」から「11111111」のビット値が有効）
    /// 19H ～1CH ：10進数の28bit値（「00000001」から「11111111」のビット値が有効）
    /// 1DH ～20H ：10進数の32bit値（「00000001」から「11111111」のビット値が有効）
    /// 35H ～38H ：10進数の56bit値（「00000001」から「11111111」のビット値が有効）
    /// 3DH ～40H ：10進数の64bit値（「00000001」から「11111111」のビット値が有効）
    /// 7BH ～7Ch ：10進数の124bit値（「00000001」から「11111111」のビット値が有効）
    ///  無効値は「12h～18h」「1E～20h」「3Eh～40h」「7Ch～00h」</param>
    /// <param name="maskPoint">指定されたマスク値適用の先頭ビット位置（"有効マスクのビット長"に01H未満の値を設定した場合は 0000H固定となります。）</param>
    /// <param name="maskValue">指定されたマスク値</param>
    /// <returns>読み取ったデータ</returns>
    public String ReadTag( int bank, int offset, int dataCount, int maskLength, int maskPoint, String maskValue ) {

      CheckOpenState();

      if ( bank < 1 || 3 < bank ) {
        throw new ArgumentException( "指定されたメモリバンクはサポートされていません。bank:" + bank );
      }
      // 0–65535 fits in two bytes. The (short) cast below keeps the bit pattern; for example,
      // 40000 (0x9C40) is sent as 40 9C in machine byte order.
      if ( offset < 0 || 0xFFFF < offset ) {
        throw new ArgumentOutOfRangeException( "offset", offset, "指定された読出し開始位置は設定可能な範囲を超えています。" );
      }
      if ( dataCount < 1 || 8 < dataCount ) {
        throw new ArgumentOutOfRangeException( "dataCount", dataCount, "読み出すデータのワード長は 1 ～ 8 の範囲で指定してください。" );
      }
      if ( maskLength < 0 || 255 < maskLength ) {
        throw new ArgumentOutOfRangeException( "maskLength", maskLength, "有効マスクのビット長は 0 ～ 255 の範囲で指定してください。" );
      }
      if ( maskPoint < 0 || 65535 < maskPoint ) {
        throw new ArgumentOutOfRangeException( "maskPoint", maskPoint, "指定されたマスク値適用の先頭ビット位置は設定可能な範囲を超えています。" );
      }
      // Each pair of characters becomes one byte, so the even-length and 124-character limits
      // allow at most 62 mask bytes.
      if ( ( maskValue.Length % 2 ) != 0 ) {
        throw new ArgumentException( "マスク値は2文字単位で指定してください。maskValue:" + maskValue );
      }
      if ( 124 < maskValue.Length ) {
        throw new ArgumentException( "マスク値は 124 文字以内で指定してください。maskValue:" + maskValue );
      }

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_READ_TAG);
      builder.AddParameter((byte) bank);
      byte[] offsetBytes = BitConverter.GetBytes((short) offset);
      builder.AddParameters(offsetBytes);
      builder.AddParameter((byte) dataCount);
      builder.AddParameter((byte) maskLength);
      byte[] maskPointBytes = BitConverter.GetBytes((short) maskPoint);
      builder.AddParameters(maskPointBytes);

      try {
        // For example, "0A1F" adds 0x0A and 0x1F. A pair that is not hex, such as "ZZ", is
        // rethrown as ArgumentException with the conversion error as the inner exception.
        for ( int i = 0; i < maskValue.Length; i += 2 ) {
          builder.AddParameter( Convert.ToByte( maskValue.Substring( i, 2 ), 16 ) );
        }
      } catch ( Exception e ) {
        throw new ArgumentException( "マスク値は16進数で指定してください。maskValue:" + maskValue, e );
      }

      byte[] command = builder.Build();
      // Uses a 6000 ms timeout instead of the default 2000 ms.
      ResponseData response = SendDirectCommand( command, 6000 );

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      // The reply data is returned as uppercase hex with no separators; for example, bytes 30 00
      // become "3000".
      return BitConverter.ToString(response.OtherInfo).Replace("-", string.Empty);
    }

    /// <summary>
    /// 設定に応じて保存されているタグ情報を削除します。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    ///
    /// 補足;
    /// 保存方式「普通はリングモードであるが、リレーモードとすることもできる」
    /// </summary>
    public void DeleteRecords() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_DELETE_RECORDS);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }


    /// <summary>
    /// 設定に応じて保存されているタグ情報数を取得します。取得数に上限はありません。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    /// </summary>
    /// <returns></returns>
    public int GetRecordCount() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_GET_RECORD_COUNT);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      // The first two data bytes are read in machine byte order, so the result is 0–65535; for
      // example, 2C 01 gives 300 on little-endian hardware.
      return BitConverter.ToUInt16(new byte[] { response.OtherInfo[0], response.OtherInfo[1] }, 0);
    }

    /// <summary>
    /// 設定に応じて保存されているタグ情報で、「最も古いタグ情報」を取得します（取得されたタグ情報は後に削除されます）。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    /// </summary>
    /// <returns>最も古いタグ情報。タグ情報がない場合は null.</returns>
    public TagInformation GetOutRecord() {

      CheckOpenState();

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_GET_OUT_RECORD);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      // An empty data part means no record is stored, and null is returned instead of a
      // TagInformation.
      if ( response.OtherInfo.Length == 0 ) {
        return null;
      }

      // PC-IT ビット
      String pcitbit = BitConverter.ToString(new byte[] { response.OtherInfo[0], response.OtherInfo[1] }).Replace("-", string.Empty);

      // The top five bits of the first PC byte give the EPC length in 16-bit words, and four hex
      // digits per word gives the string length. For example, 0x30 >> 3 = 6 words, which is 24
      // digits.
      int epcDigits = response.OtherInfo[0] >> 3;
      epcDigits *= 4;

      // The data part is two PC bytes, then the EPC bytes, then four time bytes. Substring cuts
      // any extra EPC bytes to the length the PC bits state, and it throws if they claim more
      // digits than are present.
      byte[] epcBytes = new byte[response.OtherInfo.Length - 6];
      Array.Copy(response.OtherInfo, 2, epcBytes, 0, epcBytes.Length);
      // EPC
      String epc = BitConverter.ToString(epcBytes).Replace("-", string.Empty);
      epc = epc.Substring(0, epcDigits);

      // 読み取り日時
      uint lTime = 0;
      // The last four bytes form an unsigned little-endian count of seconds since 1970 UTC; for
      // example, 00 E1 F5 05 gives 100000000.
      lTime += response.OtherInfo[response.OtherInfo.Length - 4];
      lTime += (uint) (response.OtherInfo[response.OtherInfo.Length - 3] * 256);
      lTime += (uint) (response.OtherInfo[response.OtherInfo.Length - 2] * 65536);
      lTime += (uint) (response.OtherInfo[response.OtherInfo.Length - 1] * 16777216);

      DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      DateTimeOffset readDate = new DateTimeOffset(dt.ToLocalTime());
      // The epoch is converted to local time and the seconds are added, giving the same instant.
      // The final ToLocalTime expresses it in the local offset valid at that moment.
      readDate = readDate.AddSeconds(lTime).ToLocalTime();

      // Stored records carry no RSSI, so 0 is recorded.
      return new TagInformation(pcitbit, epc, 0, readDate);
    }

    /// <summary>
    /// 機能種別を指定し、機能の有効／無効を設定します。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    /// </summary>
    /// <param name="vibrate">バイブレータの起動</param>
    /// <param name="buzzer">ブザーの動作</param>
    /// <param name="led">LEDの発光</param>
    /// <param name="rfKey">本体：RFキーの機能発動</param>
    /// <param name="powerKey">本体：電源キーの機能発動</param>
    public void SetFunctions( Boolean vibrate, Boolean buzzer, Boolean led,
      Boolean rfKey, Boolean powerKey ) {

      CheckOpenState();

      // Bit 0x01 is always set and each enabled feature adds its own bit. Because the bits are
      // distinct, the sum equals an OR; for example, vibrate plus led gives 0x25, and all five
      // give 0xED.
      int value = 0x01;
      // バイブレータの起動
      if ( vibrate ) value += 0x04;
      // ブザー発音
      if ( buzzer ) value += 0x08;
      // LED発光
      if ( led ) value += 0x20;
      // 本体:RFキー
      if ( rfKey ) value += 0x40;
      // 本体:電源キー
      if ( powerKey ) value += 0x80;

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_SET_FUNCTIONS);
      builder.AddParameter((byte) value);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// ブザー音パターンを設定します（ＵＳＢ機能オフ or デバイスパワーＯＦＦまで保持）。
    /// 
    /// 前提条件：
    /// - USBにより接続先デバイスと接続していること
    ///  </summary>
    /// <param name="buzzerPattern"></param>
    public void SetBuzzerSetting( int buzzerPattern ) {

      CheckOpenState();

      // Only patterns 0 and 1 are accepted; the two fixed bytes that follow them are sent
      // unchanged.
      if ( buzzerPattern != 0 && buzzerPattern != 1 ) {
        throw new ArgumentException( "指定されたブザーパターンは適用できません。buzzerPattern:" + buzzerPattern );
      }

      // コマンド作成処理
      USBCommandBuilder builder = new USBCommandBuilder(CMD_SET_BUZZER_SETTING);

      builder.AddParameter( buzzerPattern == 0x01 ? (byte) 0x01 : (byte) 0x00 );
      builder.AddParameter(0x7B);
      builder.AddParameter(0x00);

      byte[] command = builder.Build();
      ResponseData response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// After-Sales Service 1
    /// 
    /// Q値の設定変更
    /// </summary>
    /// <param name="qValue">Ｑ値の値 0001h～0008h</param>
    public void SetQValue( int qValue ) {

      CheckOpenState();

      // ------------------------------------------------------
      // 設定値の妥当性チェック

      if ( qValue < 1 || 8 < qValue ) {
        throw new ArgumentOutOfRangeException( "qValue", qValue, "Ｑ値は 1 ～ 8 の間で指定してください。" );
      }


      // ------------------------------------------------------
      // 前準備用のコマンド送信

      USBCommandBuilder builder = null;
      ResponseData response = null;

      // 読み取り設定値の直接変更 が可能な状態にする
      builder = new USBCommandBuilder(CMD_DEBUG_MODE);
      builder.AddParameter( 0x75 );

      byte[] command = builder.Build();
      response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }


      // ------------------------------------------------------
      // Q値を設定する

      // コマンド作成処理 0001A047
      builder = new USBCommandBuilder(CMD_FRAM_WRITE);
      // Uses the same first four parameter bytes as GetQValue's read frame, followed by the new Q
      // value as one byte.
      builder.AddParameters(new byte[] { 0x00, 0xA0, 0x47 });
      builder.AddParameter( 0x01 );
      builder.AddParameter( (byte) qValue );

      byte[] dataCommand = builder.Build();
      response = SendDirectCommand(dataCommand);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }
    }

    /// <summary>
    /// Q値を取得します(AfterSalesService)
    /// </summary>
    /// <returns></returns>
    public int GetQValue() {

      CheckOpenState();

      // ------------------------------------------------------
      // 前準備用のコマンド送信

      USBCommandBuilder builder = null;
      ResponseData response = null;

      // 読み取り設定値の直接変更 が可能な状態にする
      builder = new USBCommandBuilder(CMD_DEBUG_MODE);
      builder.AddParameter( 0x75 );

      byte[] command = builder.Build();
      response = SendDirectCommand(command);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }


      // ------------------------------------------------------
      // Q値を取得する

      // コマンド作成処理 0001A047
      builder = new USBCommandBuilder(CMD_FRAM_READ);
      builder.AddParameters(new byte[] { 0x00, 0xA0, 0x47 });
      builder.AddParameter(0x01);

      byte[] dataCommand = builder.Build();
      response = SendDirectCommand(dataCommand);

      if ( response.Status != 0x00 ) {
        response.ThrowException();
      }

      // The Q value is the first byte of the reply's data part.
      return response.OtherInfo[0];
    }

    /// <summary>
    /// コマンドを直接送信し、その応答を返却します。
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    /// <returns>実行結果</returns>
    public ResponseData SendDirectCommand( byte[] command ) {
      return SendDirectCommand( command, 2000 );
    }

    /// <summary>
    /// 与えられたコマンドを直接送信し、指定されたタイムアウト時間内に受信した応答を返却します。
    /// <br/>
    /// このメソッドで実行できるコマンドは、デバイス接続中に発行できるコマンドのみとなります。
    /// また、指定したタイムアウト時間以内に応答を取得できない場合は、エラー扱いで処理を終了します。
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    /// <param name="timeout">実行結果の受信タイムアウト時間（ミリ秒）</param>
    /// <returns>実行結果</returns>
    public ResponseData SendDirectCommand( byte[] command, int timeout ) {

      // Only an open port is required here, not mOpenState, which lets ControlUsb send through
      // this method.
      if ( this.IsOpened() ) {

        // mRequest is set before writing so the listener can classify the reply, and mResponse is
        // cleared so a reply to an earlier command is not returned.
        this.mRequest = command;
        this.mResponse = null;
        mComPort.Write(command, 0, command.Length);

        // Polls every 50 ms. A 2000 ms timeout allows 40 sleeps before status 0xEF is returned,
        // and any timeout of 50 or less, zero included, still sleeps once. A non-zero status is
        // returned, not thrown; callers check it.
        while ( this.mResponse == null ) {

          int check = 50;
          Thread.Sleep(check);
          timeout -= check;

          if ( 0 < timeout ) {
            continue;
          }

          this.mResponse = new ResponseData(0xEF, null);
          break;
        }

        return this.mResponse;
      } else {
        throw new InvalidOperationException("当該デバイスとの接続がオープンされていません。");
      }
    }

    /// <summary>
    /// 当該デバイスが USB 通信機能で接続中か検証し、それではない場合は警告を送出します。
    /// </summary>
    private void CheckOpenState() {
      // Both conditions apply: an open port, and a successful ControlUsb(true) since the last
      // Close.
      if ( !this.IsOpened() || !mOpenState ) {
        throw new InvalidOperationException("USB通信機能がオープンされていません");
      }
    }
  } //..class
}
