// Stand-in for Windows' WMI (System.Management) where the OS is not Windows; on Windows the framework's own is used.
// It knows the one class that the code asks for, Win32_PnPEntity, and only as the serial ports that Mono can open
// under a COM name: the entries named COM<n> in the working directory, where Mono's SerialPort opens a port name.
// Caption is "<what the entry points at> (COM<n>)", DeviceID the entry's full path.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
  public class ManagementClass
  {
    private readonly string path;

    public ManagementClass( string path )
    {
      this.path = path;
    }

    public List<ManagementObject> GetInstances()
    {
      if ( path != "Win32_PnPEntity" ) {
        throw new NotSupportedException( path );
      }
      return Directory.GetFileSystemEntries( "." )
        .Select( entry => Path.GetFullPath( entry ) )
        .Where( entry => Regex.IsMatch( Path.GetFileName( entry ), @"^COM\d+$" ) )
        .OrderBy( entry => int.Parse( Path.GetFileName( entry ).Substring( 3 ) ) )
        .Select( entry => new ManagementObject( ReadLink( entry ) + " (" + Path.GetFileName( entry ) + ")", entry ) )
        .ToList();
    }

    [DllImport( "libc" )]
    private static extern int readlink( string path, byte[] buffer, int size );

    private static string ReadLink( string entry )
    {
      byte[] buffer = new byte[ 4096 ];
      int length = readlink( entry, buffer, buffer.Length );
      return length < 0 ? entry : Encoding.UTF8.GetString( buffer, 0, length );
    }
  }

  public class ManagementObject
  {
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

    internal ManagementObject( string caption, string deviceId )
    {
      properties[ "Caption" ] = caption;
      properties[ "DeviceID" ] = deviceId;
    }

    public object GetPropertyValue( string propertyName )
    {
      return properties[ propertyName ];
    }
  }
}
