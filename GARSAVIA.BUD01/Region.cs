/*
 * Keeps a radio region code, an LBT flag and a channel list, and converts them to and from the
 * device's byte form: the code byte, the LBT byte, then one byte per channel.
 */
using System;
using System.Linq;

namespace GARSAVIA.BUD01
{
  public class Region
  {
    /// <summary>
    /// 無線規約を示す値。
    /// </summary>
    public enum Code
    {
      /// <summary>日本</summary>
      Japan = 0x00
    }

    public Code RegionCode { get; private set; }
    public bool UseLBT { get; set; }
    private int[] channels = new int[ 0 ];

    public Region( Code name )
    {
      RegionCode = name;
    }

    public void SetChannels( int[] channels )
    {
      this.channels = channels;
    }

    public int[] GetChannels()
    {
      return channels;
    }

    public byte[] GetChannelsByte()
    {
      // Each channel is cut to its low byte, so 256 would go out as 0.
      return channels.Select(channel => (byte) channel).ToArray();
    }

    public static Region ValueOf( Byte[] data )
    {
      Region region = new Region( (Code) data[ 0 ] );
      // Only 0x01 turns LBT on; any other byte reads as off.
      region.UseLBT = data[ 1 ] == 0x01;
      region.SetChannels( data.Skip( 2 ).Select(channel => (int) channel).ToArray() );
      return region;
    }
  }
}
