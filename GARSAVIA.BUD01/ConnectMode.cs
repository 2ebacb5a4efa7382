namespace GARSAVIA.BUD01 {

    /// <summary>
    /// 動作要求を示す値。
    /// </summary>
    public enum ConnectMode
    {
    /// <summary>ハンディスキャナ</summary>
    Handy = 0x00,

    /// <summary>タブルトップリーダ</summary>
    Tabletop = 0x01,

    /// <summary>USB</summary>
    USB = 0x02
  }
}
