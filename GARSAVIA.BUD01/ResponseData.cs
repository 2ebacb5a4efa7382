/*
 * Holds an answer's status byte and remaining data, and turns a failed status into an
 * InvalidOperationException. Its message says there was no answer (0xEF), an invalid answer (0xF7)
 * or a plain failure, and ends with the status in two hex digits.
 */
using System;

namespace GARSAVIA.BUD01
{
  public class ResponseData
  {
    public byte Status { get; private set; }
    public byte[] OtherInfo { get; private set; }

    public ResponseData( byte status, byte[] otherInfo )
    {
      Status = status;
      OtherInfo = otherInfo;
    }

    public void ThrowException()
    {
      String message = "コマンドの実行に失敗しました。";
      if ( Status == 0xEF ) {
        message = "デバイスからの応答がありません。";
      } else if ( Status == 0xF7 ) {
        message = "デバイスから不正な応答を受信しました。";
      }
      throw new InvalidOperationException( message + "status:0x" + Status.ToString("X2") );
    }
  }
}
