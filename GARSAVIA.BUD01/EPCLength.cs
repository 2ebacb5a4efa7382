namespace GARSAVIA.BUD01
{

  /// <summary>
  /// EPC長を示す値。
  /// </summary>
  public enum EPCLength
  {
    /// <summary>96 bit</summary>
    bit96 = 0x06,

    /// <summary>128 bit</summary>
    bit128 = 0x08,

    /// <summary>256 bit</summary>
    bit256 = 0x10,

    /// <summary>496 bit</summary>
    bit496 = 0x1F
  }
}
