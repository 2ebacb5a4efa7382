namespace GARSAVIA.BUD01 {

    /// <summary>
    /// 動作要求を示す値。
    /// </summary>
    public enum ReadPolicy
    {
    /// <summary>不明</summary>
    Unknown = 0xFF,

    /// <summary>単一読み取り</summary>
    Once = 0x01,

    /// <summary>連続読み取り</summary>
    Continuous = 0x00,

    /// <summary>ユニーク</summary>
    Depulication = 0x02,

    /// <summary>トグル</summary>
    Toggle = 0x03
  }
}
