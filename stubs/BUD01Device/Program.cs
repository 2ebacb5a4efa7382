// Stand-in for the BUD01 reader itself, not a rebuild of it: a console program that answers the frames of the
// BUD01 serial protocol on its standard input and output. stubs/bud01 puts it behind a pseudo-terminal under a COM
// name. Its arguments are the tags in its field: EPC in hex, optionally ":RR" for the raw RSSI byte.
// It keeps what it is told; while polling it sends a frame for each tag in turn, every 100 ms, and keeps each one
// as a record stamped with its clock. A frame is 0x50 | LEN | CODE | DATA | BCC; an answer's CODE is its status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace BUD01Device
{
  static class Program
  {
    private static readonly Stream input = Console.OpenStandardInput();
    private static readonly Stream output = Console.OpenStandardOutput();

    // PC + EPC + RSSI byte + one more byte, as a tag read frame carries them
    private static readonly List<byte[]> tags = new List<byte[]>();
    private static readonly List<byte[]> records = new List<byte[]>();
    private static readonly Dictionary<int, byte> fram = new Dictionary<int, byte>();

    private static bool usbOpen;
    private static bool polling;
    private static byte state = 0x00;
    private static byte policy = 0xFF;
    private static byte epcLength = 0x06;
    private static byte[] region = { 0x00, 0x00, 5, 11, 17, 23, 24, 25 };
    private static long clockOffset;
    private static Timer workTimer;

    static void Main( string[] args )
    {
      foreach ( string arg in args ) {
        string[] parts = arg.Split( ':' );
        byte[] epc = Hex( parts[ 0 ] );
        byte rssi = parts.Length > 1 ? Hex( parts[ 1 ] )[ 0 ] : (byte) 0x88;
        tags.Add( new byte[] { (byte) ( epc.Length / 2 << 3 ), 0x00 }.Concat( epc ).Concat( new byte[] { rssi, 0x00 } ).ToArray() );
      }
      new Thread( Poll ) { IsBackground = true }.Start();

      while ( true ) {
        if ( Next() != 0x50 ) {
          continue;
        }
        byte length = Next();
        byte code = Next();
        byte[] data = new byte[ length ];
        for ( int i = 0; i < length; i++ ) {
          data[ i ] = Next();
        }
        byte bcc = Next();
        lock ( output ) {
          try {
            if ( Bcc( new byte[] { 0x50, length, code }.Concat( data ) ) != bcc ) {
              throw new InvalidDataException();
            }
            byte[] answer = Answer( code, data );
            Send( answer == null ? (byte) 0xFB : (byte) 0x00, answer ?? new byte[ 0 ] );
          } catch ( Exception ) {
            Send( 0x01, new byte[ 0 ] );
          }
        }
      }
    }

    /// <summary>Carries out a request and gives the DATA of its answer: null when the USB function is already in the
    /// state asked for (0xFB); throws to refuse it (0x01).</summary>
    private static byte[] Answer( byte code, byte[] p )
    {
      switch ( code ) {
        case 0x03:  // USB function open / close
          if ( usbOpen == ( p[ 0 ] == 0x01 ) ) {
            return null;
          }
          usbOpen = p[ 0 ] == 0x01;
          break;
        case 0x01:  // restart: back to the power-on state, but for the USB function
          Operate( 0x00, 0 );
          polling = false;
          policy = 0xFF;
          epcLength = 0x06;
          break;
        case 0x08:
          Operate( p[ 0 ], p[ 1 ] );
          break;
        case 0x0B:
          clockOffset = BitConverter.ToInt32( p, 0 ) - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
          break;
        case 0x02:
          return new byte[] { state, (byte) ( usbOpen ? 0x02 : 0x00 ), policy, epcLength };
        case 0x00:
          return Encoding.ASCII.GetBytes( "01.00.00M0000001" );
        case 0x30:
          return Encoding.ASCII.GetBytes( "02.00.00B0000001" );
        case 0x23:
        case 0x24:
          polling = code == 0x23;
          break;
        case 0x05:
          policy = p[ 1 ];
          break;
        case 0x06:
          epcLength = p[ 0 ];
          break;
        case 0x19:
          region = p;
          break;
        case 0x11:
          return region;
        case 0x25:
          return ReadTag( p[ 0 ], BitConverter.ToUInt16( p, 1 ) / 8, p[ 3 ] * 2 );
        case 0x69:
          records.Clear();
          break;
        case 0x68:
          return BitConverter.GetBytes( (ushort) records.Count );
        case 0x6A:
          byte[] record = records.FirstOrDefault() ?? new byte[ 0 ];
          records.Remove( record );
          return record;
        case 0x52:
          for ( int i = 0; i < p[ 3 ]; i++ ) {
            fram[ Address( p ) + i ] = p[ 4 + i ];
          }
          break;
        case 0x51:
          return Enumerable.Range( Address( p ), p[ 3 ] ).Select( a => fram.ContainsKey( a ) ? fram[ a ] : (byte) 0 ).ToArray();
        case 0x07:  // RSSI monitor
        case 0x04:  // functions
        case 0x0A:  // buzzer pattern
        case 0x99:  // debug mode
          break;
        default:
          throw new NotSupportedException();
      }
      return new byte[ 0 ];
    }

    private static void Operate( byte mode, byte seconds )
    {
      workTimer?.Dispose();
      if ( mode != 0x00 && mode != 0x40 && mode != 0xC0 ) {
        throw new ArgumentException();
      }
      state = (byte) ( mode & 0x40 );
      if ( mode == 0xC0 ) {
        workTimer = new Timer( _ => state = 0x00, null, seconds * 1000, Timeout.Infinite );
      }
    }

    /// <summary>Reads the first tag in the field: its EPC bank is CRC (00 00) + PC + EPC, TID and USER read as zeros.</summary>
    private static byte[] ReadTag( byte bank, int start, int count )
    {
      if ( tags.Count == 0 || bank < 1 || 3 < bank ) {
        throw new ArgumentException();
      }
      byte[] bytes = bank == 1 ? new byte[ 2 ].Concat( tags[ 0 ].Take( tags[ 0 ].Length - 2 ) ).ToArray() : new byte[ 0 ];
      return Enumerable.Range( start, count ).Select( i => i < bytes.Length ? bytes[ i ] : (byte) 0 ).ToArray();
    }

    private static void Poll()
    {
      for ( int i = 0; ; i++ ) {
        Thread.Sleep( 100 );
        lock ( output ) {
          if ( polling && tags.Count > 0 ) {
            byte[] tag = tags[ i % tags.Count ];
            Send( 0x00, tag );
            uint clock = (uint) ( DateTimeOffset.UtcNow.ToUnixTimeSeconds() + clockOffset );
            records.Add( tag.Take( tag.Length - 2 ).Concat( BitConverter.GetBytes( clock ) ).ToArray() );
          }
        }
      }
    }

    private static void Send( byte status, byte[] data )
    {
      byte[] frame = new byte[] { 0x50, (byte) data.Length, status }.Concat( data ).ToArray();
      frame = frame.Concat( new byte[] { Bcc( frame ) } ).ToArray();
      output.Write( frame, 0, frame.Length );
      output.Flush();
    }

    /// <summary>XOR of every byte before the BCC.</summary>
    private static byte Bcc( IEnumerable<byte> bytes )
    {
      return bytes.Aggregate( (byte) 0, ( x, b ) => (byte) ( x ^ b ) );
    }

    private static byte Next()
    {
      int b = input.ReadByte();
      if ( b < 0 ) {
        Environment.Exit( 0 );
      }
      return (byte) b;
    }

    private static int Address( byte[] p )
    {
      return p[ 0 ] << 16 | p[ 1 ] << 8 | p[ 2 ];
    }

    private static byte[] Hex( string text )
    {
      return Enumerable.Range( 0, text.Length / 2 ).Select( i => Convert.ToByte( text.Substring( i * 2, 2 ), 16 ) ).ToArray();
    }
  }
}
