/*
 * Holds a firmware version and revision pair and prints them as "Version=…, Revision=…".
 */
using System;

namespace GARSAVIA.BUD01
{
  public class FirmwareInformation
  {
    public String Version { get; private set; }
    public String Revision { get; private set; }

    public FirmwareInformation( String version, String revision )
    {
      Version = version;
      Revision = revision;
    }

    public override String ToString()
    {
      return "Version=" + Version + ", Revision=" + Revision;
    }
  }
}
