using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// The BUD01 device stand-in, started by stubs/bud01 under a COM name in the working directory; stopping it
/// removes the link, as unplugging the reader does.
/// </summary>
sealed class Device : IDisposable
{
  public readonly string Port;
  private readonly Process process;

  public Device( string port, params string[] tags )
  {
    Port = port;
    string root = AppDomain.CurrentDomain.BaseDirectory;
    // Walks up from the test binaries' folder to the first folder that holds stubs/bud01.
    while ( !File.Exists( Path.Combine( root, "stubs/bud01" ) ) ) {
      root = Path.GetDirectoryName( root );
    }
    process = Process.Start( new ProcessStartInfo( "bash", Path.Combine( root, "stubs/bud01" ) + " " + port + " " + String.Join( " ", tags ) ) { UseShellExecute = false } );
    // Waits up to 10 s (100 × 100 ms) for the COM link to appear, and carries on whether or not it
    // does.
    for ( int i = 0; i < 100 && !File.Exists( port ); i++ ) {
      Thread.Sleep( 100 );
    }
  }

  [DllImport( "libc" )]
  private static extern int kill( int pid, int signal );

  public void Dispose()
  {
    // 15 is SIGTERM. WaitForExit keeps the next test from starting a device while this one is
    // still running.
    kill( process.Id, 15 );
    process.WaitForExit();
  }
}
