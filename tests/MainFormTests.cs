/*
 * Drives the program's main window from the test thread while the window runs on one shared STA
 * thread fed from a blocking queue. Each Window runs the program's entry point as a job on that
 * thread and waits until the form and its device list exist. It then reads and clicks private
 * controls by reflection, always through Invoke, so controls are touched only on their own thread.
 * A Device under COM3 puts the port where the device list finds it, and disposing the Device
 * removes the port again.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GARSAVIA.BUD01;
using PocketReaderDemo;
using Xunit;

/// <summary>Every job of the program's window, with the BUD01 device stand-in under COM3 (Xvfb or a display).</summary>
public class MainFormTests
{
  /// <summary>
  /// The thread that the windows run on, one after another: under Mono, what an await in the window hands back
  /// goes to the first thread that made a control.
  /// </summary>
  static readonly BlockingCollection<Action> uiThread = new BlockingCollection<Action>();

  /// <summary>
  /// Runs once per process. The thread takes jobs one at a time, so a new window starts only after
  /// the previous entry point has returned.
  /// </summary>
  static MainFormTests()
  {
    Thread thread = new Thread( () => { foreach ( Action job in uiThread.GetConsumingEnumerable() ) job(); } ) { IsBackground = true };
    thread.SetApartmentState( ApartmentState.STA );
    thread.Start();
  }

  /// <summary>The window, started as the program starts it (Program.Main).</summary>
  sealed class Window : IDisposable
  {
    public MainForm Form;
    private readonly ManualResetEvent ended = new ManualResetEvent( false );

    public Window()
    {
      // ended is set when the entry point returns, and Dispose waits on it so the next window does
      // not queue behind a thread still busy.
      uiThread.Add( () => {
        typeof( MainForm ).Assembly.EntryPoint.Invoke( null, null );
        ended.Set();
      } );
      Until( () => ( Form = Application.OpenForms.OfType<MainForm>().FirstOrDefault() ) != null );
      // The device list is bound only after the window has looked up the ports, and the checks on
      // btnConnect rely on this wait.
      Until( () => Ui( () => Get<ComboBox>( "cmbSelectDevice" ).DataSource != null ) );
    }

    public T Get<T>( string field )
    {
      // Reads a private field of the form by name; a misspelt name gives a null FieldInfo and so a
      // NullReferenceException.
      return (T) typeof( MainForm ).GetField( field, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( Form );
    }

    public T Ui<T>( Func<T> read )
    {
      // Runs read on the form's thread and waits for its result, since controls may only be read
      // there.
      return (T) Form.Invoke( read );
    }

    public void Click( string button )
    {
      Form.Invoke( (Action) ( () => Get<Button>( button ).PerformClick() ) );
    }

    /// <summary>Clicks a button that shows a message box, and gives the message once the box is closed.</summary>
    public string ClickForMessage( string button )
    {
      // This uses BeginInvoke, not Invoke, because the click opens a modal box and does not return
      // until the box closes. Invoke would block this thread before it could find and close the
      // box.
      Form.BeginInvoke( (Action) ( () => Get<Button>( button ).PerformClick() ) );
      Form box = null;
      // The box is whichever open form is not the main window.
      Until( () => ( box = Ui( () => Application.OpenForms.Cast<Form>().FirstOrDefault( form => form != Form ) ) ) != null );
      // Mono's message box form keeps its text in the private field msgbox_text.
      string message = (string) box.GetType().GetField( "msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( box );
      Form.Invoke( (Action) box.Close );
      return message;
    }

    /// <summary>Connects, reads until both tags are in the grid, and stops reading.</summary>
    public DataTable ReadTags()
    {
      Click( "btnConnect" );
      Click( "btnRead" );
      // Both StandIn tags must have been seen before reading stops; Until fails the test after
      // about 15 seconds.
      Until( () => Ui( () => Get<Label>( "lblReadUniqueCount" ).Text ) == "2" );
      Click( "btnRead" );
      Thread.Sleep( 300 );  // the frames still on their way
      // Copied so that the returned rows stay as they are even if the grid's table changes later.
      return Ui( () => ( (DataTable) Get<DataGridView>( "gridTagList" ).DataSource ).Copy() );
    }

    public void Dispose()
    {
      // Close runs on the form's thread, and ended then waits for the entry point to return.
      Form.Invoke( (Action) Form.Close );
      ended.WaitOne();
    }
  }

  static void Until( Func<bool> condition )
  {
    // Checks every 100 ms and fails after 150 checks, about 15 seconds.
    for ( int i = 0; !condition(); i++ ) {
      Assert.True( i < 150, "timed out" );
      Thread.Sleep( 100 );
    }
  }

  static Device StandIn()
  {
    // Tag1 carries raw RSSI byte 0xA3, which reads as -57; Tag2 keeps the device's default 0x88.
    return new Device( "COM3", ScannerTests.Tag1 + ":A3", ScannerTests.Tag2 );
  }

  [Fact]
  public void DeviceListAtStart()
  {
    // No device is running here, so there is no port to connect to.
    using ( Window window = new Window() ) {
      Assert.False( window.Ui( () => window.Get<Button>( "btnConnect" ).Enabled ) );
    }
    using ( Device device = StandIn() )
    using ( Window window = new Window() ) {
      Assert.True( window.Ui( () => window.Get<Button>( "btnConnect" ).Enabled ) );
      Assert.Equal( "COM3", window.Ui( () => window.Get<ComboBox>( "cmbSelectDevice" ).SelectedValue ) );
    }
  }

  [Fact]
  public void ConnectAndDisconnect()
  {
    using ( Device device = StandIn() )
    using ( Window window = new Window() ) {
      window.Click( "btnConnect" );
      RFIDScanner scanner = window.Get<RFIDScanner>( "scanner" );
      DeviceInformation info = scanner.GetInformation();
      Assert.Equal( ConnectMode.USB, info.ConnectMode );
      // Connecting leaves the reader Working and in USB mode.
      Assert.Equal( OperationState.Working, info.OperationState );
      Assert.Equal( "切断", window.Ui( () => window.Get<Button>( "btnConnect" ).Text ) );
      Assert.True( window.Ui( () => window.Get<GroupBox>( "grpTagList" ).Enabled && window.Get<Panel>( "pnlBottom" ).Enabled ) );
      Assert.False( window.Ui( () => window.Get<ComboBox>( "cmbSelectDevice" ).Enabled ) );

      // Disconnecting while reading must also reset the read button to 読取開始.
      window.Click( "btnRead" );
      window.Click( "btnConnect" );
      Assert.False( scanner.IsOpened() );
      Assert.Equal( "接続", window.Ui( () => window.Get<Button>( "btnConnect" ).Text ) );
      Assert.Equal( "読取開始", window.Ui( () => window.Get<Button>( "btnRead" ).Text ) );
      Assert.False( window.Ui( () => window.Get<GroupBox>( "grpTagList" ).Enabled || window.Get<Panel>( "pnlBottom" ).Enabled ) );
      Assert.True( window.Ui( () => window.Get<ComboBox>( "cmbSelectDevice" ).Enabled ) );
    }
  }

  [Fact]
  public void ReadStartAndStop()
  {
    using ( Device device = StandIn() )
    using ( Window window = new Window() ) {
      DataTable table = window.ReadTags();
      Assert.Equal( "読取開始", window.Ui( () => window.Get<Button>( "btnRead" ).Text ) );
      // The EPC column holds the PC word followed by the EPC, so Tag1 appears as 3000 followed by
      // its hex.
      DataRow row = table.Select( "EPC = '3000" + ScannerTests.Tag1 + "'" ).Single();
      Assert.Equal( -57, row[ "RSSI" ] );
      Assert.Matches( @"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2}$", (string) row[ "読取日時" ] );
      Assert.Single( table.Select( "EPC = '3000" + ScannerTests.Tag2 + "'" ) );
      // The total label must equal the sum of every row's 件数 (count) column.
      Assert.Equal( table.Rows.Cast<DataRow>().Sum( r => (int) r[ "件数" ] ).ToString(), window.Ui( () => window.Get<Label>( "lblReadTotalCount" ).Text ) );
    }
  }

  [Fact]
  public void Clear()
  {
    using ( Device device = StandIn() )
    using ( Window window = new Window() ) {
      window.ReadTags();
      window.Click( "btnClear" );
      Assert.Equal( 0, window.Ui( () => window.Get<DataGridView>( "gridTagList" ).Rows.Count ) );
      Assert.Equal( "0", window.Ui( () => window.Get<Label>( "lblReadTotalCount" ).Text ) );
      Assert.Equal( "0", window.Ui( () => window.Get<Label>( "lblReadUniqueCount" ).Text ) );
    }
  }

  [Fact]
  public void ExportCsv()
  {
    string folder = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );
    Directory.CreateDirectory( folder );
    using ( Device device = StandIn() )
    using ( Window window = new Window() ) {
      DataTable table = window.ReadTags();
      // Without a folder, the export only asks for one and writes nothing.
      Assert.Equal( "出力先フォルダを指定してください", window.ClickForMessage( "btnExport" ) );
      window.Ui( () => window.Get<TextBox>( "textFolderpath" ).Text = folder );
      Assert.Equal( "CSV出力が完了しました", window.ClickForMessage( "btnExport" ) );
      string file = Directory.GetFiles( folder ).Single();
      Assert.Matches( @"^TagList_\d{8}_\d{6}\.csv$", Path.GetFileName( file ) );
      // The file is Shift_JIS: a header line, then each grid row in order, with every field
      // quoted.
      string[] lines = File.ReadAllLines( file, Encoding.GetEncoding( "Shift_JIS" ) );
      Assert.Equal( "\"EPC\",\"件数\",\"RSSI\",\"読取日時\"", lines[ 0 ] );
      Assert.Equal( table.Rows.Cast<DataRow>().Select( r => "\"" + String.Join( "\",\"", r.ItemArray ) + "\"" ), lines.Skip( 1 ) );
    }
    Directory.Delete( folder, true );
  }

  [Fact]
  public void UnpluggedReaderDisconnects()
  {
    // Not in a using block, because the device is stopped partway through to act as an unplugged
    // reader, which removes its port.
    Device device = StandIn();
    using ( Window window = new Window() ) {
      window.Click( "btnConnect" );
      Assert.Equal( "切断", window.Ui( () => window.Get<Button>( "btnConnect" ).Text ) );
      window.Click( "btnRead" );
      device.Dispose();
      // The window must notice the lost port by itself and return to the disconnected state.
      Until( () => window.Ui( () => window.Get<Button>( "btnConnect" ).Text ) == "接続" );
      Assert.False( window.Ui( () => window.Get<GroupBox>( "grpTagList" ).Enabled ) );
      Assert.Equal( "読取開始", window.Ui( () => window.Get<Button>( "btnRead" ).Text ) );
    }
  }

  [Fact]
  public void ClosingTheWindowClosesThePort()
  {
    using ( Device device = StandIn() ) {
      RFIDScanner scanner;
      using ( Window window = new Window() ) {
        window.Click( "btnConnect" );
        scanner = window.Get<RFIDScanner>( "scanner" );
        Assert.True( scanner.IsOpened() );
      }
      Assert.False( scanner.IsOpened() );
      // mComPortListener is read by reflection to check that the port's listener thread ends
      // within 5 seconds of the close.
      Thread listener = (Thread) typeof( RFIDScanner ).GetField( "mComPortListener", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( scanner );
      Assert.True( listener.Join( 5000 ), "the listener still waits on the closed port" );
    }
  }
}
