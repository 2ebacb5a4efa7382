/*
 * Runs each RFIDScanner operation against a Device process under COM11 and checks what the scanner
 * reads back from the device's state. Run opens the port and the device's USB function, hands the
 * scanner to the job, and closes the port even when an assertion fails; the using block then stops
 * the device. Tag1 and Tag2 differ only in their last byte. Their PC word reads 3000 because the
 * device derives it from the twelve-byte EPC: 12 / 2 = 6 words, and 6 << 3 = 0x30.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GARSAVIA.BUD01;
using Xunit;

/// <summary>Every job of RFIDScanner, run against the BUD01 device stand-in.</summary>
public class ScannerTests
{
  /// <summary>
  /// Shared with MainFormTests, which looks for these in the grid.
  /// </summary>
  public const string Tag1 = "E28011606000020A0B0C0D01";
  public const string Tag2 = "E28011606000020A0B0C0D02";

  /// <summary>Runs a job on a scanner opened, with its USB function open, on a stand-in with the given tags.</summary>
  static void Run( Action<RFIDScanner> job, params string[] tags )
  {
    using ( Device device = new Device( "COM11", tags ) ) {
      RFIDScanner scanner = new RFIDScanner();
      scanner.Open( device.Port );
      try {
        // GetInformation fails while the USB function is closed, so every job needs it open.
        scanner.ControlUsb( true );
        job( scanner );
      } finally {
        // Closed before the device process stops, so the scanner is not left on a port that
        // disappears.
        scanner.Close();
      }
    }
  }

  [Fact]
  public void Connection()
  {
    using ( Device device = new Device( "COM11" ) ) {
      RFIDScanner scanner = new RFIDScanner();
      scanner.Open( device.Port );
      Assert.True( scanner.IsOpened() );
      // The USB function is still closed at this point.
      Assert.Throws<InvalidOperationException>( () => scanner.GetInformation() );
      scanner.ControlUsb( true );
      Assert.Equal( ConnectMode.USB, scanner.GetInformation().ConnectMode );
      scanner.ControlUsb( true );  // already open: 0xFB
      scanner.ControlUsb( false );
      Assert.Throws<InvalidOperationException>( () => scanner.GetInformation() );
      scanner.Close();
      Assert.False( scanner.IsOpened() );
      // After Close, any command throws instead of being sent.
      Assert.Throws<InvalidOperationException>( () => scanner.SendDirectCommand( new USBCommandBuilder( 0x02 ).Build() ) );
    }
  }

  [Fact]
  public void OperationStateAndRestart()
  {
    Run( scanner => {
      scanner.SetPollingPolicy( ConnectMode.USB, ReadPolicy.Toggle );
      scanner.OperateWorking();
      Assert.Equal( OperationState.Working, scanner.GetInformation().OperationState );
      // Restart puts the device back to Suspended with read policy Unknown (0xFF), dropping the
      // Toggle policy set above.
      scanner.Restart();
      Assert.Equal( OperationState.Suspended, scanner.GetInformation().OperationState );
      Assert.Equal( ReadPolicy.Unknown, scanner.GetInformation().ReadPolicy );
      // Working for one second only: the device falls back to Suspended by itself, which is
      // checked after 1.5 seconds.
      scanner.OperateWorking( 1 );
      Assert.Equal( OperationState.Working, scanner.GetInformation().OperationState );
      Thread.Sleep( 1500 );
      Assert.Equal( OperationState.Suspended, scanner.GetInformation().OperationState );
      scanner.OperateWorking();
      scanner.OperateSuspend();
      Assert.Equal( OperationState.Suspended, scanner.GetInformation().OperationState );
    } );
  }

  [Fact]
  public void FirmwareInformation()
  {
    Run( scanner => {
      // The device answers 16 ASCII characters; the scanner shows the first eight as the version
      // and the last eight as the revision.
      Assert.Equal( "Version=01.00.00, Revision=M0000001", scanner.GetMainFirmwareInformation().ToString() );
      Assert.Equal( "Version=02.00.00, Revision=B0000001", scanner.GetBleFirmwareInformation().ToString() );
    } );
  }

  [Fact]
  public void ContinuousReading()
  {
    List<TagInformation> tags = new List<TagInformation>();
    Run( scanner => {
      // The handler adds under a lock and the checks read under the same lock, as the handler may
      // be called from another thread.
      scanner.DataReceivedHandler = ( sender, tag ) => { lock ( tags ) tags.Add( tag ); };
      scanner.StartPolling();
      // The device sends one frame per 100 ms, alternating the two tags, so about six frames
      // arrive and each tag is seen.
      Thread.Sleep( 600 );
      scanner.StopPolling();
    }, Tag1 + ":A3", Tag2 );
    lock ( tags ) {
      // Tag1 was given raw RSSI 0xA3, which the scanner reports as -57.
      Assert.Contains( tags, tag => tag.Pcbit == "3000" && tag.Epc == Tag1 && tag.Rssi == -57 );
      Assert.Contains( tags, tag => tag.Epc == Tag2 );
    }
  }

  [Fact]
  public void ReadSettings()
  {
    Run( scanner => {
      scanner.SetPollingPolicy( ConnectMode.USB, ReadPolicy.Once );
      scanner.SetPollingTarget( EPCLength.bit128 );
      scanner.ControlRssiMonitor( true );
      DeviceInformation info = scanner.GetInformation();
      Assert.Equal( ReadPolicy.Once, info.ReadPolicy );
      Assert.Equal( EPCLength.bit128, info.EPCLength );
    } );
  }

  [Fact]
  public void RadioSettings()
  {
    Run( scanner => {
      // The device keeps the region parameters as sent and returns them unchanged on the read.
      scanner.SetPollingSetting( Region.Code.Japan, new int[] { 5, 24, 25 }, true );
      Region region = scanner.GetPollingSetting();
      Assert.Equal( Region.Code.Japan, region.RegionCode );
      Assert.True( region.UseLBT );
      Assert.Equal( new int[] { 5, 24, 25 }, region.GetChannels() );
    } );
  }

  [Fact]
  public void ReadTag()
  {
    Run( scanner => {
      // The device treats the start as a bit offset (divided by 8) and the length as words (times
      // 2). So 32 is byte 4, just past the two CRC bytes and the PC word, and 6 words are the 12
      // EPC bytes.
      Assert.Equal( Tag1, scanner.ReadTag( 1, 32, 6 ) );
      // Bit 16 is byte 2, and one word there is the PC word, 3000.
      Assert.Equal( "3000", scanner.ReadTag( 1, 16, 1, 0x08, 0x20, "E2" ) );
      // Bank 2 reads as zeros on this device, so two words give eight hex zeros.
      Assert.Equal( "00000000", scanner.ReadTag( 2, 0, 2 ) );
    }, Tag1, Tag2 );
    // With no tag in the field, the device refuses the read and the scanner throws.
    Run( scanner => Assert.Throws<InvalidOperationException>( () => scanner.ReadTag( 1, 32, 6 ) ) );
  }

  [Fact]
  public void StoredRecords()
  {
    // A fixed future time, so the record times can match it only if SetTime reached the device
    // clock.
    DateTimeOffset time = new DateTimeOffset( 2030, 1, 2, 3, 4, 5, TimeSpan.Zero );
    Run( scanner => {
      scanner.SetTime( time );
      // Removes earlier records; an empty store gives a null record.
      scanner.DeleteRecords();
      Assert.Null( scanner.GetOutRecord() );
      scanner.StartPolling();
      Thread.Sleep( 350 );
      scanner.StopPolling();
      // Waits for frames that are still on their way after the stop.
      Thread.Sleep( 100 );
      int count = scanner.GetRecordCount();
      Assert.True( count > 0 );
      // a time zone whose offset in 1970 (+01:00) is not its offset in January 2030
      string zone = Environment.GetEnvironmentVariable( "TZ" );
      Environment.SetEnvironmentVariable( "TZ", "Europe/London" );
      // Cached zone data is cleared so the new TZ takes effect, and it is cleared again in finally
      // when TZ is restored.
      TimeZoneInfo.ClearCachedData();
      TagInformation record;
      try {
        record = scanner.GetOutRecord();
        Assert.Equal( TimeSpan.Zero, record.ReadDate.Offset );
      } finally {
        Environment.SetEnvironmentVariable( "TZ", zone );
        TimeZoneInfo.ClearCachedData();
      }
      Assert.Equal( "3000", record.Pcbit );
      Assert.Equal( Tag1, record.Epc );
      // The device stamps each record from the clock that SetTime moved, so the record lies within
      // a few seconds of time.
      Assert.InRange( ( record.ReadDate - time ).TotalSeconds, 0, 5 );
      // Fetching a record removes it from the device.
      Assert.Equal( count - 1, scanner.GetRecordCount() );
      scanner.DeleteRecords();
      Assert.Equal( 0, scanner.GetRecordCount() );
    }, Tag1 );
  }

  [Fact]
  public void FunctionsAndBuzzer()
  {
    Run( scanner => {
      // The device accepts these commands and gives nothing to read back, so the check is only
      // that no exception is thrown.
      scanner.SetFunctions( true, false, true, false, true );
      scanner.SetBuzzerSetting( 1 );
    } );
  }

  [Fact]
  public void QValue()
  {
    Run( scanner => {
      scanner.SetQValue( 5 );
      Assert.Equal( 5, scanner.GetQValue() );
    } );
  }

  [Fact]
  public void SendDirectCommandWithErrorAndWithoutAnswer()
  {
    Run( scanner => {
      // The device answers the unknown code 0x7F with status 0x01 instead of the scanner throwing
      // at once; ThrowException turns that status into an exception.
      ResponseData response = scanner.SendDirectCommand( new USBCommandBuilder( 0x7F ).Build() );
      Assert.Equal( 0x01, response.Status );
      Assert.Throws<InvalidOperationException>( () => response.ThrowException() );
      // a frame cut short: the device waits for the rest and gives no answer
      response = scanner.SendDirectCommand( new byte[] { 0x50, 0x01, 0x02 }, 300 );
      // With no answer, the scanner returns the no-answer status 0xEF and null data instead of
      // throwing.
      Assert.Equal( 0xEF, response.Status );
      Assert.Null( response.OtherInfo );
    } );
  }

  [Fact]
  public void ArgumentChecks()
  {
    Run( scanner => {
      // Each line passes one value just outside its accepted range and expects the matching
      // exception. The cases are a working time of 0, a time of 15 seconds after 1970, an unnamed
      // or refused connect mode, an empty channel list, bank 4, a 65536 address, nine words, and
      // hex data that is odd in length, too long or not hex.
      Assert.Throws<ArgumentOutOfRangeException>( () => scanner.OperateWorking( 0 ) );
      Assert.Throws<ArgumentException>( () => scanner.SetTime( DateTimeOffset.FromUnixTimeSeconds( 15 ) ) );
      Assert.Throws<ArgumentException>( () => scanner.SetPollingPolicy( (ConnectMode) 0x05, ReadPolicy.Once ) );
      Assert.Throws<ArgumentException>( () => scanner.SetPollingPolicy( ConnectMode.Tabletop, ReadPolicy.Once ) );
      Assert.Throws<ArgumentException>( () => scanner.SetPollingSetting( Region.Code.Japan, new int[ 0 ], false ) );
      Assert.Throws<ArgumentException>( () => scanner.ReadTag( 4, 0, 1 ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => scanner.ReadTag( 1, 0x10000, 1 ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => scanner.ReadTag( 1, 0, 9 ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => scanner.ReadTag( 1, 0, 1, 256, 0, "" ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => scanner.ReadTag( 1, 0, 1, 0, 0x10000, "" ) );
      Assert.Throws<ArgumentException>( () => scanner.ReadTag( 1, 0, 1, 4, 0, "E" ) );
      Assert.Throws<ArgumentException>( () => scanner.ReadTag( 1, 0, 1, 4, 0, new string( 'E', 126 ) ) );
      Assert.Throws<ArgumentException>( () => scanner.ReadTag( 1, 0, 1, 4, 0, "XY" ) );
      // Buzzer pattern 2 is refused.
      Assert.Throws<ArgumentException>( () => scanner.SetBuzzerSetting( 2 ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => scanner.SetQValue( 9 ) );
    } );
  }

  [Fact]
  public void UnpluggedReaderIsClosed()
  {
    RFIDScanner scanner = new RFIDScanner();
    // An unrelated COM110 entry must not make the scanner think COM11 is still there once the
    // device is gone.
    File.WriteAllText( "COM110", "" );  // another port, whose name begins with the reader's
    try {
      using ( Device device = new Device( "COM11" ) ) {
        scanner.Open( device.Port );
        scanner.ControlUsb( true );
      }
      // Waits up to 8 seconds for the scanner to close itself.
      for ( int i = 0; i < 80 && scanner.IsOpened(); i++ ) {
        Thread.Sleep( 100 );
      }
      Assert.False( scanner.IsOpened() );
    } finally {
      File.Delete( "COM110" );
    }
  }
}
