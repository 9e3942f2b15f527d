namespace Belvefen.Drawing.Packages
  {
  /// <summary>
  /// Each value must match the id given to the same button in the command table resource, or the
  /// button and handler will not connect.
  /// </summary>
  internal static class CommandIds
    {
    /// <summary>
    /// Ids are grouped by feature in blocks of 0x10, leaving room to add commands within each
    /// block.
    /// </summary>
    public const uint ZoomIn              = 0x2010;
    public const uint ZoomOut             = 0x2011;
    public const uint CenterSelection     = 0x2012;
    public const uint ZoomLevel           = 0x2013;
    public const uint ZoomLevelGetList    = 0x2014;

    public const uint ShowGrid            = 0x2030;
    public const uint SnapPointsToGrid    = 0x2031;

    /// <summary>
    /// 0x2040 is unused; front and back ordering come from StandardCommands instead.
    /// </summary>
    public const uint BringForward        = 0x2041;
    public const uint SendBackward        = 0x2042;

    public const uint Group               = 0x2050;
    public const uint Ungroup             = 0x2051;
    public const uint ActiveGroup         = 0x2052;
    public const uint ActiveGroupGetList  = 0x2053;

    public const uint EditPoints          = 0x2060;
    public const uint ApplyTransformation = 0x2061;
    public const uint ReversePoints       = 0x2062;

    public const uint ConvertToPath       = 0x2070;

    public const uint JoinShapes          = 0x2080;
    public const uint SplitPath           = 0x2081;

    public const uint MakeActiveGroup     = 0x2090;
    public const uint ExitActiveGroup     = 0x2091;

    public const uint ExitCreate          = 0x2100;
    public const uint ExitEditPoints      = 0x2101;

    public const uint DeletePoint         = 0x2110;
    public const uint JoinNextFigure      = 0x2111;

    public const uint LineSegment         = 0x2120;
    public const uint BezierSegment       = 0x2121;
    public const uint StartSegment        = 0x2122;

    public const uint ClosedFigure        = 0x2130;
    public const uint AddLines            = 0x2131;
    public const uint AddSplines          = 0x2132;
    }
  }
