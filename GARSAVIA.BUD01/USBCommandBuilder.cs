/*
 * Builds outgoing frames as header 0x50, parameter count, command number, parameters and an XOR of
 * all preceding bytes, the layout RFIDScanner's listener parses.
 */
using System.Collections.Generic;
using System.IO.Ports;

namespace GARSAVIA.BUD01
{
  public class USBCommandBuilder
  {
    private byte header = 0x50;
    private byte command;
    private List<byte> parameterList;
    

    public USBCommandBuilder( byte command )
    {
			this.command = command;
      parameterList = new List<byte>();
    }

    public void AddParameter( byte param ) {
      AddParameters( new byte[] { param } );
    }


    public void AddParameters( byte[] param ) {
      parameterList.AddRange( param );
    }


    public byte[] Build()
    {
      // The count is cast to byte; for example, three parameters give 0x03.
      byte length = (byte) parameterList.Count;

      byte BCC = 0;
      BCC ^= header;
      BCC ^= length;
      BCC ^= command;
      foreach ( byte b in parameterList ) {
        BCC ^= b;
      }

      List<byte> list = new List<byte>() { header, length, command };
      list.AddRange(parameterList);
      list.Add(BCC);

      return list.ToArray();
    }
  } //..class
}
