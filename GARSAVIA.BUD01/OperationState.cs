namespace GARSAVIA.BUD01
{
  /// <summary>
  /// 稼働状態を示す値
  /// </summary>
  public enum OperationState
  {

    /// <summary>稼働中</summary>
    Working = 0x40,

    /// <summary>稼働停止中</summary>
    Suspended = 0x00
  }
}
