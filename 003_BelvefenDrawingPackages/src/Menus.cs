using System.ComponentModel.Design;

namespace Belvefen.Drawing.Packages
  {
  /// <summary>
  /// Ids 0x101 to 0x103 sit below the 0x2010 command range, so menus and commands cannot collide
  /// within guidObjects.
  /// </summary>
  public class Menus
    {
    public static CommandID Toolbar = Commands.Create(0x101);
    public static CommandID Context = Commands.Create(0x102);
    public static CommandID PointContext = Commands.Create(0x103);
    }
  }
