/*
 * Holds the four settings that a device reports: operation state, connect mode, read policy and
 * EPC length. ValueOf decodes them from a four-byte answer, and ToString prints them as name=value
 * pairs.
 */
using System;

namespace GARSAVIA.BUD01
{
  public class DeviceInformation
  {
    public OperationState OperationState { get; private set; }
    public ConnectMode ConnectMode { get; private set; }
    public ReadPolicy ReadPolicy { get; private set; }
    public EPCLength EPCLength { get; private set; }

    public DeviceInformation( OperationState operationState, ConnectMode connectMode, ReadPolicy readPolicy, EPCLength epcLength )
    {
      OperationState = operationState;
      ConnectMode = connectMode;
      ReadPolicy = readPolicy;
      EPCLength = epcLength;
    }

    public override String ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("OperationState=" + OperationState);
      sb.Append(", ConnectMode=" + ConnectMode);
      sb.Append(", ReadPolicy=" + ReadPolicy);
      sb.Append(", EPCLength=" + EPCLength);
      return sb.ToString();
    }

    public static DeviceInformation ValueOf( Byte[] data )
    {
      // Byte 0 is the state, 1 the mode, 2 the policy and 3 the EPC length, and any byte value
      // becomes an enum value, named or not. For example, 0x40, 0x02, 0xFF, 0x08 gives Working,
      // USB, Unknown and bit128, and fewer than four bytes throws.
      return new DeviceInformation( (OperationState) data[ 0 ], (ConnectMode) data[ 1 ], (ReadPolicy) data[ 2 ], (EPCLength) data[ 3 ] );
    }
  }
}
