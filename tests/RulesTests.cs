/*
 * Checks the protocol classes' byte rules without a device. It covers frame building with a length
 * and XOR check byte, splitting a tag record into PC, EPC and RSSI, region and device information
 * decoding, and the messages of a failed answer. The assembly attribute runs every test one at a
 * time, because tests reuse the same COM names in the working directory and share one UI thread.
 */
using System;
using System.Linq;
using GARSAVIA.BUD01;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>The rules that the jobs rest on and that need no device.</summary>
public class RulesTests
{
  [Fact]
  public void BuildFrameWithLengthAndBcc()
  {
    USBCommandBuilder builder = new USBCommandBuilder( 0x08 );
    builder.AddParameter( 0xC0 );
    builder.AddParameters( new byte[] { 0x05, 0x00 } );
    // A frame is 0x50, the parameter count, the code, the parameters, then the XOR of every
    // earlier byte. The last parameter, 0x00, does not change an XOR, so it is absent from the
    // expected expression.
    Assert.Equal( new byte[] { 0x50, 0x03, 0x08, 0xC0, 0x05, 0x00, 0x50 ^ 0x03 ^ 0x08 ^ 0xC0 ^ 0x05 }, builder.Build() );
    // With no parameters, the length byte is 0 and the check byte is 0x50 ^ 0x24.
    Assert.Equal( new byte[] { 0x50, 0x00, 0x24, 0x50 ^ 0x24 }, new USBCommandBuilder( 0x24 ).Build() );
  }

  [Fact]
  public void TagInformationSplitsPcAndEpcAndTakesRssiFromIqLevels()
  {
    // The bytes are PC 30 00, twelve EPC bytes, the RSSI byte 0xA3 and one more byte.
    TagInformation tag = TagInformation.ValueOf( new byte[] { 0x30, 0x00, 0xE2, 0x80, 0x11, 0x60, 0x60, 0x00, 0x02, 0x0A, 0x0B, 0x0C, 0x0D, 0x01, 0xA3, 0x00 } );
    Assert.Equal( "3000", tag.Pcbit );
    Assert.Equal( "E28011606000020A0B0C0D01", tag.Epc );
    // I = 0xA, Q = 0x3: 2.1 x 10 + 10 log10(1 + 10^-0.7) - 79.5 = -57.7
    Assert.Equal( -57, tag.Rssi );
  }

  [Fact]
  public void RegionReadsBackWhatItSends()
  {
    Region region = new Region( Region.Code.Japan );
    region.SetChannels( new int[] { 5, 11, 25 } );
    // Both flag values are tried, since only 0x01 decodes as true.
    foreach ( bool lbt in new bool[] { true, false } ) {
      byte[] data = new byte[] { (byte) region.RegionCode, (byte) ( lbt ? 0x01 : 0x00 ) }.Concat( region.GetChannelsByte() ).ToArray();
      Region read = Region.ValueOf( data );
      Assert.Equal( Region.Code.Japan, read.RegionCode );
      Assert.Equal( lbt, read.UseLBT );
      Assert.Equal( new int[] { 5, 11, 25 }, read.GetChannels() );
    }
  }

  [Fact]
  public void DeviceInformationReadsStateModePolicyAndEpcLength()
  {
    DeviceInformation info = DeviceInformation.ValueOf( new byte[] { 0x40, 0x02, 0xFF, 0x08 } );
    Assert.Equal( OperationState.Working, info.OperationState );
    Assert.Equal( ConnectMode.USB, info.ConnectMode );
    Assert.Equal( ReadPolicy.Unknown, info.ReadPolicy );
    Assert.Equal( EPCLength.bit128, info.EPCLength );
  }

  [Theory]
  [InlineData( 0xEF, "デバイスからの応答がありません。status:0xEF" )]
  [InlineData( 0xF7, "デバイスから不正な応答を受信しました。status:0xF7" )]
  [InlineData( 0x01, "コマンドの実行に失敗しました。status:0x01" )]
  public void ResponseDataThrowsWithItsStatus( byte status, string message )
  {
    // OtherInfo may be null, since the message uses only the status.
    ResponseData response = new ResponseData( status, null );
    Assert.Equal( message, Assert.Throws<InvalidOperationException>( () => response.ThrowException() ).Message );
  }
}
