/*
 * Exposes the assembly version string as a constant; the private constructor prevents instances.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

#pragma warning disable 1591
#pragma warning disable 1573

#nullable disable
namespace Belvefen.Drawing.Design
{
  public sealed class Version
  {
    public const string Assembly = "12.9.22930.2017";

    private Version()
    {
    }
  }
}
