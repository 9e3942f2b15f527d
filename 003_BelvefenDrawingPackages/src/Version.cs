using System;

namespace Belvefen.Drawing.Packages
  {
  /// <summary>
  /// Holds the version string; the private constructor means only the constant is used, e.g.
  /// Assembly is "10.8.18917.1405".
  /// </summary>
  public class Version
    {
    private const string MajorMinor     = "10.8";
    private const string BuildRevision  = "18917.1405"; 
    public const string Assembly        = MajorMinor + "." + BuildRevision; 

    private Version()
      {
      }
    }
  }
