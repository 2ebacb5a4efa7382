/*
 * Holds one tag read: the PC bits and EPC as uppercase hex, an RSSI figure and a read time.
 * RFIDScanner builds one through ValueOf for frames that arrive while polling, and through the
 * constructor for stored records.
 */
using System;
using System.Globalization;

namespace GARSAVIA.BUD01
{
  public class TagInformation
  {
    public String Pcbit { get; private set; }
    public String Epc { get; private set; }
    public int Rssi { get; private set; }
    public DateTimeOffset ReadDate { get; private set; }

    public TagInformation( String pcbit, String epc, int rssi, DateTimeOffset readDate )
    {
      Pcbit = pcbit;
      Epc = epc;
      Rssi = rssi;
      ReadDate = readDate;
    }

    public override String ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("Pcbit=" + Pcbit);
      sb.Append(", Epc=" + Epc);
      sb.Append(", Rssi=" + Rssi);
      sb.Append(", ReadDate=" + ReadDate);
      return sb.ToString();
    }

    public static TagInformation ValueOf( Byte[] tagData )
    {

      // PC-IT ビット
      String pcitbit = BitConverter.ToString(new byte[] { tagData[ 0 ], tagData[ 1 ] }).Replace("-", string.Empty);

      // EPC情報
      int epcLength = tagData.Length - 4;
      // The EPC is every byte between the two PC bytes and the last two bytes.
      String epc = BitConverter.ToString(tagData, 2, epcLength).Replace("-", string.Empty);

      // RSSI情報
      String tmpRssi = tagData[ tagData.Length - 2 ].ToString("X2");

      uint IQLevelI = 0;
      uint.TryParse(tmpRssi.Substring(0, 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out IQLevelI);

      uint IQLevelQ = 0;
      uint.TryParse(tmpRssi.Substring(1, 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out IQLevelQ);

      double max_Level = Math.Max(IQLevelI, IQLevelQ);
      double diff_Level = Math.Abs(Convert.ToInt64(IQLevelI) - Convert.ToInt64(IQLevelQ));
      int rssi = (int) ((2.1 * max_Level) + (10 * Math.Log10((1 + Math.Pow(10, (diff_Level / 10 * -1))))) - 79.5);  // RSSIの計算式

      // 読み取り日時
      DateTimeOffset readDate = DateTimeOffset.Now;

      return new TagInformation( pcitbit, epc, rssi, readDate );
    }
  }
}
