using System;

namespace Belvefen.Drawing.Packages
  {
  public static class GuidList /* static so no need to use "@ 'GuidList.name'"! */
    {
    /// <summary>
    /// Must equal the package Guid attribute value and the value in the command table resource, or
    /// the shell cannot find the package.
    /// </summary>
    public const string guidToolbarPackageString = "c18efb30-8155-4647-bcb8-71757574ec65";
    public const string guidObjectsString        = "2cc690c1-c7eb-4d82-9a64-888e5db67318";
    /// <summary>
    /// Context used to show or hide the toolbar; its cookie is looked up once at initialization.
    /// </summary>
    public const string guidDrawingContextString = "04C79B89-A46C-4369-906E-7C92FD223B1E";
    public static readonly Guid guidObjects        = new Guid(guidObjectsString);
    public static readonly Guid guidDrawingContext = new Guid(guidDrawingContextString);
    }
  }
